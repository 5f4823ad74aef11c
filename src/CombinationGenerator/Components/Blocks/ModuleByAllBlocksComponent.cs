/*
 * Grasshopper component that turns block definitions into ModuleEntry values. Each definition
 * named PC_Module_<a>-<b>-<c> becomes one ModuleOption, grouped under names[b], with variant c as
 * its index and integer parameters read from a JSON Params user-text field. SolveInstance filters
 * and parses definitions one at a time, collects options per module name in a case-insensitive
 * dictionary of sets, and emits each set sorted by index. Many rejected blocks are dropped
 * silently; wrong input types, bad module indices and bad Params produce runtime messages while
 * the remaining blocks are still processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Model;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Blocks
{
    public class ModuleByAllBlocksComponent : GH_Component
    {
        public ModuleByAllBlocksComponent()
          : base("ModuleByAllBlocks", "ModABlocks", "Создаёт список ModuleEntry на основе всех блоков и списка имён модулей", "JalviRex", "DataTools") {}

        public override Guid ComponentGuid => new Guid("4D84857D-3E49-4F2F-9E23-FB892BE7880D");
        protected override System.Drawing.Bitmap Icon => null;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Blocks", "B", "Список блоков ModelInstanceDefinition", GH_ParamAccess.list);
            // The middle number of a block name is a position in this list, so the list order must
            // match the numbering used in the block names.
            pManager.AddTextParameter("ModuleNames", "mN", "Список имён модулей (B-й индекс)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Регистрируем компонент Param_ModuleEntry
            pManager.AddParameter(
            	new JalviRex.CombinationGenerator.Param_ModuleEntry(), // создаем новый параметр
                "ModuleEntry", 
                "M", 
                "Список ModuleEntry (модуль + все варианты)", 
                GH_ParamAccess.list
            );
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rawBlocks = new List<object>();
            var names     = new List<string>();
            // If either input yields no data, the component returns without setting any output.
            if (!DA.GetDataList(0, rawBlocks)) return;
            if (!DA.GetDataList(1, names))     return;

            var dict = new Dictionary<string, HashSet<ModuleOption>>(StringComparer.OrdinalIgnoreCase);

            foreach (var raw in rawBlocks)
            {
                if (raw is not ModelInstanceDefinition def)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Пропущен не-ModelInstanceDefinition: {raw?.GetType().Name}");
                    continue;
                }

                string nm = def.Name;
                if (!nm.StartsWith("PC_Module_", StringComparison.Ordinal))
                    continue;

                // Example: PC_Module_1-2-5 splits into 1, 2 and 5, giving names[2] and variant 5;
                // a name with an extra hyphen yields four parts and is dropped without a message.
                var parts = nm.Substring("PC_Module_".Length).Split('-');
                // Any integer is accepted as the first part; it is parsed only to reject
                // non-numeric names.
                if (parts.Length != 3 ||
                    !int.TryParse(parts[0], out _))
                    continue;

                if (!int.TryParse(parts[1], out int idx) || idx < 0 || idx >= names.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Неверный индекс модуля в '{nm}'");
                    continue;
                }

                if (!int.TryParse(parts[2], out int variant))
                    continue;

                var modName = names[idx];

                // Собираем Params
                def.UserText.TryGetValue("Params", out var jsonText);
                var prms     = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                if (!string.IsNullOrEmpty(jsonText))
                {
                    try
                    {
                        // Every JSON value must be a string, e.g. {"w":"3"}; a bare number such as
                        // {"w":3} makes the deserializer throw JsonException, which is caught
                        // below and leaves prms empty.
                        var rawParams = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonText) 
                                   ?? new Dictionary<string, string>();
                        foreach (var kv in rawParams)
                        {
                            // Empty values are dropped silently and unparsable ones with a
                            // warning; either way the key is left out of the parameters.
                            if (string.IsNullOrEmpty(kv.Value)) continue;
                            if (int.TryParse(kv.Value, out var iv))
                                prms[kv.Key] = iv;
                            else
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                                    $"Не удалось преобразовать '{kv.Value}' в число для ключа '{kv.Key}' у блока '{nm}'");
                        }
                    }
                    catch (JsonException ex)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            $"Не удалось распарсить JSON Params в '{nm}': {ex.Message}");
                    }
                }
                // The option is added even when Params parsing failed, so it may carry fewer
                // parameters than the block defines.
                var option = new ModuleOption(variant, prms);
                if (!dict.TryGetValue(modName, out var set))
                {
                    set = new HashSet<ModuleOption>();
                    dict[modName] = set;
                }
                // Blocks that ModuleOption's equality treats as the same option collapse into one
                // entry here.
                set.Add(option);
            }

            // Options are sorted by Index within each module; a names entry that no block refers
            // to gets no ModuleEntry at all.
            var list = dict
                .Select(kv => new ModuleEntry(
                    kv.Key,
                    kv.Value.OrderBy(x => x.Index).ToList()
                ))
                .ToList();

            if (list.Count == 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Не найдено ни одного соответствующего блока.");

            DA.SetDataList(0, list);
        }
    }
}
