/*
 * Cuts a single-slope roof out of the solid built by the base class. CutRoof fits a bounding box
 * aligned with the way's direction. GetAlignedVector then picks the box edge or diagonal matching
 * that direction and, as a side effect, stores a triangular cut profile through SetCutProfile.
 * That profile is extruded as a void and combined with solidRoof, and any failure is only logged,
 * which leaves the roof uncut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using WelraDex.Efalg5GeometrischeAlgo;

namespace WelraDex
{
    class SkillionRoof : GenerateRoof
    {
        /// <summary>
        /// CutRoof sets this and GetAlignedVector reads it, so it must be computed before that
        /// call.
        /// </summary>
        protected Polygon2d AABB;
        protected CurveArray cutProfile;
        protected List<XYZ> points = new List<XYZ>();

        public override void CutRoof()
        {
            try
            {
                var roofCuts = new CombinableElementArray();
                roofCuts.Append(this.solidRoof);
                var profiles = new CurveArrArray();
                var points = this.basePoints.Select(x => new Vector2d(x)).ToArray();

                this.AABB = MinimalBoundingBox.Calculate(points, this.way.data.DirectionVector());

                // This call must come before cutProfile is appended below, because it is what
                // assigns cutProfile.
                var scaleVector = this.GetAlignedVector(this.way.data.DirectionVector());
                var normal = scaleVector.Perpendicular();
                var xyz_normal = new XYZ(normal.X, normal.Y, 0);
                
                // The box diagonal is at least as long as any side of the box.
                var length = this.AABB.DiagonalLength();

                profiles.Append(this.cutProfile);

                var plane = Plane.CreateByNormalAndOrigin(xyz_normal, this.AABB.Points[0].XYZ());
                // Passing false makes the extrusion a void, and combining it with solidRoof
                // removes the material inside the triangle.
                var roofCut = FM.GetFamilyDocument(true).FamilyCreate.NewExtrusion(false, profiles, SketchPlane.Create(FM.GetFamilyDocument(false), plane), length);
                
                roofCuts.Append(roofCut);

                FM.GetFamilyDocument().CombineElements(roofCuts);
            }
            catch (Exception e)
            {
                Logger.Log("Skillion Roof Error: " + e.Message, Logger.Type.DEBUG);
            }
        }

        public Vector2d GetAlignedVector(Vector2d direction)
        {
            var pts = this.AABB.Points;
            var result1 = new Vector2d(pts[0].X - pts[1].X, pts[0].Y - pts[1].Y);
            var result2 = new Vector2d(pts[1].X - pts[2].X, pts[1].Y - pts[2].Y);
            var diagonal1 = new Vector2d(pts[0].X - pts[2].X, pts[0].Y - pts[2].Y); 
            var diagonal2 = new Vector2d(pts[1].X - pts[3].X, pts[1].Y - pts[3].Y);

            // Each branch passes a high point and then a low point to SetCutProfile and returns
            // the vector from the first toward the second. In the Opposite branch and the second
            // Perpendicualr branch this holds when the corners run in order around the box. With
            // Same on edge pts[0]−pts[1], for example, the peak sits over pts[1] and the base at
            // pts[0].
            var rotation = direction.AlignedDirection(result1);
            switch (rotation)
            {
                case DirectionType.Same:
                    SetCutProfile(pts[1], pts[0]);
                    break;
                case DirectionType.Opposite:
                    SetCutProfile(pts[3], pts[2]);
                    result1 = result1.Reverse();
                    break;
                case DirectionType.Perpendicualr:
                    if (direction.AlignedDirection(result2) == DirectionType.Same)
                    {
                        SetCutProfile(pts[2], pts[1]);
                        result1 = result2;
                    }
                    else
                    {
                        SetCutProfile(pts[0], pts[3]);
                        result1 = result2.Reverse();
                    }
                    break;
                // When the direction matches no box edge, a diagonal is used instead, and both cut
                // points are shifted by half of that diagonal's Perpendicular(false) vector.
                default:
                    Vector2d dt;
                    if (direction.AlignedDirection(diagonal1) == DirectionType.Same)
                    {
                        dt = diagonal1.Perpendicular(false) / 2;
                        SetCutProfile(pts[2] + dt, pts[0] + dt);
                        result1 = diagonal1;
                    }
                    else if (direction.AlignedDirection(diagonal1) == DirectionType.Opposite)
                    {
                        dt = diagonal1.Reverse().Perpendicular(false) / 2;
                        SetCutProfile(pts[0] + dt, pts[2] + dt);
                        result1 = diagonal1.Reverse();
                    }
                    else
                    {
                        if (direction.AlignedDirection(diagonal2) == DirectionType.Same)
                        {
                            dt = diagonal2.Perpendicular(false) / 2;
                            SetCutProfile(pts[3] + dt, pts[1] + dt);
                            result1 = diagonal2;
                        }
                        else
                        {
                            dt = diagonal2.Reverse().Perpendicular(false) / 2;
                            SetCutProfile(pts[1] + dt, pts[3] + dt);
                            result1 = diagonal2.Reverse();
                        }
                    }
                    break;
            }
            return result1;
        }

        /// <summary>
        /// The triangle lies in the vertical plane through pt1 and pt2. Its top edge runs at
        /// peakHeight from pt1 to pt2, drops to baseHeight under pt2, then rises back to pt1, so it
        /// covers everything above the slope climbing from pt2 to pt1.
        /// </summary>
        protected void SetCutProfile(Vector2d pt1, Vector2d pt2)
        {
            this.cutProfile = new CurveArray();
            var p1 = new XYZ(pt1.X, pt1.Y, this.peakHeight);
            var p2 = new XYZ(pt2.X, pt2.Y, this.peakHeight);
            var p3 = new XYZ(pt2.X, pt2.Y, this.baseHeight);

            this.cutProfile.Append(Autodesk.Revit.DB.Line.CreateBound(p1, p2));
            this.cutProfile.Append(Autodesk.Revit.DB.Line.CreateBound(p2, p3));
            this.cutProfile.Append(Autodesk.Revit.DB.Line.CreateBound(p3, p1));
        }


        public SkillionRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {

        }
    }
}
