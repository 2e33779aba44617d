using Autodesk.Revit.DB;

namespace WelraDex
{
    /// <summary>
    /// Generate tree objects
    /// Tree_Plugin loads the families from the location stored
    /// in the trees settings user settings file
    /// </summary>
    class GenerateTreeMassings : GenerateMassings
    {
        /// <summary>
        /// Unique constructor
        /// </summary>
        /// <param name="importData"></param>
        public GenerateTreeMassings(ImportData importData) : base(importData) { }

        /// <summary>
        /// Overrides the base object limit with 5000 for trees.
        /// </summary>
        protected override int MaxObjects { get { return 5000; } }

        /// <summary>
        /// Determine if osm data getst sent to
        /// relation, way, node or segment
        /// </summary>
        /// <param name="importData"></param>
        protected override void DrawImportGeo(ImportData importData)
        {
            // Relations, then ways, then standalone nodes. The progress bar is reset between
            // stages so each stage starts its own count.
            GenerateRelationTreeGeometry relationGenerator = new GenerateRelationTreeGeometry(importData);

            relationGenerator.DrawRelations();

            ProgressHelper.Reset();

            GenerateWayTreeGeometry wayGenerator = new GenerateWayTreeGeometry(importData);

            wayGenerator.DrawWays();

            ProgressHelper.Reset();

            GenerateNodeTreeGeometry nodeGenerator = new GenerateNodeTreeGeometry(importData);

            nodeGenerator.DrawNodes(null);

        }
    }
}
