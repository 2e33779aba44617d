/*
 * Builds a dome roof solid in FM's family document: it centres on the minimal bounding box of the
 * base points and lays a flat half-disk at baseHeight. It then revolves that half-disk half a turn
 * (π to 2π) about its own diameter and stores the result in solidRoof.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using WelraDex.Efalg5GeometrischeAlgo;
using System.Linq;

namespace WelraDex
{
    class DomeRoof : GenerateRoof
    {
        protected override void InitializeRoof()
        {
            var points = this.basePoints.Select(x => new Vector2d(x)).ToArray();
            var aabb = MinimalBoundingBox.Calculate(points);

            var p2d = aabb.Points;
            // The centre is the midpoint of box corners 0 and 2, and only points[0] sets the
            // radius: corners (0,0) and (10,10) give centre (5,5), and points[0] at (0,0) gives
            // radius about 7.07.
            var center = new Vector2d((p2d[0].X + p2d[2].X) / 2, (p2d[0].Y + p2d[2].Y) / 2);
            var radius = center.Distance(points[0]);

            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(center.X, center.Y, baseHeight));

            var profile = Arc.Create(plane, radius, 0, Math.PI);
            var extend = Autodesk.Revit.DB.Line.CreateBound(new XYZ(center.X - radius, center.Y, baseHeight), new XYZ(center.X + radius, center.Y, baseHeight));

            var curve = new CurveArray();
            curve.Append(profile);
            curve.Append(extend);
            var profiles = new CurveArrArray();
            profiles.Append(curve);

            this.solidRoof = FM.GetFamilyDocument().FamilyCreate.NewRevolution(true, profiles, SketchPlane.Create(FM.GetFamilyDocument(false), plane), extend, Math.PI, 2 * Math.PI);
        }

        public DomeRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {

        }
    }
}
