/*
 * Wraps a relation whose tags are parsed into TreeData for spacing and height.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class TreeRelData:Relation
    {
        public TreeData data;

        public TreeRelData(Dictionary<string, object> element):base(element)
        {
            data = new TreeData(tags);
        }
    }
}
