/*
 * Builds a hipped roof as a blend from the outline's bounding rectangle at eaves height to a thin
 * ridge rectangle at peak height. Outlines that fill too little of that rectangle fall back to the
 * base class's flat-topped extrusion.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    class HippedRoof : GenerateRoof
    {
        protected override void InitializeRoof()
        {
            var points = basePoints.Select(x => new Efalg5GeometrischeAlgo.Vector2d(x)).ToArray();
            var rect = MinimalBoundingBox.Calculate(points);

            var rectanglePoints = rect.Points.Select(pt => new XYZ(pt.X, pt.Y, baseHeight)).ToList();
            double baseArea = Geom.CalculatePolygonArea(basePoints);
            double rectangleArea = Geom.CalculatePolygonArea(rectanglePoints);

            // Example: outline 90 and rectangle 100 gives 0.9, below 0.95, so the plain extrusion
            // is used.
            if ((baseArea / rectangleArea) < 0.95)
            {
                base.InitializeRoof();
                return;
            }
            
            var vector1 = new Efalg5GeometrischeAlgo.Vector2d(rectanglePoints[0].X - rectanglePoints[1].X, rectanglePoints[0].Y - rectanglePoints[1].Y);
            var vector2 = new Efalg5GeometrischeAlgo.Vector2d(rectanglePoints[1].X - rectanglePoints[2].X, rectanglePoints[1].Y - rectanglePoints[2].Y);

            Efalg5GeometrischeAlgo.Vector2d longVector = null, shortVector = null;

            if (vector1.Length() > vector2.Length())
            {
                longVector = vector1; shortVector = vector2;
            }
            else
            {
                longVector = vector2; shortVector = vector1;
            }

            // The midpoint of the diagonal from corner 0 to corner 2 is the rectangle centre.
            var center = new XYZ((rectanglePoints[0].X + rectanglePoints[2].X) / 2.0, (rectanglePoints[0].Y + rectanglePoints[2].Y) / 2.0, baseHeight);
            // Each hip runs in from a short end by half the short side, so the ridge length is the
            // long side minus the short side. Example, 20 by 10: innerLength is 5, so the ridge is
            // 10 long and ends 5 in from each short side.
            double innerLength = (longVector.Length() / 2.0) - (shortVector.Length() / 2.0);
            // The ridge is widened to twice the short-curve tolerance so every top edge is long
            // enough for Line.CreateBound, which rejects curves below that tolerance.
            double offset = importData.uiApp.Application.ShortCurveTolerance;

            List<XYZ> topPoints = new List<XYZ>()
            {
                center + innerLength*longVector.XYZ(0).Normalize() + offset*shortVector.XYZ(0).Normalize(),
                center + innerLength*longVector.Reverse().XYZ(0).Normalize() + offset*shortVector.XYZ(0).Normalize(),
                center + innerLength*longVector.Reverse().XYZ(0).Normalize() + offset*shortVector.Reverse().XYZ(0).Normalize(),
                center + innerLength*longVector.XYZ(0).Normalize() + offset*shortVector.Reverse().XYZ(0).Normalize()
            };

            // Corners are rebuilt from the centre and side vectors in the same sign pattern as
            // topPoints, so index i of both lists lies on the same side and the blend pairs them
            // correctly.
            List<XYZ> baseCorners = new List<XYZ>()
            {
                center + (longVector.Length() / 2.0) *longVector.XYZ(0).Normalize() + (shortVector.Length() / 2.0) *shortVector.XYZ(0).Normalize(),
                center + (longVector.Length() / 2.0) *longVector.Reverse().XYZ(0).Normalize() + (shortVector.Length() / 2.0) *shortVector.XYZ(0).Normalize(),
                center + (longVector.Length() / 2.0) *longVector.Reverse().XYZ(0).Normalize() + (shortVector.Length() / 2.0) *shortVector.Reverse().XYZ(0).Normalize(),
                center + (longVector.Length() / 2.0) *longVector.XYZ(0).Normalize() + (shortVector.Length() / 2.0) *shortVector.Reverse().XYZ(0).Normalize() 
            };
            // Both lists are reversed together, so the loops run counter-clockwise and keep their
            // corner pairing.
            if (Geom.PointsCW(baseCorners))
            {
                baseCorners.Reverse();
                topPoints.Reverse();
            }

            CurveArray bottomProfile = new CurveArray();
            for (int i = 0; i < baseCorners.Count; i++)
            {
                var p1 = baseCorners[i];
                // Wraps the last corner back to the first so each loop is closed.
                var p2 = baseCorners[i == baseCorners.Count - 1 ? 0 : i + 1];
                bottomProfile.Append(Line.CreateBound(new XYZ(p1.X, p1.Y, baseHeight), new XYZ(p2.X, p2.Y, baseHeight)));
            }

            CurveArray topProfile = new CurveArray();

            for (int i = 0; i < topPoints.Count; i++)
            {
                var p1 = topPoints[i];
                var p2 = topPoints[i == topPoints.Count - 1 ? 0 : i + 1];
                topProfile.Append(Line.CreateBound(new XYZ(p1.X, p1.Y, peakHeight), new XYZ(p2.X, p2.Y, peakHeight)));
            }

            Plane bottomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(center.X, center.Y, baseHeight));
            // The blend's sketch plane lies at eaves height under the rectangle centre.
            solidRoof = FM.GetFamilyDocument().FamilyCreate.NewBlend(true, topProfile, bottomProfile, SketchPlane.Create(FM.GetFamilyDocument(), bottomPlane));

        }


        public HippedRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way) 
            : base(importData, height, roofHeight, basePoints, way) { }
    }
}
