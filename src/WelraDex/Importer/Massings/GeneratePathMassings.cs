using Autodesk.Revit.DB;

namespace WelraDex
{
    class GeneratePathMassings : GenerateMassings
    {
        public GeneratePathMassings(ImportData importData) : base(importData) { }

        // the number of elements that take long to generate.
        protected override int MaxObjects => 150;

        /// <summary>
        /// Relations are drawn before ways. The progress bar is reset between them so the way count
        /// starts from zero.
        /// </summary>
        protected override void DrawImportGeo(ImportData importData)
        {
            var genRel = new GenerateRelationPathGeometry(importData);
            genRel.DrawRelations();

            // reset items for ways
            ProgressHelper.Reset();
            var genWay = new GenerateWayPathGeometry(importData);
            genWay.DrawWays();
        }
    }
}
