/*
 * Builds one Combination from two parallel input lists, module names and chosen option indices,
 * matched by position. SolveInstance reads both lists and checks that names are present and that
 * the lengths agree. It then turns each non-negative index into a parameterless ModuleOption,
 * pairs it with its module name, and outputs the resulting Combination as a single item. The input
 * order of the modules is kept, which matters to consumers such as CombinationChain that link
 * neighbours cyclically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class CombinationFromListsComponent : GH_Component
    {
        public CombinationFromListsComponent()
            : base(
                  "Combination From Lists",
                  "CombFromLists",
                  "Создаёт одну комбинацию (ModuleCombinationData) из списков модулей и их выбранных вариантов",
                  "JalviRex",
                  "CombinationTools"
              )
        {
        }

        public override Guid ComponentGuid => new Guid("D1A9B3E4-7C2F-4A5B-9FDA-123456789ABC");
        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // 1) Список имён модулей
            pManager.AddTextParameter(
                "Modules", "M",
                "Список имён модулей в порядке их расположения",
                GH_ParamAccess.list);

            // 2) Список выбранных вариантов (integer)
            pManager.AddIntegerParameter(
                "Options", "O",
                "Список выбранных вариантов для каждого модуля (того же размера)",
                GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Выход — одна комбинация (ModuleCombinationData)
            pManager.AddParameter(
                new Param_Combination(),
                "Combination", "C",
                "Комбинация модулей:вариант",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Временные списки для чтения входных данных
            var modulesList    = new List<string>();
            var optionsList    = new List<int>();

            // 1) Прочитаем входные списки
            if (!DA.GetDataList(0, modulesList))  return;
            if (!DA.GetDataList(1, optionsList))  return;

            // 2) Провалидируем длины списков
            if (modulesList.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Список имён модулей пуст.");
                return;
            }
            // The lengths must match because entries are paired by index. For example, three names
            // with two options are rejected here instead of reading past the end of the options
            // list.
            if (modulesList.Count != optionsList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Длины списков не совпадают: Modules={modulesList.Count}, Options={optionsList.Count}");
                return;
            }

            // 3) Формируем список ModOptPair
            var pairs = new List<ModOptPair>();
            for (int i = 0; i < modulesList.Count; i++)
            {
                int chosenOptionValue = optionsList[i];
                // A negative index drops that module from the combination, so the result can be
                // shorter than the input. For example, Modules [A, B, C] with Options [1, -1, 2]
                // yields A:1, C:2.
                if (chosenOptionValue < 0)
                {
                    // Пропускаем «пустые» варианты, если вдруг прислали <0
                    continue;
                }
                // No parameters are attached here, so ModuleOption substitutes an empty
                // dictionary. These options then add nothing to the sums from
                // CalculateParameterTotals.
                var opt = new ModuleOption(chosenOptionValue, @params: null);
                var pair = new ModOptPair(modulesList[i], opt);
                pairs.Add(pair);
            }

            // 4) Собираем Combination из списка пар
            var combination = new Domain.Combination(pairs);

            // 5) Отдаём на выход один элемент типа Combination
            DA.SetData(0, combination);
        }
    }
}
