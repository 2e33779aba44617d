namespace WelraDex
{
    /// <summary>
    /// Draws building relations (multipolygons): outer ways as solids, inner ways as voids.
    /// </summary>
    class GenerateRelationBuildingGeometry : GenerateRelationGeometry
    {
        /// <summary>
        /// Creates the relation generator with a building way generator for its member ways.
        /// </summary>
        /// <param name="importData"></param>
        public GenerateRelationBuildingGeometry(ImportData importData) : base(importData)
        {
            wayConstructor = new GenerateWayBuildingGeometry(importData);
        }

        protected override void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Building Areas", "{0} of {1} building areas generated.", importData.NumRelations, ProgressBar.Preference.Main);
        }

        protected override void ShowSubProgressBar(int numItems)
        {
            ProgressHelper.ShowProgress(null, "{0} of {1} buildings generated", numItems, ProgressBar.Preference.Sub);
        }
    }
}
