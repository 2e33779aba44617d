/*
 * Relation type for paths that parses its tags into the same PathData used by path ways.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class PathRelData : Relation
    {
        public PathData data;

        public PathRelData(Dictionary<string, object> element) : base(element)
        {
            data = new PathData(tags);
        }
    }
}
