/*
 * Builds family geometry for ways, which are ordered lists of node ids converted to model points.
 * DrawWays visits each way that is not imported and either sweeps a rectangular profile along its
 * path or extrudes its closed outline, depending on IsDrawnAlongPath. Three family parameters, for
 * centre-line visibility, sweep visibility and material, are created or looked up by the event
 * handlers that SetFamilyManagerForParams subscribes. Every curve, sweep and extrusion is then
 * bound to those parameters. When merging to the surface, points are lifted onto the topography;
 * BatchDrawCombinableElement shares one Z value across a whole batch through zOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Plane = Autodesk.Revit.DB.Plane;

namespace WelraDex
{
    public class GenerateWayGeometry : GenerateGeometryBase
    {
        #region Private Fields

        /// <summary>
        /// These parameter names are also used to find matching parameters on combined elements, so
        /// they must stay identical to the names added in InitalizeParams.
        /// </summary>
        private const string FP_SHOW_CENTER_LINES = "Show center lines";

        private const string FP_SHOW_SWEEP = "Show sweeps";

        private const string FP_SET_MATERIAL = "Material";
        #endregion Private Fields

        #region Protected Fields

        /// <summary>
        /// Null until InitalizeParams runs; every AssociateElementParameterToFamilyParameter call
        /// below depends on these three fields.
        /// </summary>
        protected FamilyParameter ShowCenterlines;

        protected FamilyParameter ShowSweeps;

        protected FamilyParameter SetMaterial;

        /// <summary>
        /// Raised before a way's points are gathered. In a batch it is raised twice per way, once
        /// in each pass.
        /// </summary>
        protected event EventHandler<DrawCombinableArgs> OnInitializeCombinable;

        /// <summary>
        /// Raised after a successful extrusion step, with the outline curves and final points, so
        /// subscribers can add more geometry.
        /// </summary>
        protected event EventHandler<AppendGeometryArgs> OnAppendAdditionalGeometry;
        /// <summary>
        /// Extrusion depth; when it is not greater than zero, no extrusion is made.
        /// </summary>
        protected double height = 1d;
        /// <summary>
        /// Z given to every 2D point before any surface offset is added.
        /// </summary>
        protected double minHeight = 0d;
        /// <summary>
        /// Batch-wide surface Z shared by the two loops of BatchDrawCombinableElement; it is reset
        /// to null before and after each batch.
        /// </summary>
        protected double? zOffset = null;
        #endregion Protected Fields

        #region Public Constructors

        public GenerateWayGeometry(ImportData importData) : base(importData)
        {
            
        }

        #endregion Public Constructors

        #region Protected Methods

        protected virtual void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Ways", "{0} of {1} ways generated.", importData.NumWays, ProgressBar.Preference.Main);
        }

        protected void SetFamilyManagerForParams()
        {
            // Each call adds another subscription, so calling this twice would run every handler
            // twice per event.
            FM.OnFamilyCreate += FM_OnFamilyCreate;
            FM.OnPreFamilyCombine += FM_OnPreFamilyCombine;
            FM.OnPostFamilyCombine += FM_OnPostFamilyCombine;
        }
        
        /// <summary>
        /// Runs after elements are combined. For each combined element it takes the first parameter
        /// with each name and binds it to the matching family parameter. First throws if an element
        /// lacks one of the three names.
        /// </summary>
        private void FM_OnPostFamilyCombine(object sender, FamilyCombineEventArgs e)
        {
            foreach (var elemId in e.FamilyElementIds)
            {
                Element element = e.Document.GetElement(elemId);
                Parameter paramValue = element.GetParameters(FP_SHOW_SWEEP).First();
                e.Document.FamilyManager.AssociateElementParameterToFamilyParameter(paramValue, ShowSweeps);
                paramValue = element.GetParameters(FP_SHOW_CENTER_LINES).First();
                e.Document.FamilyManager.AssociateElementParameterToFamilyParameter(paramValue, ShowCenterlines);
                paramValue = element.GetParameters(FP_SET_MATERIAL).First();
                e.Document.FamilyManager.AssociateElementParameterToFamilyParameter(paramValue, SetMaterial);
            }
        }
        private void FM_OnPreFamilyCombine(object sender, FamilyCombineEventArgs e)
        {
            // Refreshes the three fields against the target document before the post-combine
            // handler binds parameters to them.
            InitalizeParams(e.Document);
        }

        private void FM_OnFamilyCreate(object sender, FamilyCreateEventArgs e)
        {
            InitalizeParams(e.Document);
        }

        protected virtual void InitalizeParams(Document familyDocument)
        {
            FamilyManager familyManager = familyDocument.FamilyManager;

            // A family with no current type is treated as new. It gets a type named after the
            // import type and three instance parameters (the last argument true); otherwise the
            // existing parameters are fetched by name.
            if (familyManager.CurrentType == null)
            {
                familyManager.NewType(Enum.GetName(typeof(ImportType), importData.type));
                ShowCenterlines = familyManager.AddParameter(FP_SHOW_CENTER_LINES, GroupTypeId.Graphics, SpecTypeId.Boolean.YesNo, true);
                // Yes/No parameters store integers: 0 means off, 1 means on.
                familyManager.Set(ShowCenterlines, 0); // By default Show Center Lines is turned off
                ShowSweeps = familyManager.AddParameter(FP_SHOW_SWEEP, GroupTypeId.Graphics, SpecTypeId.Boolean.YesNo, true);
                familyManager.Set(ShowSweeps, 1); // By default Show Sweeps is turned on
                SetMaterial = familyManager.AddParameter(FP_SET_MATERIAL, GroupTypeId.Materials, SpecTypeId.Reference.Material, true);
                // InvalidElementId leaves the material unassigned by default.
                familyManager.Set(SetMaterial, ElementId.InvalidElementId);
            }
            else
            {
                ShowCenterlines = familyManager.get_Parameter(FP_SHOW_CENTER_LINES);
                ShowSweeps = familyManager.get_Parameter(FP_SHOW_SWEEP);
                SetMaterial = familyManager.get_Parameter(FP_SET_MATERIAL);
            }
        }

        protected virtual Material GetMaterial(Way way, Document familyDocument)
        {
            // Returning null leaves extrusions and sweeps without an explicit material and curve
            // colours unchanged.
            return null;
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Determines if the way is a 2D shape drawn along a path.
        /// </summary>
        /// <param name="way"></param>
        public virtual bool IsDrawnAlongPath(Way way)
        {
            // The base always returns true, so DrawWays sweeps every way unless a subclass
            // overrides this method.
            return true;
        }

        public virtual void DrawWays()
        {
            ShowProgressBar();

            foreach (var kvp in importData.ways)
            {
                Way way = kvp.Value;

                if (way.imported)
                    continue;

                // The return value of DrawCombinableElement is discarded here; the geometry
                // already lives in the family document.
                if (IsDrawnAlongPath(way))
                    DrawWayAlongPath(way);
                else
                    DrawCombinableElement(way);

                // Marked created and counted even when drawing produced nothing, such as an open
                // outline or a fully trimmed path.
                way.Created();
                ProgressHelper.Increment(ProgressBar.Preference.Main);
            }
        }


        /// <summary>
        /// Draws several closed outlines in two passes so that all of them sit at one shared
        /// surface Z. Only elements from infos flagged IsInnerOuter are returned, but the others
        /// are still drawn. For example, two closed ways whose lowest surface hits are 10 and 12,
        /// with bottom-to-top intersection, both get zOffset 10.
        /// </summary>
        public CombinableElementArray BatchDrawCombinableElement(IList<WayCombinableInfo> wayInfos)
        {
            zOffset = null;
            IList<Tuple<WayCombinableInfo, IList<XYZ>>> pairs = new List<Tuple<WayCombinableInfo, IList<XYZ>>>();

            foreach(WayCombinableInfo info in wayInfos)
            {
                OnInitializeCombinable?.Invoke(this, new DrawCombinableArgs(info.Way));

                IList<XYZ> points = GetPoints2D(info.Way);

                // A way needs at least two points and a first point almost equal to its last,
                // meaning a closed outline. Open ways are dropped from the batch entirely.
                if (points.Count <= 1 || !points.First().IsAlmostEqualTo(points.Last()))
                    continue;

                if (importData.isMergeToSurface)
                {
                    double? zValue = FindZValueOnTopo(points);

                    // A null zValue from a way with no surface hit leaves zOffset empty, so a
                    // later way's value is taken instead.
                    if (!zOffset.HasValue)
                        zOffset = zValue;
                    else if (zValue.HasValue)
                    {
                        // Keeps the lowest Z when intersecting bottom to top, otherwise the
                        // highest, matching FindZValueOnTopo.
                        if ((TopoIntersectFromBottomToTop && zValue < zOffset) ||
                            (!TopoIntersectFromBottomToTop && zValue > zOffset))
                            zOffset = zValue;
                    }
                }

                pairs.Add(Tuple.Create(info, points));
            }

            // Need to do this separately as the Z offset may have changed from the prior loop
            CombinableElementArray oArray = new CombinableElementArray();
            foreach (Tuple<WayCombinableInfo, IList<XYZ>> pair in pairs)
            {
                // GetWayPointsOnTopo rewrites the stored list in place. Without any surface Z,
                // points stay at minHeight.
                IList<XYZ> points = !zOffset.HasValue ? pair.Item2 : GetWayPointsOnTopo(pair.Item2, zOffset);
                // Raised again so subscriber state matches this way; after the first loop it still
                // reflected the last way.
                OnInitializeCombinable?.Invoke(this, new DrawCombinableArgs(pair.Item1.Way));
                var oArr = OnDrawCombinableElement(pair.Item1.Way, points, pair.Item1.IsSolid);

                foreach(CombinableElement oE in oArr)
                    if (pair.Item1.IsInnerOuter)
                        oArray.Append(oE);
            }

            // Cleared so later single-way calls compute their own surface Z.
            zOffset = null;

            return oArray;
        }

        /// <summary>
        /// Returns null for outlines with fewer than two points or that are not closed. It also
        /// returns null when merging found no surface Z, because GetWayPointsOnTopo then empties
        /// the list.
        /// </summary>
        protected CombinableElementArray DrawCombinableElement(Way way, bool solid = true)
        {
            OnInitializeCombinable?.Invoke(this, new DrawCombinableArgs(way));
            IList<XYZ> points = GetWayPoints(way);

            if (points.Count <= 1 || !points.First().IsAlmostEqualTo(points.Last()))
                return null;

            return OnDrawCombinableElement(way, points, solid);
        }

        /// <summary>
        /// Joins consecutive points with lines into one loop; because the last point equals the
        /// first, five points forming a square give four lines. The loop is extruded from a
        /// horizontal sketch plane through the origin. Any exception is logged at debug level and
        /// swallowed, so the returned array may be empty.
        /// </summary>
        protected virtual CombinableElementArray OnDrawCombinableElement(Way way, IList<XYZ> points, bool solid = true)
        {
            CombinableElementArray oArray = new CombinableElementArray();
            CurveArray arrayCurve = new CurveArray();

            for (int i = 0; i < points.Count - 1; i++)
            {
                arrayCurve.Append(Line.CreateBound(points[i], points[i + 1]));
            }

            CurveArrArray curveList = new CurveArrArray();
            curveList.Append(arrayCurve);
            // -- Sketch Plane
            Plane sketchPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), XYZ.Zero);

            try
            {
                Material material = GetMaterial(way, FM.GetFamilyDocument(false));
                // Stored on the way even when no extrusion follows.
                way.material = material;

                //	There is a bug with making extrusion offset from origin in 2D
                //["The sketch plane is inconsistent with sketch curves."]
                //		https://forums.autodesk.com/t5/revit-api-forum/quot-the-sketch-plane-is-inconsistent-with-sketch-curves-quot/td-p/5797155

                if (height > 0)
                {
                    var extrusion = CreateSolidExtrusion(curveList, sketchPlane, height, solid);
                    oArray.Append(extrusion);

                    var materialParam = extrusion.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    // The extrusion's material is bound to the family parameter, and it is also
                    // set directly when a material exists.
                    FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(materialParam, SetMaterial);

                    if (material != null)
                        materialParam.Set(material.Id);
                }

                OnAppendAdditionalGeometry?.Invoke(this, new AppendGeometryArgs(way, arrayCurve, points));
            }
            catch (Exception e)
            {
                Logger.Log($"Import Error: {e.Message}", Logger.Type.DEBUG);
            }

            return oArray;
        }

        protected CombinableElement CreateSolidExtrusion(CurveArrArray profile, Plane plane, double length, bool isSolid = true)
        {
            Document fDoc = FM.GetFamilyDocument(true);
            // isSolid false makes NewExtrusion create a void form instead of a solid.
            return fDoc.FamilyCreate.NewExtrusion(isSolid, profile, SketchPlane.Create(FM.GetFamilyDocument(false), plane), length);
        }

        protected IList<XYZ> GetWayPoints(Way way)
        {
            IList<XYZ> paths = GetPoints2D(way);
            return GetWayPointsOnTopo(paths);
        }

        protected IList<XYZ> GetPoints2D(Way way)
        {
            var paths = new List<XYZ>();
            // Each node is marked created here, even if the way is later rejected as open.
            foreach (long nodeId in way.nodeIds)
            {
                Node node = importData.nodes[nodeId];
                node.Created();

                XYZ pt = siteConverter.PointFromLatLng(node.lat, node.lon);
                // Only the plan position is kept; Z is replaced by minHeight.
                pt = new XYZ(pt.X, pt.Y, minHeight);

                if (paths.Count > 0)
                {
                    XYZ last = paths.Last();
                    // Exact XY duplicates of the previous point are skipped, so nodes A, B, B, C
                    // yield A, B, C.
                    if (last.X == pt.X && last.Y == pt.Y)
                        continue;
                }

                paths.Add(pt);
            }

            return paths;
        }

        /// <summary>
        /// Returns the same list untouched unless merging to the surface. Otherwise it clears the
        /// list and refills it with each point raised by z; with minHeight 0 and z 12.5, every
        /// point gets Z 12.5. If no z is found, the list is left empty.
        /// </summary>
        protected IList<XYZ> GetWayPointsOnTopo(IList<XYZ> wayPoints, double? zValue = null)
        {
            if (!importData.isMergeToSurface)
                return wayPoints;

            double? z = zValue ?? FindZValueOnTopo(wayPoints);

            var copyPath = wayPoints.ToList();
            wayPoints.Clear();

            if (z.HasValue)
            {
                foreach (XYZ pt in copyPath)
                    wayPoints.Add(new XYZ(pt.X, pt.Y, pt.Z + z.Value));
            }

            return wayPoints;
        }
        
        /// <summary>
        /// Draws a shape along the way path with several possible path segments
        /// </summary>
        /// <param name="way"></param>
        protected void DrawWayAlongPath(Way way)
        {
            IList<IList<XYZ>> paths = GetPaths(way);

            // Nothing is drawn when trimming or surface sampling left no usable path.
            if (paths.Count == 0)
                return;

            SweepProfile profile = GetWayProfile(way);
            DrawSweepFromPaths(way, paths, profile);
        }
        
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Without merging, a horizontal plane through the origin is returned. With merging, it
        /// builds a plane that contains the segment and tilts with the terrain beside it.
        /// </summary>
        protected Plane GetPlaneBetweenPoints(XYZ pt1, XYZ pt2)
        {
            if (!importData.isMergeToSurface)
            {
                // Original Plane During Development
                return Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), XYZ.Zero);
            }

            Line firstLine = Line.CreateBound(pt1, pt2);

            XYZ dir = firstLine.Direction;
            // Rotates the direction a quarter turn in plan, keeping its Z; a direction of (1,0,0)
            // gives (0,1,0), a point one unit to the left.
            XYZ testPt = new XYZ(-dir.Y, dir.X, dir.Z);

            XYZ zPt = FindPointOnTopo(pt1 + testPt);
            bool notFound = zPt == null;

            if (zPt == null)
            {
                // Tries the opposite side when the first side misses the surface. If both miss,
                // zPt stays null and the line creation below throws.
                testPt = new XYZ(dir.Y, -dir.X, dir.Z);
                zPt = FindPointOnTopo(pt1 + testPt);
            }

            // The reversed order for the second side keeps this line pointing the same way as on
            // the first side, so the normal's sign does not flip.
            var secondLine = notFound ? Line.CreateBound(zPt, pt1) : Line.CreateBound(pt1, zPt);
            var normal = dir.CrossProduct(secondLine.Direction);
            
            return Plane.CreateByNormalAndOrigin(normal, pt1);
        }

        /// <summary>
        /// For the curve path, create extrusion with at several points along path.
        /// </summary>
        /// <param name="way"></param>
        /// <param name="paths"></param>
        /// <param name="profile"></param>
        protected void DrawSweepFromPaths(Way way, IList<IList<XYZ>> paths, SweepProfile profile)
        {
            // Each trimmed path becomes one grouped sweep; the StartGrouping and EndGrouping calls
            // must stay paired per path.
            foreach (IList<XYZ> path in paths)
            {
                FM.StartGrouping(path.Count);

                Material material = GetMaterial(way, FM.GetFamilyDocument(false));
                ReferenceArray refArray = FM.GetFamilyDocument(false).Application.Create.NewReferenceArray();

                for (int i = 0; i < path.Count - 1; i++)
                {
                    XYZ start = path[i];
                    XYZ end = path[i + 1];

                    Plane plane = GetPlaneBetweenPoints(start, end);
                    // One model curve per segment, drawn on the plane that follows the terrain.
                    var modelCurve = FM.GetFamilyDocument(true).FamilyCreate.NewModelCurve(
                        Line.CreateBound(start, end),
                        SketchPlane.Create(FM.GetFamilyDocument(false), plane));

                    Parameter modelCurveParam = modelCurve.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);

                    if (material != null)
                    {
                        var cat = ((GraphicsStyle)modelCurve.LineStyle).GraphicsStyleCategory;
                        // The material colour is written to the curve's line-style category, which
                        // the curve shares with any other curve of that style.
                        cat.LineColor = material.Color;
                    }
                    
                    // Centre-line visibility is driven by the family parameter.
                    FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(modelCurveParam, ShowCenterlines);
                    refArray.Append(new Reference(modelCurve));
                }

                // Sweeps the profile along all segment references as a solid, with the profile
                // placed at the start of the first curve.
                Sweep mySweep = FM.GetFamilyDocument(true).FamilyCreate.NewSweep(true, refArray, profile, 0, ProfilePlaneLocation.Start);
                
                Parameter paramValue = mySweep.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(paramValue, SetMaterial);
                Parameter paramValue2 = mySweep.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);

                FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(paramValue2, ShowSweeps);

                FM.EndGrouping();
            }
        }

        protected virtual double[] Get2DWayDimensions(Way way)
        {
            double[] dimensions = new double[2];

            // Index 0 is the thickness and index 1 is the width, both converted to internal feet;
            // 0.28 m is about 0.919 ft.
            dimensions[0] = 0.28.ToInternalUnits(UnitTypeId.Meters);
            dimensions[1] = 4.5.ToInternalUnits(UnitTypeId.Feet);

            return dimensions;
        }

        protected SweepProfile GetWayProfile(Way way)
        {
            double[] dims = Get2DWayDimensions(way);

            // This local height shadows the extrusion height field.
            double height = dims[0];
            double width = dims[1];

            CurveArrArray rect = RectangleProfile(height, width);
            return FM.GetFamilyDocument(false).Application.Create.NewCurveLoopsProfile(rect);
        }

        protected CurveArrArray RectangleProfile(double height, double width)
        {
            CurveArrArray profile = new CurveArrArray();

            CurveArray curveArray = new CurveArray();
            // Corners run counter-clockwise from bottom left around the origin; width 4.5 and
            // height 0.919 give corners at ±2.25 and about ±0.459.
            XYZ p1 = new XYZ(-width / 2, -height / 2, 0);
            XYZ p2 = new XYZ(width / 2, -height / 2, 0);
            XYZ p3 = new XYZ(width / 2, height / 2, 0);
            XYZ p4 = new XYZ(-width / 2, height / 2, 0);
            Line l1 = Line.CreateBound(p1, p2);
            Line l2 = Line.CreateBound(p2, p3);
            Line l3 = Line.CreateBound(p3, p4);
            Line l4 = Line.CreateBound(p4, p1);
            curveArray.Append(l1);
            curveArray.Append(l2);
            curveArray.Append(l3);
            curveArray.Append(l4);

            profile.Append(curveArray);

            return profile;
        }

        /// <summary>
        /// Get a list of lists of XYZ coordinates defining the paths for the nodes in the way
        /// </summary>
        /// <param name="way"></param>
        protected IList<IList<XYZ>> GetPaths(Way way)
        {
            IList<XYZ> path = new List<XYZ>();

            foreach (long nodeId in way.nodeIds)
            {
                // Keeps the converter's Z and, unlike GetPoints2D, does not mark nodes created.
                XYZ pt = importData.siteConverter.PointFromLatLng(importData.nodes[nodeId].lat, importData.nodes[nodeId].lon);
                path.Add(pt);
            }
            
            // Clipping to the import bounds can split one way into several paths.
            IList<IList<XYZ>> paths = Geom.TrimPathsToBBox(importData.bounds, path);

            if (importData.isMergeToSurface)
            {
                IList<IList<XYZ>> newPaths = new List<IList<XYZ>>();

                foreach (IList<XYZ> currPath in paths)
                {
                    IList<XYZ> spacedPath = GetSpacedPath(currPath);

                    // Paths with fewer than two surface points cannot form a segment and are
                    // dropped.
                    if(spacedPath.Count > 1)
                        newPaths.Add(spacedPath);
                }
                paths = newPaths;
            }

            return paths;
        }

        protected IList<XYZ> GetSpacedPath(IList<XYZ> path)
        {
            // Resamples the path every 5 metres, converted to internal units, so the sweep can
            // follow the terrain.
            double dist = 5.0.ToInternalUnits(UnitTypeId.Meters);
            List<XYZ> pts = Geom.PointsSpaced(path, dist);
            XYZ lastPt = null;
            IList<XYZ> spacedPath = new List<XYZ>();

            foreach (XYZ pt in pts)
            {
                // Skips points closer than Revit's short-curve tolerance to the last kept point,
                // since a line that short cannot be created.
                if (lastPt != null && lastPt.DistanceTo(pt) <= importData.uiApp.Application.ShortCurveTolerance)
                    continue;

                XYZ ptOnTopo = FindPointOnTopo(pt);

                if (ptOnTopo != null)
                { 
                    spacedPath.Add(ptOnTopo);
                    // lastPt tracks the unprojected point; points with no surface hit are dropped
                    // without updating it.
                    lastPt = pt;
                }
            }
            
            return spacedPath;
        }

        /// <summary>
        /// Returns the lowest surface hit among the points when intersecting bottom to top,
        /// otherwise the highest; hits at 10, 12 and 11 give 10 or 12. It returns null if no point
        /// hits the surface.
        /// </summary>
        protected double? FindZValueOnTopo(IList<XYZ> wayPoints)
        {
            double? z = null;

            foreach (XYZ pt in wayPoints)
            {
                XYZ ptOnTopo = FindPointOnTopo(pt);

                if (ptOnTopo != null) 
                { 
                    if (!z.HasValue)
                       z = ptOnTopo.Z;
                
                    else if (TopoIntersectFromBottomToTop)
                    {
                        if (z > ptOnTopo.Z)
                            z = ptOnTopo.Z;
                    }
                    else
                    {
                        if (z < ptOnTopo.Z)
                            z = ptOnTopo.Z;
                    }
                }
            }

            return z;
        }

        #endregion Private Methods
    }

    public class DrawCombinableArgs : EventArgs
    {
        public Way Way { get; private set; }

        public DrawCombinableArgs(Way way) { Way = way; }
    }

    /// <summary>
    /// IsSolid selects a solid or void extrusion, and IsInnerOuter decides whether the way's
    /// elements join the returned batch array.
    /// </summary>
    public class WayCombinableInfo
    {
        public Way Way { get; private set; }
        public bool IsSolid { get; private set; }
        public bool IsInnerOuter { get; private set; }

        public WayCombinableInfo(Way way, bool isSolid, bool isInnerOuter)
        {
            Way = way;
            IsSolid = isSolid;
            IsInnerOuter = isInnerOuter;
        }
    }

    public class AppendGeometryArgs : DrawCombinableArgs
    {
        /// <summary>
        /// The same curve array that was used as the extrusion profile.
        /// </summary>
        public CurveArray OuterLoop { get; private set; }
        public IList<XYZ> Points { get; private set; }

        public AppendGeometryArgs(Way way, CurveArray outerLoop, IList<XYZ> points) : base(way)
        {
            OuterLoop = outerLoop;
            Points = points;
        }
    }
}
