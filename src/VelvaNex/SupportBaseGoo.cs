/*
 * Geometric Grasshopper wrapper for SupportBase. It lets a support plate preview in red, cast to
 * Brep, Mesh, GH_Brep or GH_Mesh, be transformed, and be saved. The constructors store either a
 * duplicate of the given plate or a new default one. The bounding box, the shaded preview and the
 * wire preview call GetMesh or GetBrep on every request, so the geometry always reflects the
 * current field values. Write and Read store the centre plane as an origin plus X and Y axes,
 * together with the integer size and thickness.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Geometry;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// GH-обёртка для SupportBase: плавающая квадратная плита.
    /// Теперь участвует в генерации меша и брепа.
    /// </summary>
    public class SupportBaseGoo : GH_GeometricGoo<SupportBase>, IGH_PreviewData
    {
        /// <summary>
        /// The colour and material are static, so every instance shares a single DisplayMaterial
        /// built once.
        /// </summary>
        private static readonly Color PreviewColor = Color.Red;
        private static readonly DisplayMaterial Material = new DisplayMaterial(PreviewColor);

        public SupportBaseGoo()
            : this((SupportBase)null)
        { }

        /// <summary>
        /// Создать Goo на основе SupportBase.
        /// </summary>
        public SupportBaseGoo(SupportBase sup)
        {
            // The plate is duplicated, so changes made by the caller afterwards do not reach this
            // goo.
            m_value = sup?.Duplicate() ?? new SupportBase();
        }

        /// <summary>
        /// Конструктор-копия.
        /// </summary>
        public SupportBaseGoo(SupportBaseGoo other)
        {
            m_value = other?.Value?.Duplicate() ?? new SupportBase();
        }

        /// <inheritdoc/>
        public override bool IsValid => m_value != null && m_value.IsValid;

        /// <inheritdoc/>
        public override string IsValidWhyNot => m_value == null
            ? "No data"
            : m_value.IsValidWhyNot;

        /// <inheritdoc/>
        public override string TypeName => $"SupportBase";

        /// <inheritdoc/>
        public override string TypeDescription => "Опорная плита модуля";

        /// <summary>
        /// Both Duplicate and DuplicateGeometry go through the copy constructor, so they return a
        /// separate SupportBase.
        /// </summary>
        public override IGH_Goo Duplicate() => new SupportBaseGoo(this);
        public override IGH_GeometricGoo DuplicateGeometry() => new SupportBaseGoo(this);

        public override string ToString()
        {
            if (m_value == null)
                return "Null SupportBase";
            return $"Support {m_value.Size}×{m_value.Size}×{m_value.Thickness}";
        }

        /// <summary>
        /// This returns the stored instance itself, not a copy.
        /// </summary>
        public override object ScriptVariable() => m_value;

        public override bool CastFrom(object source)
        {
            if (source is SupportBase sup)
            {
                m_value = sup.Duplicate();
                return true;
            }
            if (source is SupportBaseGoo g)
            {
                // A goo source is unwrapped and its plate is duplicated, so the two goos do not
                // share an instance.
                m_value = g.Value.Duplicate();
                return true;
            }
            return base.CastFrom(source);
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // В брэп
            if (typeof(Q) == typeof(Brep))
            {
                // Each of the four geometry casts returns false and leaves target unchanged when
                // the plate yields no geometry.
                var brep = m_value.GetBrep();
                if (brep == null) return false;
                target = (Q)(object)brep;
                return true;
            }
            // В GH_Brep
            if (typeof(Q) == typeof(GH_Brep))
            {
                var brep = m_value.GetBrep();
                if (brep == null) return false;
                target = (Q)(object)new GH_Brep(brep);
                return true;
            }
            // В mesh
            if (typeof(Q) == typeof(Mesh))
            {
                var mesh = m_value.GetMesh();
                if (mesh == null) return false;
                target = (Q)(object)mesh;
                return true;
            }
            // В GH_Mesh
            if (typeof(Q) == typeof(GH_Mesh))
            {
                var mesh = m_value.GetMesh();
                if (mesh == null) return false;
                target = (Q)(object)new GH_Mesh(mesh);
                return true;
            }
            return base.CastTo(ref target);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Only the X and Y axes are written; on read, the Plane constructor rebuilds the
            // normal from them.
            var pl = m_value.CenterPlane;
            writer.SetDouble("OrgX", pl.OriginX);
            writer.SetDouble("OrgY", pl.OriginY);
            writer.SetDouble("OrgZ", pl.OriginZ);
            writer.SetDouble("XAxisX", pl.XAxis.X);
            writer.SetDouble("XAxisY", pl.XAxis.Y);
            writer.SetDouble("XAxisZ", pl.XAxis.Z);
            writer.SetDouble("YAxisX", pl.YAxis.X);
            writer.SetDouble("YAxisY", pl.YAxis.Y);
            writer.SetDouble("YAxisZ", pl.YAxis.Z);
            writer.SetInt32("Size", m_value.Size);
            writer.SetInt32("Thickness", m_value.Thickness);
            return true;
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Read starts from a default plate and then sets each stored field on it.
            m_value = new SupportBase();

            var ox = reader.GetDouble("OrgX"); var oy = reader.GetDouble("OrgY"); var oz = reader.GetDouble("OrgZ");
            var xx = reader.GetDouble("XAxisX"); var xy = reader.GetDouble("XAxisY"); var xz = reader.GetDouble("XAxisZ");
            var yx = reader.GetDouble("YAxisX"); var yy = reader.GetDouble("YAxisY"); var yz = reader.GetDouble("YAxisZ");
            m_value.CenterPlane = new Plane(
                new Point3d(ox, oy, oz),
                new Vector3d(xx, xy, xz),
                new Vector3d(yx, yy, yz));

            m_value.Size = reader.GetInt32("Size");
            m_value.Thickness = reader.GetInt32("Thickness");
            return true;
        }

        public override BoundingBox Boundingbox
        {
            get
            {
                // возвращаем bbox по мешу
                var mesh = m_value.GetMesh();
                return mesh?.GetBoundingBox(true) ?? BoundingBox.Empty;
            }
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            var bb = Boundingbox;
            // Here the box itself is transformed, not the geometry, so the result encloses the
            // transformed box and can be larger than a tight box around the transformed plate.
            bb.Transform(xform);
            return bb;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            // The transform is applied to a duplicate, so this goo's plate is left unchanged and a
            // new goo is returned.
            var sup = m_value.Duplicate();
            sup.CenterPlane.Transform(xform);
            return new SupportBaseGoo(sup);
        }

        /// <summary>
        /// Morph returns an unchanged copy, so space morphs have no effect on support plates.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph morph)
        {
            // не поддерживает морфинг
            return DuplicateGeometry();
        }

        #region IGH_PreviewData

        public BoundingBox ClippingBox => Boundingbox;

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            // The shaded preview draws the Brep, while the wire preview below draws mesh edges;
            // each is rebuilt on every draw.
            var brep = m_value.GetBrep();
            if (brep != null)
                args.Pipeline.DrawBrepShaded(brep, Material);
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            var mesh = m_value.GetMesh();
            if (mesh != null)
                args.Pipeline.DrawMeshWires(mesh, PreviewColor, 0);
        }

        #endregion
    }
}
