/*
 * Wraps a way whose tags are parsed into TreeData. A copy builds its own TreeData from its tags
 * instead of sharing the source's.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class TreeWayData : Way
    {
        public TreeData data;

        public TreeWayData(Dictionary<string, object> element):base(element)
        {
            data = new TreeData(tags);
        }

        public TreeWayData(TreeWayData way):base(way)
        {
            data = new TreeData(tags);
        }

        public override Way Copy() => new TreeWayData(this);
    }
}
