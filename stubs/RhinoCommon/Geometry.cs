// Stand-in for RhinoCommon's value geometry (Rhino's SDK, not served here): points, vectors,
// intervals, planes, transforms, boxes, rectangles, circles and polylines, with real math and only
// the members that JalviRex calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public void Transform(Transform xform)
        {
            this = xform.Apply(this);
        }

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d a, double t) => new Point3d(a.X * t, a.Y * t, a.Z * t);
        public static Point3d operator /(Point3d a, double t) => new Point3d(a.X / t, a.Y / t, a.Z / t);

        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool Unitize()
        {
            double length = Length;
            if (length <= 0 || double.IsNaN(length) || double.IsInfinity(length)) return false;
            this = this * (1.0 / length);
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => a * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Interval
    {
        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }

        public double T0 { get; set; }
        public double T1 { get; set; }
        public double Length => T1 - T0;

        public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);

        public double NormalizedParameterAt(double intervalParameter) => (intervalParameter - T0) / (T1 - T0);

        public Interval NormalizedIntervalAt(Interval intervalParameter) =>
            new Interval(NormalizedParameterAt(intervalParameter.T0), NormalizedParameterAt(intervalParameter.T1));
    }

    public struct Plane
    {
        /// <summary>
        /// X follows xDirection; Y is yDirection made square to X within the same plane.
        /// </summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Vector3d x = xDirection;
            x.Unitize();
            Vector3d z = Vector3d.CrossProduct(x, yDirection);
            z.Unitize();
            Origin = origin;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
            ZAxis = z;
        }

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;
        public double OriginX => Origin.X;
        public double OriginY => Origin.Y;
        public double OriginZ => Origin.Z;

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        public static Plane Unset => new Plane
        {
            Origin = Point3d.Unset,
            XAxis = Vector3d.Unset,
            YAxis = Vector3d.Unset,
            ZAxis = Vector3d.Unset
        };

        public bool IsValid
        {
            get
            {
                if (Origin.X == RhinoMath.UnsetValue || double.IsNaN(Origin.X + Origin.Y + Origin.Z)) return false;
                const double tol = 1e-9;
                return Math.Abs(XAxis.Length - 1) < tol && Math.Abs(YAxis.Length - 1) < tol && Math.Abs(ZAxis.Length - 1) < tol
                    && Math.Abs(XAxis * YAxis) < tol && Math.Abs(XAxis * ZAxis) < tol && Math.Abs(YAxis * ZAxis) < tol;
            }
        }

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis;

        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            Vector3d d = ptSample - Origin;
            ptPlane = new Point3d(d * XAxis, d * YAxis, d * ZAxis);
            return true;
        }

        public bool Transform(Transform xform)
        {
            Point3d origin = xform.Apply(Origin);
            Vector3d x = xform.Apply(Origin + XAxis) - origin;
            Vector3d y = xform.Apply(Origin + YAxis) - origin;
            this = new Plane(origin, x, y);
            return IsValid;
        }

        public override string ToString() => $"Origin={Origin} XAxis={XAxis}, YAxis={YAxis}, ZAxis={ZAxis}";
    }

    /// <summary>
    /// A 4x4 affine matrix acting on column vectors.
    /// </summary>
    public struct Transform
    {
        /// <summary>
        /// The matrix is kept in a shared array rather than in fields. RhinoCommon's Transform is a
        /// plain value with its own sixteen fields, so copying it copies the matrix. Here a copied
        /// Transform shares the array with the original, and setting an element on the copy also
        /// changes the original.
        /// </summary>
        private double[] m;

        public double this[int row, int column]
        {
            // A default Transform has no array and reads as the identity in this stub. In
            // RhinoCommon a default Transform is the all-zero matrix, and the identity has to be
            // asked for.
            get { return m == null ? (row == column ? 1 : 0) : m[row * 4 + column]; }
            set
            {
                // The first write to a default Transform gives it a fresh identity array, so the
                // other elements keep reading as identity afterwards.
                if (m == null) m = Identity.m;
                m[row * 4 + column] = value;
            }
        }

        public static Transform Identity
        {
            get
            {
                var t = new Transform { m = new double[16] };
                for (int i = 0; i < 4; i++) t.m[i * 5] = 1;
                return t;
            }
        }

        /// <summary>
        /// Maps each point's coordinates in plane0 onto the same coordinates in plane1.
        /// </summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            var t = Identity;
            Vector3d[] from = { plane0.XAxis, plane0.YAxis, plane0.ZAxis };
            Vector3d[] to = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    double sum = 0;
                    for (int i = 0; i < 3; i++) sum += Component(to[i], r) * Component(from[i], c);
                    t[r, c] = sum;
                }
            }
            Point3d moved = t.Apply(plane0.Origin);
            t[0, 3] = plane1.Origin.X - moved.X;
            t[1, 3] = plane1.Origin.Y - moved.Y;
            t[2, 3] = plane1.Origin.Z - moved.Z;
            return t;
        }

        internal Point3d Apply(Point3d p) => new Point3d(
            this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3],
            this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3],
            this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3]);

        internal Vector3d Apply(Vector3d v) => Apply(Point3d.Origin + v) - Apply(Point3d.Origin);

        private static double Component(Vector3d v, int index) => index == 0 ? v.X : index == 1 ? v.Y : v.Z;
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (var p in points) Union(p);
        }

        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        /// <summary>
        /// Min above Max: a box that holds nothing.
        /// </summary>
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;

        public void Union(Point3d point)
        {
            Union(new BoundingBox(point, point));
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid)
            {
                this = other;
                return;
            }
            Min = new Point3d(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y), Math.Min(Min.Z, other.Min.Z));
            Max = new Point3d(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y), Math.Max(Max.Z, other.Max.Z));
        }

        public bool Transform(Transform xform)
        {
            if (!IsValid) return false;
            var corners = new List<Point3d>();
            foreach (double x in new[] { Min.X, Max.X })
                foreach (double y in new[] { Min.Y, Max.Y })
                    foreach (double z in new[] { Min.Z, Max.Z })
                        corners.Add(xform.Apply(new Point3d(x, y, z)));
            this = new BoundingBox(corners);
            return true;
        }
    }

    public struct Rectangle3d
    {
        public Rectangle3d(Plane plane, double width, double height)
            : this(plane, new Interval(0, width), new Interval(0, height))
        {
        }

        public Rectangle3d(Plane plane, Interval width, Interval height)
        {
            Plane = plane;
            X = width;
            Y = height;
        }

        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public double Width => Math.Abs(X.Length);
        public double Height => Math.Abs(Y.Length);

        /// <summary>
        /// Corner 0 is (X.T0, Y.T0); the corners run counter-clockwise from it.
        /// </summary>
        public Point3d Corner(int index)
        {
            switch (index)
            {
                case 0: return Plane.PointAt(X.T0, Y.T0);
                case 1: return Plane.PointAt(X.T1, Y.T0);
                case 2: return Plane.PointAt(X.T1, Y.T1);
                case 3: return Plane.PointAt(X.T0, Y.T1);
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// x and y are normalised: 0 at T0 and 1 at T1 of each side.
        /// </summary>
        public Point3d PointAt(double x, double y) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y));

        /// <summary>
        /// Moves the plane origin onto origin (projected into the plane) and shifts the intervals, so
        /// the rectangle stays where it is.
        /// </summary>
        public void RecenterPlane(Point3d origin)
        {
            Plane.RemapToPlaneSpace(origin, out Point3d local);
            Plane plane = Plane;
            plane.Origin = plane.PointAt(local.X, local.Y);
            Plane = plane;
            X = new Interval(X.T0 - local.X, X.T1 - local.X);
            Y = new Interval(Y.T0 - local.Y, Y.T1 - local.Y);
        }

        public void RecenterPlane(int index)
        {
            RecenterPlane(Corner(index));
        }

        public Polyline ToPolyline() => new Polyline { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) };
    }

    public struct Circle
    {
        public Circle(Plane plane, double radius)
        {
            Plane = plane;
            Radius = radius;
        }

        public Plane Plane { get; set; }
        public double Radius { get; set; }
    }

    public class Polyline : List<Point3d>
    {
        /// <summary>
        /// Closed polygon (sideCount + 1 points) on the circle, starting on the plane's X axis and
        /// running counter-clockwise; null for a circle without size.
        /// </summary>
        public static Polyline CreateInscribedPolygon(Circle circle, int sideCount)
        {
            if (!(circle.Radius > 0) || sideCount < 3) return null;
            var result = new Polyline();
            for (int i = 0; i <= sideCount; i++)
            {
                double angle = 2 * Math.PI * (i % sideCount) / sideCount;
                result.Add(circle.Plane.PointAt(circle.Radius * Math.Cos(angle), circle.Radius * Math.Sin(angle)));
            }
            return result;
        }

        public bool Transform(Transform xform)
        {
            for (int i = 0; i < Count; i++) this[i] = xform.Apply(this[i]);
            return true;
        }
    }

    public abstract class GeometryBase
    {
        public abstract bool Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(bool accurate);
    }

    public abstract class SpaceMorph
    {
        public abstract Point3d MorphPoint(Point3d point);

        public bool Morph(GeometryBase geometry)
        {
            // Only a mesh is morphed in this stub, one vertex at a time. Any other geometry is
            // left untouched and gives false, whereas RhinoCommon's SpaceMorph also morphs other
            // geometry such as curves and breps.
            if (!(geometry is Mesh mesh)) return false;
            for (int i = 0; i < mesh.Vertices.Count; i++) mesh.Vertices[i] = MorphPoint(mesh.Vertices[i]);
            return true;
        }
    }

    public struct Box
    {
        private readonly Plane plane;
        private readonly Interval x, y, z;

        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
        {
            plane = basePlane;
            x = xSize;
            y = ySize;
            z = zSize;
        }

        public Brep ToBrep()
        {
            Point3d[] c = new Point3d[8];
            for (int i = 0; i < 8; i++)
            {
                double u = (i % 4 == 1 || i % 4 == 2) ? x.T1 : x.T0;
                double v = (i % 4 >= 2) ? y.T1 : y.T0;
                c[i] = plane.PointAt(u, v) + plane.ZAxis * (i < 4 ? z.T0 : z.T1);
            }
            var brep = new Brep();
            brep.Faces.Add(new[] { c[0], c[3], c[2], c[1] });
            brep.Faces.Add(new[] { c[4], c[5], c[6], c[7] });
            for (int i = 0; i < 4; i++)
                brep.Faces.Add(new[] { c[i], c[(i + 1) % 4], c[(i + 1) % 4 + 4], c[i + 4] });
            return brep;
        }
    }
}
