/*
 * Builds an onion-shaped roof solid by revolving a closed profile a full turn about the vertical
 * line from baseHeight to peakHeight. The profile lies in a plane with normal X through the
 * footprint centre. The centre comes from the minimal bounding box of the base points, and the
 * radius is 1.15 times the distance to points[0].
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using WelraDex.Efalg5GeometrischeAlgo;
using System.Linq;

namespace WelraDex
{
    class OnionRoof : GenerateRoof
    {
        protected override void InitializeRoof()
        {
            var points = this.basePoints.Select(x => new Vector2d(x)).ToArray();
            var aabb = MinimalBoundingBox.Calculate(points);
            var p2d = aabb.Points;
            var center = new Vector2d((p2d[0].X + p2d[2].X) / 2, (p2d[0].Y + p2d[2].Y) / 2);
            var radius = 1.15 * center.Distance(points[0]);
            var o = new XYZ(center.X, center.Y, baseHeight);
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisX, o);

            var profile = Arc.Create(plane, radius, -Math.PI / 10, Math.PI / 3);
            var dir = (profile.GetEndPoint(1) - o).Normalize();
            // Because oprim is twice the radius out along dir, the arc end is the midpoint of o
            // and oprim. So the second arc, centred on oprim from π to π + π/3 (Acos(0.5)), ends
            // on the first arc's end and starts at o plus r·√3 along the profile's Y direction.
            var oprim = o + 2 * radius * dir;
            var profilePrim = Arc.Create(oprim, radius, Math.PI, Math.PI + Math.Acos(0.5), profile.XDirection, profile.YDirection);

            var curve = new CurveArray();
            curve.Append(profile);
            // A joining line is added only when rounding leaves the two arc ends further apart
            // than Revit's shortest allowed curve.
            if (profile.GetEndPoint(1).DistanceTo(profilePrim.GetEndPoint(1)) > this.importData.uiApp.Application.ShortCurveTolerance)
                curve.Append(Autodesk.Revit.DB.Line.CreateBound(profile.GetEndPoint(1), profilePrim.GetEndPoint(1)));
            curve.Append(profilePrim.CreateReversed());
            curve.Append(Autodesk.Revit.DB.Line.CreateBound(profilePrim.GetEndPoint(0), o));
            curve.Append(Autodesk.Revit.DB.Line.CreateBound(o, profile.GetEndPoint(0)));

            var loop = new CurveArrArray();
            loop.Append(curve);

            var peak = Autodesk.Revit.DB.Line.CreateBound(o, new XYZ(center.X, center.Y, peakHeight));
            this.solidRoof = FM.GetFamilyDocument(false).FamilyCreate.NewRevolution(true, loop, SketchPlane.Create(FM.GetFamilyDocument(false), plane), peak, 0, 2 * Math.PI);
        }

        public OnionRoof(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
            : base(importData, height, roofHeight, basePoints, way)
        {

        }
    }
}
