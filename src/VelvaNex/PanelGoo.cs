/*
 * Wraps a single Panel as Grasshopper geometric data: it converts panels to and from text, Brep
 * and Mesh, saves and loads them in a definition, applies transforms and draws previews. Every
 * geometric view of the panel, including bounds, casts and both preview passes, is produced on
 * demand by CreateTrimmedMesh or CreateTrimmedBrep, so nothing is cached. Write and Read share a
 * fixed set of keys. Flags record whether each trim plane was stored, and the two private helpers
 * keep the axis keys of both trim planes in one naming scheme.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using JalviRex.VelvaNex;
using System.Runtime.CompilerServices;

namespace JalviRex.VelvaNex
{
    public class PanelGoo : GH_GeometricGoo<Panel>, IGH_PreviewData
    {
        public PanelGoo() : this((Panel)null) { }

        /// <summary>
        /// A null panel is replaced by an empty Panel, so m_value is non-null after construction.
        /// </summary>
        public PanelGoo(Panel panel)
        {
            m_value = panel ?? new Panel();
        }

        /// <summary>
        /// Duplicates the source's panel so the two goos never share one instance. A missing source
        /// or value yields an empty Panel.
        /// </summary>
        public PanelGoo(PanelGoo other) =>
            m_value = other?.Value?.Duplicate() ?? new Panel();

        public override bool IsValid => m_value != null && m_value.IsValid;
        public override string IsValidWhyNot => m_value == null ? "No data" : m_value.IsValidWhyNot;

        public override string TypeName => "Panel";
        public override string TypeDescription => "Экземпляр панели с позицией, подрезкой и скосами";

        public override IGH_Goo Duplicate() => new PanelGoo(this);
        public override IGH_GeometricGoo DuplicateGeometry() => new PanelGoo(this);

        public override string ToString()
        {
            return m_value == null ? "Null Panel" : m_value.GetLabel();
        }
        public override object ScriptVariable() => m_value;              
        private static readonly System.Drawing.Color PreviewColor = System.Drawing.Color.Green;
        /// <summary>
        /// Shared by all instances. The wire pass draws in the same green as the shaded pass.
        /// </summary>
        private static readonly DisplayMaterial Material = new DisplayMaterial(PreviewColor);

        #region --- casting & I/O ---
        /// <summary>
        /// Incoming panels are duplicated before being kept, so the source can change afterwards
        /// without affecting this goo.
        /// </summary>
        public override bool CastFrom(object source)
        {
            if (source is Panel panel)
            {
                m_value = panel.Duplicate();
                return true;
            }
            if (source is PanelGoo other)
            {
                m_value = other.Value.Duplicate();
                return true;
            }
            return base.CastFrom(source);
        }

        /// <summary>
        /// Each supported target type is tested in turn. Geometric targets are generated on request
        /// from the trimmed geometry, and anything unmatched falls through to the base class.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            // --- Приведение к строке ---
            if (typeof(Q) == typeof(string))
            {
                if (!m_value.IsValid)
                {
                    return true;
                }

                target = (Q)(object)m_value.GetLabel();
                return true;
            }
            // --- Приведение к Brep ---
            if (typeof(Q) == typeof(Brep))
            {
                if (!m_value.IsValid)
                {
                    return true;
                }

                Brep brep = m_value.CreateTrimmedBrep();
                // A valid panel whose trimmed Brep cannot be built reports a failed cast, so the
                // caller is not handed a null Brep.
                if (brep == null) return false;

                target = (Q)(object)brep;
                return true;
            }

            // --- Приведение к GH_Brep ---
            if (typeof(Q) == typeof(GH_Brep))
            {
                if (!m_value.IsValid)
                {
                    return true; // ничего не создаётся
                }

                Brep brep = m_value.CreateTrimmedBrep();
                if (brep == null) return false;

                // Uses the same construction as the Brep case, wrapped in Grasshopper's Brep goo
                // for targets that want goo rather than raw geometry.
                target = (Q)(object)new GH_Brep(brep);
                return true;
            }
            // --- Приведение к Mesh ---
            if (typeof(Q) == typeof(Mesh))
            {
                if (!m_value.IsValid)
                {
                    return true; // ничего не создаём
                }

                // Mirrors the Brep path but uses the trimmed mesh, which is the same geometry the
                // previews and bounds are built from.
                Mesh mesh = m_value.CreateTrimmedMesh();
                if (mesh == null) return false;

                target = (Q)(object)mesh;
                return true;
            }

            // --- Приведение к GH_Mesh ---
            if (typeof(Q) == typeof(GH_Mesh))
            {
                if (!m_value.IsValid)
                {
                    return true; // ничего не создаём
                }

                Mesh mesh = m_value.CreateTrimmedMesh();
                if (mesh == null) return false;

                target = (Q)(object)new GH_Mesh(mesh);
                return true;
            }
            // --- Приведение к Panel ---
            if (typeof(Q) == typeof(Panel))
            {
                // An invalid panel casts to null with success. A valid one is duplicated, so the
                // receiver can modify its copy without touching this goo.
                if (!m_value.IsValid)
                {
                    target = (Q)(object)null;
                    return true;
                }

                target = (Q)(object)m_value.Duplicate();
                return true;
            }

            return base.CastTo(ref target);
        }

        /// <summary>
        /// Every key written here is read back under the same name by Read. Renaming a key in only
        /// one of the two methods stops saved files from loading correctly.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Standard panel properties; a panel without one writes none and reads back without one
            if (m_value.StandardPanel != null)
            {
                writer.SetInt32("Size", m_value.StandardPanel.Size);
                writer.SetInt32("EdgeA", m_value.StandardPanel.EdgeHeightA);
                writer.SetInt32("EdgeB", m_value.StandardPanel.EdgeHeightB);
            }

            // Panel instance properties
            writer.SetInt32("Position", (int)m_value.Position);
            // The position enum is stored as its integer value, so the numeric values of
            // PnlPosition must stay stable for saved files to load.
            writer.SetInt32("Rotation", m_value.Rotation);
            writer.SetString("Module", m_value.ModuleLabel);

            // --- TopTrimPlane ---
            writer.SetBoolean("HasTopTrim", m_value.TopTrimPlane.HasValue);
            // Each trim plane is written as its origin and its X and Y axes.
            if (m_value.TopTrimPlane.HasValue)
            {
                var pl = m_value.TopTrimPlane.Value.Origin;
                writer.SetDouble("TopTrimOx", pl.X);
                writer.SetDouble("TopTrimOy", pl.Y);
                writer.SetDouble("TopTrimOz", pl.Z);
                // The axis keys take the prefix given here, which must match the prefix passed to
                // ReadPlane for the same plane.
                WriteAxes(writer, "TopTrim", m_value.TopTrimPlane.Value);
            }

            // The bottom trim plane follows the same flag-then-values pattern under the BotTrim
            // prefix.
            writer.SetBoolean("HasBottomTrim", m_value.BottomTrimPlane.HasValue);
            if (m_value.BottomTrimPlane.HasValue)
            {
                var pl = m_value.BottomTrimPlane.Value.Origin;
                writer.SetDouble("BotTrimOx", pl.X);
                writer.SetDouble("BotTrimOy", pl.Y);
                writer.SetDouble("BotTrimOz", pl.Z);
                WriteAxes(writer, "BotTrim", m_value.BottomTrimPlane.Value);
            }

            writer.SetDouble("BevelL", m_value.BevelLeftAngle);
            writer.SetDouble("BevelR", m_value.BevelRightAngle);

            // The panel's own placement plane is stored last, again as an origin plus X and Y
            // axes.
            Point3d origin = m_value.Plane.Origin;
            Vector3d xAxis = m_value.Plane.XAxis;
            Vector3d yAxis = m_value.Plane.YAxis;
            writer.SetDouble("P_Ox", origin.X);
            writer.SetDouble("P_Oy", origin.Y);
            writer.SetDouble("P_Oz", origin.Z);
            writer.SetDouble("P_Xx", xAxis.X);
            writer.SetDouble("P_Xy", xAxis.Y);
            writer.SetDouble("P_Xz", xAxis.Z);
            writer.SetDouble("P_Yx", yAxis.X);
            writer.SetDouble("P_Yy", yAxis.Y);
            writer.SetDouble("P_Yz", yAxis.Z);

            return true;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Whether the Size key is present decides whether a standard panel is restored, and
            // EdgeA and EdgeB are read only in that case. When Size is missing, the panel is
            // rebuilt with a null standard panel, matching a Write that skipped that block. Only
            // Size and the two edge heights are set on the restored object.
            int size = 0;
            var sizeDef = !reader.TryGetInt32("Size", ref size) ? null : new StandardPanel
            {
                Size = (ushort)size,
                EdgeHeightA = (ushort)reader.GetInt32("EdgeA"),
                EdgeHeightB = (ushort)reader.GetInt32("EdgeB")
            };
            // Values stored as Int32 are narrowed back to the enum, and to ushort for the
            // rotation.
            PnlPosition pos = (PnlPosition)reader.GetInt32("Position");
            ushort rotation = (ushort)reader.GetInt32("Rotation");
            string mod = reader.GetString("Module");

            Plane? topTrim = null;
            // Trim plane keys are read only when their flag is true, since Write omits them
            // otherwise.
            if (reader.GetBoolean("HasTopTrim"))
            {
                double ox = reader.GetDouble("TopTrimOx");
                double oy = reader.GetDouble("TopTrimOy");
                double oz = reader.GetDouble("TopTrimOz");
                topTrim = ReadPlane(reader, "TopTrim", new Point3d(ox, oy, oz));
            }

            Plane? botTrim = null;
            if (reader.GetBoolean("HasBottomTrim"))
            {
                double ox = reader.GetDouble("BotTrimOx");
                double oy = reader.GetDouble("BotTrimOy");
                double oz = reader.GetDouble("BotTrimOz");
                botTrim = ReadPlane(reader, "BotTrim", new Point3d(ox, oy, oz));
            }

            double bevelL = reader.GetDouble("BevelL");
            double bevelR = reader.GetDouble("BevelR");

            double originX = reader.GetDouble("P_Ox");
            double originY = reader.GetDouble("P_Oy");
            double originZ = reader.GetDouble("P_Oz");

            double xAxisX = reader.GetDouble("P_Xx");
            double xAxisY = reader.GetDouble("P_Xy");
            double xAxisZ = reader.GetDouble("P_Xz");

            double yAxisX = reader.GetDouble("P_Yx");
            double yAxisY = reader.GetDouble("P_Yy");
            double yAxisZ = reader.GetDouble("P_Yz");

            var plane = new Plane(
                new Point3d(originX, originY, originZ),
                new Vector3d(xAxisX, xAxisY, xAxisZ),
                new Vector3d(yAxisX, yAxisY, yAxisZ)
            );

            // All restored parts go into the Panel constructor. m_value is replaced only after
            // every key has been read.
            Panel p = new Panel
                (plane,
                sizeDef,
                pos,
                rotation,
                mod,
                topTrim,
                botTrim,
                bevelL,
                bevelR
                );

            m_value = p;
            return true;
        }

        /// <summary>
        /// Writes a plane's X and Y axes under the prefix followed by Xx, Xy, Xz, Yx, Yy and Yz.
        /// The caller writes the origin separately.
        /// </summary>
        private static void WriteAxes(GH_IO.Serialization.GH_IWriter writer, string prefix, Plane plane)
        {
            writer.SetDouble(prefix + "Xx", plane.XAxis.X);
            writer.SetDouble(prefix + "Xy", plane.XAxis.Y);
            writer.SetDouble(prefix + "Xz", plane.XAxis.Z);
            writer.SetDouble(prefix + "Yx", plane.YAxis.X);
            writer.SetDouble(prefix + "Yy", plane.YAxis.Y);
            writer.SetDouble(prefix + "Yz", plane.YAxis.Z);
        }

        /// <summary>
        /// Counterpart of WriteAxes: reads the six axis keys under the same prefix and combines
        /// them with an origin the caller has already read.
        /// </summary>
        private static Plane ReadPlane(GH_IO.Serialization.GH_IReader reader, string prefix, Point3d origin)
        {
            return new Plane(origin,
                new Vector3d(reader.GetDouble(prefix + "Xx"), reader.GetDouble(prefix + "Xy"), reader.GetDouble(prefix + "Xz")),
                new Vector3d(reader.GetDouble(prefix + "Yx"), reader.GetDouble(prefix + "Yy"), reader.GetDouble(prefix + "Yz")));
        }
        #endregion

        #region --- geometry & transform ---
        public override BoundingBox Boundingbox
        {
            get
            {
                // Built from the trimmed mesh each time it is requested. A panel whose mesh cannot
                // be created gives an empty box.
                Mesh clip = m_value.CreateTrimmedMesh();
                return clip?.GetBoundingBox(true) ?? BoundingBox.Empty;
            }
        }

        /// <summary>
        /// Unlike transforming Boundingbox, this transforms the mesh itself before boxing it, so
        /// the box stays tight under rotation.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            var clip = m_value.CreateTrimmedMesh();
            if (clip == null) return BoundingBox.Empty;

            clip.Transform(xform);
            return clip.GetBoundingBox(true);
        }

        /// <summary>
        /// Works on a duplicate so the panel in this goo is left untouched.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            Panel p = m_value.Duplicate();
            p.Transform(xform);
            return new PanelGoo(p);
        }        

        public override IGH_GeometricGoo Morph(SpaceMorph morph)
        {
            Panel p = m_value.Duplicate();
            morph.Morph(p.CreateTrimmedMesh());
            return new PanelGoo(p);
        }
        #endregion

        #region --- drawing ---
        public BoundingBox ClippingBox => Boundingbox;

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            // The mesh is rebuilt on every redraw, and nothing is drawn when it is null.
            Mesh mesh = m_value.CreateTrimmedMesh();
            if (mesh != null)
                args.Pipeline.DrawMeshShaded(mesh, Material);
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Draws the edges of the same freshly built mesh in the shared preview colour.
            Mesh mesh = m_value.CreateTrimmedMesh();
            if (mesh != null)
                args.Pipeline.DrawMeshWires(mesh, PreviewColor,0);
        }
        #endregion
    }
}
