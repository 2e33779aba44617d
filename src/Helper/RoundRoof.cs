/*
 * Round roof: a gabled roof variant whose cross-section is a circular arc, and it is always
 * treated as fitting the building.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using WelraDex.Efalg5GeometrischeAlgo;

namespace WelraDex
{
    class RoundRoof : GabledRoof
    {
        protected override bool DoesRoofFitOnBuilding()
        {
            return true;
        }

        protected override CurveArray GetRoofProfile(Vector2d pt1, Vector2d pt2)
        {
            var p1 = new XYZ(pt1.X, pt1.Y, this.baseHeight);
            var p2 = new XYZ(pt2.X, pt2.Y, this.baseHeight);
            // Example of this three-point arc: pt1 (0,0), pt2 (10,0), base 3 and peak 5 give an
            // arc from (0,0,3) to (10,0,3) through (5,0,5), which the line back to p1 closes.
            var pm = new XYZ((pt1.X + pt2.X) / 2.0, (pt1.Y + pt2.Y) / 2.0, this.peakHeight);

            var retValue = new CurveArray();
            retValue.Append(Arc.Create(p1, p2, pm));
            retValue.Append(Autodesk.Revit.DB.Line.CreateBound(p2, p1));

            return retValue;
        }

        #region Constructor
        public RoundRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {

        }
        #endregion // Constructor
    }
}
