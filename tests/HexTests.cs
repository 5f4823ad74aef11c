/*
 * Runs the hexagonal-perforation components on small rectangles and checks the geometry they
 * output: panel outlines, hole hexagons and leftover panel meshes, and for HexPanel the hex planes
 * and their scaled positions. Holes are measured through Radius. The image test writes a temporary
 * bitmap whose left half is black and right half is white, so each of its two panels falls wholly
 * on one tone.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel.Data;
using JalviRex.HexByPanelSize;
using Rhino.Geometry;
using Xunit;

namespace JalviRex.Tests
{
    public class HexTests
    {
        /// <summary>
        /// Vertices 0 and 3 of a hexagon are opposite, so half their distance is the circumradius.
        /// </summary>
        private static double Radius(Polyline hole) => hole[0].DistanceTo(hole[3]) / 2;

        /// <summary>
        /// Inputs are passed by position; the fifth and eighth are left null, and the image path
        /// comes last.
        /// </summary>
        private static HexByPanelSizeComponent Solve(Rectangle3d boundary, double uSize, double vSize, double step, string image = null, double minCut = 0.5, double panelOffset = 0) =>
            Host.Solve(new HexByPanelSizeComponent(), boundary, uSize, vSize, step, null, minCut, panelOffset, null, image);

        /// <summary>
        /// Output trees are keyed by path, e.g. {0;1} for the second panel; null items stay null
        /// through the cast.
        /// </summary>
        private static Polyline[] Branch(HexByPanelSizeComponent component, int output, params int[] path) =>
            component.Params.Output[output].VolatileData.get_Branch(new GH_Path(path)).Cast<Polyline>().ToArray();

        [Fact]
        public void HexByPanelSizeOpensLargerHolesWhereTheImageIsDarker()
        {
            string image = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new Bitmap(20, 10))
            {
                for (int x = 0; x < 20; x++)
                    for (int y = 0; y < 10; y++)
                        bitmap.SetPixel(x, y, x < 10 ? Color.Black : Color.White);
                bitmap.Save(image);
            }
            // A 200 × 100 rectangle at (1000, 500), cut into 100 × 100 panels, gives two panels,
            // the first under the black half.
            var boundary = new Rectangle3d(new Plane(new Point3d(1000, 500, 0), Vector3d.XAxis, Vector3d.YAxis), 200, 100);

            var hex = Solve(boundary, 100, 100, 10, image);
            File.Delete(image);

            Assert.Empty(hex.Errors());
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, hex.Params.Output[0].VolatileData.Paths.Select(p => p.ToString()));
            Assert.Equal(new Point3d(1100, 500, 0), Branch(hex, 0, 0, 1)[0][0]);
            var dark = Branch(hex, 1, 0, 0);
            Assert.NotEmpty(dark);
            // Black gives the largest hole: 20/3 − 1/√3, which is the whole-cell radius 20/3
            // shrunk so that the apothem drops by 0.5.
            Assert.All(dark, h => Assert.Equal(20.0 / 3 * (1 - 3 / (20 * Math.Sqrt(3))), Radius(h), 6));
            Assert.All(dark, h => Assert.InRange(h[0].X, 1000, 1100));
            // White opens no holes, so every hole slot of the light panel is null, and its mesh
            // covers the whole panel from (1100, 500) to (1200, 600).
            Assert.All(Branch(hex, 1, 0, 1), Assert.Null);
            var lightMesh = hex.Out<Mesh>(2)[1].GetBoundingBox(true);
            Assert.Equal(new Point3d(1100, 500, 0), lightMesh.Min);
            Assert.Equal(new Point3d(1200, 600, 0), lightMesh.Max);
        }

        [Fact]
        public void HexByPanelSizeWithoutAnImageGivesHolesOfOneSize()
        {
            var hex = Solve(new Rectangle3d(Plane.WorldXY, 100, 100), 100, 100, 10);

            // The missing image is reported as an error, yet holes are still produced, all of one
            // size.
            Assert.Equal(new[] { "Укажите файл изображения!" }, hex.Errors());
            var sizes = hex.Out<Polyline>(1).Select(Radius).ToList();
            Assert.NotEmpty(sizes);
            Assert.All(sizes, s => Assert.Equal(sizes[0], s, 9));

            // With no gap every hole opens its whole cell, and the panel mesh is the rest.
            Host.Solve(hex, null, null, null, null, 0.0);
            Assert.Empty(hex.Warnings());
            // With 0 in the fifth input each radius is exactly 20/3, the full cell.
            Assert.All(hex.Out<Polyline>(1), h => Assert.Equal(20.0 / 3, Radius(h), 9));
            Assert.Single(hex.Out<Mesh>(2));
        }

        [Fact]
        public void HexByPanelSizeDividesTheBoundaryWithEndPieces()
        {
            var hex = Solve(new Rectangle3d(Plane.WorldXY, 250, 250), 100, 100, 10, panelOffset: 5);

            var outlines = hex.Out<Polyline>(0);
            Assert.Equal(9, outlines.Count);
            // With a 250 span, 100-unit panels and offset 5 there are 3 × 3 outlines. Along X the
            // pieces are 0–65, 75–175 and 185–250: a centred full panel with 65-wide end pieces
            // and gaps of 10.
            Assert.Equal(new[] { 0.0, 65, 75, 175, 185, 250 }, outlines.Take(3).SelectMany(o => new[] { o[0].X, o[1].X }).Select(x => Math.Round(x, 9)));
            // Every third outline starts a new row, and its right edge gives that row's Y range: a
            // full panel first, then 110–175 and 185–250.
            Assert.Equal(new[] { 0.0, 100, 110, 175, 185, 250 }, outlines.Where((o, i) => i % 3 == 0).SelectMany(o => new[] { o[1].Y, o[2].Y }).Select(y => Math.Round(y, 9)));
        }

        [Fact]
        public void HexByPanelSizeRules()
        {
            var boundary = new Rectangle3d(Plane.WorldXY, 100, 100);

            // A zero panel size or step gives a warning, not an error.
            Assert.Equal(new[] { "Размеры панели должны быть положительными" }, Solve(boundary, 0, 100, 10).Warnings());
            Assert.Equal(new[] { "Шаг должен быть положительным значением" }, Solve(boundary, 100, 100, 0).Warnings());

            // 7 exceeds the full cell radius 20/3 ≈ 6.67; no hole remains, and the panel comes out
            // as one solid mesh.
            var closed = Solve(boundary, 100, 100, 10, minCut: 7);
            Assert.Empty(closed.Out(1));
            Assert.Single(closed.Out<Mesh>(2));
        }

        [Fact]
        public void HexPanelDividesEachRectangleAndLaysStaggeredHexagons()
        {
            var hexPanel = new HexPanel();
            var rectangles = hexPanel.Params.Input[0].PersistentData;
            rectangles.Append(new Rectangle3d(Plane.WorldXY, 60, 30), new GH_Path(0));
            rectangles.Append(new Rectangle3d(new Plane(new Point3d(0, 100, 0), Vector3d.XAxis, Vector3d.YAxis), 60, 30), new GH_Path(1));

            // Null keeps the persistent rectangles. Each is split 2 × 1 with step 10, and the
            // corners below show a 1-unit inset.
            Host.Solve(hexPanel, null, 2, 1, 10.0, 1.0);

            var paths = hexPanel.Params.Output[0].VolatileData.Paths.Select(p => p.ToString());
            // Each path is the rectangle's branch, then 0, then the panel index.
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}", "{1;0;0}", "{1;0;1}" }, paths);
            var panel = hexPanel.Out<Rectangle3d>(0)[1];
            // The second panel of the first 60 × 30 rectangle spans 30–60 by 0–30, shrunk by 1 on
            // each side.
            Assert.Equal(new Point3d(31, 1, 0), panel.Corner(0));
            Assert.Equal(new Point3d(59, 29, 0), panel.Corner(2));

            var planes = hexPanel.Out<Plane>(2);
            var hexes = hexPanel.Out<Polyline>(1);
            var parameters = hexPanel.Out<Point3d>(3);
            Assert.Equal(planes.Count, hexes.Count);
            Assert.Equal(planes.Count, parameters.Count);
            Assert.All(hexes, h => Assert.Equal(7, h.Count));
            // Vertex 0 lies 20/3 along the plane's X axis from its origin, the same cell radius
            // that step 10 gave above.
            Assert.Equal(planes[0].Origin + new Vector3d(20.0 / 3, 0, 0), hexes[0][0]);
            var bottom = planes.Where(p => p.Origin.Y > 100).ToList();
            Assert.Equal(planes.Count / 2, bottom.Count);
            for (int i = 0; i < planes.Count; i++)
            {
                // Output 3 holds each hex centre's position in its rectangle, scaled by its size:
                // X / 60 and (Y − y0) / 30.
                double y0 = planes[i].Origin.Y > 100 ? 100 : 0;
                Assert.Equal(planes[i].Origin.X / 60, parameters[i].X, 9);
                Assert.Equal((planes[i].Origin.Y - y0) / 30, parameters[i].Y, 9);
            }
        }
    }
}
