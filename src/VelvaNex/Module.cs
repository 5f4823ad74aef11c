/*
 * Builds a module of four panels laid out in a 2×2 grid around the origin of the module plane. The
 * main constructor looks up each layout slot's StandardPanel by label and checks that all four
 * share one size. It then offsets a copy of the module plane for each slot by half of size plus
 * gap. Only the outer-column panels receive the module's left and right bevels. Transform and
 * Duplicate keep the module plane and its panels in step.
 */
using Rhino.Geometry;
using JalviRex.VelvaNex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// GridU, GridV and both bevel angles have no setters, so they can only be given through a
    /// constructor.
    /// </summary>
    public class Module
    {
        /// <summary>
        /// Upper bevel bound in radians (90 degrees), shared by IsValid and IsValidWhyNot.
        /// </summary>
        private const double MaxBevelAngle = Math.PI / 2;

        /// <summary>
        /// Плоскость для модуля.
        /// Центр - центр модуля, Z - вверх (вектор "наружу").
        /// </summary>
        public Plane Plane { get; set; } = new Plane();

        /// <summary>
        /// Стандартный модуль. Содержит информацию о щелях и 4х StandardPanel.
        /// </summary>
        public StandardModule? StandardModule { get; set; } = null;

        /// <summary>
        /// Позиция по сетке U для размещения модуля.
        /// </summary>
        public int GridU { get; }

        /// <summary>
        /// Позиция по сетке V для размещения модуля.
        /// </summary>
        public int GridV { get; }

        /// <summary>
        /// Угол скоса для левого ребра.
        /// По умолчанию 0 (нет скоса).
        /// </summary>
        public double BevelLeftAngle { get; }

        /// <summary>
        /// Угол скоса для правого ребра.
        /// По умолчанию 0 (нет скоса).
        /// </summary>
        public double BevelRightAngle { get; }

        /// <summary>
        /// Панели 4x. В соответствии со StandardModule
        /// </summary>
        public Panel[] Panels { get; set; } = Array.Empty<Panel>();

        /// <summary>
        /// Example: GridU 3 and GridV 7 give "M3:7". The main constructor stamps this label on
        /// every panel it creates.
        /// </summary>
        public string ModuleLabel => $"M{GridU}:{GridV}";

        public string? Description { get; set; }

        /// <summary>
        /// Tests the same conditions as IsValidWhyNot, in the same order. The panels in Panels are
        /// not examined.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (StandardModule is null || !StandardModule.IsValid) return false;
                if (GridU < 0 || GridV < 0) return false;
                if (BevelLeftAngle < 0 || BevelLeftAngle > MaxBevelAngle) return false;
                if (BevelRightAngle < 0 || BevelRightAngle > MaxBevelAngle) return false;
                return true;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                if (StandardModule is null || !StandardModule.IsValid)
                    return "Invalid ModuleType";
                if (GridU < 0 || GridV < 0)
                    return "Grid indices must be non-negative";
                if (BevelLeftAngle < 0 || BevelLeftAngle > MaxBevelAngle
                 || BevelRightAngle < 0 || BevelRightAngle > MaxBevelAngle)
                    return "Bevel angles must be in [0, Math.PI/2]";

                return string.Empty; // Пустая строка, если всё в норме
            }
        }

        public Module() { }

        /// <summary>
        /// Throws when the layout does not resolve to exactly four entries, or when their
        /// StandardPanel sizes differ.
        /// </summary>
        public Module(
            Plane modulePlane,
            StandardModule standardModule,
            List<StandardPanel> standardPanels,
            int gridU,
            int gridV,
            double moduleBevelLeftAngle,
            double moduleBevelRightAngle)
        {
            Plane = modulePlane;
            StandardModule = standardModule;
            GridU = gridU;
            GridV = gridV;
            BevelLeftAngle = moduleBevelLeftAngle;
            BevelRightAngle = moduleBevelRightAngle;

            // Each layout entry is paired with the first StandardPanel in standardPanels whose
            // Label equals the stored id. Find yields null when no label matches.
            var spTuples = standardModule.StandardPanels
                .Select(sp => (
                    Position: sp.Key,
                    StdPanel: standardPanels.Find(x => x.Label == sp.Value.Id),
                    Rotation: sp.Value.Rotation
                )).ToList();

            if (spTuples.Count() != 4)
            {
                throw new Exception("Панелей в модуле должно быть 4!");
            }

            // Distinct sizes must collapse to a single value. For example, sizes 500, 500, 500,
            // 600 give two values and throw.
            List<ushort> sizes = spTuples.Select(p => p.StdPanel.Size).Distinct().ToList();

            if (sizes.Count != 1)
            {
                throw new Exception("У всех StandardPanel должен быть одинаковый Size!");
            }

            ushort panelSize = sizes[0];
            // The cast keeps the half exact: Gap 11 and Size 500 give 255.5 rather than 255. With
            // Gap 10 and Size 500, panel origins sit at ±255, so neighbouring origins are 510
            // apart, which is one size plus one gap.
            double halfGapAndSize = ((double)standardModule.Gap + panelSize) / 2;

            // Offsets are in the module plane's local X and Y. The left column takes negative X
            // and the bottom row takes negative Y.
            Dictionary<PnlPosition, (double, double)> offsetDirections =
                new()
                {
                    { PnlPosition.BottomLeft, (-halfGapAndSize, -halfGapAndSize) },
                    { PnlPosition.BottomRight,(halfGapAndSize, -halfGapAndSize) },
                    { PnlPosition.TopLeft, (-halfGapAndSize,  halfGapAndSize) },
                    { PnlPosition.TopRight, (halfGapAndSize,  halfGapAndSize) }
                };

            List<Panel> panels = new List<Panel>();
            foreach (var panel in spTuples)
            {
                PnlPosition pnlPos = panel.Position;
                StandardPanel sPanel = panel.StdPanel;
                ushort rotation = panel.Rotation;

                #region FilledPanelPlane
                // Plane is a struct, so this is a copy. Moving its origin leaves modulePlane and
                // this.Plane unchanged.
                Plane filledPnlPlane = modulePlane;

                (double moveX, double moveY) = offsetDirections[pnlPos];
                // PointAt measures along the plane's own X and Y axes, so the offset follows the
                // module's orientation. The panel plane keeps the module's axes.
                filledPnlPlane.Origin = filledPnlPlane.PointAt(moveX, moveY);
                #endregion

                #region SetPanelBevel

                // Only outer edges take a module bevel. Left-column panels get BevelLeftAngle as
                // their left bevel and right-column panels get BevelRightAngle as their right
                // bevel; inner edges get 0.
                Dictionary<PnlPosition, (double BL, double BR)> bevelDirections =
                    new()
                    {
                        { PnlPosition.BottomLeft, (BevelLeftAngle, 0) },
                        { PnlPosition.BottomRight, (0, BevelRightAngle) },
                        { PnlPosition.TopLeft, (BevelLeftAngle, 0) },
                        { PnlPosition.TopRight, (0, BevelRightAngle) }
                    };

                (double panelBevelLeftAngle, double panelBevelRightAngle) = bevelDirections[pnlPos];

                #endregion

                // Both trim planes are passed as null, so new panels start with IsTrimmed false.
                Panel filledPanel = new Panel(
                    filledPnlPlane,
                    sPanel,
                    pnlPos,
                    rotation,
                    ModuleLabel,
                    null,
                    null,
                    panelBevelLeftAngle,
                    panelBevelRightAngle);

                panels.Add(filledPanel);
            }

            // Panels follow the enumeration order of the layout dictionary, so look up a slot by
            // Panel.Position rather than by array index.
            Panels = panels.ToArray();
        }

        /// <summary>
        /// Stores the given panels as they are, with no count or size checks. Duplicate relies on
        /// this constructor.
        /// </summary>
        public Module(
            Plane modulePlane,
            StandardModule standardModule,
            int gridU,
            int gridV,
            double bevelLeftAngle,
            double bevelRightAngle,
            Panel[] panels)
        {
            Plane = modulePlane;
            StandardModule = standardModule;
            GridU = gridU;
            GridV = gridV;
            BevelLeftAngle = bevelLeftAngle;
            BevelRightAngle = bevelRightAngle;
            Panels = panels;
        }

        /// <summary>
        /// Creates a module with the same settings but an empty Panels array.
        /// </summary>
        public Module(
            Plane modulePlane,
            StandardModule standardModule,
            int gridU,
            int gridV,
            double bevelLeftAngle,
            double bevelRightAngle)
        {
            Plane = modulePlane;
            StandardModule = standardModule;
            GridU = gridU;
            GridV = gridV;
            BevelLeftAngle = bevelLeftAngle;
            BevelRightAngle = bevelRightAngle;
            Panels = Array.Empty<Panel>();
        }

        /// <summary>
        /// The plane is read into a local, transformed and written back, because transforming the
        /// struct returned by the getter would not persist. Each panel then moves its own plane and
        /// trim planes.
        /// </summary>
        public void Transform(Transform xform)
        {
            var t = Plane;
            t.Transform(xform);
            Plane = t;
            foreach (var panel in Panels)
                panel.Transform(xform);
        }

        /// <summary>
        /// Panels are copied through Panel.Duplicate, but the copy shares the same StandardModule
        /// instance as the original.
        /// </summary>
        public Module Duplicate()
        {
            var panelCopies = Panels.Select(p => p.Duplicate()).ToArray();
            return new Module(
                this.Plane,
                this.StandardModule,
                this.GridU,
                this.GridV,
                this.BevelLeftAngle,
                this.BevelRightAngle,
                panelCopies);
        }

    }
}
