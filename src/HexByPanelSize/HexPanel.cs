/*
 * Grasshopper component that splits each input rectangle into fixed counts of sub-panels and fills
 * each sub-panel with a honeycomb of hexagons. For every rectangle, PanelDivision yields the
 * sub-panels and PlanesGridRectangle gives the hex centre planes of each one. HexesGridRectangle
 * draws a hexagon on each plane, and UVsPoints expresses each centre in the original rectangle's
 * 0–1 coordinates. All four outputs are trees keyed by input path, rectangle index and sub-panel
 * index. Within each sub-panel branch, the planes, hexagons and parameters are parallel lists.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace JalviRex.HexByPanelSize
{
    public class HexPanel : GH_Component
    {
        public HexPanel() : base("HexPanel", "HP", "Панель из шестигранников", "DALRARIA", "FacadeTools") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Boundary", "B", "Область заполнения", GH_ParamAccess.tree);

            pManager.AddIntegerParameter("UCount", "cU", "Число делений по U", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("VCount", "cV", "Число делений по V", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Step", "S", "Шаг по горизонтали", GH_ParamAccess.item);

            pManager.AddNumberParameter("PanelOffset", "pO", "Отступ от края панелей", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Offset", "O", "Отступ от края", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Panels", "Pn", "Панели", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Hexes", "Hex", "Шестигранники", GH_ParamAccess.tree);
            pManager.AddPlaneParameter("HexPosition", "Pl", "Плоскости шестигранников", GH_ParamAccess.tree);
            pManager.AddPointParameter("Parameter", "t", "Параметры точек", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Rectangle> rectangles = new GH_Structure<GH_Rectangle>();

            if (!DA.GetDataTree(0, out rectangles)) return;
            int horDivision = 0;
            if (!DA.GetData(1, ref horDivision)) return;
            int verDivision = 0;
            if (!DA.GetData(2, ref verDivision)) return;
            double step = 0;
            if (!DA.GetData(3, ref step)) return;
            double panelOffset = 0;
            if (!DA.GetData(4, ref panelOffset)) return;
            double offset = 0;
            if (!DA.GetData(5, ref offset)) return;

            DataTree<Rectangle3d> panels = new DataTree<Rectangle3d>();
            DataTree<Plane> hexPlanes = new DataTree<Plane>();
            DataTree<Polyline> hexes = new DataTree<Polyline>();
            DataTree<Point3d> parameter = new DataTree<Point3d>();


            for (int i = 0; i < rectangles.Branches.Count; i++)
            {
                List<Rectangle3d> boundaries = rectangles.get_DataList(i).ConvertAll(x => x.Value);

                for (int j = 0; j < boundaries.Count; j++)
                {
                    List<Rectangle3d> divisionedPanels = PanelDivision(boundaries[j], horDivision, verDivision, panelOffset);
                    // The path is the input branch path extended by rectangle index j. Sub-panel
                    // index k is appended below, so each sub-panel gets its own branch.
                    GH_Path path = rectangles.Paths[i].AppendElement(j);

                    for (int k = 0; k < divisionedPanels.Count; k++)
                    {
                        panels.Add(divisionedPanels[k], path.AppendElement(k));

                        List<Plane> hexGrid = PlanesGridRectangle(divisionedPanels[k], offset, step);
                        foreach (var plane in hexGrid)
                        {
                            hexPlanes.Add(plane, path.AppendElement(k));

                            // A circumradius of step·2/3 makes 1.5·R equal to the column step, so
                            // hexagons at the grid's spacing tile edge to edge. Example: step 30
                            // gives R = 20.
                            Polyline hex = HexesGridRectangle(plane, step * 2 / 3);
                            hexes.Add(hex, path.AppendElement(k));

                            // The parameter is measured against boundaries[j], the whole undivided
                            // rectangle rather than the sub-panel, so values run across all
                            // sub-panels of one input.
                            Point3d para = UVsPoints(boundaries[j], plane);
                            parameter.Add(para, path.AppendElement(k));
                        }
                    }


                }
            }

            DA.SetDataTree(0, panels);
            DA.SetDataTree(1, hexes);
            DA.SetDataTree(2, hexPlanes);
            DA.SetDataTree(3, parameter);
        }

        /// <summary>
        /// Re-origins the local copy at corner 0, expresses the plane origin in that frame and
        /// divides by width and height. Example: in a 2000 × 1000 rectangle, a centre at local
        /// (500, 250) gives (0.25, 0.25, 0). Rectangle3d is a struct, so the caller's rectangle is
        /// untouched.
        /// </summary>
        public static Point3d UVsPoints(Rectangle3d boundary, Plane planesOfPanel)
        {
            boundary.RecenterPlane(0);
            boundary.Plane.RemapToPlaneSpace(planesOfPanel.Origin, out Point3d result);
            result = new Point3d(result.X / boundary.Width, result.Y / boundary.Height, 0);
            return result;
        }

        /// <summary>
        /// Regular hexagon inscribed in the circle with its vertices starting on the plane's X
        /// axis. Its reach is R along X and R·√3/2 along Y.
        /// </summary>
        public static Polyline HexesGridRectangle(Plane plane, double circumradius)
        {
            return Polyline.CreateInscribedPolygon(new Circle(plane, circumradius), 6);
        }

        /// <summary>
        /// Генерирует сетку прямоугольников, заполняющих заданный Плоскость. 
        /// </summary>
        public static List<Rectangle3d> PanelDivision(Rectangle3d boundary, int nW, int nH, double panelOffset)
        {
            //Локализация Плоскости
            boundary.RecenterPlane(boundary.Corner(0));
            // The plane is re-origined at corner 0, so these domains start at 0, which
            // DivideInterval relies on.
            Interval interValU = new Interval(0, boundary.Width);
            Interval interValV = new Interval(0, boundary.Height);

            //Список для хранения результатов
            List<Rectangle3d> result = new List<Rectangle3d>();

            //Задемарфикация
            List<Interval> uGrid = DivideInterval(interValU, nW, panelOffset);
            List<Interval> vGrid = DivideInterval(interValV, nH, panelOffset);

            // u is the outer loop, so sub-panel index k = u·nH + v, and sub-panels are listed
            // column by column. A count of zero or less yields no sub-panels.
            for (int u = 0; u < nW; u++)
            {
                for (int v = 0; v < nH; v++)
                {
                    result.Add(new Rectangle3d(boundary.Plane, uGrid[u], vGrid[v]));
                }
            }

            return result;
        }

        /// <summary>
        /// Splits [0, T1] into count equal parts and ignores T0. Each part is inset by offset at
        /// both ends, so neighbours are 2·offset apart and the outer parts sit offset inside the
        /// domain. Example: domain 0–1000, count 2 and offset 10 give 10–490 and 510–990.
        /// </summary>
        public static List<Interval> DivideInterval(Interval domain, int count, double offset)
        {
            List<Interval> result = new List<Interval>();
            double part = domain.T1 / count;
            for (int i = 0; i < count; i++)
            {
                result.Add(new Interval(0 + offset + part * i, 0 - offset + part * (i + 1)));
            }

            return result;
        }

        /// <summary>
        /// Функция, которая генерирует Плоскости для шестигранной сетки, вписанной в заданный прямоугольник.
        /// </summary>
        public static List<Plane> PlanesGridRectangle(Rectangle3d rectangle, double offset, double hStep)
        {
            // Горизонтальный и вертикальный отступы от краев
            double vStep = hStep / Math.Cos(Math.PI / 6) / 2.0; //sqrt(3) * R
            // hStep/√3 is the half-height (apothem) of a hexagon whose circumradius is 2·hStep/3.
            // It serves as both the row spacing and the vertical margin; for example, hStep 30
            // gives 17.32.
            double radius = vStep;
            // Equals the hexagon circumradius 2·hStep/3, the horizontal reach of a hex from its
            // centre; for example, 20 for hStep 30.
            double xOffset = radius / Math.Cos(Math.PI / 6);

            double xOffsetValue = offset + xOffset;
            double yOffsetValue = offset + radius;

            // Рабочая область
            double workWidth = rectangle.Width - xOffsetValue * 2;
            double workHeight = rectangle.Height - yOffsetValue * 2;

            // Расчёт количества горизонтальных и вертикальных рядов
            double horizontalRowCount = (Math.Floor(workWidth / hStep)) + 1;
            // Counts how many centres fit between the margins, offset included. Example: width
            // 200, offset 0 and hStep 30 give xOffsetValue 20, workWidth 160 and floor(5.33) + 1 =
            // 6 columns. If the margins leave less than zero width, the count drops to zero or
            // below and no planes are made.
            double verticalRowCount = (Math.Floor(workHeight / vStep)) + 1;

            Plane plane = rectangle.Plane;

            // Расчёт отступа для центрирования решётки
            double xCenter = (rectangle.Width - xOffset * 2 - hStep * (horizontalRowCount - 1)) / 2;
            // Centring splits the spare space equally, measured from the hexes' outer reach
            // without the offset. Continuing the example, (200 - 40 - 150)/2 = 5, so centres sit
            // at 25 … 175 and each outer hex stops 5 short of the edge.
            double yCenter = (rectangle.Height - radius * 2 - vStep * (verticalRowCount - 1)) / 2;

            // Начальная точка для генерации
            Point3d startPoint = rectangle.Corner(0) + plane.XAxis * (xOffset + xCenter) + plane.YAxis * (radius + yCenter);
            Plane startPlane = new Plane(startPoint, plane.XAxis, plane.YAxis);

            double workWidthValue = hStep * (horizontalRowCount - 1);
            double workHeightValue = vStep * (verticalRowCount - 1);

            List<Plane> planes = new List<Plane>();
            List<Point3d> parameters = new List<Point3d>();

            for (int v = 0; v < verticalRowCount; v++)
            {
                // Even rows keep even columns and odd rows keep odd columns. Centres in one row
                // are therefore 2·hStep apart, and each row is shifted by hStep and one apothem
                // from the previous one, forming a honeycomb. Example: 6 columns give u = 0, 2, 4,
                // then 1, 3, 5.
                if (v % 2 == 0)
                    for (int u = 0; u < horizontalRowCount; u++)
                    {
                        Point3d pt = startPlane.PointAt(u * hStep, v * vStep);
                        Point3d para = new Point3d((u * hStep) / workWidthValue, (v * vStep) / workHeightValue, 0);
                        Plane pl = new Plane(pt, plane.XAxis, plane.YAxis);


                        if (u % 2 == 0)
                        {
                            planes.Add(pl);
                            parameters.Add(para);
                        }
                    }
                else
                    for (int u = 0; u < horizontalRowCount; u++)
                    {
                        Point3d pt = startPlane.PointAt(u * hStep, v * vStep);
                        Point3d para = new Point3d((u * hStep) / workWidthValue, (v * vStep) / workHeightValue, 0);
                        Plane pl = new Plane(pt, plane.XAxis, plane.YAxis);

                        if (u % 2 != 0)
                        {
                            planes.Add(pl);
                            parameters.Add(para);
                        }
                    }
            }

            return planes;
        }

        protected override Bitmap Icon => Properties.Resources.avocado;

        public override Guid ComponentGuid => new Guid("1ca46b49-a5bf-4be4-b1f8-d4aca84fd732");
    }
}
