/*
 * Grasshopper component that attaches a trim plane to a Panel only where that plane actually cuts
 * the panel. It meshes the panel, intersects the mesh with the given plane, averages the vertices
 * of all resulting polylines and moves the plane to that average while keeping its axes. The
 * result goes to a duplicate of the panel as its top trim plane. When the plane misses the mesh,
 * the original panel is passed on.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

namespace JalviRex.VelvaNex
{
    public class TrimPanelComponent : GH_Component
    {
        public TrimPanelComponent()
          : base("Trim Panel", "TrimPanel",
              "Добавляет TrimPlane к панели только если плоскость пересекает основание и центрирует её на пересечении",
              "VelvaNex", "Utils")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "SP", "Типовая панель", GH_ParamAccess.item);
            pManager.AddPlaneParameter("TrimPlane", "Pl", "Плоскость обрезки", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "SP", "Типовая панель c Trim", GH_ParamAccess.item);
            pManager.AddPlaneParameter("TrimPlane", "Pl", "Финальная плоскость TrimPlane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Panel panel = null;
            Plane trimPlane = Plane.Unset;

            if (!DA.GetData(0, ref panel) || panel == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Панель не задана.");
                return;
            }

            if (!DA.GetData(1, ref trimPlane))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Плоскость TrimPlane не задана.");
                return;
            }
            // The intersection test uses the mesh returned by CreateTrimmedMesh; an empty mesh is
            // reported the same way as a null one.
            Mesh panelMesh = panel.CreateTrimmedMesh();
            if (panelMesh == null || panelMesh.Vertices.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не удалось получить Mesh из панели.");
                return;
            }

            // 2. Пересечение Mesh с плоскостью
            Polyline[] intersections = Intersection.MeshPlane(panelMesh, trimPlane);

            // 3. Собираем вершины всех полилиний пересечения
            List<Point3d> intersectionPoints = new List<Point3d>();
            // Intersection.MeshPlane can return null when nothing intersects, hence the null check
            // before looping.
            if (intersections != null && intersections.Length > 0)
            {
                foreach (Polyline poly in intersections)
                {
                    intersectionPoints.AddRange(poly);
                }
            }

            if (intersectionPoints.Count == 0)
            {
                // Нет пересечений — оставляем как есть
                DA.SetData(0, panel);
                // The plane output is set to null, so downstream components receive no plane for
                // this case.
                DA.SetData(1, null);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "TrimPlane не пересекает Mesh панели.");
                return;
            }

            // 4. Вычисляем центроид
            Point3d centroid = Point3d.Origin;
            foreach (var pt in intersectionPoints)
                centroid += pt;
            // This is a plain average of all collected vertices: for (0,0,0), (2,0,0) and (2,2,0)
            // it gives (4/3, 2/3, 0).
            centroid = centroid / intersectionPoints.Count;

            // 5. Создаём выровненную плоскость в центре пересечения
            Plane finalTrimPlane = new Plane(centroid, trimPlane.XAxis, trimPlane.YAxis);

            // 6. Клонируем панель и вставляем TrimPlane
            Panel trimmedPanel = panel.Duplicate();
            // Only the top trim plane of the duplicate is set; its bottom trim plane is left as it
            // was duplicated.
            trimmedPanel.TopTrimPlane = finalTrimPlane;

            // 7. Вывод
            DA.SetData(0, trimmedPanel);
            DA.SetData(1, finalTrimPlane);
        }

        /// <summary>
        /// Saved definitions refer to the component by this Guid.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F7E47EA1-81B5-466C-A57F-B8D133A75FA1");
    }
}
