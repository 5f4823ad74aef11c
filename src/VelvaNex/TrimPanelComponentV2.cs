/*
 * Grasshopper component that sets a Panel's top and bottom trim planes from two optional inputs,
 * then calls the panel's mesh and brep trimming methods before passing the panel on. An
 * unconnected plane input becomes null, so it clears any trim plane the panel already had on that
 * side.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// GH-компонент для обрезки панели по Top/Bottom плоскостям.
    /// </summary>
    public class TrimPanelComponentV2 : GH_Component
    {
        public TrimPanelComponentV2()
            : base("Trim Panel 2",
                   "TrimPanel2",
                   "Trims a Panel by optional Top and Bottom trim planes.",
                   "VelvaNex",
                   "Utils")
        {
        }

        public override Guid ComponentGuid => new Guid("3F2A1B4C-5D6E-7F8A-9B0C-1D2E3F4A6B7C");
        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "Pnl", "Input Panel", GH_ParamAccess.item);
            pManager.AddPlaneParameter("TopTrimPlane", "Top", "Optional top trimming plane", GH_ParamAccess.item);
            pManager.AddPlaneParameter("BottomTrimPlane", "Bot", "Optional bottom trimming plane", GH_ParamAccess.item);

            // обозначаем опциональность
            pManager[1].Optional = true;
            // Without these flags Grasshopper would not run the solve while a plane input is
            // empty; with them, GetData simply returns false.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new PanelParam(), "Panel", "Pnl", "Trimmed Panel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // читаем вход
            Panel panel = null;
            if (!DA.GetData(0, ref panel) || panel == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Panel is not set.");
                return;
            }

            // пробуем прочитать плоскости
            Plane topPlane = Plane.Unset;
            Plane bottomPlane = Plane.Unset;
            // Nullable planes carry "no plane" into the panel as null instead of as Plane.Unset.
            Plane? topTrim = null;
            Plane? bottomTrim = null;

            if (DA.GetData(1, ref topPlane)) topTrim = topPlane;
            if (DA.GetData(2, ref bottomPlane)) bottomTrim = bottomPlane;

            // назначаем и пересчитываем обрезку
            panel.TopTrimPlane = topTrim;
            panel.BottomTrimPlane = bottomTrim;
            // The trim planes are set before these calls, so both trimmed results are computed
            // from the new planes; their return values are not kept here.
            panel.CreateTrimmedMesh();

            panel.CreateTrimmedBrep();

            // возвращаем результат
            DA.SetData(0, panel);
        }
    }
}
