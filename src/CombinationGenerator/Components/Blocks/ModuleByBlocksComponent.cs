/*
 * Grasshopper component that builds ModuleEntry values only from block definitions named
 * PC_Module_1-<b>-<c>, where b picks an entry of the ModuleNames list and c becomes the option's
 * index. For each accepted block, SolveInstance parses the name, reads integer parameters from the
 * JSON in its Params user text, and adds a ModuleOption to a set kept per module name regardless
 * of case. Afterwards each set becomes one ModuleEntry with its options ordered by index. Blocks
 * whose leading number is anything other than 1 are ignored without a message.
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
    public class ModuleByBlocksComponent : GH_Component
    {
        public ModuleByBlocksComponent()
          : base("ModuleByBlocks", "ModBlocks", "Создаёт список ModuleEntry на основе блоков и списка имён модулей", "JalviRex", "DataTools") {}

        public override Guid ComponentGuid => new Guid("D3B2A1F4-9C7E-4C0D-BE1A-123456789ABC");
        protected override System.Drawing.Bitmap Icon => null;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Blocks", "B", "Список блоков ModelInstanceDefinition", GH_ParamAccess.list);
            // Block names refer to modules by position in this list, so reordering it reassigns
            // options to different module names.
            pManager.AddTextParameter("ModuleNames", "mN", "Список имён модулей (B-й индекс)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Регистрируем компонент Param_ModuleEntry
            pManager.AddParameter(new JalviRex.CombinationGenerator.Param_ModuleEntry(), 
            	"ModuleEntry", "M", "Список ModuleEntry (модуль + все варианты)", GH_ParamAccess.list);
        }
        
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rawBlocks = new List<object>();
            var names     = new List<string>();
            // If either input yields no data, the component stops here and sets no output.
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

                var parts = nm.Substring("PC_Module_".Length).Split('-');
                // The leading part must be exactly 1: PC_Module_1-0-3 passes, while
                // PC_Module_2-0-3 and PC_Module_x-0-3 are skipped silently, as are names with
                // other than three hyphen-separated parts.
                if (parts.Length != 3 ||
                    !int.TryParse(parts[0], out int type) ||
                    type != 1)
                    continue;

                // An index outside 0 to names.Count - 1 is reported as an error for that block
                // only; with names ["A","B"], PC_Module_1-2-0 is rejected.
                if (!int.TryParse(parts[1], out int idx) || idx < 0 || idx >= names.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Неверный индекс модуля в '{nm}'");
                    continue;
                }

                // A non-numeric variant part is skipped without any message, unlike a bad module
                // index.
                if (!int.TryParse(parts[2], out int variant))
                    continue;

                var modName = names[idx];

                // A missing or empty Params value leaves prms empty, but the block still becomes
                // an option.
                def.UserText.TryGetValue("Params", out var jsonText);
                var prms     = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                if (!string.IsNullOrEmpty(jsonText))
                {
                    try
                    {
                        // Values must be JSON strings such as {"h":"12"}; a numeric value like
                        // {"h":12} throws JsonException, so no parameters at all are kept for that
                        // block.
                        var rawParams = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonText) 
                                   ?? new Dictionary<string, string>();
                        foreach (var kv in rawParams)
                        {
                            // Empty values are skipped silently and non-integer ones with a
                            // warning; neither adds its key.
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
                // The option is added whether or not Params parsed, so parameter failures never
                // drop the block itself.
                var option = new ModuleOption(variant, prms);
                if (!dict.TryGetValue(modName, out var set))
                {
                    set = new HashSet<ModuleOption>();
                    dict[modName] = set;
                }
                // Options that ModuleOption's equality considers the same are kept only once per
                // module.
                set.Add(option);
            }

            // Each module's options come out sorted by Index; module names with no accepted block
            // produce no entry.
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
