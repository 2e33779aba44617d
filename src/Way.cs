/*
 * Stores a way as an ordered list of node ids read from the element's nodes array, left empty when
 * that key is missing. Each copy gets its own list, and Copy is virtual so subclasses return their
 * own type.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace WelraDex
{
    public class Way : DataObject
    {

        public IList<long> nodeIds;

        public Way(Dictionary<string, object> element) : base(element)
        {
            this.nodeIds = new List<long>();

            if (element.ContainsKey("nodes"))
            {
                foreach (var nd in (object[])element["nodes"])
                {
                    this.nodeIds.Add(Convert.ToInt64(nd));
                }
            }
        }

        /// <summary>
        /// A single node does not count; at least two ids are needed.
        /// </summary>
        public bool HasNodes()
        {
            return nodeIds.Count > 1;
        }

        /// <summary>
        /// First and Last throw on an empty list; a way like [1,2,3,1] is closed, and so is a
        /// one-node way.
        /// </summary>
        public bool IsClosed()
        {
            return nodeIds.First() == nodeIds.Last();
        }

        public long StartNodeId()
        {
            return nodeIds.First();
        }

        public long LastNodeId()
        {
            return nodeIds.Last();
        }

        public Way(Way way) : base(way)
        {
            this.nodeIds = new List<long>(way.nodeIds);
        }

        public virtual Way Copy()
        {
            return new Way(this);
        }
    }
}
