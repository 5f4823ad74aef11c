/*
 * Builds a rectangular panel pierced by a staggered grid of cells. It derives the cell spacing and
 * counts from the step size, and centres the grid in the rectangle. It then creates a Hole for
 * each grid position from its position normalized to the rectangle, and collects each hole's inner
 * outline. It also joins the cell meshes to filler strips and corner quads that reach the
 * rectangle's edges, and welds everything into one mesh. Transform later moves the outline, holes
 * and mesh together in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino;

namespace JalviRex.HexByPanelSize
{
    public class Panel
    {
        public Polyline Boundary { get; }
        public List<Polyline> Holes { get; }
        public Mesh Mesh { get; }

        /// <summary>
        /// Even rows use columns 0, 2, 4, and so on, while odd rows use columns 1, 3, 5, and so on.
        /// Strips, edge pieces and corner pieces are added only for cells in the first and last
        /// rows or columns.
        /// </summary>
        public Panel(Rectangle3d boundary, ParamIntervals intervals, double hStep, double minCut, double offset, double gapBetweenCells, ImageCache image)
        {


            // Example with hStep 10: hexagonSize = 10 / 0.866 / 2 ≈ 5.774, which is also the row
            // spacing (cellHeight), and cellOutsideRadius ≈ 5.774 / 0.866 ≈ 6.667.
            var hexagonSize = hStep / Math.Cos(RhinoMath.ToRadians(30)) /2;
            var cellHeight = hexagonSize;
            var cellOutsideRadius = cellHeight / Math.Cos(RhinoMath.ToRadians(30));


            // The usable span is the rectangle minus the offset and one cell reach on each side.
            // For a 100 × 60 rectangle with offset 0 and hStep 10, width = 100 − 13.333 = 86.667
            // and height = 60 − 11.547 = 48.453.
            var width = boundary.Width - (offset + cellOutsideRadius) * 2;
            var height = boundary.Height - (offset + cellHeight) * 2;

            // Continuing the example, wCells = floor(8.667) + 1 = 9 and hCells = floor(8.39) + 1 =
            // 9. If the span is too small, such as width −5, floor(−0.5) + 1 = 0 and the loops
            // create no cells.
            var wCells = Math.Floor(width / hStep) + 1;
            var hCells = Math.Floor(height / cellHeight) + 1;

            // The offset is left out here, so it only lowers the cell count; the leftover space is
            // split evenly on both sides. In the example, extraWidth = 100 − 13.333 − 80 = 6.667,
            // so the first column centre is at width0 = 6.667 + 3.333 = 10. Similarly, height0 ≈
            // 5.774 + 1.132 ≈ 6.906.
            var extraWidth = boundary.Width - cellOutsideRadius * 2 - hStep * (wCells - 1);
            var extraHeight = boundary.Height - cellHeight * 2 - cellHeight * (hCells - 1);

            var wOffset = extraWidth / 2;
            var hOffset = extraHeight / 2;

            var width0 = cellOutsideRadius + wOffset;
            var height0 = cellHeight + hOffset;

            var meshGeom = new List<Mesh>();
            var holesGeom = new List<List<Hole>>();

            for (int i = 0; i < hCells; i++)
            {
                var holes = new List<Hole>();

                if (i % 2 == 0)
                {
                    for (int j = 0; j < wCells; j += 2)
                    {
                        var pointPt = new Point2d(j * hStep + width0, i * cellHeight + height0);
                        // Positions are measured from the rectangle's corner and divided by its
                        // size, giving values from 0 to 1 for Hole; the point (10, 6.906) becomes
                        // (0.1, 0.115).
                        var normPoint = new Point2d(pointPt.X / boundary.Width, pointPt.Y / boundary.Height);

                        var cell = new Hole(boundary, normPoint, intervals, minCut, hStep, gapBetweenCells, image);


                        holes.Add(cell);
                        // Only even rows start at column 0, so only these rows add strips to the
                        // left edge at boundary.X.T0.
                        if (j == 0)
                        {
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[4], cell.OuterGeo[3], boundary.X.T0));
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[3], cell.OuterGeo[2], boundary.X.T0));
                        }
                        meshGeom.Add(cell.Mesh);
                        // Whether the last column is reached depends on parity: with wCells 9,
                        // only even rows reach j = 8, while odd rows stop at j = 7 and get no
                        // right strip.
                        if (j == wCells - 1)
                        {
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[0], cell.OuterGeo[5], boundary.X.T1));
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[1], cell.OuterGeo[0], boundary.X.T1));
                        }

                        // Top-row cells fill the gap up to boundary.Y.T0 with a different set of
                        // edges depending on whether they are first, middle or last in the row.
                        if (j== 0 && i == 0)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[5], cell.OuterGeo[4], boundary.Y.T0));
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[0], cell.OuterGeo[5], boundary.Y.T0));
                        }
                        if(j != 0 && j != wCells - 1 && i == 0)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[4], cell.OuterGeo[3], boundary.Y.T0));
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[5], cell.OuterGeo[4], boundary.Y.T0));
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[0], cell.OuterGeo[5], boundary.Y.T0));
                        }
                        if(j == wCells - 1 && i == 0)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[4], cell.OuterGeo[3], boundary.Y.T0));
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[5], cell.OuterGeo[4], boundary.Y.T0));
                        }

                        // Both of the last two rows add this edge strip toward boundary.Y.T1,
                        // because rows alternate between even and odd columns.
                        if (i == hCells-1 || i == hCells - 2)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[2], cell.OuterGeo[1], boundary.Y.T1));
                        }
                        if(j != 0 && i == hCells - 1)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[3], cell.OuterGeo[2], boundary.Y.T1));
                        }
                        if(j != wCells - 1 && i == hCells -1)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[1], cell.OuterGeo[0], boundary.Y.T1));
                        }

                        // GetCorner fills the rectangle between a boundary corner and the nearest
                        // cell outline point, covering the area the side strips leave open.
                        if(j == 0 && i == 0)
                        {
                            meshGeom.Add(GetCorner(new Point3d(boundary.X.T0, boundary.Y.T0, 0), cell.OuterGeo[4]));
                        }

                        if (j == 0 && (i == hCells - 1 || i == hCells - 2))
                        {
                            meshGeom.Add(GetCorner(new Point3d(boundary.X.T0, cell.OuterGeo[2].Y, 0), new Point3d(cell.OuterGeo[2].X, boundary.Y.T1, 0)));
                        }

                        if(i == 0 && j == wCells - 1)
                        {
                            meshGeom.Add(GetCorner(new Point3d(cell.OuterGeo[5].X, boundary.Y.T0,0), new Point3d(boundary.X.T1, cell.OuterGeo[5].Y, 0)));
                        }

                        if (j == wCells -1 && (i == hCells - 1 || i == hCells - 2))
                        {
                            meshGeom.Add(GetCorner(cell.OuterGeo[1], new Point3d(boundary.X.T1, boundary.Y.T1, 0)));
                        }
                    }
                }
                else
                {
                    // Odd rows are shifted one column, so they never touch the left edge and add
                    // no left strip or left corner.
                    for (int j = 1; j < wCells; j += 2)
                    {
                        var pointPt = new Point2d(j * hStep + width0, i * cellHeight + height0);
                        var normPoint = new Point2d(pointPt.X / boundary.Width, pointPt.Y / boundary.Height);
                        var cell = new Hole(boundary, normPoint, intervals, minCut, hStep, gapBetweenCells, image);
                        holes.Add(cell);
                        meshGeom.Add(cell.Mesh);
                        if (j == wCells - 1)
                        {
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[0], cell.OuterGeo[5], boundary.X.T1));
                            meshGeom.Add(GetXaxisMesh(cell.OuterGeo[1], cell.OuterGeo[0], boundary.X.T1));
                        }
                        if(i == 1)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[5], cell.OuterGeo[4], boundary.Y.T0));
                        }
                        if(i == hCells - 1)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[3], cell.OuterGeo[2], boundary.Y.T1));
                        }

                        if (i == hCells - 1 || i == hCells - 2)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[2], cell.OuterGeo[1], boundary.Y.T1));
                        }
                        if (i == hCells - 1 && j != wCells - 1)
                        {
                            meshGeom.Add(GetYaxisMesh(cell.OuterGeo[1], cell.OuterGeo[0], boundary.Y.T1));
                        }
                        if (i == 1 && j == wCells - 1)
                        {
                            meshGeom.Add(GetCorner(new Point3d(cell.OuterGeo[5].X, boundary.Y.T0, 0), new Point3d(boundary.X.T1, cell.OuterGeo[5].Y, 0)));
                        }

                        if (j == wCells -1 && (i == hCells - 1 || i == hCells - 2))
                        {
                            meshGeom.Add(GetCorner(cell.OuterGeo[1], new Point3d(boundary.X.T1, boundary.Y.T1, 0)));
                        }
                    }
                }
                holesGeom.Add(holes);
            }
            Boundary = boundary.ToPolyline();
            // Holes keeps only each cell's inner outline, in row order, with the rows flattened
            // into one list.
            Holes = holesGeom.SelectMany(h => h).Select(h => h.InnerGeo).ToList();
            var panelMesh = new Mesh();
            // A fully open cell has no mesh of its own, so it leaves only its hole.
            panelMesh.Append(meshGeom.Where(m => m != null));
            // Welding identical vertices joins the separately built cells, strips and corners into
            // one connected mesh. Normals are computed after the weld, and Compact then drops
            // items left unused.
            panelMesh.Vertices.CombineIdentical(true, true);
            panelMesh.Normals.ComputeNormals();
            panelMesh.Compact();
            Mesh = panelMesh;
        }
        
        /// <summary>
        /// Mutates the stored outline, holes and mesh in place rather than producing copies; null
        /// hole entries are skipped.
        /// </summary>
        internal void Transform(Transform transform)
        {
            Boundary.Transform(transform);
            Holes.Where(h => h != null).ToList().ForEach(h => h.Transform(transform));
            Mesh.Transform(transform);
        }
        
        /// <summary>
        /// Builds one axis-aligned quad at z = 0 with point1 and point2 as opposite corners.
        /// </summary>
        private Mesh GetCorner(Point3d point1, Point3d point2)
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.AddVertices(new List<Point3d>
            {
                point1,
                new Point3d(point2.X, point1.Y, 0),
                point2,
                new Point3d(point1.X, point2.Y, 0)
            });
            mesh.Faces.AddFace(0, 1, 2, 3);
            mesh.Normals.ComputeNormals();
            return mesh;
        }
        
        /// <summary>
        /// Builds a quad from the edge between the two points horizontally out to the vertical line
        /// x = xValue. The new points are set at z = 0.
        /// </summary>
        private Mesh GetXaxisMesh(Point3d firstPoint, Point3d secondPoint, double xValue)
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.AddVertices(new List<Point3d>
            {
                firstPoint,
                secondPoint,
                new Point3d(xValue, secondPoint.Y, 0),
                new Point3d(xValue, (firstPoint.Y), 0)
            });
            mesh.Faces.AddFace(0, 1, 2, 3);
            mesh.Normals.ComputeNormals();
            return mesh;
        }
        
        /// <summary>
        /// Builds the same kind of quad vertically, from the edge to the horizontal line y =
        /// yValue.
        /// </summary>
        private Mesh GetYaxisMesh(Point3d firstPoint, Point3d secondPoint, double yValue)
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.AddVertices(new List<Point3d>
            {
                firstPoint,
                secondPoint,
                new Point3d(secondPoint.X, yValue, 0),
                new Point3d(firstPoint.X, yValue, 0)
            });
            mesh.Faces.AddFace(0, 1, 2, 3);
            mesh.Normals.ComputeNormals();
            return mesh;
        }
    }
}
