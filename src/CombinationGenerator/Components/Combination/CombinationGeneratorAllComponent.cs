/*
 * Builds every combination of module variants by taking the Cartesian product of the options of
 * all modules, with no compatibility filtering. Input is checked first: module names must be
 * unique ignoring case, and each module needs at least one option, otherwise the solve stops with
 * an error. The product grows module by module in input order, and each resulting list of
 * module–option pairs is wrapped in a Domain.Combination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class CombinationGeneratorAllComponent : GH_Component
    {
        public CombinationGeneratorAllComponent()
          : base("Combination Generator (All)", 
                 "CombAll", 
                 "Generates all possible combinations of module variants (no compatibility rules).",
                 "JalviRex", "DataTools") { }

        public override Guid ComponentGuid =>
            new Guid("D4E27C1A-3B56-4F23-A9E1-7B8C5D2E6F90");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModuleEntry(), "Modules", "M",
                                  "List of modules with their variant options",
                                  GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(), "Combinations", "CMB",
                                  "All possible combinations of modules:variants",
                                  GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) Читаем входной список модулей
            var modules = new List<ModuleEntry>();
            if (!DA.GetDataList(0, modules) || modules.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Module list is missing or empty.");
                return;
            }

            // 2) Проверяем на дубликаты и пустые варианты
            var seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var me in modules)
            {
                // HashSet.Add returns false for a name already seen, and the set ignores case, so
                // 'Wall' and 'WALL' count as duplicates.
                if (!seenNames.Add(me.Name))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                      $"Duplicate module name: '{me.Name}'.");
                    return;
                }
                // A module with no options would empty the whole product, because it would give
                // zero ways to extend each partial list.
                if (me.Options == null || me.Options.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                      $"Module '{me.Name}' has no variants specified.");
                    return;
                }
            }

            // 3) Генерируем декартово произведение всех вариантов
            var cartesian = new List<List<ModOptPair>> { new List<ModOptPair>() };
            // The product starts from one empty list, so the first module's options each extend
            // it. The final count is the product of the option counts: options [1,2] and [1,2,3]
            // give 1, then 2, then 6 lists.
            foreach (var me in modules)
            {
                var next = new List<List<ModOptPair>>();
                foreach (var partial in cartesian)
                {
                    foreach (var opt in me.Options)
                    {
                        // Each extension copies the partial list, so results that share a prefix
                        // do not alias one another; pairs keep the input module order.
                        var newPartial = new List<ModOptPair>(partial)
                        {
                            // формируем пару (ModuleName, ModuleOption)
                            new ModOptPair(me.Name, opt)
                        };
                        next.Add(newPartial);
                    }
                }
                cartesian = next;
            }

            // 4) Преобразуем List<List<ModOptPair>> в List<Combination>
            var allCombos = cartesian
                .Select(pairsList => new Domain.Combination(pairsList))
                .ToList();

            // 5) Выдаём результат (без каких-либо фильтров по совместимости)
            DA.SetDataList(0, allCombos);
        }
    }
}
