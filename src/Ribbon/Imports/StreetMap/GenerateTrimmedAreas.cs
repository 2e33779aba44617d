/*
 * Turns coastline ways into closed water outlines clipped to the import bounding box, returning
 * clockwise loops as faces and counter-clockwise loops as holes. Each way's nodes are projected,
 * clipped into paths and turned into line arrays held in a working list whose front entry is the
 * loop being built. GetCurvesFaces repeatedly takes that entry and does one of three things: it
 * classifies the loop once closed, walks it clockwise along the box edge to the next path start or
 * corner, or appends the path that begins where the loop ends. The polygon, startPoint and
 * endPoint fields carry this state between steps.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace WelraDex
{
    class GenerateTrimmedAreas
    {
        private int roundingDigits = 8; // number of digits after decimal place for rounding functions

        private double bbMinX, bbMinY, bbMaxX, bbMaxY;

        private ImportData importData;

        protected Dictionary<long, Node> nodes;

        /// <summary>
        /// Working queue of open or partly joined loops; index 0 is the loop being extended.
        /// </summary>
        private IList<CurveArray> coastlineCurves;
        /// <summary>
        /// Refreshed by InitCurrentCoast at the start of each pass and read by every resolver after
        /// it.
        /// </summary>
        private CurveArray polygon;
        private XYZ startPoint, endPoint;

        private IList<CurveArray> faces;
        private IList<CurveArray> holes;

        private List<Way> waysList;


        public GenerateTrimmedAreas(ImportData importData)
        {
            this.importData = importData;
            bbMinX = importData.minBounds.X;
            bbMinY = importData.minBounds.Y;
            bbMaxX = importData.maxBounds.X;
            bbMaxY = importData.maxBounds.Y;
            nodes = importData.nodes;
        }

        /// <summary>
        /// New lists are made on each call, so lists returned earlier are not changed later; faces
        /// come back as Key and holes as Value.
        /// </summary>
        public KeyValuePair<IList<CurveArray>, IList<CurveArray>> GetTrimmedCoast(List<Way> ways)
        {
            waysList = ways;
            faces = new List<CurveArray>();
            holes = new List<CurveArray>();

            coastlineCurves = TrimWaysCurves();

            GetCurvesFaces();
            EnsureBoundingWaterFace();

            return new KeyValuePair<IList<CurveArray>, IList<CurveArray>>(faces, holes);
        }

        /// <summary>
        /// When every closed loop came back counter-clockwise, the box outline is added as the
        /// single face so the holes still sit inside a face.
        /// </summary>
        protected void EnsureBoundingWaterFace()
        {
            if (faces.Count == 0 && holes.Count > 0)
            {
                faces.Add(BoundingBoxArray());
            }
        }

        /// <summary>
        /// Corners run SW, NW, NE, SE and back, the same clockwise order the edge walk follows.
        /// </summary>
        protected CurveArray BoundingBoxArray()
        {
            XYZ p0 = new XYZ(bbMinX, bbMinY, 0); // SW
            XYZ p1 = new XYZ(bbMinX, bbMaxY, 0); // NW
            XYZ p2 = new XYZ(bbMaxX, bbMaxY, 0); // NE
            XYZ p3 = new XYZ(bbMaxX, bbMinY, 0); // SE

            CurveArray result = new CurveArray();
            result.Append(Line.CreateBound(p0, p1));
            result.Append(Line.CreateBound(p1, p2));
            result.Append(Line.CreateBound(p2, p3));
            result.Append(Line.CreateBound(p3, p0));

            return result;
        }
        protected IList<CurveArray> TrimWaysCurves()
        {
            IList<CurveArray> result = new List<CurveArray>();

            foreach (Way way in waysList)
                TrimWayCurves(way, result);

            return result;
        }

        /// <summary>
        /// The optional list lets TrimWaysCurves gather all ways into one list, while a lone call
        /// gets a fresh one. Created() is called even when clipping leaves no path.
        /// </summary>
        protected IList<CurveArray> TrimWayCurves(Way way, IList<CurveArray> result = null)
        {
            if(result == null)
            {
                result = new List<CurveArray>();
            }
                
            IList<IList<XYZ>> trimmedPaths = Geom.TrimPathsToBBox(importData.bounds, WayPoints(way));
            foreach (IList<XYZ> path in trimmedPaths)
            {
                CurveArray trimmedWayCurves = new CurveArray();
                for (int i = 0; i < path.Count - 1; i++)
                    trimmedWayCurves = AddConnectionToArray(trimmedWayCurves, path[i], path[i + 1]);

                result.Add(trimmedWayCurves);
            }
            way.Created();
            return result;
        }

        /// <summary>
        /// Every node id must be present in nodes, or the dictionary indexer throws.
        /// </summary>
        protected IList<XYZ> WayPoints(Way way)
        {
            IList<XYZ> result = new List<XYZ>();
            foreach (long nodeId in way.nodeIds)
            {
                XYZ point = importData.siteConverter.PointFromLatLng(nodes[nodeId].lat, nodes[nodeId].lon);
                result.Add(point);
            }
            return result;
        }

        /// <summary>
        /// A closed loop leaves the queue for good. A loop with a box-edge or matched continuation
        /// goes back to the front. An open end with no match is dropped, because InitCurrentCoast
        /// already removed it.
        /// </summary>
        protected void GetCurvesFaces()
        {
            while (coastlineCurves.Count > 0)
            {
                InitCurrentCoast();

                if (ResolveClosedCoast())
                {
                    continue;
                }

                if (ResolveBoundingEdgeConnection())
                {
                    continue;
                }

                FindAndConnectCurve();
            }
        }

        /// <summary>
        /// Returning straight after Remove and Insert keeps the foreach from continuing over a list
        /// it just changed.
        /// </summary>
        protected bool FindAndConnectCurve()
        {
            foreach (CurveArray curveArr in coastlineCurves)
            {
                XYZ startP = curveArr.get_Item(0).GetEndPoint(0);

                if (startP.IsAlmostEqualTo(endPoint))
                {
                    foreach (Curve c in curveArr)
                    {
                        polygon.Append(c);
                    }
                    coastlineCurves.Remove(curveArr);
                    coastlineCurves.Insert(0, polygon);

                    return true;
                }
            }
            return false;
        }

        protected void InitCurrentCoast()
        {
            polygon = coastlineCurves[0];
            coastlineCurves.RemoveAt(0);
            startPoint = polygon[0].GetEndPoint(0);
            endPoint = polygon[polygon.Size - 1].GetEndPoint(1);
        }

        /// <summary>
        /// Loops whose ends meet are sorted by winding: clockwise into faces, otherwise into holes.
        /// </summary>
        protected bool ResolveClosedCoast()
        {
            if (startPoint.IsAlmostEqualTo(endPoint))
            {
                if (Geom.PointsCW(polygon))
                {
                    faces.Add(polygon);
                }
                else
                {
                    holes.Add(polygon);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// ConnectBoundingPoint always returns true, so an end on the box edge never falls through
        /// to FindAndConnectCurve.
        /// </summary>
        protected bool ResolveBoundingEdgeConnection()
        {
            KeyValuePair<XYZ, bool> onEdge = PointOnBBoxEdge(endPoint);
            if (onEdge.Key != null)
            {
                KeyValuePair<XYZ, CurveArray> found = FindConnectingBoundingEdgeCurve(onEdge);
                return ConnectBoundingPoint(found, onEdge);
            }
            return false;
        }

        /// <summary>
        /// There are three outcomes. If no start lies ahead on the edge, the loop is extended to
        /// the corner. If the loop's own start lies ahead, it closes. If another path's start lies
        /// ahead, a line bridges to that path, which is merged and dequeued. Example with box
        /// 0..10: the end is (4,0) and no start lies between x 4 and 0, so a line to (0,0) is
        /// added, and the next pass treats (0,0) as lying on the left edge.
        /// </summary>
        protected bool ConnectBoundingPoint(KeyValuePair<XYZ, CurveArray> found, KeyValuePair<XYZ, bool> onEdge)
        {
            if (found.Value == null)
            {
                polygon = AddConnectionToArray(polygon, endPoint, onEdge.Key);
            }
            else if (found.Value.Equals(polygon))
            {
                polygon = AddConnectionToArray(polygon, endPoint, startPoint);
            }
            else
            {
                polygon = AddConnectionToArray(polygon, endPoint, found.Key);
                foreach (Curve c in found.Value)
                {
                    polygon.Append(c);
                }
                coastlineCurves.Remove(found.Value);
            }

            coastlineCurves.Insert(0, polygon);
            return true;
        }

        /// <summary>
        /// Line.CreateBound throws ArgumentsInconsistentException for points closer than Revit's
        /// short-curve tolerance. In that case the last curve is replaced by a line from its start
        /// to point2, so the array still ends at point2. Callers must use the returned array, which
        /// may be new.
        /// </summary>
        protected CurveArray AddConnectionToArray(CurveArray contain, XYZ point1, XYZ point2)
        {
            try
            {
                contain.Append(Line.CreateBound(point1, point2));
            }
            catch (Autodesk.Revit.Exceptions.ArgumentsInconsistentException)
            {
                CurveArray traversed = new CurveArray();
                foreach (Curve curve in contain)
                {
                    if (contain.get_Item(contain.Size - 1) == curve)
                    {
                        XYZ curveStart = curve.GetEndPoint(0);
                        traversed.Append(Line.CreateBound(curveStart, point2));
                    }
                    else
                    {
                        traversed.Append(curve);
                    }
                }
                contain = traversed;
            }
            return contain;
        }

        /// <summary>
        /// Maps an edge point to the corner reached by walking clockwise, with true for vertical
        /// edges. Each range excludes the corner the edge starts from, so that corner falls to the
        /// next edge. With a 0..10 box, (4,0) gives (0,0) and false, while (0,0) gives (0,10) and
        /// true. A point off the edge gets a null key.
        /// </summary>
        private KeyValuePair<XYZ, bool> PointOnBBoxEdge(XYZ point)
        {
            KeyValuePair<XYZ, bool> result = new KeyValuePair<XYZ, bool>(null, false);

            if (DoubleEqual(point.Y, bbMinY) && DoubleGreater(point.X, bbMinX) && DoubleLessEqual(point.X, bbMaxX))
                result = new KeyValuePair<XYZ, bool>(new XYZ(bbMinX, bbMinY, 0), false);

            else if (DoubleEqual(point.X, bbMinX) && DoubleGreaterEqual(point.Y, bbMinY) && DoubleLess(point.Y, bbMaxY))
                result = new KeyValuePair<XYZ, bool>(new XYZ(bbMinX, bbMaxY, 0), true);

            else if (DoubleEqual(point.Y, bbMaxY) && DoubleGreaterEqual(point.X, bbMinX) && DoubleLess(point.X, bbMaxX))
                result = new KeyValuePair<XYZ, bool>(new XYZ(bbMaxX, bbMaxY, 0), false);

            else if (DoubleEqual(point.X, bbMaxX) && DoubleGreater(point.Y, bbMinY) && DoubleLessEqual(point.Y, bbMaxY))
                result = new KeyValuePair<XYZ, bool>(new XYZ(bbMaxX, bbMinY, 0), true);

            return result;
        }

        /// <summary>
        /// The current loop is put back at the front for the scan so its own start counts. The
        /// nearest start on the same edge between endPoint and the corner wins: with end (4,0),
        /// corner (0,0) and starts (1,0) and (2,0), (2,0) is chosen.
        /// </summary>
        protected KeyValuePair<XYZ, CurveArray> FindConnectingBoundingEdgeCurve(KeyValuePair<XYZ, bool> onEdge)
        {
            coastlineCurves.Insert(0, polygon);

            KeyValuePair<XYZ, CurveArray> result = new KeyValuePair<XYZ, CurveArray>(null, null);

            foreach (CurveArray curveArr in coastlineCurves)
            {
                XYZ startP = curveArr.get_Item(0).GetEndPoint(0);
                if (onEdge.Value)
                {
                    if (DoubleNotEqual(endPoint.X, startP.X))
                    {
                        continue;
                    }
                    // if between points && (first || closer to end than startpoints end
                    if (BetweenPoints(endPoint.Y, onEdge.Key.Y, startP.Y) &&
                        (result.Key == null || DoubleLess(startP.DistanceTo(endPoint), result.Key.DistanceTo(endPoint))))
                        result = new KeyValuePair<XYZ, CurveArray>(startP, curveArr);
                }
                else
                {
                    if (DoubleNotEqual(endPoint.Y, startP.Y))
                    {
                        continue;
                    }
                    if (BetweenPoints(endPoint.X, onEdge.Key.X, startP.X) &&
                        (result.Key == null || DoubleLess(startP.DistanceTo(endPoint), result.Key.DistanceTo(endPoint))))
                        result = new KeyValuePair<XYZ, CurveArray>(startP, curveArr);
                }
            }
            coastlineCurves.RemoveAt(0);
            return result;
        }

        /// <summary>
        /// Inclusive at both ends whichever bound is larger: (5, 2, 3) and (2, 5, 2) are both true.
        /// </summary>
        protected bool BetweenPoints(double bound1, double bound2, double point)
        {
            if (DoubleLess(bound1, bound2))
                return (DoubleLessEqual(bound1, point) && DoubleLessEqual(point, bound2));
            else
                return (DoubleLessEqual(bound2, point) && DoubleLessEqual(point, bound1));
        }

        /// <summary>
        /// Both values are rounded to roundingDigits places first, so 1.000000001 and 1.0 both
        /// become 1.00000000 and compare equal.
        /// </summary>
        private bool DoubleEqual(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) == Math.Round(v2, roundingDigits);
        }

        private bool DoubleNotEqual(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) != Math.Round(v2, roundingDigits);
        }

        private bool DoubleLess(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) < Math.Round(v2, roundingDigits);
        }

        private bool DoubleGreater(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) > Math.Round(v2, roundingDigits);
        }

        private bool DoubleLessEqual(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) <= Math.Round(v2, roundingDigits);
        }

        private bool DoubleGreaterEqual(double v1, double v2)
        {
            return Math.Round(v1, roundingDigits) >= Math.Round(v2, roundingDigits);
        }
    }
}
