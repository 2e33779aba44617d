/*
 * Wraps a way whose tags are parsed into RoadData. A copy builds its own RoadData from its tags
 * instead of sharing the source's instance.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class RoadWayData:Way
    {
        public RoadData data;

        public RoadWayData(Dictionary<string, object> element):base(element)
        {
            data = new RoadData(tags);
        }

        public RoadWayData(RoadWayData way):base(way)
        {
            data = new RoadData(tags);
        }

        public override Way Copy() => new RoadWayData(this);
    }
}
