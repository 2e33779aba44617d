/*
 * A way that carries BuildingData rebuilt from its tags by every constructor and by UpdateTags; a
 * copy builds a fresh BuildingData instead of sharing the original's.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class BuildingWayData : Way
    {
        public BuildingData data;

        public BuildingWayData(Dictionary<string, object> element) : base(element)
        {
            this.data = new BuildingData(this.tags);
        }

        public override void UpdateTags()
        {
            this.data = new BuildingData(this.tags);
        }

        public BuildingWayData(BuildingWayData way) : base(way)
        {
            this.data = new BuildingData(this.tags);
        }

        public override Way Copy()
        {
            return new BuildingWayData(this);
        }
    }
}
