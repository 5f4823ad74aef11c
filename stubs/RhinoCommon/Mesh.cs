// Stand-in for RhinoCommon's Mesh, Brep and plane intersections (Rhino's SDK, not served here):
// meshes as vertices with quad and triangle faces, breps as planar polygon faces, with only the
// operations that JalviRex calls, done for real.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;

        internal int[] Indices => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
    }

    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList(this);
            Faces = new MeshFaceList();
            Normals = new MeshVertexNormalList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexNormalList Normals { get; }

        /// <summary>
        /// Drops faces that point outside the vertex list and vertices that no face uses.
        /// </summary>
        public bool Compact()
        {
            var faces = Faces.Where(f => f.Indices.All(i => i >= 0 && i < Vertices.Count)).ToList();
            var map = new Dictionary<int, int>();
            var points = new List<Point3d>();
            var normals = new List<Vector3d>();
            bool keepNormals = Normals.Count == Vertices.Count;
            foreach (var face in faces)
            {
                foreach (int i in face.Indices)
                {
                    if (map.ContainsKey(i)) continue;
                    map[i] = points.Count;
                    points.Add(Vertices[i]);
                    if (keepNormals) normals.Add(Normals[i]);
                }
            }
            Vertices.Points.Clear();
            Vertices.Points.AddRange(points);
            Normals.Vectors.Clear();
            Normals.Vectors.AddRange(normals);
            Faces.Clear();
            foreach (var f in faces) Faces.Add(new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]));
            return true;
        }

        /// <summary>
        /// Splits each vertex between the faces around it whose normals differ by more than the
        /// angle, so at 0 only faces lying in one plane still share vertices.
        /// </summary>
        public bool Unweld(double angleToleranceRadians, bool modifyNormals)
        {
            var faceNormals = Faces.Select(FaceNormal).ToList();
            var groups = new Dictionary<int, List<(Vector3d Normal, int Index)>>();
            var points = new List<Point3d>();
            var normals = new List<Vector3d>();
            var faces = new List<MeshFace>();
            for (int f = 0; f < Faces.Count; f++)
            {
                var n = faceNormals[f];
                var corners = new List<int>();
                foreach (int v in Faces[f].Indices)
                {
                    if (!groups.TryGetValue(v, out var list)) groups[v] = list = new List<(Vector3d, int)>();
                    int found = list.FindIndex(g => Angle(g.Normal, n) <= angleToleranceRadians + 1e-12);
                    if (found < 0)
                    {
                        list.Add((n, points.Count));
                        points.Add(Vertices[v]);
                        normals.Add(modifyNormals || Normals.Count != Vertices.Count ? n : Normals[v]);
                        found = list.Count - 1;
                    }
                    corners.Add(list[found].Index);
                }
                faces.Add(corners.Count == 4
                    ? new MeshFace(corners[0], corners[1], corners[2], corners[3])
                    : new MeshFace(corners[0], corners[1], corners[2], corners[2]));
            }
            Vertices.Points.Clear();
            Vertices.Points.AddRange(points);
            Normals.Vectors.Clear();
            Normals.Vectors.AddRange(normals);
            Faces.Clear();
            Faces.AddRange(faces);
            return true;
        }

        public void Append(Mesh other)
        {
            bool keepNormals = Normals.Count == Vertices.Count && other.Normals.Count == other.Vertices.Count;
            int offset = Vertices.Count;
            Vertices.AddVertices(other.Vertices.Points);
            if (keepNormals) Normals.Vectors.AddRange(other.Normals.Vectors);
            else Normals.Vectors.Clear();
            foreach (var f in other.Faces) Faces.Add(new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset));
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            foreach (var m in meshes) Append(m);
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++) Vertices[i] = xform.Apply(Vertices[i]);
            for (int i = 0; i < Normals.Count; i++)
            {
                var n = xform.Apply(Normals[i]);
                n.Unitize();
                Normals.Vectors[i] = n;
            }
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Points);

        /// <summary>
        /// The pieces in front of and behind the plane, each face clipped at it; an empty array when
        /// the plane does not cross the mesh.
        /// </summary>
        public Mesh[] Split(Plane plane)
        {
            if (!Clipping.Crosses(Vertices.Points, plane)) return new Mesh[0];
            var pieces = new List<Mesh>();
            foreach (double side in new[] { -1.0, 1.0 })
            {
                var piece = new Mesh();
                foreach (var face in Faces)
                    piece.AddPolygon(Clipping.Clip(face.Indices.Select(i => Vertices[i]).ToList(), plane, side));
                if (piece.Faces.Count > 0) pieces.Add(piece);
            }
            return pieces.ToArray();
        }

        internal void AddPolygon(List<Point3d> polygon)
        {
            if (polygon.Count < 3) return;
            int first = Vertices.Count;
            Vertices.AddVertices(polygon);
            if (polygon.Count == 4)
            {
                Faces.AddFace(first, first + 1, first + 2, first + 3);
                return;
            }
            for (int i = 1; i + 1 < polygon.Count; i++) Faces.AddFace(first, first + i, first + i + 1);
        }

        internal Vector3d FaceNormal(MeshFace face) => Clipping.Normal(face.Indices.Select(i => Vertices[i]).ToList());

        private static double Angle(Vector3d a, Vector3d b)
        {
            double cos = a * b / (a.Length * b.Length);
            return double.IsNaN(cos) ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }
    }

    /// <summary>
    /// Planar faces only: each face is a closed polygon of corner points.
    /// </summary>
    public class Brep : GeometryBase
    {
        internal List<Point3d[]> Faces { get; } = new List<Point3d[]>();

        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            var points = new List<Point3d>();
            foreach (var p in new[] { corner1, corner2, corner3, corner4 })
                if (points.Count == 0 || points[points.Count - 1].DistanceTo(p) > tolerance) points.Add(p);
            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) <= tolerance) points.RemoveAt(points.Count - 1);
            if (points.Count < 3 || Clipping.Normal(points).Length <= tolerance * tolerance) return null;
            var brep = new Brep();
            brep.Faces.Add(points.ToArray());
            return brep;
        }

        /// <summary>
        /// One brep for each group of faces linked by shared edges.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var faces = brepsToJoin.Where(b => b != null).SelectMany(b => b.Faces).ToList();
            var group = Enumerable.Range(0, faces.Count).ToArray();
            int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
            for (int i = 0; i < faces.Count; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (faces[i].Count(p => faces[j].Any(q => q.DistanceTo(p) <= tolerance)) >= 2)
                        group[Root(i)] = Root(j);
            return Enumerable.Range(0, faces.Count)
                .GroupBy(Root)
                .Select(g =>
                {
                    var brep = new Brep();
                    brep.Faces.AddRange(g.Select(i => faces[i]));
                    return brep;
                })
                .ToArray();
        }

        /// <summary>
        /// With a planar cutter: the part of each face behind the cutter's plane.
        /// </summary>
        public static Brep[] CreateBooleanIntersection(Brep firstBrep, Brep secondBrep, double tolerance) =>
            Cut(firstBrep, secondBrep, 1.0);

        /// <summary>
        /// With a planar cutter: the part of each face in front of the cutter's plane.
        /// </summary>
        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance) =>
            Cut(firstBrep, secondBrep, -1.0);

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Faces.SelectMany(f => f));

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Faces.Count; i++) Faces[i] = Faces[i].Select(xform.Apply).ToArray();
            return true;
        }

        /// <summary>
        /// Only the first face of the cutter is used, taken as an unbounded plane through its first
        /// three corners. The tolerance is ignored, and the clipped faces are not capped, so the
        /// result is open. RhinoCommon's boolean operations work on the two solids as a whole.
        /// </summary>
        private static Brep[] Cut(Brep brep, Brep cutter, double removedSide)
        {
            Point3d[] c = cutter.Faces[0];
            var plane = new Plane(c[0], c[1] - c[0], c[2] - c[1]);
            if (!Clipping.Crosses(brep.Faces.SelectMany(f => f), plane)) return new Brep[0];
            var result = new Brep();
            foreach (var face in brep.Faces)
            {
                var kept = Clipping.Clip(face.ToList(), plane, removedSide);
                if (kept.Count >= 3) result.Faces.Add(kept.ToArray());
            }
            return new[] { result };
        }
    }

    public class PlaneSurface : GeometryBase
    {
        private readonly Plane plane;
        private readonly Interval x, y;

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            this.plane = plane;
            x = xExtents;
            y = yExtents;
        }

        public Brep ToBrep()
        {
            var brep = new Brep();
            brep.Faces.Add(new[] { plane.PointAt(x.T0, y.T0), plane.PointAt(x.T1, y.T0), plane.PointAt(x.T1, y.T1), plane.PointAt(x.T0, y.T1) });
            return brep;
        }

        /// <summary>
        /// This stub never transforms a plane surface and reports failure, while RhinoCommon's
        /// PlaneSurface moves with the transform.
        /// </summary>
        public override bool Transform(Transform xform) => false;

        public override BoundingBox GetBoundingBox(bool accurate) => ToBrep().GetBoundingBox(accurate);
    }

    internal static class Clipping
    {
        /// <summary>
        /// The part of the polygon where the signed distance times removedSide is not positive.
        /// </summary>
        public static List<Point3d> Clip(List<Point3d> polygon, Plane plane, double removedSide)
        {
            var result = new List<Point3d>();
            for (int i = 0; i < polygon.Count; i++)
            {
                Point3d a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                double da = plane.DistanceTo(a) * removedSide, db = plane.DistanceTo(b) * removedSide;
                if (da <= 0) result.Add(a);
                if ((da < 0 && db > 0) || (da > 0 && db < 0)) result.Add(a + (b - a) * (da / (da - db)));
            }
            return result;
        }

        public static bool Crosses(IEnumerable<Point3d> points, Plane plane)
        {
            var distances = points.Select(plane.DistanceTo).ToList();
            return distances.Any(d => d > 1e-9) && distances.Any(d => d < -1e-9);
        }

        /// <summary>
        /// Newell's normal: its length is twice the polygon's area.
        /// </summary>
        public static Vector3d Normal(List<Point3d> polygon)
        {
            var n = new Vector3d(0, 0, 0);
            for (int i = 0; i < polygon.Count; i++)
                n += Vector3d.CrossProduct(polygon[i] - Point3d.Origin, polygon[(i + 1) % polygon.Count] - Point3d.Origin);
            return n;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        private readonly Mesh mesh;

        internal MeshVertexList(Mesh mesh)
        {
            this.mesh = mesh;
        }

        internal List<Point3d> Points { get; } = new List<Point3d>();

        public int Count => Points.Count;

        public Point3d this[int index]
        {
            get { return Points[index]; }
            set { Points[index] = value; }
        }

        public int Add(double x, double y, double z) => Add(new Point3d(x, y, z));

        public int Add(Point3d vertex)
        {
            Points.Add(vertex);
            return Points.Count - 1;
        }

        public void AddVertices(IEnumerable<Point3d> vertices)
        {
            Points.AddRange(vertices);
        }

        /// <summary>
        /// Welds vertices that sit at the same single-precision location, as Rhino stores them.
        /// </summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
        {
            // Both flags are ignored, and every vertex normal is dropped whatever ignoreNormals
            // says. With ignoreNormals false, RhinoCommon welds only those vertices whose normals
            // also match.
            var map = new Dictionary<(float, float, float), int>();
            var remap = new int[Count];
            var points = new List<Point3d>();
            for (int i = 0; i < Count; i++)
            {
                var key = ((float)Points[i].X, (float)Points[i].Y, (float)Points[i].Z);
                if (!map.TryGetValue(key, out int index))
                {
                    map[key] = index = points.Count;
                    points.Add(Points[i]);
                }
                remap[i] = index;
            }
            bool changed = points.Count != Count;
            Points.Clear();
            Points.AddRange(points);
            mesh.Normals.Vectors.Clear();
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                mesh.Faces[i] = new MeshFace(remap[f.A], remap[f.B], remap[f.C], remap[f.D]);
            }
            return changed;
        }
    }

    public class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(vertex1, vertex2, vertex3, vertex3);

        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4)
        {
            Add(new MeshFace(vertex1, vertex2, vertex3, vertex4));
            return Count - 1;
        }
    }

    public class MeshVertexNormalList
    {
        private readonly Mesh mesh;

        internal MeshVertexNormalList(Mesh mesh)
        {
            this.mesh = mesh;
        }

        internal List<Vector3d> Vectors { get; } = new List<Vector3d>();

        public int Count => Vectors.Count;

        /// <summary>
        /// This indexer is read-only in the stub, where RhinoCommon's vertex normal list can also
        /// be set by index. Code here writes through Vectors instead.
        /// </summary>
        public Vector3d this[int index] => Vectors[index];

        /// <summary>
        /// Each vertex normal is the area-weighted mean of the normals of the faces around it.
        /// </summary>
        public bool ComputeNormals()
        {
            var sums = new Vector3d[mesh.Vertices.Count];
            foreach (var face in mesh.Faces)
            {
                var n = mesh.FaceNormal(face);
                foreach (int i in face.Indices) sums[i] += n;
            }
            Vectors.Clear();
            foreach (var s in sums)
            {
                var n = s;
                n.Unitize();
                Vectors.Add(n);
            }
            return true;
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        /// <summary>
        /// The section of the mesh by the plane, joined into polylines; null when they don't meet.
        /// </summary>
        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            var segments = new List<(Point3d A, Point3d B)>();
            foreach (var face in mesh.Faces)
            {
                var crossing = new List<Point3d>();
                int[] idx = face.Indices;
                for (int i = 0; i < idx.Length; i++)
                {
                    Point3d a = mesh.Vertices[idx[i]], b = mesh.Vertices[idx[(i + 1) % idx.Length]];
                    double da = plane.DistanceTo(a), db = plane.DistanceTo(b);
                    if (da == 0) crossing.Add(a);
                    else if ((da < 0 && db > 0) || (da > 0 && db < 0)) crossing.Add(a + (b - a) * (da / (da - db)));
                }
                if (crossing.Count >= 2) segments.Add((crossing[0], crossing[1]));
            }
            if (segments.Count == 0) return null;

            const double tol = 1e-9;
            var result = new List<Polyline>();
            while (segments.Count > 0)
            {
                var line = new Polyline { segments[0].A, segments[0].B };
                segments.RemoveAt(0);
                for (int i = 0; i < segments.Count; i++)
                {
                    var s = segments[i];
                    if (line[line.Count - 1].DistanceTo(s.A) < tol) line.Add(s.B);
                    else if (line[line.Count - 1].DistanceTo(s.B) < tol) line.Add(s.A);
                    else if (line[0].DistanceTo(s.B) < tol) line.Insert(0, s.A);
                    else if (line[0].DistanceTo(s.A) < tol) line.Insert(0, s.B);
                    else continue;
                    segments.RemoveAt(i);
                    i = -1;
                }
                result.Add(line);
            }
            return result.ToArray();
        }
    }
}
