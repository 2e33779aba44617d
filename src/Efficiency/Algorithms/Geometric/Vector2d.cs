using Autodesk.Revit.DB;
using System;

namespace WelraDex.Efalg5GeometrischeAlgo
{
    /// <summary>
    /// An immutable 2D vector (or point) in the plan, used for the roofs' geometry.
    /// </summary>
    public class Vector2d
    {
        private const double ANGLE_TOLERANCE = 1e-6;

        /// <summary>
        /// The X coordinate.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// The Y coordinate.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Creates a vector from its coordinates.
        /// </summary>
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Creates a vector from the X and Y of a point (its Z is dropped).
        /// </summary>
        public Vector2d(XYZ point) : this(point.X, point.Y)
        {
        }

        /// <summary>
        /// The length of the vector.
        /// </summary>
        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// The vector of length 1 in the same direction.
        /// </summary>
        public Vector2d Normalize()
        {
            return this / Length();
        }

        /// <summary>
        /// The vector pointing the opposite way.
        /// </summary>
        public Vector2d Reverse()
        {
            return new Vector2d(-X, -Y);
        }

        /// <summary>
        /// The vector turned by 90 degrees, of the same length: clockwise (X, Y) → (Y, -X) by default,
        /// counter-clockwise (X, Y) → (-Y, X) with <paramref name="clockwise"/> false.
        /// </summary>
        public Vector2d Perpendicular(bool clockwise = true)
        {
            return clockwise ? new Vector2d(Y, -X) : new Vector2d(-Y, X);
        }

        /// <summary>
        /// The distance between this point and another.
        /// </summary>
        public double Distance(Vector2d other)
        {
            return new Vector2d(X - other.X, Y - other.Y).Length();
        }

        /// <summary>
        /// How another vector's direction lies against this one's: the same way, the opposite way,
        /// at a right angle, or at any other angle (diagonal).
        /// </summary>
        public DirectionType AlignedDirection(Vector2d other)
        {
            Vector2d a = Normalize();
            Vector2d b = other.Normalize();
            double cos = a.X * b.X + a.Y * b.Y;
            double sin = a.X * b.Y - a.Y * b.X;

            if (Math.Abs(sin) < ANGLE_TOLERANCE)
                return cos > 0 ? DirectionType.Same : DirectionType.Opposite;
            if (Math.Abs(cos) < ANGLE_TOLERANCE)
                return DirectionType.Perpendicualr;
            return DirectionType.Diagonal;
        }

        /// <summary>
        /// The point in 3D at the given height.
        /// </summary>
        public XYZ XYZ(double z = 0)
        {
            return new XYZ(X, Y, z);
        }

        /// <summary>
        /// The sum of two vectors.
        /// </summary>
        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.X + b.X, a.Y + b.Y);
        }

        /// <summary>
        /// The vector divided by a number.
        /// </summary>
        public static Vector2d operator /(Vector2d v, double d)
        {
            return new Vector2d(v.X / d, v.Y / d);
        }
    }
}
