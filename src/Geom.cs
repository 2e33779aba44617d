/*
 * Planar point and polygon helpers that use only X and Y: a winding-angle point-in-polygon test,
 * area and orientation from the trapezoid sum, point spacing and offsets along paths, and clipping
 * of paths and areas against a boundary loop. PolygonContains underlies the filters and both
 * trimming methods. The trimmers mark which points fall outside and cut each inside run at the
 * crossing that FindIntersectPoint finds against the boundary lines built by ToLines.
 * TrimAreaToBBox also records, for each crossing, the bound edge and the corner toward the
 * polygon's interior (BoundEdge), then walks the boundary to join the pieces into closed loops.
 * All methods are static and share no state.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace WelraDex
{
    public static class Geom
    {
        /// <summary>
        /// Returns the signed angle at b_pt that turns from the direction toward a_pt to the
        /// direction toward c_pt. It passes the XY cross product (dp2) and dot product (dp1) to
        /// Atan2 and ignores Z. When the cross product is zero it returns 0, both when a_pt and
        /// c_pt lie on the same side of b_pt and when they lie on opposite sides.
        /// </summary>
        private static double GetAngle(XYZ a_pt, XYZ b_pt, XYZ c_pt)
        {
            var dp1 = (a_pt.X - b_pt.X) * (c_pt.X - b_pt.X) +
                      (a_pt.Y - b_pt.Y) * (c_pt.Y - b_pt.Y);
            var dp2 = (a_pt.X - b_pt.X) * (c_pt.Y - b_pt.Y) -
                      (a_pt.Y - b_pt.Y) * (c_pt.X - b_pt.X);
            // Rounding both products to eight decimals through a string lets near-collinear
            // triples reach the zero test below.
            dp1 = System.Convert.ToDouble(dp1.ToString("0.00000000"));
            dp2 = System.Convert.ToDouble(dp2.ToString("0.00000000"));
            if (dp2 == 0 || System.Math.Abs(dp2) < 0.0000000001)
                return 0; //if the two vectors are parallel
            else
                return System.Math.Atan2(dp2, dp1);
        }

        /// <summary>
        /// Winding test that sums the angles each edge subtends at point, including the closing
        /// edge from the last vertex to the first. Inside, the sum is about ±2π; outside, it
        /// cancels to about 0. Any magnitude above 1 radian therefore counts as inside, whichever
        /// way the vertices run. Example: the centre of a square gives four angles of π/2,
        /// totalling 6.28. An empty list makes Last() throw.
        /// </summary>
        public static bool PolygonContains(IList<XYZ> polygon, XYZ point)
        {
            var angle = GetAngle(polygon.Last(), point, polygon.First());
            for (int i = 0; i < polygon.Count - 1; i++)
            {
                angle += GetAngle(polygon[i], point, polygon[i + 1]);
            }
            return System.Math.Abs(angle) > 1;
        }

        /// <summary>
        /// Converts both inputs with ToXYZ so the same angle test applies.
        /// </summary>
        public static bool PolygonContains(IList<UV> polygon, UV point)
        {
            var polygon_pts = polygon.Select(p => p.ToXYZ()).ToList();
            return PolygonContains(polygon_pts, point.ToXYZ());
        }

        /// <summary>
        /// Moves each point by a vector built from two GF.RandomDouble(-1, 1) values in X and Y,
        /// normalized and scaled, so every offset has length exactly maxLength in the XY plane and
        /// Z is kept. The output keeps one point per input, in order.
        /// </summary>
        public static List<XYZ> RandomizeGridPts(double maxLength, List<XYZ> pts)
        {
            List<XYZ> new_pts = new List<XYZ>();
            foreach (var pt in pts)
            {
                var r3d = new XYZ(GF.RandomDouble(-1, 1), GF.RandomDouble(-1, 1), 0)
                    .Normalize().Multiply(maxLength);
                new_pts.Add(pt.Add((r3d)));
            }
            return new_pts;
        }

        /// <summary>
        /// Densifies a polyline so that no gap exceeds spacing: a segment of length D gets N =
        /// ceil(D / spacing) equal steps of d = D / N. Example: D = 10 and spacing = 3 give N = 4
        /// and d = 2.5, and the segment contributes points at 0, 2.5, 5 and 7.5. Its end is added
        /// as the next segment's start or, after the last segment, by the final Add.
        /// </summary>
        public static List<XYZ> PointsSpaced(IList<XYZ> curve, double spacing)
        {
            // A zero or near-zero spacing returns a copy of the input, so N never divides by zero.
            if (spacing == 0 || System.Math.Abs(spacing) < 1e-08)
                return curve.ToList();

            List<XYZ> new_pts = new List<XYZ>();
            XYZ last_pt = null;
            for (int i = 0; i < curve.Count - 1; i++)
            {
                var p0 = curve[i];
                last_pt = curve[i + 1];
                var D = p0.DistanceTo(last_pt);
                var N = (int)System.Math.Ceiling(D / spacing);
                var d = D / N;
                new_pts.Add(p0);
                var p = p0;
                // The 1.5 * d margin stops the stepping one step short of the segment end, which
                // is added separately. In the example the loop runs while the distance is below
                // 6.25, so it stops after adding 7.5.
                while (p0.DistanceTo(p) < D - 1.5 * d)
                {
                    // Each stepped point comes from PointCalc, so it takes last_pt's Z.
                    p = PointCalc(p, last_pt, d);
                    new_pts.Add(p);
                }
            }
            new_pts.Add(last_pt);
            return new_pts;
        }

        /// <summary>
        /// Steps distance along the XY direction from start toward end, using the Atan2 angle with
        /// Cos and Sin. The result takes end's Z rather than an interpolated one, and a distance
        /// longer than the span goes past end.
        /// </summary>
        public static XYZ PointCalc(XYZ start, XYZ end, double distance)
        {
            var start_X = start.X;
            var start_Y = start.Y;
            var end_X = end.X;
            var end_Y = end.Y;
            var startEndDistanceAngle = System.Math.Atan2(end_Y - start_Y, end_X - start_X);
            var x = start_X + distance * System.Math.Cos(startEndDistanceAngle);
            var y = start_Y + distance * System.Math.Sin(startEndDistanceAngle);
            return new XYZ(x, y, end.Z);
        }

        /// <summary>
        /// Filters pts against poly by X and Y only and keeps input order; with keepInside false it
        /// returns the outside points instead.
        /// </summary>
        public static List<XYZ> RemovePtsOutsidePoly(List<XYZ> pts, List<XYZ> poly, bool keepInside = true)
        {
            List<XYZ> polyInside = new List<XYZ>();
            List<UV> polygon_uv = new List<UV>();

            foreach (var p in poly)
            {
                polygon_uv.Add(new UV(p.X, p.Y));
            }
            foreach (var p in pts)
            {
                if (Geom.PolygonContains(polygon_uv, new UV(p.X, p.Y)) == keepInside)
                    polyInside.Add(p);
            }
            return polyInside;
        }

        /// <summary>
        /// Area by the trapezoid form of the shoelace sum, Σ (x[i+1] − x[i])·(y[i+1] + y[i]), made
        /// positive and halved, with Z dropped. Example: the square (0,0),(1,0),(1,1),(0,1) gives
        /// terms 0, 0, −2 and 0, so the area is |−2| / 2 = 1.
        /// </summary>
        public static double CalculatePolygonArea(IList<XYZ> polygon)
        {
            var polygon2D = polygon.Select(pt => new XYZ(pt.X, pt.Y, 0)).ToList();
            // Appending the first point lets the last term use the closing edge, and Take(Count −
            // 1) keeps i + 1 in range. An empty input throws here.
            polygon2D.Add(polygon2D[0]); //Close the polygon

            return System.Math.Abs(polygon2D.Take(polygon2D.Count - 1).Select((pt, i) =>
                        (polygon2D[i + 1].X - pt.X) * (polygon2D[i + 1].Y + pt.Y)).Sum()) / 2.0;
        }

        /// <summary>
        /// Uses only each curve's start point, so arcs count as straight chords and the curves must
        /// run head to tail for the order to hold.
        /// </summary>
        public static bool PointsCW(CurveArray poly)
        {
            var pts = new List<XYZ>();
            foreach (Curve curve in poly)
            {
                XYZ pt = curve.GetEndPoint(0);
                pts.Add(pt);
            }
            return PointsCW(pts);
        }

        /// <summary>
        /// Computes the same sum as CalculatePolygonArea, signed and not halved, with the modulo
        /// supplying the closing edge. With Y pointing up, a clockwise loop gives a positive sum;
        /// the counterclockwise square above gives −2 and returns false. A degenerate loop with a
        /// zero sum counts as clockwise.
        /// </summary>
        public static bool PointsCW(List<XYZ> poly)
        {
            double area = 0;
            for (int i = 0; i < poly.Count; i++)
            {
                var p_i = poly[i];
                var p_i1 = poly[(i + 1) % poly.Count];
                area += (p_i1.X - p_i.X) * (p_i1.Y + p_i.Y);
            }
            return area >= 0;

        }
        /// <summary>
        /// Clips an open path to the bounds loop in XY and returns the inside pieces. Each inside
        /// run becomes one piece, with a boundary crossing added in front when the run is entered
        /// from outside and at its end when it is left. Example: inside, inside, outside, inside
        /// yields [p0, p1, x] and [y, p3], where x and y are the crossings. A segment whose two
        /// ends are both outside adds nothing.
        /// </summary>
        public static IList<IList<XYZ>> TrimPathsToBBox(IList<XYZ> bounds, IList<XYZ> points)
        {
            var bPts = bounds.Select(x => x.ToUV()).ToList();
            // index holds the positions of the points outside the bounds.
            IList<int> index = new List<int>();

            for (int i = 0; i < points.Count; i++)
            {
                var p_uv = points[i].ToUV();
                if (Geom.PolygonContains(bPts, p_uv))
                {
                    continue;
                }
                index.Add(i);
            }

            IList<Line> curves = ToLines(bounds, true);
            // edgeLine is true while the walk is outside; lastPoint is the most recent inside
            // point.
            bool edgeLine = false;
            XYZ lastPoint = null;
            var holder = new List<XYZ>();
            IList<IList<XYZ>> results = new List<IList<XYZ>>();
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                if (!index.Contains(i))
                {
                    if (edgeLine)
                    {
                        var a = points[i - 1];
                        var l = Line.CreateBound(a, p);
                        var intPt = FindIntersectPoint(curves, l);
                        holder.Add(intPt);
                    }
                    holder.Add(p);
                    lastPoint = p;
                    edgeLine = false;
                }
                else
                {
                    if (!edgeLine)
                    {
                        // A path that starts outside has no inside point yet, so nothing closes
                        // until the first entry, whose crossing the inside branch adds.
                        if (lastPoint != null)
                        {
                            var l = Line.CreateBound(p, lastPoint);
                            var intPt = FindIntersectPoint(curves, l);
                            holder.Add(intPt);
                            results.Add(holder);
                            holder = new List<XYZ>();
                        }
                    }
                    edgeLine = true;
                }
            }
            // The last run is kept without a closing crossing when the path ends inside.
            if (holder.Count != 0)
                results.Add(holder);
            return results;
        }
        /// <summary>
        /// Clips a closed polygon to the bounds in XY and returns closed loops. The polygon is
        /// first cut into pieces that run from an entry crossing to an exit crossing, as in
        /// TrimPathsToBBox but wrapping from the last point to the first. Each crossing is stored
        /// in edgeAll together with its bound edge and walking corner from BoundEdge. Each open
        /// piece is then continued along the boundary until it meets its own start, absorbing any
        /// pieces whose start crossings it reaches. A polygon with no point outside is returned
        /// whole.
        /// </summary>
        public static IList<IList<XYZ>> TrimAreaToBBox(IList<XYZ> bounds, IList<XYZ> points)
        {
            IList<IList<XYZ>> results = new List<IList<XYZ>>();
            var b = bounds.Select(x => new XYZ(x.X, x.Y, 0)).ToList();
            var bPts = b.Select(x => x.ToUV()).ToList();
            IList<int> index = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                var p_uv = points[i].ToUV();
                if (Geom.PolygonContains(bPts, p_uv))
                {
                    continue;
                }
                index.Add(i);
            }
            if (index.Count == 0)
            {
                results.Add(points);
                return results;

            }
            IList<Line> curves = ToLines(b, false);
            // Seeding edgeLine from the last point treats the polygon as closed, so an inside
            // first point after an outside last point takes its crossing from the wrap-around
            // segment.
            bool edgeLine = index.Contains(points.Count - 1);
            // Maps each crossing point to ((edge start corner, edge end corner), corner to walk
            // toward along that edge).
            var edgeAll = new Dictionary<XYZ, KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>>();
            XYZ lastPoint = null;
            var holder = new List<XYZ>();
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                if (!index.Contains(i))
                {
                    if (edgeLine)
                    {
                        XYZ a = i == 0 ? points[points.Count - 1] : points[i - 1];
                        var l = Line.CreateBound(new XYZ(a.X, a.Y, 0), new XYZ(p.X, p.Y, 0));
                        XYZ intPt = FindIntersectPoint(curves, l);
                        holder.Add(intPt);
                        edgeAll.Add(intPt, BoundEdge(b, intPt, points));
                    }
                    holder.Add(p);
                    lastPoint = p;
                    edgeLine = false;
                }
                else
                {
                    if (!edgeLine)
                    {
                        if (lastPoint == null)
                        {
                            // This runs only for an outside first point when the last point is
                            // inside, so the crossing lies on the closing segment.
                            lastPoint = points.Last();
                        }
                        var l = Line.CreateBound(new XYZ(p.X, p.Y, 0), new XYZ(lastPoint.X, lastPoint.Y, 0));
                        XYZ intPt = FindIntersectPoint(curves, l);
                        holder.Add(intPt);
                        edgeAll.Add(intPt, BoundEdge(b, intPt, points));
                        results.Add(holder);
                        holder = new List<XYZ>();
                    }
                    edgeLine = true;
                }

            }
            // an open area that starts outside and ends inside: the crossing back to its start ends the last piece
            if (index.Contains(0) && !index.Contains(points.Count - 1))
            {
                holder.AddRange(results[0]);
                results.RemoveAt(0);
            }
            if (holder.Count != 0)
                results.Add(holder);

            // results[0] is extended in place and removed only once closed. Each pass therefore
            // finishes it, walks it one corner further, or joins another piece onto it.
            IList<IList<XYZ>> FinalResult = new List<IList<XYZ>>();
            while (results.Count > 0)
            {
                var result = results[0];
                var first = result.First();
                var last = result.Last();
                if (first.IsAlmostEqualTo(last))
                {
                    results.RemoveAt(0);
                    FinalResult.Add(result);
                    continue;
                }

                // The end crossing is consumed so it cannot be matched again.
                var edge = edgeAll[last];
                edgeAll.Remove(last);
                var connecting = new List<KeyValuePair<XYZ, KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>>>();

                // Candidates are other crossings on the same bound edge that walk toward a
                // different corner and lie between the end point and the walking corner, within 1
                // mm.
                foreach (var b1 in edgeAll.Keys)
                {
                    var edge1 = edgeAll[b1];
                    if (IsSameEdge(edge1.Key, edge.Key) &&
                                !edge1.Value.IsAlmostEqualTo(edge.Value)
                                && IsOnEdge(last, edge.Value, b1))
                    {
                        connecting.Add(new KeyValuePair<XYZ, KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>>(b1, edge1));
                        continue;
                    }
                }
                // With no crossing ahead on this edge, the walk reaches the corner. The corner is
                // appended and stored as a new crossing on the other bound edge meeting there,
                // aimed at that edge's far corner, and the next pass continues from it.
                if (connecting.Count == 0)
                {
                    result.Add(edge.Value);
                    var boundIndx = b.IndexOf(edge.Value);
                    // Here the edge starts at the reached corner, so its other end shows which
                    // neighbour the walk came from. New edges are keyed (earlier corner, later
                    // corner) as BoundEdge builds them, because IsSameEdge compares in order.
                    if (edge.Key.Key.Equals(edge.Value))
                    {
                        int l_indx = boundIndx == (b.Count - 1) ? 0 : (boundIndx + 1);
                        int r_indx = boundIndx == 0 ? b.Count - 1 : (boundIndx - 1);
                        if (edge.Key.Value.Equals(b[l_indx]))
                        {
                            var newEdge = new KeyValuePair<XYZ, XYZ>(b[r_indx], (edge.Value));
                            edgeAll.Add(edge.Value, new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(newEdge, newEdge.Key));
                        }
                        else
                        {
                            var newEdge = new KeyValuePair<XYZ, XYZ>((edge.Value), b[l_indx]);
                            edgeAll.Add(edge.Value, new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(newEdge, newEdge.Value));
                        }
                    }
                    else
                    {
                        // Example with corners b0..b3: ending on (b1, b2) toward b2, the key start
                        // b1 is not b3, so the walk goes on along (b2, b3) toward b3.
                        int l_indx = boundIndx == (b.Count - 1) ? 0 : (boundIndx + 1);
                        int r_indx = boundIndx == 0 ? b.Count - 1 : (boundIndx - 1);
                        if (edge.Key.Key.Equals(b[l_indx]))
                        {
                            var newEdge = new KeyValuePair<XYZ, XYZ>(b[r_indx], (edge.Value));
                            edgeAll.Add(edge.Value, new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(newEdge, newEdge.Key));
                        }
                        else
                        {
                            var newEdge = new KeyValuePair<XYZ, XYZ>(edge.Value, b[l_indx]);
                            edgeAll.Add(edge.Value, new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(newEdge, newEdge.Value));
                        }
                    }
                    continue;
                }

                // Among several candidates, the one nearest the end point is taken, which is the
                // first crossing met along the walk.
                var nearest = connecting[0];
                foreach (var con in connecting)
                {
                    if (con.Equals(nearest))
                        continue;
                    if (nearest.Key.DistanceTo(last) > con.Key.DistanceTo(last))
                        nearest = con;
                }

                edgeAll.Remove(nearest.Key);
                // Reaching the piece's own start closes it; appending first lets the next pass
                // move it to FinalResult.
                if (nearest.Key.IsAlmostEqualTo(first))
                {
                    result.Add(first);
                    continue;
                }
                // Otherwise the piece starting at that crossing is appended and removed from
                // results, and the walk continues from its end.
                var toMerge = results.First(p => p[0].IsAlmostEqualTo(nearest.Key));
                foreach (var t in toMerge)
                {
                    result.Add(t);
                }
                results.Remove(toMerge);
            }

            return FinalResult;
        }
        /// <summary>
        /// The comparison is order-sensitive: both edges must list the same corners in the same
        /// order, within IsAlmostEqualTo tolerance.
        /// </summary>
        private static bool IsSameEdge(KeyValuePair<XYZ, XYZ> edge, KeyValuePair<XYZ, XYZ> other)
        {
            return edge.Key.IsAlmostEqualTo(other.Key) && edge.Value.IsAlmostEqualTo(other.Value);
        }

        /// <summary>
        /// Tests collinearity by the triangle inequality: the point lies on the segment when its
        /// two partial distances add up to the whole within 1 mm in internal units. Example: start
        /// (0,0), end (10,0) and point (4,0) give 4 + 6 − 10 = 0.
        /// </summary>
        private static bool IsOnEdge(XYZ start, XYZ end, XYZ point)
        {
            double a = start.DistanceTo(point);
            double b = point.DistanceTo(end);
            double c = start.DistanceTo(end);
            return System.Math.Abs((a + b) - c) < WelraDexExtensions.ToInternalUnits(1d, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// Finds the bound edge carrying a crossing and the end of that edge toward which the
        /// polygon's interior lies, probing with IsTowards. At a corner both adjacent edges are
        /// tried. Elsewhere the edge is found through a corner that shares the crossing's X or Y
        /// exactly, which relies on axis-aligned bound edges. Edges come back as (earlier, later)
        /// corner in cyclic bounds order, and when nothing matches the first edge is returned with
        /// bounds[0].
        /// </summary>
        private static KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ> BoundEdge(IList<XYZ> bounds, XYZ intPoint, IList<XYZ> polygon)
        {
            var polygon_uv = polygon.Select(x => x.ToUV()).ToList();
            int i = bounds.Count - 1;
            int atCorner = PointAtCorner(bounds, intPoint);
            if (atCorner >= 0)
            {
                var left = atCorner == 0 ? bounds[i] : bounds[atCorner - 1];
                var right = atCorner == bounds.Count - 1 ? bounds[0] : bounds[atCorner + 1];
                if (IsTowards(left, intPoint, polygon_uv))
                {
                    return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(
                        new KeyValuePair<XYZ, XYZ>(left, bounds[atCorner]), left);
                }
                else if (IsTowards(right, intPoint, polygon_uv))
                {
                    return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(
                        new KeyValuePair<XYZ, XYZ>(bounds[atCorner], right), right);
                }

            }
            else
            {
                for (int j = 0; j <= i; j++)
                {
                    var p = j == 0 ? bounds[i] : bounds[j - 1];
                    var P = bounds[j];
                    var n = j == i ? bounds[0] : bounds[j + 1];
                    // When the crossing shares X with corner P, the edge is p–P if P's predecessor
                    // shares that X too, and P–n otherwise.
                    if (P.X == intPoint.X)
                    {
                        if (p.X == P.X)
                        {
                            if (IsTowards(p, intPoint, polygon_uv))
                            {
                                var pos = new KeyValuePair<XYZ, XYZ>(p, P);
                                return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(pos, pos.Key);
                            }
                            var neg = new KeyValuePair<XYZ, XYZ>(p, P);
                            return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(neg, neg.Value);
                        }
                        else
                        {
                            if (IsTowards(n, intPoint, polygon_uv))
                            {
                                var pos = new KeyValuePair<XYZ, XYZ>(P, n);
                                return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(pos, pos.Value);
                            }
                            var neg = new KeyValuePair<XYZ, XYZ>(P, n);
                            return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(neg, neg.Key);
                        }
                    }
                    if (P.Y == intPoint.Y)
                    {
                        if (p.Y == P.Y)
                        {
                            if (IsTowards(p, intPoint, polygon_uv))
                            {
                                var pos = new KeyValuePair<XYZ, XYZ>(p, P);
                                return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(pos, pos.Key);
                            }
                            var neg = new KeyValuePair<XYZ, XYZ>(p, P);
                            return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(neg, neg.Value);
                        }
                        else
                        {
                            if (IsTowards(n, intPoint, polygon_uv))
                            {
                                var pos = new KeyValuePair<XYZ, XYZ>(P, n);
                                return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(pos, pos.Value);
                            }
                            var neg = new KeyValuePair<XYZ, XYZ>(P, n);
                            return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(neg, neg.Key);
                        }
                    }

                }
            }
            return new KeyValuePair<KeyValuePair<XYZ, XYZ>, XYZ>(
                        new KeyValuePair<XYZ, XYZ>(bounds[0], bounds[1]), bounds[0]);
        }

        /// <summary>
        /// Probes a point 0.01 internal units from point toward corner, along Y when they share X
        /// and along X otherwise. Its containment in the polygon shows which way along the bound
        /// edge the interior lies.
        /// </summary>
        private static bool IsTowards(XYZ corner, XYZ point, List<UV> uv_polygon)
        {
            var dist = 0.01;
            if (corner.X - point.X == 0)
            {
                if (corner.Y < point.Y)
                    return PolygonContains(uv_polygon, new XYZ(point.X, (point.Y - dist), 0).ToUV());

                return PolygonContains(uv_polygon, new XYZ(point.X, (point.Y + dist), 0).ToUV());
            }
            if (corner.X < point.X)
                return PolygonContains(uv_polygon, new XYZ((point.X - dist), point.Y, 0).ToUV());

            return PolygonContains(uv_polygon, new XYZ((point.X + dist), point.Y, 0).ToUV());
        }

        /// <summary>
        /// Returns the index of the first bound corner within IsAlmostEqualTo tolerance of
        /// intPoint, or −1 when there is none.
        /// </summary>
        private static int PointAtCorner(IList<XYZ> bounds, XYZ intPoint)
        {
            foreach (var b in bounds)
            {
                if (intPoint.IsAlmostEqualTo(b))
                {
                    return bounds.IndexOf(b);
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds a closed loop of lines in which the last joins the final point back to the first;
        /// force2d flattens them to Z = 0.
        /// </summary>
        private static IList<Line> ToLines(IList<XYZ> points, bool force2d = false)
        {
            IList<Line> lines = new List<Line>();
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                var n = i == points.Count - 1 ? points[0] : points[i + 1];
                lines.Add(Line.CreateBound(new XYZ(p.X, p.Y, force2d ? 0 : p.Z),
                    new XYZ(n.X, n.Y, force2d ? 0 : n.Z)));
            }
            return lines;
        }

        /// <summary>
        /// Returns the first intersection point of the first bound line, in list order, whose
        /// Intersect result is Overlap, or null when none is. If the segment crosses two bound
        /// lines, the earlier line in the list decides, not the nearer crossing.
        /// </summary>
        private static XYZ FindIntersectPoint(IList<Line> bounds, Line line)
        {
            foreach (var c in bounds)
            {
                var result = c.Intersect(line, out var results);
                if (result == SetComparisonResult.Overlap)
                {
                    return results[0].XYZPoint;
                }
            }
            return null;
        }
    }
}
