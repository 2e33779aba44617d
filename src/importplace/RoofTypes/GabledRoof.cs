/*
 * Builds a gabled roof as a triangular prism over the smallest rectangle enclosing the building
 * outline. The constructor computes that rectangle and two of its adjacent side vectors. The fit
 * check compares the rectangle and outline areas. InitializeRoof picks the ridge direction from
 * the roof orientation tag and extrudes a gable triangle along it.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WelraDex.Efalg5GeometrischeAlgo;

namespace WelraDex
{
    class GabledRoof : GenerateRoof
    {
        /// <summary>
        /// Outlines whose area differs from the rectangle's by 20% or more of the outline area get
        /// no roof.
        /// </summary>
        private double MINIMUM_AREA_PERCENTAGE = 0.8;

        protected Polygon2d roofPolygon;
        protected Vector2d sideA1, sideB1;

        public GabledRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {
            var points = basePoints.Select(x => new Vector2d(x)).ToArray();
            this.roofPolygon = MinimalBoundingBox.Calculate(points);

            var rectanglePoints = roofPolygon.Points;
            // Rectangle corners are read as indices 0 to 3 in order, so sideA1 and sideB1 are
            // adjacent, perpendicular edges.
            sideA1 = new Vector2d(rectanglePoints[0].X - rectanglePoints[1].X, rectanglePoints[0].Y - rectanglePoints[1].Y);
            sideB1 = new Vector2d(rectanglePoints[1].X - rectanglePoints[2].X, rectanglePoints[1].Y - rectanglePoints[2].Y);
        }

        public override void CutRoof() { }

        protected override bool DoesRoofFitOnBuilding()
        {
            double rectangleArea = sideA1.Length() * sideB1.Length();
            double baseArea = Geom.CalculatePolygonArea(basePoints);
            // Example: outline 100 and rectangle 115 gives 1 - 15/100 = 0.85, which fits; a
            // rectangle of 125 gives 0.75, which does not.
            return 1 - Math.Abs(rectangleArea - baseArea)/baseArea > MINIMUM_AREA_PERCENTAGE;
        }

        protected override void InitializeRoof()
        {


            var rectanglePoints = roofPolygon.Points;
            double length;
            Vector2d extrudeDir;
            CurveArray roofProfile;
            // A missing tag counts as "along". "along" extrudes over the longer side so the ridge
            // runs lengthwise, and "across" uses the shorter side. Example, 20 by 10: along gives
            // a ridge 20 long over a gable 10 wide; across gives the reverse.
            switch (way.data.RoofOrientation ?? "along")
            {
                case "across":
                    if (sideA1.Length() < sideB1.Length())
                    {
                        length = sideA1.Length();
                        extrudeDir = sideA1.Normalize().Reverse();
                        // Corners 0 and 3 span the edge parallel to sideB1, and reversed sideA1
                        // points from corner 0 toward corner 1, so the triangle sweeps across the
                        // whole rectangle.
                        roofProfile = GetRoofProfile(rectanglePoints[0], rectanglePoints[3]);
                    }
                    else
                    {
                        length = sideB1.Length();
                        extrudeDir = sideB1.Normalize().Reverse();
                        roofProfile = GetRoofProfile(rectanglePoints[0], rectanglePoints[1]);
                    }                       
                    break;
                default:
                    if (sideA1.Length() > sideB1.Length())
                    {
                        length = sideA1.Length();
                        extrudeDir = sideA1.Normalize().Reverse();
                        roofProfile = GetRoofProfile(rectanglePoints[0], rectanglePoints[3]);
                    }                        
                    else 
                    {
                        length = sideB1.Length();
                        extrudeDir = sideB1.Normalize().Reverse();
                        roofProfile = GetRoofProfile(rectanglePoints[0], rectanglePoints[1]);
                    }                        
                    break;
            }

            CurveArrArray profiles = new CurveArrArray();
            profiles.Append(roofProfile);

            // The sketch plane is normal to the extrusion direction and passes through corner 0,
            // where the gable triangle lies.
            Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(extrudeDir.X, extrudeDir.Y, 0), new XYZ(roofPolygon.Points[0].X, roofPolygon.Points[0].Y, baseHeight));
            solidRoof = FM.GetFamilyDocument().FamilyCreate.NewExtrusion(true, profiles, SketchPlane.Create(FM.GetFamilyDocument(), plane), length);
        }

        protected virtual CurveArray GetRoofProfile(Vector2d pt1, Vector2d pt2)
        {

            XYZ p1 = new XYZ(pt1.X, pt1.Y, baseHeight);
            XYZ p2 = new XYZ(pt2.X, pt2.Y, baseHeight);
            // The apex sits over the midpoint of the gable edge at peak height; the third line
            // closes the triangle back to its start.
            XYZ pm = new XYZ((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2, peakHeight);

            CurveArray roofProfile = new CurveArray();
            roofProfile.Append(Line.CreateBound(p1, pm));
            roofProfile.Append(Line.CreateBound(pm, p2));
            roofProfile.Append(Line.CreateBound(p2, p1));
            return roofProfile;
        }

    }
}
