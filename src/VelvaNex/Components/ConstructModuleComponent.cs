/*
 * Grasshopper component that builds one Module from a StandardModule, a list of StandardPanels, a
 * placement plane, grid indices and two bevel angles. SolveInstance reads the two required inputs
 * first and stops with an error if either is missing or empty. The other inputs fall back to their
 * registered defaults. The Module constructor runs inside a try block, so anything it throws
 * appears as an error on the component instead of escaping the solve.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using JalviRex.VelvaNex;
using JalviRex.Properties;

namespace JalviRex.VelvaNex.Components
{
    public class ConstructModuleComponent : GH_Component
    {
        public ConstructModuleComponent()
            : base("Construct Module", "CM",
                   "Создаёт объект Модуля.",
                   "VelvaNex", "Construct")
        { }
        /// <summary>
        /// The GUID identifies this component in saved definitions, so it must stay fixed once
        /// files reference it.
        /// </summary>
        public override Guid ComponentGuid =>
            new Guid("F1A2B3C4-5D6E-7F8A-9B0C-1D2E3F4A5B6C");

        protected override System.Drawing.Bitmap Icon => Resources.mod_icon;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Neither the StandardModule nor the StandardPanels input has a default, so both must
            // be wired; the plane, grid and bevel inputs below have defaults and can be left
            // empty.
            pManager.AddParameter(new StandardModuleParam(), "StandardModule", "SM", "StandardModule defining panel layout", GH_ParamAccess.item);
            pManager.AddParameter(new StandardPanelParam(), "StandardPanels", "SP", "List of available StandardPanels", GH_ParamAccess.list);
            pManager.AddPlaneParameter("ModulePlane", "P", "Plane for module placement", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("GridU", "U", "Module grid column index", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("GridV", "V", "Module grid row index", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("BevelLeftAngle", "BL", "Bevel left angle in radians", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("BevelRightAngle", "BR", "Bevel right angle in radians", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ModuleParam(), "Module", "M", "Constructed Module", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StandardModule sm = null;
            var panelTypes = new List<StandardPanel>();
            Plane pln = Plane.WorldXY;
            int u = 0, v = 0;
            double bevL = 0.0, bevR = 0.0;

            // GetData returns false when nothing is connected, and the extra null check also
            // catches a connected but empty item.
            if (!DA.GetData(0, ref sm) || sm == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "StandardModule is not set.");
                return;
            }
            // An empty list is rejected as well as a missing one, so the Module constructor always
            // receives at least one panel type.
            if (!DA.GetDataList(1, panelTypes) || panelTypes.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one StandardPanel is required.");
                return;
            }

            // The results of these reads are ignored: if one fails, the local keeps the value it
            // was given above, which matches the registered default.
            DA.GetData(2, ref pln);
            DA.GetData(3, ref u);
            DA.GetData(4, ref v);
            DA.GetData(5, ref bevL);
            DA.GetData(6, ref bevR);

            try
            {
                // The arguments go in this order: plane, standard module, panel list, grid column,
                // grid row, left bevel, right bevel.
                var module = new Module(pln, sm, panelTypes, u, v, bevL, bevR);
                DA.SetData(0, module);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and the output stays empty for this solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }
    }
}
