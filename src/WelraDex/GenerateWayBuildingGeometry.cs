using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    /// <summary>
    /// Draws building footprints extruded from their minimum height by their height, with a roof on top.
    /// </summary>
    class GenerateWayBuildingGeometry : GenerateWayGeometry
    {
        private bool isSolid = true;

        /// <summary>
        /// Creates the building way generator and hooks the heights and roofs into the drawing.
        /// </summary>
        /// <param name="importData"></param>
        public GenerateWayBuildingGeometry(ImportData importData) : base(importData)
        {
            SetFamilyManagerForParams();
            OnInitializeCombinable += SetBuildingHeights;
            OnAppendAdditionalGeometry += AppendRoof;
        }

        /// <summary>
        /// Buildings are areas, never drawn along a path.
        /// </summary>
        /// <param name="way"></param>
        public override bool IsDrawnAlongPath(Way way)
        {
            return false;
        }

        protected override void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Buildings", "{0} of {1} buildings generated.", importData.NumWays, ProgressBar.Preference.Main);
        }

        protected override CombinableElementArray OnDrawCombinableElement(Way way, IList<XYZ> points, bool solid = true)
        {
            isSolid = solid;
            return base.OnDrawCombinableElement(way, points, solid);
        }

        protected override Material GetMaterial(Way way, Document familyDocument)
        {
            Color color = ((BuildingWayData)way).data.Color;
            if (!Properties.Buildings.Default.importMat || color == null)
                return null;

            string hex = color.Red.ToString("X2") + color.Green.ToString("X2") + color.Blue.ToString("X2");
            return GF.CreateMaterial(familyDocument, "PM Building Material " + hex, color);
        }

        /// <summary>
        /// Takes the extrusion base and depth from the building data before the way's points are read.
        /// </summary>
        private void SetBuildingHeights(object sender, DrawCombinableArgs args)
        {
            BuildingData data = ((BuildingWayData)args.Way).data;
            minHeight = data.MinHeight;
            height = data.Height;
        }

        /// <summary>
        /// Puts the roof on top of the walls where the building has one (not on voids).
        /// </summary>
        private void AppendRoof(object sender, AppendGeometryArgs args)
        {
            BuildingWayData way = (BuildingWayData)args.Way;
            if (!isSolid || !way.data.Roof || Properties.Buildings.Default.disRoof)
                return;

            double top = args.Points.First().Z + height;
            GenerateRoof.Create(importData, top, way.data.RoofHeight, args.Points, way).MakeRoof();
        }
    }
}
