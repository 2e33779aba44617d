namespace WelraDex
{
    /// <summary>
    /// Generates water geometry
    /// </summary>
    class GenerateWaterMassings : GenerateMassings
    {
        /// <summary>
        /// Unique constructor
        /// </summary>
        /// <param name="importData"></param>
        public GenerateWaterMassings(ImportData importData) : base(importData) { }

        /// <summary>
        /// Determine if osm data getst sent to
        /// relation, way, node or segment
        /// </summary>
        /// <param name="importData"></param>
        protected override void DrawImportGeo(ImportData importData)
        {
            // Built first but run after the coastlines.
            GenerateRelationWaterGeometry relationGenerator = new GenerateRelationWaterGeometry(importData);

            GenerateWayWaterGeometry wayGenerator = new GenerateWayWaterGeometry(importData);

            // Coastlines are drawn first, then relations, then the remaining ways. The progress
            // bar is reset between stages.
            wayGenerator.DrawCoastlineWays();
            ProgressHelper.Reset();

            relationGenerator.DrawRelations();
            ProgressHelper.Reset();

            wayGenerator.DrawWays();
        }
    }
}
