using System.Collections.Generic;
using System.Linq;
using WelraDex.Efalg5GeometrischeAlgo;

namespace WelraDex
{
    /// <summary>
    /// Enclosing rectangles of a set of points in the plan, for the roofs.
    /// The corners of a rectangle run counter-clockwise; relative to its direction d (forward) they are
    /// Points[0] front-left, Points[1] back-left, Points[2] back-right, Points[3] front-right,
    /// so Points[0] - Points[1] points along d and Points[1] - Points[2] to the left of d.
    /// </summary>
    public static class MinimalBoundingBox
    {
        /// <summary>
        /// The enclosing rectangle of least area (convex hull, then the direction of each hull edge).
        /// </summary>
        /// <param name="points">The points to enclose</param>
        public static Polygon2d Calculate(Vector2d[] points)
        {
            List<Vector2d> hull = ConvexHull(points);

            Vector2d bestDirection = new Vector2d(1, 0);
            double bestArea = double.MaxValue;
            for (int i = 0; i < hull.Count; i++)
            {
                Vector2d next = hull[(i + 1) % hull.Count];
                Vector2d edge = new Vector2d(next.X - hull[i].X, next.Y - hull[i].Y);
                if (edge.Length() == 0) continue;

                Polygon2d box = Calculate(hull.ToArray(), edge);
                double area = box.Points[0].Distance(box.Points[1]) * box.Points[1].Distance(box.Points[2]);
                if (area < bestArea)
                {
                    bestArea = area;
                    bestDirection = edge;
                }
            }

            return Calculate(points, bestDirection);
        }

        /// <summary>
        /// The enclosing rectangle whose sides run along and across the given direction.
        /// </summary>
        /// <param name="points">The points to enclose</param>
        /// <param name="direction">The direction of the rectangle: Points[0] - Points[1] points along it</param>
        public static Polygon2d Calculate(Vector2d[] points, Vector2d direction)
        {
            Vector2d forward = direction.Normalize();
            Vector2d left = forward.Perpendicular(false);

            double minForward = points.Min(p => p.X * forward.X + p.Y * forward.Y);
            double maxForward = points.Max(p => p.X * forward.X + p.Y * forward.Y);
            double minLeft = points.Min(p => p.X * left.X + p.Y * left.Y);
            double maxLeft = points.Max(p => p.X * left.X + p.Y * left.Y);

            return new Polygon2d(new Vector2d[]
            {
                Corner(forward, left, maxForward, maxLeft),
                Corner(forward, left, minForward, maxLeft),
                Corner(forward, left, minForward, minLeft),
                Corner(forward, left, maxForward, minLeft)
            });
        }

        private static Vector2d Corner(Vector2d forward, Vector2d left, double alongForward, double alongLeft)
        {
            return new Vector2d(forward.X * alongForward + left.X * alongLeft, forward.Y * alongForward + left.Y * alongLeft);
        }

        /// <summary>
        /// Convex hull (Andrew's monotone chain), counter-clockwise, without collinear or repeated points.
        /// </summary>
        private static List<Vector2d> ConvexHull(Vector2d[] points)
        {
            Vector2d[] sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToArray();
            var hull = new List<Vector2d>();

            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Vector2d p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted = sorted.Reverse().ToArray();
            }

            return hull;
        }

        private static double Cross(Vector2d o, Vector2d a, Vector2d b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
