/*
 * Wraps one combination of module options into a CombinationChain for the Grasshopper canvas.
 * SolveInstance reads the single CombinationGoo input and passes its pairs to the CombinationChain
 * constructor, which links each pair to the next and the last pair back to the first. The chain is
 * then emitted as the single output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class ChainByCMBComponent : GH_Component
    {
        public ChainByCMBComponent()
            : base(
                  "ChainByCMB",
                  "CMBChain",
                  "Строит CombinationChain — цепочку соединений вариантов",
                  "JalviRex",
                  "DataTools")
        {}

        public override Guid ComponentGuid =>
            new Guid("A47E1F3B-2D58-4FE8-91B4-0987654321AB");

        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(
                new Param_Combination(),
                "ModuleCombination", "CMB",
                "Одна комбинация модуля:варианта",
                GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(
                new Param_CombinationChain(),
                "CMBChain", "CMBChain",
                "CombinationChain — цепочка VariantConnection",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) Получаем одну комбинацию
            CombinationGoo cGoo = null;
            // A failed read and a null goo are handled the same way. The component reports an
            // error and returns before SetData, so nothing is output on this solve.
            if (!DA.GetData(0, ref cGoo) || cGoo == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Не задана комбинация.");
                return;
            }

            // 2) Строим цепочку
            var chain = new CombinationChain(cGoo.Value.Pairs);

            // 3) Вывод
            DA.SetData(0, chain);
        }
    }
}
