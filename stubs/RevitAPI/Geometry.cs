// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// points, vectors, curves and planes, with real geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector in 3D (decimal feet). Like Revit's, compared by reference: use IsAlmostEqualTo.</summary>
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ source) => Subtract(source).GetLength();

        /// <summary>The unit vector of this direction; the zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? Zero : Divide(length);
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;
        }

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);
        public static XYZ operator -(XYZ left, XYZ right) => left.Subtract(right);
        public static XYZ operator -(XYZ source) => source.Negate();
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator *(double value, XYZ right) => right.Multiply(value);
        public static XYZ operator /(XYZ left, double value) => left.Divide(value);

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
        }
    }

    /// <summary>A point in 2D parameter space.</summary>
    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    /// <summary>The base of geometry objects.</summary>
    public abstract class GeometryObject
    {
    }

    /// <summary>How two curves or sets compare.</summary>
    public enum SetComparisonResult
    {
        LeftEmpty = 1,
        RightEmpty = 2,
        BothEmpty = 3,
        Disjoint = 4,
        Overlap = 8,
        Subset = 16,
        Superset = 32,
        Equal = 64
    }

    /// <summary>A bounded curve.</summary>
    public abstract class Curve : GeometryObject
    {
        public abstract double Length { get; }
        public abstract XYZ GetEndPoint(int index);
        public abstract Curve CreateReversed();

        /// <summary>Simplified: the stand-in intersects lines with lines only.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            if (this is Line line && curve is Line other)
                return line.IntersectLine(other, out resultArray);
            throw new NotSupportedException("The stand-in intersects lines with lines only.");
        }
    }

    /// <summary>A bounded straight segment.</summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>Throws ArgumentsInconsistentException, as Revit does, for points closer than Application.ShortCurveTolerance.</summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < ApplicationServices.Application.ShortCurveToleranceValue)
                throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return new Line(endpoint1, endpoint2);
        }

        public XYZ Direction => end.Subtract(start).Normalize();
        public XYZ Origin => start;
        public override double Length => start.DistanceTo(end);
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public override Curve CreateReversed() => new Line(end, start);

        internal SetComparisonResult IntersectLine(Line other, out IntersectionResultArray results)
        {
            results = null;
            XYZ p = start, r = end - start, q = other.start, s = other.end - other.start;
            double lenR = r.GetLength(), lenS = s.GetLength();
            double tol = 1e-9 * (1 + Math.Max(lenR, lenS));
            XYZ cross = r.CrossProduct(s);

            if (cross.GetLength() <= 1e-12 * lenR * lenS)
            {
                // parallel: disjoint unless collinear
                XYZ qp = q - p;
                if (qp.CrossProduct(r).GetLength() / lenR > tol)
                    return SetComparisonResult.Disjoint;
                XYZ dir = r / lenR;
                double a0 = 0, a1 = lenR;
                double b0 = qp.DotProduct(dir), b1 = (other.end - p).DotProduct(dir);
                if (b0 > b1) { double t = b0; b0 = b1; b1 = t; }
                double lo = Math.Max(a0, b0), hi = Math.Min(a1, b1);
                if (lo > hi + tol)
                    return SetComparisonResult.Disjoint;
                bool thisInOther = b0 <= a0 + tol && b1 >= a1 - tol;
                bool otherInThis = a0 <= b0 + tol && a1 >= b1 - tol;
                if (thisInOther && otherInThis) return SetComparisonResult.Equal;
                if (thisInOther) return SetComparisonResult.Subset;
                if (otherInThis) return SetComparisonResult.Superset;
                results = new IntersectionResultArray();
                results.Append(new IntersectionResult(p + dir * lo));
                if (hi - lo > tol) results.Append(new IntersectionResult(p + dir * hi));
                return SetComparisonResult.Overlap;
            }

            // closest points of the two supporting lines
            double rr = r.DotProduct(r), ss = s.DotProduct(s), rs = r.DotProduct(s);
            XYZ w = p - q;
            double denom = rr * ss - rs * rs;
            double tr = (rs * s.DotProduct(w) - ss * r.DotProduct(w)) / denom;
            double ts = (rr * s.DotProduct(w) - rs * r.DotProduct(w)) / denom;
            if (tr * lenR < -tol || tr * lenR > lenR + tol || ts * lenS < -tol || ts * lenS > lenS + tol)
                return SetComparisonResult.Disjoint;
            XYZ onThis = p + r * Math.Min(1, Math.Max(0, tr));
            XYZ onOther = q + s * Math.Min(1, Math.Max(0, ts));
            if (onThis.DistanceTo(onOther) > tol)
                return SetComparisonResult.Disjoint;
            results = new IntersectionResultArray();
            results.Append(new IntersectionResult(onThis));
            return SetComparisonResult.Overlap;
        }
    }

    /// <summary>A bounded circular arc, counter-clockwise about its Normal from start to end angle.</summary>
    public class Arc : Curve
    {
        private readonly double startAngle;
        private readonly double endAngle;

        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        /// <summary>The arc from end0 through pointOnArc to end1.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc;
            XYZ axb = a.CrossProduct(b);
            double d = 2 * axb.DotProduct(axb);
            if (d == 0)
                throw new Exceptions.ArgumentException("The points are collinear.");
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / d;
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            XYZ x = (end0 - center).Normalize();
            XYZ y = normal.CrossProduct(x);
            XYZ e = end1 - center;
            double angle = Math.Atan2(e.DotProduct(y), e.DotProduct(x));
            if (angle <= 0) angle += 2 * Math.PI;
            return new Arc(center, end0.DistanceTo(center), 0, angle, x, y);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);

        public override double Length => Radius * (endAngle - startAngle);

        public override XYZ GetEndPoint(int index)
        {
            double angle = index == 0 ? startAngle : endAngle;
            return Center + XDirection * (Radius * Math.Cos(angle)) + YDirection * (Radius * Math.Sin(angle));
        }

        public override Curve CreateReversed()
        {
            return new Arc(Center, Radius, -endAngle, -startAngle, XDirection, YDirection.Negate());
        }
    }

    /// <summary>An infinite plane with an origin and two axes.</summary>
    public class Plane : GeometryObject
    {
        private Plane(XYZ normal, XYZ origin, XYZ xVec, XYZ yVec)
        {
            Normal = normal;
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
        }

        /// <summary>The axes are chosen as Revit does for the world axes (BasisZ gives BasisX and BasisY).</summary>
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? XYZ.BasisY.CrossProduct(n) : XYZ.BasisZ.CrossProduct(n)).Normalize();
            return new Plane(n, origin, x, n.CrossProduct(x));
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
    }

    /// <summary>A point where two curves meet.</summary>
    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; }
    }

    // Revit's arrays offer both an indexer and get_Item (WelraDex calls both); in C# the indexer then
    // needs another metadata name than Item.

    /// <summary>The points where two curves meet.</summary>
    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;
        public void Append(IntersectionResult item) => items.Add(item);
        public IntersectionResult get_Item(int index) => items[index];

        [IndexerName("ItemAt")]
        public IntersectionResult this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An ordered list of curves.</summary>
    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> items = new List<Curve>();

        public int Size => items.Count;
        public void Append(Curve item) => items.Add(item);
        public Curve get_Item(int index) => items[index];

        [IndexerName("ItemAt")]
        public Curve this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An ordered list of curve arrays (a profile of loops).</summary>
    public class CurveArrArray : IEnumerable
    {
        private readonly List<CurveArray> items = new List<CurveArray>();

        public int Size => items.Count;
        public void Append(CurveArray item) => items.Add(item);
        public CurveArray get_Item(int index) => items[index];

        [IndexerName("ItemAt")]
        public CurveArray this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A chain of curves, end to start.</summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> items = new List<Curve>();

        public void Append(Curve curve) => items.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An axis-aligned box.</summary>
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
    }

    /// <summary>A reference to an element.</summary>
    public class Reference
    {
        public Reference(Element element)
        {
            Element = element;
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }

        internal Element Element { get; }
    }

    /// <summary>An ordered list of references.</summary>
    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> items = new List<Reference>();

        public int Size => items.Count;
        public void Append(Reference item) => items.Add(item);
        public Reference get_Item(int index) => items[index];

        [IndexerName("ItemAt")]
        public Reference this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A rectangle in screen pixels (WelraDex only names the type).</summary>
    public class Rectangle
    {
    }
}
