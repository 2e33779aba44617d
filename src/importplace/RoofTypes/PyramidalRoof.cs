/*
 * Builds a pyramidal roof as a blend from the actual outline at eaves height to a small copy of it
 * at peak height. Each top vertex lies on the ray from the bounding-rectangle centre toward its
 * base vertex. FindMinTopPoints enlarges that copy until no top edge is shorter than the
 * short-curve tolerance.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace WelraDex
{
    class PyramidalRoof : GenerateRoof
    {
        protected override void InitializeRoof()
        {
            var points = basePoints.Select(x => new Efalg5GeometrischeAlgo.Vector2d(x)).ToArray();
            var rect = MinimalBoundingBox.Calculate(points);

            var rectanglePoints = rect.Points.Select(pt => new XYZ(pt.X, pt.Y, baseHeight)).ToList();

            // This reverses the stored list in place, so later uses, including FindMinTopPoints,
            // see the counter-clockwise order.
            if (Geom.PointsCW(basePoints)) basePoints.Reverse();

            CurveArray baseProfile = new CurveArray();
            for (int i = 0; i < basePoints.Count -1; i++)
                baseProfile.Append(Line.CreateBound(basePoints[i], basePoints[i + 1]));

            var rectangleCenter = new XYZ((rectanglePoints[0].X + rectanglePoints[2].X) / 2.0, (rectanglePoints[0].Y + rectanglePoints[2].Y) / 2.0, baseHeight);
            // The starting radius of the top polygon is ten times the shortest curve length Revit
            // accepts.
            var offset = importData.uiApp.Application.ShortCurveTolerance * 10;

            IList<XYZ> topPoints = FindMinTopPoints(rectangleCenter, offset);

            CurveArray peakProfileBlend = new CurveArray();
            // Like the base profile, the top loop gets Count - 1 edges and is closed only when its
            // last point repeats its first.
            for (int i = 0; i < topPoints.Count - 1; i++)
            {
                XYZ p1 = topPoints[i];
                XYZ p2 = topPoints[i + 1];
                peakProfileBlend.Append(Line.CreateBound(new XYZ(p1.X, p1.Y, peakHeight), new XYZ(p2.X, p2.Y, peakHeight)));
            }

            Plane bottomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(rectangleCenter.X, rectangleCenter.Y, baseHeight));
            solidRoof = FM.GetFamilyDocument().FamilyCreate.NewBlend(true, peakProfileBlend, baseProfile, SketchPlane.Create(FM.GetFamilyDocument(), bottomPlane));

        }



        IList<XYZ> FindMinTopPoints(XYZ center, double offset)
        {
            IList<XYZ> topPoints = new List<XYZ>();
            var mintol = importData.uiApp.Application.ShortCurveTolerance;
            var minOffset = offset;
            for (int i = 0; i < basePoints.Count - 1; i++)
            {
                var p1 = basePoints[i];
                var topPoint1 = center + new XYZ(p1.X - center.X, p1.Y - center.Y, 0).Normalize() * offset;

                var p2 = basePoints[i + 1];
                var topPoint2 = center + new XYZ(p2.X - center.X, p2.Y - center.Y, 0).Normalize() * offset;

                var distance = topPoint1.DistanceTo(topPoint2);
                if (distance < mintol)
                {
                    // Radial scaling grows edge lengths in proportion, so scaling by mintol /
                    // distance brings this edge up to the tolerance. Example: offset 10t with a
                    // top edge of 0.5t gives 20t.
                    var newOffset = offset * (1 / (distance / mintol));
                    if (newOffset > minOffset)
                        minOffset = newOffset;
                }

                // Adds the first point once and then each edge's end point, giving one top point
                // per base point.
                if (i == 0) topPoints.Add(topPoint1);
                topPoints.Add(topPoint2);
            }

            // Repeats with the largest offset any edge required, until a pass needs no growth.
            if (minOffset == offset)
                return topPoints;
            else return FindMinTopPoints(center, minOffset);
            
        }

        public PyramidalRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way) 
            : base(importData, height, roofHeight, basePoints, way) { }


    }
}
