/*
 * Way type for rails that attaches RailData; the copy constructor creates fresh RailData, which
 * matches the original because rail dimensions are constant.
 */
using System.Collections.Generic;


namespace WelraDex
{
    public class RailWayData : Way
    {
        public RailData data;

        public RailWayData(Dictionary<string, object> element) : base(element)
        {
            data = new RailData(tags);
        }

        public RailWayData(RailWayData way) : base(way)
        {
            data = new RailData(tags);
        }

        public override Way Copy()
        {
            return new RailWayData(this);
        }
    }
}
