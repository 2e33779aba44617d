using Autodesk.Revit.DB;

namespace WelraDex
{
    /// <summary>
    /// Draws roads as sweeps along their ways, as high and wide as their road data.
    /// </summary>
    class GenerateWayRoadGeometry : GenerateWayGeometry
    {
        /// <summary>
        /// Creates the road way generator with its family parameters.
        /// </summary>
        public GenerateWayRoadGeometry(ImportData importData) : base(importData)
        {
            SetFamilyManagerForParams();
        }

        protected override void ShowProgressBar() => ProgressHelper.ShowProgress("Drawing Roads", "{0} of {1} roads generated.", importData.NumWays);

        protected override double[] Get2DWayDimensions(Way way)
        {
            var road = ((RoadWayData)way).data;
            return new double[] { road.Height, road.Width };
        }

        protected override void InitalizeParams(Document familyDocument)
        {
            base.InitalizeParams(familyDocument);

            FamilyManager familyManager = familyDocument.FamilyManager;
            familyManager.Set(SetMaterial, GetMaterial(null, familyDocument).Id);
        }

        protected override Material GetMaterial(Way way, Document familyDocument) => GF.CreateMaterial(familyDocument, "PM Road Material", new Color(64, 64, 64));
    }

    /// <summary>
    /// Generates road geometry
    /// </summary>
    class GenerateRoadMassings : GenerateMassings
    {
        protected override int MaxObjects => 150;
        /// <summary>
        /// Creates the road massings for the parsed import data.
        /// </summary>
        public GenerateRoadMassings(ImportData importData) : base(importData) { }
        protected override void DrawImportGeo(ImportData importData) => new GenerateWayRoadGeometry(importData).DrawWays();
    }
}
