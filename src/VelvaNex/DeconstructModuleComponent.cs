/*
 * Grasshopper component that takes one Module and puts each of its stored properties on a separate
 * output, without computing anything new. RegisterOutputParams fixes the output order, and
 * SolveInstance writes to those same indices, so the two must be kept in step. The first nine
 * outputs hold single items, and the last one carries the module's Panels as a list.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    public class DeconstructModuleComponent : GH_Component
    {
        /// <summary>
        /// Places the component in the VelvaNex tab, under the Deconstruct group.
        /// </summary>
        public DeconstructModuleComponent()
            : base("Deconstruct Module", "DM",
                  "Раскладывает все свойства объекта Модуль.",
                  "VelvaNex", "Deconstruct")
        {
        }

        public override Guid ComponentGuid
        {
            // Saved definitions refer to the component by this Guid, so a new value would leave
            // existing placements pointing at nothing.
            get { return new Guid("ABCDEF12-3456-7890-ABCD-EF1234567890"); }
        }

        protected override Bitmap Icon => null;

        // Показывать в Gh_components
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new ModuleParam(), "Module", "M", "Module to deconstruct", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Module placement plane", GH_ParamAccess.item);
            // The custom parameter types here and at index 9 let the module's own objects pass on
            // to other VelvaNex components that take StandardModule or Panel inputs.
            pManager.AddParameter(new StandardModuleParam(), "StandardModule", "SM", "Underlying StandardModule", GH_ParamAccess.item);
            pManager.AddIntegerParameter("GridU", "U", "Module grid column index", GH_ParamAccess.item);
            pManager.AddIntegerParameter("GridV", "V", "Module grid row index", GH_ParamAccess.item);
            pManager.AddNumberParameter("BevelLeftAngle", "BL", "Left bevel angle (°)", GH_ParamAccess.item);
            pManager.AddNumberParameter("BevelRightAngle", "BR", "Right bevel angle (°)", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Module description", GH_ParamAccess.item);
            pManager.AddBooleanParameter("IsValid", "OK", "Whether module parameters are valid", GH_ParamAccess.item);
            pManager.AddTextParameter("IsValidWhyNot", "WhyNot", "Reason why module is invalid (empty if valid)", GH_ParamAccess.item);
            pManager.AddParameter(new PanelParam(), "Panels", "Pnl", "Array of 4 Panels in this module", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Module module = null;
            // A failed read and a null module are handled the same way: an error is shown and no
            // output is written for this iteration.
            if (!DA.GetData(0, ref module) || module == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Module is missing or invalid.");
                return;
            }

            DA.SetData(0, module.Plane);
            DA.SetData(1, module.StandardModule);
            DA.SetData(2, module.GridU);
            DA.SetData(3, module.GridV);
            DA.SetData(4, module.BevelLeftAngle);
            DA.SetData(5, module.BevelRightAngle);
            DA.SetData(6, module.Description);
            DA.SetData(7, module.IsValid);
            DA.SetData(8, module.IsValidWhyNot);
            // Index 9 is the only list output, so it needs SetDataList instead of SetData.
            DA.SetDataList(9, module.Panels); // list of Panel objects
        }
    }
}
