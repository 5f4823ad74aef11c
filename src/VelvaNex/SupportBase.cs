/*
 * Describes a square plate of side Size and depth Thickness, centred on CenterPlane's origin with
 * its top face on that plane, and builds it as a mesh or a Brep. Both builders return null when
 * IsValid fails. Both extend the plate from the plane toward its negative Z side.
 */
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    public class SupportBase
    {
        public Plane CenterPlane { get; set; }
        public int Size { get; set; }
        public int Thickness { get; set; }

        public bool IsValid
        {
            get
            {
                if (Size <= 0) return false;
                if (Thickness <= 0) return false;

                return true;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                if (Size <= 0) return "Size must be > 0";
                if (Thickness <= 0) return "Thickness must be > 0";

                return string.Empty;
            }
        }

        public Mesh GetMesh()
        {
            if (!this.IsValid) return null;

            // Dividing by 2.0 keeps odd sizes exact: Size 201 gives 100.5. Example: Size 200 and
            // Thickness 20 give x and y in [-100, 100] and z in [-20, 0].
            double half = Size / 2.0;
            double h = Thickness;

            var mesh = new Mesh();

            // Верхний слой (z=0)
            mesh.Vertices.Add(-half, -half, 0.0); // 0
            mesh.Vertices.Add(half, -half, 0.0); // 1
            mesh.Vertices.Add(half, half, 0.0); // 2
            mesh.Vertices.Add(-half, half, 0.0); // 3
                                                 // Нижний слой (z=-h)
            mesh.Vertices.Add(-half, -half, -h); // 4
            mesh.Vertices.Add(half, -half, -h); // 5
            mesh.Vertices.Add(half, half, -h); // 6
            mesh.Vertices.Add(-half, half, -h); // 7

            // Верхняя грань
            mesh.Faces.AddFace(0, 1, 2, 3);
            // Нижняя грань (инверсия порядка для корректных нормалей)
            mesh.Faces.AddFace(4, 7, 6, 5);
            // Боковая стенка 1
            mesh.Faces.AddFace(0, 4, 5, 1);
            // Боковая стенка 2
            mesh.Faces.AddFace(1, 5, 6, 2);
            // Боковая стенка 3
            mesh.Faces.AddFace(2, 6, 7, 3);
            // Боковая стенка 4
            mesh.Faces.AddFace(3, 7, 4, 0);

            // Трансформируем локальный блок в целевую плоскость
            mesh.Transform(
                Transform.PlaneToPlane(
                    Plane.WorldXY,
                    CenterPlane
                ));

            // Normals are computed after the PlaneToPlane move, so they match the final placement.
            // The face windings above make each face normal point out of the box.
            mesh.Normals.ComputeNormals();
            mesh.Compact();

            return mesh;
        }

        public Brep GetBrep()
        {
            if (!this.IsValid) return null;

            double half = Size / 2.0;
            // Uses the same extents as GetMesh in CenterPlane's frame, so both builders describe
            // the same solid.
            var box = new Box(
                this.CenterPlane,
                new Interval(-half, half),      // X
                new Interval(-half, half),      // Y
                new Interval(-this.Thickness, 0.0) // Z
            );

            return box.ToBrep();
        }

        public SupportBase Duplicate()
        {
            // CenterPlane is a struct and is copied by value, so moving the copy's plane does not
            // affect the original.
            return new SupportBase()
            {
                CenterPlane = this.CenterPlane,
                Size = this.Size,
                Thickness = this.Thickness
            };
        }

        public SupportBase() { }
    }
}
