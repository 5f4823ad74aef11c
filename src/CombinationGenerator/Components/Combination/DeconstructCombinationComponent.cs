using System;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    /// <summary>
    /// Grasshopper-компонент: принимает один Combination и
    /// возвращает два списка - список названий модулей и список суммарных значений.
    /// </summary>
    public class DeconstructCombinationComponent : GH_Component
    {
        /// <summary>
        /// Outputs a Combination's parameter totals as two lists, keys and values.
        /// </summary>
        public DeconstructCombinationComponent()
          : base("Deconstruct Combination",
                "DeconComb",
                "Разбирает Combination на списки имен параметров и их сумм",
                "JalviRex",
                "Combination")
        { }

        public override Guid ComponentGuid =>
            new Guid("B1F2A3C4-D5E6-47F8-9A0B-C1D2E3F4A5B6");

        protected override System.Drawing.Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(),
                                  "Combination", "Comb",
                                  "Комбинация (список ModuleVariantPair)",
                                  GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Keys", "K", "Имена всех параметров", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Totals", "T", "Суммарные значения параметров", GH_ParamAccess.list);
        }

        /// <summary>
        /// Распаковывает один объект Combination и выводит:
        /// 1-й output — список Key, 
        /// 2-й output — список Total.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) Получаем из входных данных один объект Combination
            CombinationGoo combinationGoo = null;
            // A missing input and a goo with a null value are both rejected.
            if (!DA.GetData(0, ref combinationGoo) || combinationGoo?.Value == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не задана корректная Combination");
                return;
            }

            // 2) Вычисляем суммы параметров
            var totals = combinationGoo.Value.CalculateParameterTotals();

            // 3) Раскладываем словарь на два списка
            DA.SetDataList(0, totals.Keys);
            // Keys and Values come from the same dictionary, so the two outputs stay in matching
            // order.
            DA.SetDataList(1, totals.Values);
        }
    }
}
