/*
 * Grasshopper component that lays out the four standard panels of a StandardModule around a base
 * plane and returns one Brep and one Mesh for each. Each module entry names a panel by Id, and
 * that Id is matched against the Label of the panels in the input list. All matched panels must
 * share one Size. Each panel is then built with its own rotation and moved into its quadrant, half
 * a panel plus half the gap away from the plane origin along both plane axes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    public class DisplayStandardModuleComponent : GH_Component
    {
        public DisplayStandardModuleComponent()
            : base("Display Standard Module", "DSM",
                  "Компонент Grasshopper для извлечения геометрии Standard Module.",
                  "VelvaNex", "Display")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("AF7A2B21-C84D-4FA3-BDF8-D14544953A83"); }
        }

        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new StandardPanelParam(), "List of Standard Panels", "SPs", "", GH_ParamAccess.list);
            pManager.AddParameter(new StandardModuleParam(), "Standard Module", "SM", "", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("SPanelBreps", "SPbs", "", GH_ParamAccess.list);
            pManager.AddMeshParameter("SPanelMeshes", "SPms", "", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<StandardPanel> standardPanels = new List<StandardPanel>();
            if (!DA.GetDataList(0, standardPanels)) // Получаем список
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "StandardModule не задан.");
                return;
            }

            StandardModule standardModule = null;
            if (!DA.GetData(1, ref standardModule) || standardModule == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "StandardModule не задан.");
                return;
            }

            Plane plane = Plane.WorldXY;
            DA.GetData(2, ref plane);

            ushort gap = standardModule.Gap;

            List<Brep> brepsGlobal = new List<Brep>();
            List<Mesh> meshesGlobal = new List<Mesh>();
            // 1. Собираем панели модуля
            var panels = standardModule.StandardPanels
                .Select(sp => (
                    position: sp.Key,
                    standardPanel: standardPanels.Find(x => x.Label == sp.Value.Id),
                    rotation: sp.Value.Rotation))
                .ToList();
            // === Проверка количества панелей ===
            if (panels.Count() != 4)
            {
                // The count check runs after the mapping, so a module with any other number of
                // entries aborts the whole solve by throwing instead of posting a runtime message.
                throw new Exception("Панелей в модуле должно быть 4!");
            }
            // === Проверяем одинаковость размеров панелей ===
            var uniqueSizes = panels.Select(p => p.standardPanel.Size).Distinct().ToList();
            if (uniqueSizes.Count != 1)
            {
                // A label with no matching panel gives a null standard panel, which fails in the Size
                // lookup above before this check.
                throw new Exception("У всех StandardPanel должен быть одинаковый Size!");
            }

            // All sizes are equal at this point, so the first one stands for the panel size.
            ushort panelSize = uniqueSizes[0];
                       
            // === Смещения панелей от центра модуля ===
            var centerOffset = (gap + panelSize) / 2.0;
            // Each panel centre sits half a panel plus half a gap from the module centre. With a
            // gap of 10 and a size of 600 the offset is (10 + 600) / 2.0 = 305, so neighbouring
            // centres end up 610 apart, which is the panel size plus the gap.
            var positionOffsets = new Dictionary<PnlPosition, (double dx, double dy)>
            {
                [PnlPosition.BottomLeft] = (-centerOffset, -centerOffset),
                [PnlPosition.BottomRight] = (centerOffset, -centerOffset),
                [PnlPosition.TopLeft] = (-centerOffset, centerOffset),
                [PnlPosition.TopRight] = (centerOffset, centerOffset)
            };

            // 2. Строим панели
            foreach (var sPanel in panels)
            {
                // Corners are built in panel-local coordinates with the rotation stored for this
                // slot, and are placed on the shifted plane afterwards.
                Point3d[] corners = Utils.BuildCorners(sPanel.standardPanel, sPanel.rotation);

                PnlPosition position = sPanel.position;
                // Plane is a struct, so this copy can take a new origin without moving the base
                // plane that the other panels use.
                Plane sPanelPlane = plane;
                var (dx, dy) = positionOffsets[position];
                // PointAt measures dx and dy along the plane's own X and Y axes, so the layout
                // follows the plane's orientation.
                sPanelPlane.Origin = sPanelPlane.PointAt(dx, dy);
                Point3d[] cornersGlobal = Utils.TransformToGlobalPlane(corners, sPanelPlane);

                Brep panelBrep = Utils.GetPanelBrep(cornersGlobal);
                Mesh panelMesh = Utils.GetPanelMesh(cornersGlobal);

                brepsGlobal.Add(panelBrep);
                meshesGlobal.Add(panelMesh);
            }
            // Breps and meshes share one order, the enumeration order of the module's entries.
            DA.SetDataList(0, brepsGlobal);
            DA.SetDataList(1, meshesGlobal);
        }
    
    }
}
