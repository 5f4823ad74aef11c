/*
 * Grasshopper component that builds a single Panel from a StandardPanel, a global plane and a
 * rotation given in degrees. All three inputs must be present, or the solve returns silently with
 * no output and no message. The rotation is normalized into [0, 360) and then rounded to the
 * nearest quarter turn, with a warning when it was not already a multiple of 90. The panel is
 * always placed at the BottomLeft position, with an empty module label, no trim planes and zero
 * bevels.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using JalviRex.Properties;

namespace JalviRex.VelvaNex.Components
{
    public class ConstructPanelComponent : GH_Component
    {
        public ConstructPanelComponent()
            : base("ConstructPanel", "CP",
                   "Создаёт объект Панели.",
                   "VelvaNex", "Construct") { }

        public override Guid ComponentGuid =>
            new Guid("D1E42A74-9F2B-4C12-8E3D-5B1A9C3F2E67");

        protected override Bitmap Icon => Resources.pnl_icon;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new StandardPanelParam(), "Standard Panel", "SP", "Типовая панель", GH_ParamAccess.item);
            // Unlike the rotation input, the plane input has no default value, so it has to be
            // wired.
            pManager.AddPlaneParameter("Global Plane", "GP", "Global plane for panel", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Rotation", "R", "Rotation in degrees (0,90,180,270)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "P", "Панель", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StandardPanel sp = null;
            Plane glob = Rhino.Geometry.Plane.WorldXY;
            int rotDeg = 0;

            if (!DA.GetData(0, ref sp))
                return;
            if (!DA.GetData(1, ref glob))
                return;
            if (!DA.GetData(2, ref rotDeg))
                return;

            // Нормализуем в диапазон [0, 360)
            rotDeg %= 360;
            // In C#, % keeps the sign of the dividend, so -90 % 360 gives -90; adding 360 turns it
            // into 270.
            if (rotDeg < 0)
                rotDeg += 360;

            // Проверяем, что входной угол кратен 90
            if (rotDeg % 90 != 0)
            {
                // The warning does not stop the solve. For example, 100 continues and is rounded
                // to 90 because (100+45)/90 = 1, and 135 becomes 180 because 180/90 = 2.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Rotation must be 0,90,180 or 270. Using nearest multiple.");
            }

            // Округляем до ближайшего дискретного: +45 → Truncate
            int rotSteps = ((rotDeg + 45) / 90) * 90 % 360;

            // Any exception thrown by the Panel constructor is turned into an error message, and
            // no panel is output.
            try
            {
                // Inputs of 315 or more round up to a full turn, which wraps to 0.
                var panel = new Panel(
                    plane:       glob,
                    standardPanel: sp,
                    position:       PnlPosition.BottomLeft,
                    rotation: (ushort)rotSteps,
                    moduleLabel:            string.Empty,
                    topTrimPlane: null, bottomTrimPlane: null, bevelLeftAngle: 0, bevelRightAngle: 0);

                DA.SetData(0, panel);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }
        /// <summary>
        /// Write and Read only delegate to the base class, so nothing beyond the standard component
        /// state is stored.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }
    }
}
