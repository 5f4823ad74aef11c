// Stand-in for RhinoCommon (Rhino's SDK), which no registry here serves: the document with its
// model tolerance and the math helpers that JalviRex calls. Written from JalviRex's own callers.
using System;

namespace Rhino
{
    public class RhinoDoc
    {
        private static RhinoDoc active;

        /// <summary>
        /// The open document; the stand-in opens one on first use.
        /// </summary>
        public static RhinoDoc ActiveDoc
        {
            get { return active ?? (active = new RhinoDoc()); }
        }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
    }

    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}

namespace Rhino.DocObjects
{
    /// <summary>
    /// Placeholder: JalviRex imports this namespace and uses none of its types.
    /// </summary>
    public enum ObjectType
    {
        None
    }
}

namespace Rhino.Runtime
{
    /// <summary>
    /// Placeholder: JalviRex imports this namespace and uses none of its types.
    /// </summary>
    public static class HostUtils
    {
    }
}
