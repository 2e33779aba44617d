/*
 * Draws path ways as massing elements in a family document. Ways not tagged as areas are drawn
 * along their path. Each way is first trimmed to the import bounds, so one way may yield several
 * pieces. Every piece takes its height and width from the way's PathData and uses one shared grey
 * path material.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    class GenerateWayPathGeometry : GenerateWayGeometry
    {
        public GenerateWayPathGeometry(ImportData importData) : base(importData)
        {
            SetFamilyManagerForParams();
        }

        public override bool IsDrawnAlongPath(Way way)
        {
            return !((PathWayData)way).data.Area;
        }

        protected override void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Paths", "{0} of {1} paths generated.", importData.NumWays, ProgressBar.Preference.Main);
        }

        protected override CombinableElementArray OnDrawCombinableElement(Way way, IList<XYZ> points, bool solid = true)
        {
            CombinableElementArray combinableArray = new CombinableElementArray();

            // Trimming can split a way, e.g. a way that leaves and re-enters the bounds gives two
            // point lists; each is placed on the topo and drawn separately, and all pieces are
            // collected into one array.
            var wayGroup =  Geom.TrimAreaToBBox(importData.bounds, GetPoints2D(way));
            foreach (List<XYZ> pointsList in wayGroup)
            {
                foreach (var c in base.OnDrawCombinableElement(way, GetWayPointsOnTopo(pointsList), solid))
                {
                    combinableArray.Append(c);
                }
            }

            return combinableArray;
        }

        protected override double[] Get2DWayDimensions(Way way)
        {
            double[] heightWidth = new double[2];
            heightWidth[0] = ((PathWayData)way).data.Height;
            heightWidth[1] = ((PathWayData)way).data.Width;
            return heightWidth;
        }

        protected override void InitalizeParams(Document familyDocument)
        {
            base.InitalizeParams(familyDocument);

            var familyManager = familyDocument.FamilyManager;
            // Sets the family's material parameter to the path material; GetMaterial ignores the
            // way, so null is passed.
            familyManager.Set(SetMaterial, GetMaterial(null, familyDocument).Id);
        }

        protected override Material GetMaterial(Way way, Document familyDocument)
        {
            return GF.CreateMaterial(familyDocument, "PM Path Material", new Color(170, 170, 170));
        }
    }
}
