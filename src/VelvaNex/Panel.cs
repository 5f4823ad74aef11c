/*
 * Models one panel: a plane, a standard template, a rotation, two bevel angles and optional top
 * and bottom trim planes. Corners combines template, rotation and bevels in local coordinates,
 * then maps the result onto Plane. Trim state, validity and the mesh and Brep output are all
 * derived from that corner set each time they are read. The trimmed builders cut geometry only
 * when the corners straddle a trim plane. GetLabel encodes template, rotation, trim flag, bevels
 * in degrees and owning module.
 */
using Rhino.Geometry;
using System;

namespace JalviRex.VelvaNex
{
    public class Panel
    {
        /// <summary>
        /// Upper bevel bound in radians, shared by IsValid and IsValidWhyNot.
        /// </summary>
        private const double MaxBevelAngle = Math.PI / 2;

        /// <summary>
        /// Плоскость, к которой привязана панель.
        /// </summary>
        public Plane Plane { get; set; } = new Plane();

        /// <summary>
        /// Базовый «стоковый» шаблон панели (длина, высоты рёбер).
        /// </summary>
        public StandardPanel? StandardPanel { get; set; } = null;

        /// <summary>
        /// Позиция панели в модуле (Bottom-Left, Top-Right и т.д.).
        /// </summary>
        public PnlPosition Position { get; set; }

        /// <summary>
        /// Поворот панели (0, 90, 180, 270 градусов).
        /// </summary>
        public ushort Rotation { get; set; }

        /// <summary>
        /// Подпись модуля, к которому принадлежит панель (чтобы указывать при создании метки)
        /// </summary>
        public string ModuleLabel { get; set; } = "";

        /// <summary>
        /// Плоскость пересечения панели элементом несущей конструкции сверху.
        /// Может быть null, если пересечения нет.
        /// </summary>
        public Plane? TopTrimPlane { get; set; } = null;

        /// <summary>
        /// Плоскость пересечения панели элементом несущей конструкции снизу.
        /// Может быть null, если пересечения нет.
        /// </summary>
        public Plane? BottomTrimPlane { get; set; } = null;

        /// <summary>
        /// True whenever either trim plane is set, even if that plane does not cut the corners.
        /// TrimState tells those cases apart.
        /// </summary>
        public bool IsTrimmed => TopTrimPlane is not null || BottomTrimPlane is not null;

        /// <summary>
        /// Левый угол скоса панели. 
        /// Обычно 0 (или пусто). 
        /// Если задан, скос применяется к текущему эджу.
        /// </summary>
        public double BevelLeftAngle { get; set; }

        /// <summary>
        /// Правый угол скоса панели. 
        /// Обычно 0 (или пусто). 
        /// Если задан, скос применяется к текущему эджу.
        /// </summary>
        public double BevelRightAngle { get; set; }

        /// <summary>
        /// Recomputed from Corners on every read with no caching, so IsValid and each trimmed
        /// builder redo the corner geometry.
        /// </summary>
        public PanelTrimState TrimState => ComputeTrimState();

        /// <summary>
        /// Глобальные координаты углов панели
        /// </summary>
        public Point3d[] Corners
        {
            get
            {
                // The order matters. Corners are built in the template's local frame with rotation
                // applied, then bevelled as local points, then mapped into world space through
                // Plane.
                var localCorners = Utils.BuildCorners(StandardPanel, Rotation);
                Utils.ApplyBevels(ref localCorners, BevelLeftAngle, BevelRightAngle);
                return Utils.TransformToGlobalPlane(localCorners, Plane);
            }
        }
        public Panel() { }

        public Panel(
            Plane plane,
            StandardPanel? standardPanel,
            PnlPosition position,
            ushort rotation,
            string moduleLabel,
            Plane? topTrimPlane,
            Plane? bottomTrimPlane,
            double bevelLeftAngle,
            double bevelRightAngle)
        {
            Plane = plane;
            StandardPanel = standardPanel;
            Position = position;
            Rotation = rotation;
            ModuleLabel = moduleLabel;
            TopTrimPlane = topTrimPlane;
            BottomTrimPlane = bottomTrimPlane;
            BevelLeftAngle = bevelLeftAngle;
            BevelRightAngle = bevelRightAngle;
        }

        public bool IsValid
        {
            get
            {
                if (StandardPanel == null) return false;
                // Together the two tests admit only 0, 90, 180 and 270. For example, 45 fails the
                // modulo test and 360 fails the upper bound.
                if (Rotation % 90 != 0 || Rotation > 270) return false;
                if (BevelLeftAngle < 0 || BevelLeftAngle > MaxBevelAngle) return false;
                if (BevelRightAngle < 0 || BevelRightAngle > MaxBevelAngle) return false;
                // Outside means every corner lies on the positive-normal side of a trim plane.
                if (TrimState == PanelTrimState.Outside) return false;

                return true;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                if (Rotation % 90 != 0 || Rotation > 270) 
                    return "Rotation must be one of {0,90,180,270}.";
                if (BevelLeftAngle < 0 || BevelLeftAngle > MaxBevelAngle
                 || BevelRightAngle < 0 || BevelRightAngle > MaxBevelAngle)
                    return "Bevel angles must be in [0, Math.PI/2].";

                return string.Empty;
            }
        }

