/*
 * Wraps a Module as Grasshopper geometric data so it can pass between components, be saved in a
 * definition, be transformed and be previewed. Casting in copies incoming modules with Duplicate.
 * Write and Read store the template label, the grid counts, the two bevel angles and the placement
 * plane, and Read rebuilds the module through its constructor. Bounds and both preview passes
 * rebuild trimmed meshes from the module's panels on every call, so nothing is cached and each
 * result reflects the current panels.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using JalviRex.VelvaNex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace JalviRex.VelvaNex
{
    public class ModuleGoo : GH_GeometricGoo<Module>, IGH_PreviewData
    {
        public ModuleGoo() : this((Module)null) { }

        /// <summary>
        /// A null module is replaced by an empty Module, so m_value is non-null once any
        /// constructor has run.
        /// </summary>
        public ModuleGoo(Module module)
        {
            m_value = module ?? new Module();                
        }

        /// <summary>
        /// Copies through Duplicate so the new goo does not share its Module with the source. A
        /// null source or a null value gives an empty Module.
        /// </summary>
        public ModuleGoo(ModuleGoo other) =>
            m_value = other?.Value?.Duplicate() ?? new Module();

        public override bool IsValid => m_value != null && m_value.IsValid;
        public override string IsValidWhyNot => m_value == null ? "No data" : m_value.IsValidWhyNot;

        public override string TypeName => "PanelModule";
        public override string TypeDescription => "Модуль из 4 панелей и опоры";

        public override IGH_Goo Duplicate() => new ModuleGoo(this);
        public override IGH_GeometricGoo DuplicateGeometry() => new ModuleGoo(this);

        public override string ToString()
        {
            return m_value == null ? "Null PanelModule" : "PanelModule " + m_value.ModuleLabel;
        }
        public override object ScriptVariable() => m_value;
        private static readonly System.Drawing.Color PreviewColor = Color.LightGray;
        private static readonly DisplayMaterial Material = new DisplayMaterial(PreviewColor);

        #region --- casting & I/O ---
        /// <summary>
        /// Both accepted sources are duplicated before being stored, so later edits to the source
        /// module do not change this goo. Any other source is left to the base class.
        /// </summary>
        public override bool CastFrom(object source)
        {
            if (source is Module module)
            {
                m_value = module.Duplicate();
                return true;
            }
            if (source is ModuleGoo other)
            {
                m_value = other.Value.Duplicate();
                return true;
            }
            return base.CastFrom(source);
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // Unlike CastFrom, this hands out the held Module itself rather than a duplicate, so a
            // receiver that changes it also changes this goo's value.
            if (typeof(Q) == typeof(Module))
            {
                target = (Q)(object)m_value;
                return true;
            }
            if (typeof(Q) == typeof(string))
            {
                target = (Q)(object)m_value.ModuleLabel;
                return true;
            }
            return base.CastTo(ref target);
        }

        public override bool Write(GH_IWriter writer)
        {
            // The template is written only as its label, which Read parses back with
            // StandardModule.TryParse, so Label and that parser must stay in step.
            writer.SetString("StdModuleLabel", m_value.StandardModule.Label);
            writer.SetInt32("GridU", m_value.GridU);
            writer.SetInt32("GridV", m_value.GridV);
            writer.SetDouble("BevelLeft", m_value.BevelLeftAngle);
            writer.SetDouble("BevelRight", m_value.BevelRightAngle);


            // --- Plane ---
            Plane pl = m_value.Plane;
            // Only the origin and the X and Y axes are stored. Read rebuilds the plane from them,
            // and the normal follows from the two axes.
            writer.SetDouble("OrgX", pl.OriginX);
            writer.SetDouble("OrgY", pl.OriginY);
            writer.SetDouble("OrgZ", pl.OriginZ);
            writer.SetDouble("XAxisX", pl.XAxis.X);
            writer.SetDouble("XAxisY", pl.XAxis.Y);
            writer.SetDouble("XAxisZ", pl.XAxis.Z);
            writer.SetDouble("YAxisX", pl.YAxis.X);
            writer.SetDouble("YAxisY", pl.YAxis.Y);
            writer.SetDouble("YAxisZ", pl.YAxis.Z);

            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            // If the label does not parse, Read returns false before touching m_value, so the
            // previous value stays. Standard panel ids that fail to parse are filtered out, so the
            // rebuilt list can hold fewer panels than the template's dictionary.
            string stdModuleLabel = reader.GetString("StdModuleLabel");
            if (!StandardModule.TryParse(stdModuleLabel, out var module)) return false;

            // The panels are rebuilt from the standard panels that the label names.
            var standardPanels = module.StandardPanels.Values
                .Select(p => StandardPanel.TryParse(p.Id, out var panel) ? panel : null)
                .Where(panel => panel != null)
                .ToList();

            //GridUVInfo
            int u = reader.GetInt32("GridU");
            int v = reader.GetInt32("GridV");

            //скосы
            double bevelL = reader.GetDouble("BevelLeft");
            double bevelR = reader.GetDouble("BevelRight");
            //Plane
            double ox = reader.GetDouble("OrgX");
            double oy = reader.GetDouble("OrgY");
            double oz = reader.GetDouble("OrgZ");
            double x1 = reader.GetDouble("XAxisX");
            double x2 = reader.GetDouble("XAxisY");
            double x3 = reader.GetDouble("XAxisZ");
            double y1 = reader.GetDouble("YAxisX");
            double y2 = reader.GetDouble("YAxisY");
            double y3 = reader.GetDouble("YAxisZ");
            // Keys are looked up by name, so the read order need not match Write. The constructor
            // takes origin, X axis and Y axis in that order.
            Plane pl = new Plane(new Point3d(ox, oy, oz),
                new Vector3d(x1, x2, x3),
                new Vector3d(y1, y2, y3));

            // The module is rebuilt from scratch with the parsed template, the reparsed panel
            // list, the grid counts and the bevels.
            m_value = new Module(pl, module, standardPanels, u, v, bevelL, bevelR);
            return true;
        }
        #endregion

        public override BoundingBox Boundingbox
        {
            get
            {
                // Meshes are rebuilt on every call and null meshes are skipped, as in the draw
                // methods; a module with no panels gives an empty box.
                IEnumerable<Mesh> m = m_value.Panels.Select(p =>p.CreateTrimmedMesh()).Where(mesh => mesh != null);
                BoundingBox totalbox = BoundingBox.Empty;
                // Union on an empty box takes the first mesh box, then grows to cover each further
                // one.
                foreach (Mesh mesh in m) totalbox.Union(mesh.GetBoundingBox(true));
                return totalbox;
            }
        }
        /// <summary>
        /// The axis-aligned box is transformed, not the meshes. Under a rotation the result
        /// encloses the turned box and can be larger than a box fitted to the turned geometry.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            BoundingBox box = Boundingbox;
            box.Transform(xform);
            return box;
        }

        /// <summary>
        /// The transform is applied to a duplicate, and this goo's module is left as it was.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            Module m = m_value.Duplicate();
            m.Transform(xform);
            return new ModuleGoo(m);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph morph)
        {
            return DuplicateGeometry();
        }

        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>
        /// Trimmed meshes are recreated from the panels on every redraw. Null meshes are skipped,
        /// and a module with no panels draws nothing.
        /// </summary>
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            List<Mesh> meshes = m_value.Panels.Select(panel => panel.CreateTrimmedMesh()).ToList();
            if (meshes != null && meshes.Count > 0)
            {
                foreach (Mesh mesh in meshes)
                {
                    if (mesh != null)
                        args.Pipeline.DrawMeshShaded(mesh, Material);
                }
            }
        }

        /// <summary>
        /// Draws the edges of the same freshly built meshes in black at thickness 1.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            List<Mesh> meshes = m_value.Panels.Select(panel => panel.CreateTrimmedMesh()).ToList();
            if (meshes != null && meshes.Count > 0)
            {
                foreach (Mesh mesh in meshes)
                {
                    if (mesh != null)
                        args.Pipeline.DrawMeshWires(mesh, System.Drawing.Color.Black,1);
                }
            }
        }
    }
}
