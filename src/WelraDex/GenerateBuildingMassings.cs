namespace WelraDex
{
    class GenerateBuildingMassings : GenerateMassings
    {
        public GenerateBuildingMassings(ImportData importData) : base(importData)
        {
        }

        /// <summary>
        /// Building massings use a limit of 100 objects.
        /// </summary>
        protected override int MaxObjects
        {
            get { return 100; }
        }

        protected override void DrawImportGeo(ImportData importData)
        {
            // Draw Relations that use buildings first since they take precedence
            GenerateRelationBuildingGeometry grbg = new GenerateRelationBuildingGeometry(importData);
            grbg.DrawRelations();
            // Progress is reset between the relation and way passes so each reports separately.
            ProgressHelper.Reset();

            // Draw Ways that use buildings
            GenerateWayBuildingGeometry gwbg = new GenerateWayBuildingGeometry(importData);
            gwbg.DrawWays();
        }
    }

}