        /// <summary> Полная метка панели с локальным учётом поворота.</summary>
        public string GetLabel()
        {
            // Returning here avoids dereferencing StandardPanel when it is null, so any invalid
            // panel is labelled "Null Panel".
            if (!this.IsValid) 
                return "Null Panel";

            string label = StandardPanel.GetLabel();

            // Example: template "PNL_500.100:120", rotation 90, no trim planes, left bevel π/4,
            // right bevel 0 and module "M3:7" give "PNL_500.100:120_R90_BL45_BR0_@M3:7".
            label += $"_R{Rotation}";

            // The "-T" suffix marks that a trim plane is set, not that it actually cuts the panel.
            if (IsTrimmed)
                label += "-T";

            label += "_BL" + dToLab(BevelLeftAngle);
            label += "_BR" + dToLab(BevelRightAngle);

            label += $"_@{ModuleLabel}";

            return label;
        }

        public Mesh CreateMesh()
        {
            return Utils.GetPanelMesh(this.Corners);
        }

        public Mesh CreateTrimmedMesh()
        {
            Mesh base_mesh = this.CreateMesh();

            // Only OnBoundary panels are cut, top plane first and then bottom. Inside, Outside and
            // Unset panels all return the full mesh.
            if (this.TrimState == PanelTrimState.OnBoundary)
            {
                if (this.TopTrimPlane != null)
                    base_mesh = Utils.TrimMesh(base_mesh, (Plane)this.TopTrimPlane);
                if (this.BottomTrimPlane != null)
                    base_mesh = Utils.TrimMesh(base_mesh, (Plane)this.BottomTrimPlane);
            }

            return base_mesh;
        }

        public Brep CreateBrep()
        {
            return Utils.GetPanelBrep(this.Corners);
        }

        public Brep CreateTrimmedBrep()
        {
            Brep base_brep = this.CreateBrep();

            if (base_brep != null && this.TrimState == PanelTrimState.OnBoundary)
            {
                // The tolerance is read from Rhino's active document, so this path needs a
                // document to be open.
                double Eps = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

                if (TopTrimPlane != null)
                    base_brep = Utils.TrimBrepByPlane(base_brep, (Plane)this.TopTrimPlane, Eps, true);

                // A null result from the top trim ends the chain, so the bottom trim is never
                // attempted on it.
                if (base_brep == null) return null;

                if (BottomTrimPlane != null)
                    base_brep = Utils.TrimBrepByPlane(base_brep, (Plane)this.BottomTrimPlane, Eps, true);

                if (base_brep == null) return null;
            }

            return base_brep;
        }

        /// <summary>
        /// Trim planes are structs and are copied by value; StandardPanel, when there is one, is
        /// duplicated so the copy can be edited on its own.
        /// </summary>
        public Panel Duplicate()
        {
            return new Panel(
                Plane,
                StandardPanel?.Duplicate(),
                Position,
                Rotation,
                ModuleLabel,
                TopTrimPlane,
                BottomTrimPlane,
                BevelLeftAngle,
                BevelRightAngle
            );
        }

        /// <summary>
        /// Classifies the panel against the trim planes by the sign of each corner's distance,
        /// checking the top plane before the bottom plane.
        /// </summary>
        private PanelTrimState ComputeTrimState()
        {
            var corners = Corners;
            // Fewer than eight corners, or none at all, gives Unset before any plane is consulted.
            if (corners is null || corners.Length < 8)
                return PanelTrimState.Unset;

            if (TopTrimPlane.HasValue)
            {
                int pos = 0, neg = 0;

                foreach (var pt in corners)
                {
                    double d = TopTrimPlane.Value.DistanceTo(pt);
                    // Plane.DistanceTo is signed, and positive means the normal side. A corner
                    // lying exactly on the plane (d == 0) counts on the negative side.
                    if (d > 0) pos++;
                    else neg++;
                }

                if (pos == corners.Length) return PanelTrimState.Outside;
                // Example: 3 positive and 5 non-positive corners give OnBoundary. This returns at
                // once, so the bottom plane is not checked.
                if (pos > 0 && neg > 0) return PanelTrimState.OnBoundary;
            }

            // Reached only when the top plane is unset or has every corner on its non-positive
            // side.
            if (BottomTrimPlane.HasValue)
            {
                int pos = 0, neg = 0;

                foreach (var pt in corners)
                {
                    double d = BottomTrimPlane.Value.DistanceTo(pt);
                    if (d > 0) pos++;
                    else neg++;
                }

                if (pos == corners.Length) return PanelTrimState.Outside;
                if (pos > 0 && neg > 0) return PanelTrimState.OnBoundary;
            }

            // Inside means no plane is set, or every set plane has all corners on its non-positive
            // side.
            return PanelTrimState.Inside;
        }

        /// <summary>
        /// Plane and each trim plane are copied, transformed and written back because they are
        /// structs. Rotation and bevels are untouched; corners follow because they are derived from
        /// Plane.
        /// </summary>
        public void Transform(Transform xform)
        {
            var t = Plane;
            t.Transform(xform);
            Plane = t;

            if (TopTrimPlane.HasValue)
            {
                var ttp = TopTrimPlane.Value;
                ttp.Transform(xform);
                TopTrimPlane = ttp;
            }

            if (BottomTrimPlane.HasValue)
            {
                var btp = BottomTrimPlane.Value;
                btp.Transform(xform);
                BottomTrimPlane = btp;
            }
        }

        internal static string dToLab(double rad)
        {
            // Example: π/4 gives 45, which is within 1e-6 of a whole number, so "45". 0.5 rad
            // gives about 28.65, so "29*", where the star marks a rounded value.
            double deg = rad * (180.0 / Math.PI);
            double rounded = Math.Round(deg);

            // если близко к целому – пишем без десятичных,
            // иначе округляем и помечаем звёздочкой.
            return Math.Abs(deg - rounded) < 1e-6
                ? rounded.ToString(System.Globalization.CultureInfo.InvariantCulture)
                : $"{deg:F0}*";
        }
    }
}
