/*
 * Geometry helpers for panel solids: corner points of a box-like panel with a sloped top, their
 * placement in a world plane, bevel shifts of the top edges, and building and trimming meshes or
 * Breps by a plane. Corners follow one fixed order: the bottom ring is 0 to 3 and the top ring is
 * 4 to 7, each directly above its bottom corner. The mesh faces, Brep faces and bevel shifts all
 * index into that order. A separate helper picks seeded random row and column indices.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    internal class Utils
    {
        /// <summary>
        /// Expects the eight corners in BuildCorners order and adds the four side quads and the top
        /// quad. Unwelding at angle 0 gives faces that meet at an angle separate vertices and flat
        /// normals.
        /// </summary>
        public static Mesh GetPanelMesh(Point3d[] corners)
        {
            Mesh m = new Mesh();
            for (int i = 0; i < corners.Length; i++)
            {
                m.Vertices.Add(corners[i]);
            }
            m.Faces.AddFace(0, 1, 5, 4);
            m.Faces.AddFace(1, 2, 6, 5);
            m.Faces.AddFace(2, 3, 7, 6);
            m.Faces.AddFace(3, 0, 4, 7);
            m.Faces.AddFace(4, 5, 6, 7);            
            m.Normals.ComputeNormals();
            m.Unweld(0, true);
            m.Compact();
            return m;
        }
        public static Mesh TrimMesh(Mesh mesh, Plane trimPlane)
        {
            // The first piece whose vertex average lies on the negative side of the plane is kept.
            // If no piece does, the first piece is returned, and if the split yields nothing the
            // mesh is returned unchanged.
            Mesh[] result = mesh.Split(trimPlane);            
            if (result != null && result.Length > 0)
            {
                foreach (Mesh m in result)
                {
                    Point3d p = Point3d.Origin;
                    int c = m.Vertices.Count;
                    for (int i=0; i<c;i++)
                    {
                        p += m.Vertices[i];
                    }
                    p /= c;

                    if (trimPlane.DistanceTo(p) < 0)
                    {
                        m.Normals.ComputeNormals();
                        m.Compact();
                        return m;
                    }
                }
                return result[0];
            }
            else return mesh; 
            }
        public static Brep GetPanelBrep(Point3d[] corners)
        {
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            if (corners == null || corners.Length != 8) return null;

            // Six planar faces are built from the fixed corner order and joined. Faces that fail
            // to build are skipped, and only the first joined piece is returned.
            List<Brep> breps = new List<Brep>();
            
            Brep bottom =
                Brep.CreateFromCornerPoints(corners[0], corners[1], corners[2], corners[3], tol);
            if (bottom != null) breps.Add(bottom);

            Brep top =
                Brep.CreateFromCornerPoints(corners[4], corners[5], corners[6], corners[7], tol);
            if (top != null) breps.Add(top);

            Brep side01 =
                Brep.CreateFromCornerPoints(corners[0], corners[1], corners[5], corners[4], tol);
            if (side01 != null) breps.Add(side01);

            Brep side12 =
                Brep.CreateFromCornerPoints(corners[1], corners[2], corners[6], corners[5], tol);
            if (side12 != null) breps.Add(side12);

            Brep side23 =
                Brep.CreateFromCornerPoints(corners[2], corners[3], corners[7], corners[6], tol);
            if (side23 != null) breps.Add(side23);

            Brep side30 =
                Brep.CreateFromCornerPoints(corners[3], corners[0], corners[4], corners[7], tol);
            if (side30 != null) breps.Add(side30);
            
            Brep[] joined = Brep.JoinBreps(breps, tol);

            return (joined != null && joined.Length > 0) ? joined[0] : null;
        }

        public static Brep TrimBrepByPlane(Brep brep, Plane trimPlane, double tol, bool keepBackSide)
        {
            if (brep == null || !trimPlane.IsValid) return null;

            double diag = brep.GetBoundingBox(true).Diagonal.Length;

            // The cutter is a square extending diag each way from the plane origin; for a box with
            // diagonal 10, the square is 20 by 20.
            PlaneSurface planeSrf = new PlaneSurface(trimPlane, new Interval(-diag, diag), new Interval(-diag, diag));
            Brep cutter = planeSrf.ToBrep();
            if (cutter == null) return null;

            Brep[] trimmed = keepBackSide
                ? Brep.CreateBooleanIntersection(brep, cutter, tol)
                : Brep.CreateBooleanDifference(brep, cutter, tol);

            if (trimmed != null && trimmed.Length > 0) return trimmed[0];

            // When the boolean gives nothing, the whole brep is kept or dropped by which side its
            // box centre lies on. With keepBackSide, a centre at distance -3 keeps the brep and
            // one at +3 returns null.
            var bboxCenter = brep.GetBoundingBox(true).Center;
            double dist = trimPlane.DistanceTo(bboxCenter);
            bool behind = dist < 0;

            if ((keepBackSide && behind) || (!keepBackSide && !behind)) return brep;

            return null;
        }

        public static Point3d[] BuildCorners(StandardPanel panel, ushort rotation)
        {
            double size = panel.Size;
            double edgeHeightA = panel.EdgeHeightA;
            double edgeHeightB = panel.EdgeHeightB;

            return BuildCorners(size, edgeHeightA, edgeHeightB, rotation);
        }
        public static Point3d[] BuildCorners(double size, double edgeHeightA, double edgeHeightB, ushort rotation)
        {
            double halfSize = size / 2.0;

            if (rotation % 90 != 0) throw new InvalidOperationException($"Rotation must be 0,90,180 or 270. Current: {rotation}");

            double[] z_all = new double[4];
            double[] z_top = { edgeHeightA, edgeHeightA, edgeHeightB, edgeHeightB };

            // Rotation 0 gives heights A,A,B,B for top corners 0 to 3. Rotation 90 shifts these by
            // one to A,B,B,A, 180 gives B,B,A,A and 270 gives B,A,A,B. Any multiple of 90 passes
            // the check, and 360 wraps back to 0 through the modulo.
            int offset = ((rotation / 90) % 4);
            double[] z = new double[4];
            for (int i = 0; i < 4; i++)
                z[i] = z_top[(i + offset) % 4];

            // With size 100, the square runs from -50 to 50 in X and Y and goes counterclockwise
            // from the (-50,-50) corner. Bottom corners sit at Z 0.
            double[] x = { -halfSize, halfSize, halfSize, -halfSize };
            double[] y = { -halfSize, -halfSize, halfSize, halfSize };

            Point3d[] corners = new Point3d[8];
            for (int i = 0; i < 4; i++)
            {
                corners[i] = new Point3d(x[i], y[i], z_all[i]);
                corners[i + 4] = new Point3d(x[i], y[i], z[i]);
            }
            return corners;
        }
        public static Point3d[] TransformToGlobalPlane(Point3d[] pts, Rhino.Geometry.Plane globalPlane)
        {
            // Maps points from world XY into the given plane. Each point is copied before being
            // transformed, so the input array is unchanged.
            Transform trans = Transform.PlaneToPlane(Plane.WorldXY, globalPlane);
            var globalPoints = new Rhino.Geometry.Point3d[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                globalPoints[i] = pts[i];
                globalPoints[i].Transform(trans);
            }
            return globalPoints;
        }
        public static void ApplyBevels(ref Point3d[] pts, double bevelLeftAngle, double bevelRightAngle)
        {
            // If both angles are zero or negative, the shift is skipped. If only one is positive,
            // a side whose angle is 0 gets a shift of zero length.
            if (bevelLeftAngle > 0 || bevelRightAngle > 0)
                ShiftEdge(ref pts, bevelLeftAngle, bevelRightAngle);
        }
        public static void ShiftEdge(ref Point3d[] pts, double leftAngle, double rightAngle)
        {
            // The bottom edge 0 to 1 gives the width, and the top Z values serve as edge heights.
            // This holds for corners from BuildCorners, whose bottom lies at Z 0.
            double x = pts[0].DistanceTo(pts[1]);
            double z4 = pts[4].Z;
            double z5 = pts[5].Z;
            double z7 = pts[7].Z;
            double z6 = pts[6].Z;

            // Расчёт величин сдвига по формуле QD из Sympy
            double qdLength_4_5 = CalculateQDLength(x, z4, z5, leftAngle);
            double qdLength_5_4 = CalculateQDLength(x, z5, z4, rightAngle);
            double qdLength_7_6 = CalculateQDLength(x, z7, z6, leftAngle);
            double qdLength_6_7 = CalculateQDLength(x, z6, z7, rightAngle);

            // Нормированный вектор по X
            Vector3d vec45 = pts[5] - pts[4];
            vec45.Unitize();
            Vector3d vec76 = pts[6] - pts[7];
            vec76.Unitize();

            // The left angle moves corners 4 and 7 toward 5 and 6, and the right angle moves 5 and
            // 6 toward 4 and 7.
            pts[4] += vec45 * qdLength_4_5; // вправо
            pts[5] -= vec45 * qdLength_5_4; // влево
            pts[7] += vec76 * qdLength_7_6; // вправо
            pts[6] -= vec76 * qdLength_6_7; // влево
        }
        public static double CalculateQDLength(double x, double y1, double y2, double angleRadians)
        {
            // ky is the top edge's slope across the width. For a level top (ky 0), the result
            // reduces to y1 times tan(angle): with y1 50 and angle pi/4, ox is -50, oy is 50, yy
            // is 0 and the length is 50.
            double ky = (y2 - y1) / x;

            double cos = Math.Cos(angleRadians);
            double sin = Math.Sin(angleRadians);
            double denom = cos - ky * sin;

            double factor = 1.0 / denom;

            double ox = -factor * y1 * sin;
            double oy = factor * y1 * cos;

            double xx = ox;
            double yy = oy - y1;

            double length = Math.Sqrt(xx * xx + yy * yy);

            return length;
        }
        public static int[,] ChooseMatrixDistinctRowsCols(int count, int seed)
        {
            // A fixed seed makes the same count and seed return the same indices.
            Random rnd = new Random(seed);

            for (int attempt = 0; attempt < 10000; attempt++)
            {
                // выбираем rows из 0..count-1
                int r1 = rnd.Next(count);
                int r2 = rnd.Next(count);

                // выбираем cols из 0..count-1
                int c1 = rnd.Next(count);
                int c2 = rnd.Next(count);

                // Accepts two distinct rows and two distinct columns, with each row differing from
                // its paired column. With count 1 every index is 0, so no draw passes and null is
                // returned after 10000 attempts.
                if (r1 != r2 && c1 != c2 && r1 != c1 && r2 != c2)
                {
                    return new int[,] { { r1, r2 }, { c1, c2 } };
                }
            }

            return null;
        }
    }
}
