// Stand-in for RhinoCommon's display (Rhino's renderer, which can't run here): the pipeline records
// what it is asked to draw, so a caller can read back what a preview drew.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse)
        {
            Diffuse = diffuse;
        }

        public Color Diffuse { get; set; }
    }

    public class DisplayPipeline
    {
        /// <summary>
        /// Every draw call in order: the method's name and the geometry it was given.
        /// </summary>
        public List<(string Method, GeometryBase Geometry)> Drawn { get; } = new List<(string, GeometryBase)>();

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material)
        {
            Drawn.Add((nameof(DrawMeshShaded), mesh));
        }

        public void DrawMeshWires(Mesh mesh, Color color, int thickness)
        {
            Drawn.Add((nameof(DrawMeshWires), mesh));
        }

        public void DrawBrepShaded(Brep brep, DisplayMaterial material)
        {
            Drawn.Add((nameof(DrawBrepShaded), brep));
        }
    }
}
