/*
 * Stores a panel rectangle's X and Y extents as parameters normalized to a boundary rectangle. For
 * example, a boundary X of 0..10 and a panel X of 2..5 give uInterval 0.2..0.5.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using JalviRex.HexByPanelSize;

namespace JalviRex.HexByPanelSize
{
    public class ParamIntervals
    {
        public Interval uInterval { get; set; }
        public Interval vInterval { get; set; }

        public ParamIntervals(Rectangle3d boundary, Rectangle3d panelBoundary)
        {
            uInterval = boundary.X.NormalizedIntervalAt(panelBoundary.X);
            vInterval = boundary.Y.NormalizedIntervalAt(panelBoundary.Y);
        }
    }
}
