/*
 * Grasshopper component that builds a StandardPanel from a side size and two edge heights, all
 * integers in millimetres with defaults of 500, 10 and 10. SolveInstance checks the ranges, casts
 * the values to ushort, lets the panel validate itself and outputs it wrapped in a
 * StandardPanelGoo.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace JalviRex.VelvaNex.Components
{
    public class ConstructStandardPanelComponent : GH_Component
    {
        public ConstructStandardPanelComponent()
            : base("Construct Standard Panel", "CSP",
                   "Создаёт объект типовой Панели.",
                   "VelvaNex", "Construct") { }

        public override Guid ComponentGuid =>
            new Guid("9B1A35F2-3D51-4B65-A9C2-2F5D3B0C2707");

        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Size", "S", "Side length of panel (1–5000 mm)", GH_ParamAccess.item, 500);
            pManager.AddIntegerParameter("EdgeHeightA", "A", "Edge height A (0–1000 mm)", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("EdgeHeightB", "B", "Edge height B (0–1000 mm)", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new StandardPanelParam(), "Standard Panel", "SP", "Constructed StandardPanel", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) считываем входные параметры
            int size = 0, edgeHeightA = 0, edgeHeightB = 0;
            // If any input cannot be read, the solve returns without a message.
            if (!DA.GetData(0, ref size)) return;
            if (!DA.GetData(1, ref edgeHeightA)) return;
            if (!DA.GetData(2, ref edgeHeightB)) return;

            // 2) валидация диапазонов
            if (size < 1 || size > 5000)
            {
                // The range checks must run before the ushort casts below. Otherwise a value such
                // as -1 would wrap around to 65535 and reach the panel unnoticed.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Size must be between 1 and 5000 mm.");
                return;
            }
            // This check accepts edge heights from 0 to 500 only.
            if (edgeHeightA < 0 || edgeHeightA > 500 || edgeHeightB < 0 || edgeHeightB > 500)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Edge heights must be between 0 and 500 mm.");
                return;
            }

            // 3) создаём конкретный StandardPanel
            var stdPanel = new StandardPanel((ushort)size, (ushort)edgeHeightA, (ushort)edgeHeightB);

            // After the range checks pass, the panel's own validation can still reject the
            // combination, and its reason is shown as the error.
            if (!stdPanel.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, stdPanel.IsValidWhyNot);
                return;
            }

            // 4) выводим Goo-обёртку
            var goo = new StandardPanelGoo(stdPanel);
            // Wrapping the panel in StandardPanelGoo matches the StandardPanelParam type of the
            // output.
            DA.SetData(0, goo);
        }
    }
}
