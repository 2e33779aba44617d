/*
 * Pairs a relation with the BuildingData built from the tags its base provides.
 */
using System.Collections.Generic;

namespace WelraDex
{
    public class BuildingRelData : Relation
    {
        public BuildingData data;

        public BuildingRelData(Dictionary<string, object> element) : base(element)
		{
            this.data = new BuildingData(tags);
		}
	}
}
