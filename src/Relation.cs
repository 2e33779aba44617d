/*
 * Holds a relation's members split into ways and sub-relations, each keyed by member id with its
 * role, and merges member ways into longer ways. ConnectWays copies one way, removes both inputs
 * from the member table and splices the node lists so the shared end node appears once. The merged
 * way is returned to the caller, not stored as a member.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    public class Relation : DataObject
    {
        public string type;

        /// <summary>
        /// Each entry maps a member id to a small table with role and type; a repeated id keeps
        /// only the last entry.
        /// </summary>
        public Dictionary<long, Dictionary<string, string>> wayMembers;
        public Dictionary<long, Dictionary<string, string>> relMembers;

        public Relation(Dictionary<string, object> element) : base(element)
        {
            this.wayMembers = new Dictionary<long, Dictionary<string, string>>();
            this.relMembers = new Dictionary<long, Dictionary<string, string>>();

            if (element.ContainsKey("members"))
            {
                this.InitializeMembers(element);
            }

            // type stays null when the tags have no type key.
            if (this.tags.ContainsKey("type"))
                this.type = (string)this.tags["type"];
        }

        public bool HasMembers()
        {
            return (this.wayMembers.Count != 0 || this.relMembers.Count != 0);
        }

        public bool HasInnerRelations()
        {
            return this.relMembers.Count != 0;
        }

        /// <summary>
        /// The copy is taken before RemoveWay, and the join edits only the copy's node list, which
        /// Way's copy constructor duplicates.
        /// </summary>
        public Way ConnectWays(Way way, Way joinWay, ConnectionType joinType)
        {
            Way connectedWay = way.Copy();
            RemoveWay(way);
            JoinWays(connectedWay, joinWay, joinType);
            RemoveWay(joinWay);
            return connectedWay;
        }

        public void AddWay(Way way, string role)
        {
            this.wayMembers[way.id] = new Dictionary<string, string>{
                { "role", role }, { "type", "way"}
            };
        }

        /// <summary>
        /// Returns null for an unknown member id or for a type other than way or relation.
        /// </summary>
        public string GetRole(long memberId, string type = "way")
        {
            switch (type)
            {
                case "way":
                    if (this.wayMembers.Keys.Contains(memberId))
                    {
                        return wayMembers[memberId]["role"];
                    }
                    break;
                case "relation":
                    if (this.relMembers.Keys.Contains(memberId))
                    {
                        return relMembers[memberId]["role"];
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Each case drops connectedWay's shared end node and keeps joinWay's copy of it. EndEnd
        /// with [1,2,3] and [5,4,3]: drop 3, reverse to [2,1], prepend [5,4,3] to get [5,4,3,2,1],
        /// then reverse to [1,2,3,4,5]. StartStart with [3,2,1] and [3,4,5]: drop 3, reverse to
        /// [1,2], append to get [1,2,3,4,5], then reverse to [5,4,3,2,1]. EndStart appends and
        /// StartEnd prepends joinWay without reversing.
        /// </summary>
        private void JoinWays(Way connectedWay, Way joinWay, ConnectionType joinType)
        {
            IList<long> joinWayNodes = joinWay.nodeIds;
            switch (joinType)
            {
                case ConnectionType.EndStart:
                    connectedWay.nodeIds.RemoveAt(connectedWay.nodeIds.Count - 1);
                    connectedWay.nodeIds = connectedWay.nodeIds.Concat(joinWayNodes).ToList();
                    break;
                case ConnectionType.EndEnd:
                    connectedWay.nodeIds.RemoveAt(connectedWay.nodeIds.Count - 1);
                    connectedWay.nodeIds = connectedWay.nodeIds.Reverse().ToList();
                    connectedWay.nodeIds = joinWayNodes.Concat(connectedWay.nodeIds).ToList();
                    connectedWay.nodeIds = connectedWay.nodeIds.Reverse().ToList();
                    break;
                case ConnectionType.StartStart:
                    connectedWay.nodeIds.RemoveAt(0);
                    connectedWay.nodeIds = connectedWay.nodeIds.Reverse().ToList();
                    connectedWay.nodeIds = connectedWay.nodeIds.Concat(joinWayNodes).ToList();
                    connectedWay.nodeIds = connectedWay.nodeIds.Reverse().ToList();
                    break;
                case ConnectionType.StartEnd:
                    connectedWay.nodeIds.RemoveAt(0);
                    connectedWay.nodeIds = joinWayNodes.Concat(connectedWay.nodeIds).ToList();
                    break;
            }
        }

        private void RemoveWay(Way way)
        {
            // Calls Created on the way and drops its member entry; an id not in the table is left
            // alone by Remove.
            way.Created();
            wayMembers.Remove(way.id);
        }

        private void InitializeMembers(Dictionary<string, object> element)
        {
            // Members whose type is neither way nor relation are skipped; each member needs type,
            // ref and role keys.
            foreach (var member in (object[])element["members"])
            {
                if ((String)((Dictionary<string, object>)member)["type"] == "way")
                {
                    this.wayMembers[Convert.ToInt64(((Dictionary<string, object>)member)["ref"])] = new Dictionary<string, string>
                    {
                        { "role", (String)((Dictionary<string, object>)member)["role"] }, { "type", "way" }
                    };
                }
                else if ((String)((Dictionary<string, object>)member)["type"] == "relation")
                {
                    this.relMembers[Convert.ToInt64(((Dictionary<string, object>)member)["ref"])] = new Dictionary<string, string>
                    {
                        { "role", (String)((Dictionary<string, object>)member)["role"] }, { "type", "relation" }
                    };
                }
            }
        }
    }
}
