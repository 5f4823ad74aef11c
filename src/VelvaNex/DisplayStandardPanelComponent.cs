/*
 * Grasshopper component that turns a single StandardPanel into a Brep and a Mesh placed on a
 * chosen plane, using WorldXY when no plane is supplied.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;


namespace JalviRex.VelvaNex
{
    public class DisplayStandardPanelComponent : GH_Component
    {
        public DisplayStandardPanelComponent()
          : base("Display Standard Panel", "DSP",
              "Компонент Grasshopper для извлечения геометрии Standard Panel",
              "VelvaNex", "Display")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("1DE5B296-6CF6-4976-8D8E-33B469E1EBD8"); }
        }

        protected override System.Drawing.Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new StandardPanelParam(), "SPanel", "SP", "", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("SPanelBrep", "SPb", "", GH_ParamAccess.item);
            pManager.AddMeshParameter("SPanelMesh", "SPm", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StandardPanel standardPanel = null;

            // A missing or null panel input ends the solve with an error and no outputs.
            if (!(DA.GetData(0, ref standardPanel)) || standardPanel == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "StandardPanel не задан.");
                return;
            }

            Plane plane = Plane.WorldXY;
           
            DA.GetData(1, ref plane);

            // Rotation is fixed at 0, so the panel is shown in its unrotated layout, unlike the
            // module display, which passes each entry's rotation.
            Point3d[] panelPoints = Utils.BuildCorners(standardPanel, 0);

            // The Brep and the Mesh are both built from these same global corners, so they always
            // coincide.
            Point3d[] panelToGlobalPoints = Utils.TransformToGlobalPlane(panelPoints, plane);

            Brep sPanelBrep = Utils.GetPanelBrep(panelToGlobalPoints);
            Mesh sPanelMesh = Utils.GetPanelMesh(panelToGlobalPoints);


            DA.SetData(0, sPanelBrep);
            DA.SetData(1, sPanelMesh);
        }
    }
}
