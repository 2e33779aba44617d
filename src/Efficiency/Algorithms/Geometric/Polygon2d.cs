namespace WelraDex.Efalg5GeometrischeAlgo
{
    /// <summary>
    /// A polygon in the plan given by its corners in order around it (here: the rectangles of MinimalBoundingBox).
    /// </summary>
    public class Polygon2d
    {
        /// <summary>
        /// The corners, in order around the polygon.
        /// </summary>
        public Vector2d[] Points { get; }

        /// <summary>
        /// Creates the polygon from its corners in order.
        /// </summary>
        public Polygon2d(Vector2d[] points)
        {
            Points = points;
        }

        /// <summary>
        /// The length of the rectangle's diagonal: the distance from the first corner to the third.
        /// </summary>
        public double DiagonalLength()
        {
            return Points[0].Distance(Points[2]);
        }
    }
}
