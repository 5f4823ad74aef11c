/*
 * Grasshopper component that takes a StandardModule and outputs the values of its StandardPanels
 * collection as a text list.
 */
using Grasshopper.Kernel;
using System;
using System.Linq;

namespace JalviRex.VelvaNex.Components
{
    /// <summary>
    /// Компонент: разбирает StandardModule на словарь StandardPanel по позиции.
    /// </summary>
    public class DeconstructStandardModuleComponent : GH_Component
    {
        public DeconstructStandardModuleComponent()
            : base(
                "Deconstruct StandardModule",
                "DStdModule",
                "Разбирает StandardModule на массив Panel внутри",
                "VelvaNex",
                "Deconstruct"
            ) { }

        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("A1F8EB6C-4D93-4C1B-9F7F-2E5D7713B2A3");
        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("StandardModule", "M", "Модуль для деконструкции", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", string.Empty, GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StandardModule mod = null;
            // A missing input and a null item are handled the same way: an error and no output.
            if (!DA.GetData(0, ref mod) || mod == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "StandardModule не задан.");
                return;
            }
            // StandardPanels is enumerated as key/value pairs, and only the values are output, in
            // the collection's enumeration order. Because the output is a text parameter,
            // Grasshopper converts each value to text.
            DA.SetDataList(0, mod.StandardPanels.Select(sp => sp.Value));
        }
    }
}
