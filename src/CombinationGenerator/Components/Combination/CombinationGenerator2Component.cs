/*
 * Reads a list of modules, a list of compatibility entries and optional text exclusion rules, then
 * hands them to DynamicCombinationBuilder.GenerateAll and outputs the combinations it returns. The
 * rule strings are parsed into a dictionary. Its key is a lowercased module name with an integer
 * option, and its value is a lowercased list of excluded names. Compatibility entries are first
 * narrowed to those whose two modules both appear among the input module names, ignoring case. Any
 * malformed rule stops the solve with an error, and no output is set.
 */
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Builders;
using JalviRex.CombinationGenerator.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class CombinationGenerator2Component : GH_Component
    {
        public CombinationGenerator2Component()
          : base("Combination Generator 2", "CombGen2",
                 "Генерация сочетаний с учётом исключений модулей.",
                 "JalviRex", "DataTools") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModuleEntry(), "Modules", "M", "Список модулей с их вариантами.", GH_ParamAccess.list);
            pManager.AddParameter(new Param_CompatibilityEntry(), "Compatibility", "C", "Список CompatibilityEntry.", GH_ParamAccess.list);
            pManager.AddTextParameter("ExclusionRules", "R", "Правила исключения в формате 'Module:Option -> Excl1,Excl2,...'.", GH_ParamAccess.list);
            // Only the rules input is optional, and the result of reading it below is not checked,
            // so with no rules the exclusion dictionary stays empty.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(), "Combinations", "CMB", "Валидные комбинации.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) Ввод
            var modules = new List<ModuleEntry>();
            var comps = new List<CompatibilityEntry>();
            var excludesRaw = new List<string>();
            if (!DA.GetDataList(0, modules) || modules.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не задан список Modules.");
                return;
            }
            // Unlike Modules, there is no count check here, so an empty compatibility list is not
            // rejected.
            if (!DA.GetDataList(1, comps))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не заданы CompatibilityEntry.");
                return;
            }
            DA.GetDataList(2, excludesRaw);

            // 2) Парсинг правил
            var excDict = new Dictionary<(string, int), List<string>>();
            foreach (var raw in excludesRaw)
            {
                // Empty pieces are dropped after splitting on '->', so 'Wall:1->' yields one part
                // and fails the check below; a rule needs exactly one arrow with text on both
                // sides.
                var parts = raw.Split(new[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2 || !parts[0].Contains(":"))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Неправильный формат правила: '{raw}'.");
                    return;
                }
                var key = parts[0].Trim();
                var lst = parts[1].Trim();
                var keyParts = key.Split(':');
                // Only the text after the first colon is parsed as the option, so 'Wall:2' gives
                // option 2, while 'Wall:x' is reported as invalid.
                if (!int.TryParse(keyParts[1].Trim(), out int option))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Невалидный вариант в правиле: '{raw}'.");
                    return;
                }
                var modKey = keyParts[0].Trim().ToLowerInvariant();
                var excList = lst.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                 .Select(x => x.Trim().ToLowerInvariant())
                                 .ToList();
                // Example: 'Wall:2 -> Door, Window' stores key ('wall', 2) with ['door',
                // 'window']. A later rule with the same key replaces the earlier list.
                excDict[(modKey, option)] = excList;
            }

            // 3) Фильтруем Compatibility по моделям из Modules
            var available = new HashSet<string>(modules.Select(m => m.Name.ToLowerInvariant()));
            // Entries that mention a module not in the input are dropped; both sides are
            // lowercased, so 'Wall' matches 'wall'.
            var filteredComps = comps
                .Where(e => available.Contains(e.Module1.ToLowerInvariant())
                         && available.Contains(e.Module2.ToLowerInvariant()))
                .ToList();

            // 4) Генерируем через новый билдер
            var results = DynamicCombinationBuilder.GenerateAll(modules, filteredComps, excDict);
            // An empty result is still written to the output as an empty list after the warning.
            if (results.Count == 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Не найдено ни одной валидной комбинации.");

            // 5) Выводим
            DA.SetDataList(0, results);
        }

        public override Guid ComponentGuid =>
            new Guid("D2F1E3C4-5B6A-7D8E-9F01-234567890ABC");
    }
}
