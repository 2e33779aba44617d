using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WelraDex
{
    /// <summary>
    /// Inherits all roof behaviour except cutting, which is overridden to do nothing.
    /// </summary>
    class FlatRoof : GenerateRoof
    {
        // flat roof parsing basically does nothing at the moment
        public override void CutRoof()
        {

        }

        public FlatRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {

        }
    }
}
