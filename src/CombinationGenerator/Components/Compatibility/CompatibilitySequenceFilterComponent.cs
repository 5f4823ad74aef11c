/*
 * Keeps only the compatibility entries whose module pair is adjacent in a given ring of module
 * names. SolveInstance requires at least one entry and at least two names. It builds the set of
 * neighbour pairs, including the wrap from the last name to the first, then passes through each
 * entry whose Module1|Module2 key is in that set, warning when none survive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Compatibility
{
    public class CompatibilitySequenceFilterComponent : GH_Component
    {
        public CompatibilitySequenceFilterComponent()
            : base(
                "Filter Compat Seq",
                "FiltCompatSeq",
                "Фильтрует ModuleCompatibilityData по порядку модулей (с замыканием)",
                "JalviRex",
                "DataTools")
        {
        }

        public override Guid ComponentGuid => new Guid("7C1CD4E9-6405-4302-B024-79CC99A48845");
        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_CompatibilityEntry(),
                "CompatibilityEntry", "CMP",
                "CompatibilityEntry для фильтрации",
                GH_ParamAccess.list);
            pManager.AddTextParameter("ModuleSequense", "N",
                "Упорядоченный список имён модулей (с циклическим замыканием)",
                GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_CompatibilityEntry(),
                "CompatibilityEntry", "CMP",
                "Отфильтрованный список CompatibilityEntry",
                GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var entries = new List<CompatibilityEntry>();
            if (!DA.GetDataList(0, entries) || entries.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Нужно как минимум одно CompatibilityEntry на входе.");
                return;
            }

            var sequence = new List<string>();
            // Two names are the minimum because a single name could only form the pair of itself
            // with itself through the wrap-around.
            if (!DA.GetDataList(1, sequence) || sequence.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "ModuleSequence должен содержать хотя бы два имени.");
                return;
            }

            int count = sequence.Count;
            // Создаем множество замкнутых пар «Module1|Module2»
            var validPairs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < count; i++)
            {
                var m1 = sequence[i];
                // The modulo closes the ring: for [A, B, C] the keys are A|B, B|C and C|A.
                var m2 = sequence[(i + 1) % count];
                validPairs.Add($"{m1}|{m2}");
            }

            // Отбираем из entries те записи, которые соответствуют замкнутым парам
            var filtered = new List<CompatibilityEntry>();
            foreach (var entry in entries)
            {
                // Order within the key matters. With sequence [A, B, C], an entry B|A is not kept,
                // since only A|B was added.
                string key = $"{entry.Module1}|{entry.Module2}";
                if (validPairs.Contains(key))
                {
                    filtered.Add(entry);
                }
            }

            // An empty result is still written to the output; the warning only flags it.
            if (filtered.Count == 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "После фильтрации не осталось ни одной записи.");

            DA.SetDataList(0, filtered);
        }
    }
}
