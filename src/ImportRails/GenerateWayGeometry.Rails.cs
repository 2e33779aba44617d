/*
 * Draws imported rail ways as Revit family geometry. GenerateWayRailGeometry fills in the
 * rail-specific hooks of the base way generator: the progress text, each way's height-and-width
 * profile and one rail material. GenerateRailMassings sets its object limit to 150 and hands each
 * DrawImportGeo call to a new rail generator.
 */
using Autodesk.Revit.DB;

namespace WelraDex
{
    class GenerateWayRailGeometry:GenerateWayGeometry
    {
        public GenerateWayRailGeometry(ImportData importData):base(importData)
        {
            SetFamilyManagerForParams();
        }

        protected override void ShowProgressBar() => ProgressHelper.ShowProgress("Drawing Rails", "{0} of {1} rails generated.", importData.NumWays);

        protected override double[] Get2DWayDimensions(Way way)
        {
            // Only RailWayData ways pass this cast, and the profile is returned as height first,
            // then width.
            var rail = ((RailWayData)way).data;
            return new double[] { rail.Height, rail.Width };
        }

        protected override void InitalizeParams(Document familyDocument)
        {
            base.InitalizeParams(familyDocument);

            FamilyManager familyManager = familyDocument.FamilyManager;
            // GetMaterial ignores its Way argument, so null is enough here.
            familyManager.Set(SetMaterial, GetMaterial(null, familyDocument).Id);
        }

        protected override Material GetMaterial(Way way, Document familyDocument) => GF.CreateMaterial(familyDocument, "PM Rail Material", new Color(205, 167, 16));
    }

    class GenerateRailMassings:GenerateMassings
    {
        protected override int MaxObjects => 150;
        public GenerateRailMassings(ImportData importData):base(importData) { }
        protected override void DrawImportGeo(ImportData importData) => new GenerateWayRailGeometry(importData).DrawWays();
    }
}
