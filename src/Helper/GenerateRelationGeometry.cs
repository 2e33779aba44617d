using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    /// <summary>
    /// Draws relations by collecting their member ways by role and combining the result per
    /// relation.
    /// </summary>
    public class GenerateRelationGeometry : GenerateGeometryBase
    {
        protected Relation currentRelation = null;
        protected Way way = null;

        protected Dictionary<long, Node> nodes = null;
        protected Dictionary<long, Way> ways = null;
        protected Dictionary<long, Relation> relations = null;

        /// <summary>
        /// Filled for a single top-level relation at a time and cleared at the start of each
        /// DrawRelationWays.
        /// </summary>
        private IList<WayCombinableInfo> relWayInfo = new List<WayCombinableInfo>();

        protected GenerateWayGeometry wayConstructor;

        public GenerateRelationGeometry(ImportData importData) : base(importData)
        {
            this.nodes = importData.nodes;
            this.ways = importData.ways;
            this.relations = importData.relations;
            wayConstructor = new GenerateWayGeometry(importData);
        }

        protected virtual void ShowProgressBar() { ProgressHelper.ShowProgress("Drawing Relations", "{0} of {1} relations generated.", importData.NumRelations, ProgressBar.Preference.Main); }
        protected virtual void ShowSubProgressBar(int numItems) { ProgressHelper.ShowProgress(null, "{0} of {1} relation ways generated", numItems, ProgressBar.Preference.Sub); }
        /// <summary>
        /// The first pass draws relations that have inner relations, marking their members
        /// imported, so the second pass skips those members.
        /// </summary>
        public void DrawRelations()
        {
            ShowProgressBar();

            foreach (var rel in relations.Values.ToList())
            {
                if (!rel.HasInnerRelations() || rel.imported) { continue; }

                this.DrawRelationWays(rel);
            }

            foreach (var rel in relations.Values)
            {
                if (rel.imported) { continue; }

                this.DrawRelationWays(rel);
            }
        }

        private void DrawRelationWays(Relation relation)
        {
            this.relWayInfo.Clear();

            // Must be paired with the EndGrouping below.
            FM.StartGrouping(relation.wayMembers.Count);
            
            GetRelationWaysInfo(relation);
          
            var result = wayConstructor.BatchDrawCombinableElement(relWayInfo);
            // Combining is done only when there is more than one element.
            if (result != null && result.Size > 1)
                FM.GetFamilyDocument().CombineElements(result);

            FM.EndGrouping();
        }

        /// <summary>
        /// With oneLoop only the outer members are drawn; this is used for child relations whose
        /// role is in INNER_OUTER.
        /// </summary>
        protected virtual void GetRelationWaysInfo(Relation relation, bool oneLoop = false)
        {
            currentRelation = relation;

            // Members shared with a relation drawn earlier are reset here, so they are drawn again
            // for this relation.
            MakeMembersUsable();

            if (oneLoop)
                CreateOuters();
            else
                CreateRelation();

            relation.Created();
            MakeRelationsMembersUsed();
            ProgressHelper.Increment(ProgressBar.Preference.Main);
        }

        protected void CreateRelation()
        {
            // the relation is broken into parts outers, inners, inners... while the ways and the relations of same role are joined
            CreateOuters();
            CreateInners();
        }

        protected void MakeMembersUsable()
        {
            // Every member id must be a key in ways or relations; otherwise the indexer throws.
            foreach (var memberKeyValue in currentRelation.wayMembers)
                ways[memberKeyValue.Key].imported = false;

            foreach (var memberKeyValue in currentRelation.relMembers)
                relations[memberKeyValue.Key].imported = false;
        }

        protected void MakeRelationsMembersUsed()
        {
            foreach (var memberKeyValue in currentRelation.wayMembers)
            {
                ways[memberKeyValue.Key].Created();
            }

            foreach (var memberKeyValue in currentRelation.relMembers)
            {
                relations[memberKeyValue.Key].Created();
            }
        }

        protected void CreateOuters()
        {
            ShowSubProgressBar(currentRelation.wayMembers.Keys.Count);

            // Attempt to merge ways together for cleaner results
            AttemptToMergeWaysOfRole("outer");

            // loop the relations first
            LoopRelationsRole("outer");

            // draw the ways second
            DrawOuterWays();
        }

        protected void CreateInners()
        {
            ShowSubProgressBar(currentRelation.wayMembers.Keys.Count);

            // Attempt to merge ways together for cleaner results
            AttemptToMergeWaysOfRole("inner");

            // loop the relations first
            LoopRelationsRole("inner");

            // draw the ways second
            DrawInnerWays();
        }

        protected void DrawOuterWays()
        {
            foreach (long memberKey in currentRelation.wayMembers.Keys)
            {
                way = ways[memberKey];

                string role = currentRelation.GetRole(memberKey, "way");
                if (role != "outer") { continue; }

                ConstructRoleWay(way, role);

                // Marked created only after it has been queued for drawing.
                if (!way.imported) { way.Created(); }

                // Counts only outer members, so the sub bar may stop short of its total.
                ProgressHelper.Increment(ProgressBar.Preference.Sub);
            }
        }

        protected virtual void DrawInnerWays()
        {
            foreach (long memberKey in currentRelation.wayMembers.Keys)
            {
                way = ways[memberKey];

                string role = currentRelation.GetRole(memberKey, "way");
                // Every role that is neither outer nor in BAD_INNER_ROLES is drawn, including
                // unknown ones.
                if (!Constants.BAD_INNER_ROLES.Contains(role) && role != "outer")
                    ConstructRoleWay(way, role);

                // Runs for skipped members too, so the sub bar reaches its total.
                if (!way.imported) { way.Created(); }

                ProgressHelper.Increment(ProgressBar.Preference.Sub);
            }
        }

        protected virtual void ConstructRoleWay(Way way, string role)
        {
            // test for the relation tags and copy to way if way doesn't contain the same tag
            foreach (var element in currentRelation.tags)
            {
                // The way's own tags win; relation tags only fill in missing keys, and they stay
                // on the way afterwards.
                if (way.tags.ContainsKey(element.Key)) { continue; }

                way.tags.Add(element.Key, element.Value);
            }

            way.UpdateTags();

            // Inner ways are queued as not buildable.
            var buildable = role != "inner";
            this.relWayInfo.Add(new WayCombinableInfo(way, buildable, Constants.INNER_OUTER.Contains(role)));
        }

        protected void LoopRelationsRole(string type)
        {
            // currentRelation is switched to each child and restored after the loop; an exception
            // leaves it pointing at a child.
            var parentRelation = currentRelation;

            foreach (long memberKey in parentRelation.relMembers.Keys)
            {
                currentRelation = relations[memberKey];

                var role = parentRelation.GetRole(memberKey, "relation");
                if (Constants.BAD_INNER_ROLES.Contains(role))
                {
                    // Children with a bad role are marked created together with their members
                    // without being drawn, so DrawRelations later skips them.
                    currentRelation.Created();
                    MakeRelationsMembersUsed();
                    continue; // Ignore route, superrel or any other weird invalid type of relations there are. 
                }

                // relations[memberKey] throws on a missing key, so this check only catches null
                // values stored in the dictionary.
                if (currentRelation == null) { continue; }

                // Only create inner relations for the outer pass
                if (type == "outer" && role != "outer") { continue; }

                // test for the relation tags and copy to way if relation doesn't contain the same info
                foreach (var element in parentRelation.tags)
                {
                    if (currentRelation.tags.ContainsKey(element.Key)) { continue; }

                    currentRelation.tags.Add(element.Key, element.Value);
                }

                DrawInnerRelation(role);
            }

            currentRelation = parentRelation;
        }

        // NOTE: determines if inner relation is outer or inner
        protected void DrawInnerRelation(string role)
        {
            // doesn't draw the imported, custom/unknown relations wont be imported
            if (!currentRelation.imported)
            {
                this.DrawRelationRole(role);
            }
        }

        /// <summary>
        /// DrawRelationRole determines the type of relation the parameter <i>currentRelation</i> (class member) is in, and calls the correct overload
        /// </summary>
        /// <param name="type">The relation role, possible pass for default type when role isn't inner or outer</param>
        protected void DrawRelationRole(string type = "default")
        {
            var isrelationoutside = Constants.INNER_OUTER.Contains(type);

            // Recurses: the child becomes currentRelation, and LoopRelationsRole restores the
            // parent afterwards.
            this.GetRelationWaysInfo(currentRelation, isrelationoutside);

        }

        protected void AttemptToMergeWaysOfRole(string role)
        {
            // Iterates a snapshot of member ids, so ways added while merging are not visited in
            // this loop.
            foreach (var member in currentRelation.wayMembers.Keys.ToList())
            {
                if (!ways.Keys.Contains(member)) { continue; }
                if (currentRelation.GetRole(member, "way") != role) { continue; }

                way = ways[member];

                // Closed or already imported ways are not merge candidates.
                if (way.IsClosed() || way.imported) { continue; }

                MergeWithWaysOfSameRole(role);
            }
        }

        protected void MergeWithWaysOfSameRole(string role)
        {
            bool success = false;
            // Repeats until a round merges nothing; each round may extend the way at its start,
            // its end, or both.
            do
            {
                var connected = FindConnectedWaysOfRole(role);
                success = MergeWaysOfSameRole(connected, role);
            } while (success);
        }

        protected List<Tuple<Way, ConnectionType>> FindConnectedWaysOfRole(string role)
        {
            var connectedWayList = new List<Tuple<Way, ConnectionType>>();
            var way_start = way.StartNodeId();
            var way_end = way.LastNodeId();

            // Each other way is recorded with only the first matching connection in the order
            // checked, even if it touches at both ends.
            foreach (var otherWayKey in currentRelation.wayMembers.Keys)
            {
                var otherWay = ways[otherWayKey];
                if (currentRelation.GetRole(otherWayKey, "way") != role) { continue; }
                if (otherWay.IsClosed()) { continue; }
                if (otherWay == way || otherWay.imported) { continue; }

                var other_start = otherWay.StartNodeId();
                var other_end = otherWay.LastNodeId();
                

                if (way_start == other_start)
                {
                    connectedWayList.Add(Tuple.Create(otherWay, ConnectionType.StartStart));
                } else if (way_start == other_end)
                {
                    connectedWayList.Add(Tuple.Create(otherWay, ConnectionType.StartEnd));
                } else if (way_end == other_start)
                {
                    connectedWayList.Add(Tuple.Create(otherWay, ConnectionType.EndStart));
                } else if (way_end == other_end)
                {
                    connectedWayList.Add(Tuple.Create(otherWay, ConnectionType.EndEnd));
                }
            }

            return connectedWayList;
        }

        /// <summary>
        /// Attempts to merge ways together and when successful updates the ways list with the new way and removes redundants
        /// </summary>
        /// <param name="connected">The ways in the relation that are connected</param>
        /// <returns>Returns if a way was merged or false if not</returns>
        protected bool MergeWaysOfSameRole(List<Tuple<Way, ConnectionType>> connected, string role)
        {
            // Keyed by end, so at most one way is merged per end in a round; later candidates
            // overwrite earlier ones and are found again in the next round.
            var adds = new Dictionary<string, Tuple<Way, ConnectionType>>();

            foreach (var tuple in connected)
            {
                switch (tuple.Item2)
                {
                    case ConnectionType.StartStart:
                    case ConnectionType.StartEnd:
                        adds["start"] = tuple;
                        break;
                    case ConnectionType.EndStart:
                    case ConnectionType.EndEnd:
                        adds["end"] = tuple;
                        break;
                    default:
                        break;
                }
            }

            var connected_successful = false;
            if (adds.Count == 0)
            {
                return false;
            }

            foreach (var tuple in adds.Values)
            {
                // A second merge in the same round is applied to the way returned by the first.
                way = currentRelation.ConnectWays(way, tuple.Item1, tuple.Item2);

                // The merged way gets a new id; this method removes no entries, so the source ways
                // stay in ways under their own ids.
                ApplyUniqueWayId(way);
                currentRelation.AddWay(way, role);
                ways[way.id] = way;
                connected_successful = true;
            }

            return connected_successful;
        }

        /// <summary>
        /// The merged way needs a unique id relative to the other ways in the list. This method guarantees a unique id in the use of being a new key in a dictionary
        /// </summary>
        /// <param name="newWay"></param>
        protected void ApplyUniqueWayId(Way newWay)
        {
            // Max throws on an empty dictionary; keys {3, 7, 9} give 10.
            long key = ways.Keys.Max();
            do
            {
                ++key;
            } while (ways.ContainsKey(key));

            newWay.id = key;
        }
    }
}
