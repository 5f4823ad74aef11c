/*
 * Grasshopper component that reads a boundary rectangle, panel sizes, hole step, gap, minimum cut,
 * two offsets and an image path, and outputs panel outlines, hole polylines and meshes. The image
 * file is read once per solve into an ImageCache that is passed to the panel generator. After its
 * own checks, the component hands every value to HexByPanelSize. It then copies each resulting
 * Panel into three data trees that share the same {row; column} paths.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace JalviRex.HexByPanelSize
{
    public class HexByPanelSizeComponent : GH_Component
    {
        /// <summary>
        /// The arguments are name, nickname, description, category and subcategory as shown on the
        /// Grasshopper toolbar.
        /// </summary>
        public HexByPanelSizeComponent() : base("HexByPanelSize", "HBPS", "Description", "Tools", "FacadeTools") { }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Boundary", "B", "Область заполнения", GH_ParamAccess.item);
            pManager.AddNumberParameter("USize", "sU", "Размер панели по U", GH_ParamAccess.item);
            pManager.AddNumberParameter("VSize", "sV", "Размер панели по V", GH_ParamAccess.item);
            pManager.AddNumberParameter("Step", "S", "Шаг по горизонтали (размер отверстия)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Gap", "G", "Минимальный шаг между отверстиями", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("MinCutLength", "mL", "Минимальная длина отрезка реза.", GH_ParamAccess.item, 0.5);

            pManager.AddNumberParameter("PanelOffset", "pO", "Отступ от края панелей", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Отступ от края", GH_ParamAccess.item, 0.0);
            pManager.AddTextParameter("ImagePath", "p", "Адрес файла изображения.", GH_ParamAccess.item);
            pManager[4].Optional = true; //Также для gap
            pManager[5].Optional = true; //Также для minCutLength
            pManager[6].Optional = true; //Также для offset
            pManager[7].Optional = true; //Также для offset
            pManager[8].Optional = true; //Изображение
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Panels", "Pn", "Панели", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Hexes", "Hx", "Шестигранники", GH_ParamAccess.tree);
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rectangle3d boundary = default;
            // Any required input without data ends the solve here, before any output is set. The
            // literal starting values are overwritten when GetData succeeds, and optional inputs
            // fall back on the defaults registered above.
            if (!DA.GetData(0, ref boundary)) return;
            double panelSizeU = 600;
            if (!DA.GetData(1, ref panelSizeU)) return;
            double panelSizeV = 1200;
            if (!DA.GetData(2, ref panelSizeV)) return;
            double step = 0;
            if (!DA.GetData(3, ref step)) return;
            double gap = 0;
            if (!DA.GetData(4, ref gap)) return;
            double minCutLength = 0.5;
            if (!DA.GetData(5, ref minCutLength)) return;
            double panelOffset = 0;
            if (!DA.GetData(6, ref panelOffset)) return;
            double offsetD = 0;
            if (!DA.GetData(7, ref offsetD)) return;

            string? imagePath = null;
            ImageCache? cachedImage = null;
            // With no path, the component flags an error but keeps going, and a null image is
            // passed on to HexByPanelSize.
            if (DA.GetData(8, ref imagePath))
            {
                using (var sourceBmp = new System.Drawing.Bitmap(imagePath))
                {
                    // The file-backed bitmap is copied and the copy is handed to ImageCache, so
                    // the original is disposed, releasing the file, when the using block ends.
                    // ImageCache then copies the pixels into its own byte buffer.
                    cachedImage = new ImageCache(new System.Drawing.Bitmap(sourceBmp));
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Укажите файл изображения!");
            }

            //--------Начало конструктора----------//
            if (panelSizeU <= 0 || panelSizeV <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Размеры панели должны быть положительными");
                return;
            }

            // The step is checked only here; HexByPanelSize itself validates just the panel sizes.
            if (step <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Шаг должен быть положительным значением");
                return;
            }

            DataTree<Polyline> panels = new DataTree<Polyline>();
            DataTree<Polyline> holes = new DataTree<Polyline>();
            DataTree<Mesh> mesh = new DataTree<Mesh>();


            // Any exception while building or reading panels becomes a warning with its message
            // and stack trace. Whatever the trees already hold is still written to the outputs.
            try
            {
                HexByPanelSize panelGenerator = new HexByPanelSize(boundary, panelSizeU, panelSizeV, step, minCutLength, panelOffset, offsetD, gap, cachedImage);

                for (int i = 0; i < panelGenerator.Panels.Count; i++)
                {
                    for (int j = 0; j < panelGenerator.Panels[i].Count; j++)
                    {
                        // Path {i;j} is row i, column j of Panels. A panel's outline, holes and
                        // mesh all go under this same path.
                        GH_Path path = new GH_Path(i, j);

                        Panel panel = panelGenerator.Panels[i][j];

                        panels.Add(panel.Boundary, path);
                        holes.AddRange(panel.Holes, path);
                        mesh.Add(panel.Mesh, path);
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Ошибка: {ex.Message}\n{ex.StackTrace}");
            }


            DA.SetDataTree(0, panels);
            DA.SetDataTree(1, holes);
            DA.SetDataTree(2, mesh);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.grapes;

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("dc662a6d-6286-4256-918f-e8e0e78e1ee0");
    }
}
