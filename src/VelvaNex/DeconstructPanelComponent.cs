/*
 * Grasshopper component that takes one Panel and writes seven of its properties to separate
 * outputs: plane, standard panel, rotation, the two trim planes, the trim state and the corner
 * points. The output indices registered in RegisterOutputParams and the ones written in
 * SolveInstance must match one to one.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    public class DeconstructPanelComponent : GH_Component
    {
        public DeconstructPanelComponent()
            : base("Deconstruct Panel", "DPnl",
                  "Раскладывает все свойства объекта Panel.",
                  "VelvaNex", "Deconstruct")
        {
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by its Guid, so the value must not change.
            get { return new Guid("EAAF1234-5678-90AB-CDEF-0123456789AB"); }
        }

        protected override Bitmap Icon => null;

        // Показывать в Gh_components
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "Pnl", "Panel to deconstruct", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Global plane of the panel", GH_ParamAccess.item);
            pManager.AddParameter(new StandardPanelParam(), "StandardPanel", "SP", "Underlying StandardPanel", GH_ParamAccess.item);
            pManager.AddNumberParameter("Rotation", "R", "Rotation", GH_ParamAccess.item);
            // Trim planes are optional on a panel; TrimPanelComponentV2 assigns null to them when
            // no plane is given.
            pManager.AddPlaneParameter("TopTrimPlane", "Top", "Top trim plane (nullable)", GH_ParamAccess.item);
            pManager.AddPlaneParameter("BottomTrimPlane", "Bot", "Bottom trim plane (nullable)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("TrimState", "State", "PanelTrimState as integer (0-Unset, 1-Inside, 2-OnBoundary, 3-Outside)", GH_ParamAccess.item);
            pManager.AddPointParameter("Corners", "C", "Array of 8 corner points in global coordinates", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Panel panel = null;
            // A missing or null input stops the solve with an error before any output is set.
            if (!DA.GetData(0, ref panel) || panel == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Panel is missing or invalid.");
                return;
            }

            DA.SetData(0, panel.Plane);
            DA.SetData(1, panel.StandardPanel);
            DA.SetData(2, panel.Rotation);
            DA.SetData(3, panel.TopTrimPlane);
            DA.SetData(4, panel.BottomTrimPlane);
            // The enum is cast to int to fit the integer output registered at index 5, so the
            // numbering in that output's description depends on the enum's numeric values.
            DA.SetData(5, (int)panel.TrimState);
            // Corners is the only list output.
            DA.SetDataList(6, panel.Corners);
        }
    }
}
