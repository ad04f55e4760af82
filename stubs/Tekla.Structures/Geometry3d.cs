// Stand-in for the CAD program's Open API (Tekla.Structures.Geometry3d): real 3D point and
// vector math.
using System;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X, Y, Z;

        public Point() { }

        public Point(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z) { }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        internal static double Dot(Point a, Point b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public override string ToString() => FormattableString.Invariant($"({X:0.###}, {Y:0.###})");
    }

    public class Vector : Point
    {
        public Vector() { }

        public Vector(Point point) : base(point) { }

        public double GetLength() => Math.Sqrt(Dot(this, this));

        /// <summary>
        /// Scales the vector to the given length; a zero vector has no direction and stays zero.
        /// </summary>
        public double Normalize(double length)
        {
            var current = GetLength();
            if (current == 0)
                return 0;
            X *= length / current;
            Y *= length / current;
            Z *= length / current;
            return GetLength();
        }

        public Vector Cross(Vector v) => new Vector(new Point(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X));

        /// <summary>
        /// The angle to the other vector in radians, from 0 to pi.
        /// </summary>
        public double GetAngleBetween(Vector v) => Math.Acos(Math.Max(-1, Math.Min(1, Dot(this, v) / (GetLength() * v.GetLength()))));

        public static Vector operator *(Vector v, double factor) => new Vector(new Point(v.X * factor, v.Y * factor, v.Z * factor));
    }

    public class LineSegment
    {
        public Point Point1, Point2;

        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public double Length() => Distance.PointToPoint(Point1, Point2);

        public Vector GetDirectionVector() => new Vector(Point2 - Point1);
    }

    public class Line
    {
        public Point Origin;
        public Vector Direction;

        public Line(LineSegment segment)
        {
            Origin = segment.Point1;
            Direction = segment.GetDirectionVector();
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b) => new Vector(a - b).GetLength();
    }

    public static class Projection
    {
        /// <summary>
        /// The foot of the perpendicular from the point to the infinite line.
        /// </summary>
        public static Point PointToLine(Point point, Line line) =>
            line.Origin + line.Direction * (Point.Dot(point - line.Origin, line.Direction) / Point.Dot(line.Direction, line.Direction));
    }
}
