namespace WelraDex
{
    class GenerateRelationWaterGeometry : GenerateRelationGeometry
    {
        public GenerateRelationWaterGeometry(ImportData importData) : base(importData)
        {
            // need an additional class for drawing Ways inside the Relation
            // since these geometriues are not drawn inside PM families.
            this.wayConstructor = new GenerateWayWaterGeometry(importData);
        }

        /// <summary>
        /// Create the progressbar
        /// </summary>
        override protected void ShowProgressBar()
        {
            // The main bar counts relations. The sub bar, which has no title, is sized by the
            // caller's item count.
            ProgressHelper.ShowProgress("Drawing Water Areas",
                    "{0} of {1} water areas generated.",
                    importData.NumRelations, ProgressBar.Preference.Main);
        }

        override protected void ShowSubProgressBar(int numItems)
        {
            ProgressHelper.ShowProgress(null,
               "{0} of {1} water generated",
               numItems, ProgressBar.Preference.Sub);
        }
    }
}
