/*
 * Builds one hexagonal cell: an outer hexagon of circumradius size·2/3 and an inner hole whose
 * size follows image darkness at the cell's position. The cell's mapped parameter picks the pixel.
 * The resulting size then decides the mesh: a filled hexagon, a six-quad ring between the outer
 * and inner outlines, or none.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviRex.HexByPanelSize
{
    public class Hole
    {
        public Polyline OuterGeo { get; }
        public Polyline InnerGeo { get; }
        public Mesh Mesh { get; }
        public Plane Plane { get; }
        public Point2d Parameter { get; }
        public double Size { get; set; } //Размер отверстия

        public Hole(Rectangle3d panelBoundary, Point2d localParameter, ParamIntervals intervals, double minCut, double size, double gapBetweenCells, ImageCache image)
        {
            Plane = new Plane(panelBoundary.PointAt(localParameter.X, localParameter.Y), Vector3d.XAxis, Vector3d.YAxis);

            // Maps the local parameter linearly into the uInterval and vInterval of intervals.
            // This mapped value, not the local one, is what samples the image.
            Parameter = new Point2d(intervals.uInterval.ParameterAt(localParameter.X), intervals.vInterval.ParameterAt(localParameter.Y));

            var maxSize = size * 2.0 / 3.0;

            // For hexes of circumradius maxSize whose centres are √3·maxSize apart, scaling by
            // this factor leaves exactly gapBetweenCells between facing sides. Example: size 30
            // and gap 1 give maxSize 20 and a factor of 1 - 1/34.64 ≈ 0.971. A gap wider than
            // √3·maxSize clamps the factor to 0.
            var coefRadiusDistance = 1 - 2 * (gapBetweenCells / 2) / (Math.Sqrt(3) * maxSize);
            coefRadiusDistance = (coefRadiusDistance < 0) ? 0 : coefRadiusDistance;

            double fSize;
            if (image != null)
            {
                int imgWidth = image.Width;
                int imgHeight = image.Height;

                int px = Math.Min(imgWidth - 1, (int)Math.Round(Parameter.X * imgWidth));
                // Image rows run top-down, so Y is flipped. Rounding up at 1.0 is clamped to the
                // last pixel.
                int py = Math.Min(imgHeight - 1, (int)Math.Round((1 - Parameter.Y) * imgHeight));

                float brightness = image.GetBrightnessAt(px, py);
                // Darker pixels give bigger holes: brightness 0 gives the full scaled size and
                // brightness 1 gives 0. Brightness 0.5 with the example above gives about 9.7.
                fSize = (1 - brightness) * maxSize * coefRadiusDistance;
            }
            else
            {
                fSize = maxSize * coefRadiusDistance;
            }

            if (fSize < minCut)
                Size = 0;
            else
                Size = fSize;

            Polyline outer = Polyline.CreateInscribedPolygon(new Circle(Plane, maxSize), 6);
            OuterGeo = outer;

            Polyline inner = Polyline.CreateInscribedPolygon(new Circle(Plane, Size), 6);
            InnerGeo = inner;

            if (Size == 0)
            {
                Mesh = ConstructSolidHexMesh(outer.Take(6).ToList(), Plane.Origin);
                return;
            }
            else if (Size == maxSize)
            {
                // Reached only when the factor and the darkness are both full (gap 0 and a black
                // pixel); Mesh is then left null.
                return;
            }

            Mesh = ConstructTypicalHexMesh(outer.Take(6).ToList(), inner.Take(6).ToList());
        }

        private Mesh ConstructTypicalHexMesh(List<Point3d> ePoints, List<Point3d> iPoints)
        {
            Mesh result = new Mesh();
            result.Vertices.AddVertices(ePoints); //0-5
            result.Vertices.AddVertices(iPoints); //6-11

            for (int i = 0; i < 6; i++)
            {
                int b = (i + 1) % 6;

                // Vertices i and i + 6 lie on the same ray because both hexagons start from the
                // same plane. The modulo closes the ring from vertex 5 back to 0.
                result.Faces.AddFace(i, b, b + 6, i + 6);
            }

            result.Normals.ComputeNormals();
            result.Compact();

            return result;
        }

        private Mesh ConstructSolidHexMesh(List<Point3d> hexPoints, Point3d centerPoint)
        {
            Mesh result = new Mesh();
            result.Vertices.Add(centerPoint);
            result.Vertices.AddVertices(hexPoints);

            // i = 1, 3, 5 give quads (1,2,3,0), (3,4,5,0) and (5,6,1,0), which together cover the
            // hexagon around centre vertex 0.
            for (int i = 1; i <= 6; i += 2)
            {
                int b = i % 6 + 1;
                int c = b % 6 + 1;
                result.Faces.AddFace(i, b, c, 0);
            }

            result.Normals.ComputeNormals();
            result.Compact();

            return result;
        }
    }
}
