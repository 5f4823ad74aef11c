/*
 * Unpacks one CombinationChain into five parallel output lists, with one element per connection in
 * chain order. The lists hold the source module name and option index, the target module name and
 * option index, and a compatibility flag. The flag comes from a lookup of compatibility entries
 * keyed by the lowercased, ordered pair of module names. A connection counts as compatible only if
 * its entry lists that exact pair of option indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class DeconstructCombChainComponent : GH_Component
    {
        public DeconstructCombChainComponent()
          : base("Deconstruct Comb Chain",
                "DeconChain",
                "Разбирает CombinationChain на составные части и проверяет совместимость по списку CompatibilityEntry",
                "JalviRex", "DataTools")
        { }

        public override Guid ComponentGuid =>
            new Guid("E4B5A12F-3E6D-4D2B-9AFA-1234567890AB");
        protected override System.Drawing.Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_CombinationChain(), "Chain", "Ch", "CombinationChain, содержащая VariantConnection", GH_ParamAccess.item);
            pManager.AddParameter(new Param_CompatibilityEntry(), "CompatibilityEntry", "CMP", "CompatibilityEntry для проверки", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("FromModules", "Fm", "Имена модулей (From)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("FromOptions", "Fo", "Options (From)", GH_ParamAccess.list);
            pManager.AddTextParameter("ToModules", "Tm", "Имена модулей (To)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("ToOptions", "To", "Options (To)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("IsCompatible", "OK", "True если пара совместима", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            CombinationChain chain = null;
            var compatEntries = new List<CompatibilityEntry>();

            // A failed read or a null chain stops the solve before any output is set.
            if (!DA.GetData(0, ref chain) || chain == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не задан CombinationChain.");
                return;
            }
            // There is no count check, so an empty entry list that passes this test leaves every
            // flag false.
            if (!DA.GetDataList(1, compatEntries))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Не задан список CompatibilityEntry.");
                return;
            }

            var fromModules = new List<string>();
            var fromOptions = new List<int>();
            var toModules = new List<string>();
            var toOptions = new List<int>();
            var isCompatFlags = new List<bool>();

            // словарь для быстрого доступа
            var ceLookup = new Dictionary<(string, string), CompatibilityEntry>();
            foreach (var ce in compatEntries)
                ceLookup[(ce.Module1.ToLowerInvariant(), ce.Module2.ToLowerInvariant())] = ce;

            // The lookup is directional: an entry for (Wall, Roof) matches a Wall→Roof connection
            // but not a Roof→Wall one, which finds no key.
            foreach (var vc in chain.Connections)
            {
                fromModules.Add(vc.From.ModuleName);
                fromOptions.Add(vc.From.Option.Index);
                toModules.Add(vc.To.ModuleName);
                toOptions.Add(vc.To.Option.Index);

                // проверяем совместимость
                if (ceLookup.TryGetValue((vc.From.ModuleName.ToLowerInvariant(), vc.To.ModuleName.ToLowerInvariant()), out var entry))
                {
                    // ищем совпадение пары вариантов
                    bool match = entry.Pairs.Any(p =>
                        p.Item1.Index == vc.From.Option.Index &&
                        p.Item2.Index == vc.To.Option.Index);
                    // Example: if the entry's Pairs hold option indexes (1, 2), then Wall:1→Roof:2
                    // is true and Wall:2→Roof:1 is false; the code compares indexes, not option
                    // objects.
                    isCompatFlags.Add(match);
                }
                else
                {
                    // A module pair with no matching entry is counted as incompatible.
                    isCompatFlags.Add(false);
                }
            }

            // The five lists stay index-aligned because each connection adds to every one of them
            // exactly once.
            DA.SetDataList(0, fromModules);
            DA.SetDataList(1, fromOptions);
            DA.SetDataList(2, toModules);
            DA.SetDataList(3, toOptions);
            DA.SetDataList(4, isCompatFlags);
        }
    }
}
