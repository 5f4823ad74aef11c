/*
 * Grasshopper component that takes a list of combinations and a list of text target lines, turns
 * each valid line into a TargetSpec, and passes both to CombinationScorer.ScoreAndSort. It writes
 * the combinations in the returned order to one output and each one's penalty to the other.
 * Unusable target lines are skipped, but a value that is not an integer stops the solve with an
 * error. If no target survives parsing, the combinations go out in their input order with a score
 * of 0 each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Goo;
using JalviRex.CombinationGenerator.Utils;
using System.Windows.Forms;


namespace JalviRex.CombinationGenerator
{
    public class CombinationSorterComponent : GH_Component
    {
        public CombinationSorterComponent()
            : base("Combination Sorter", "CombSort", "Sorts combinations by closeness to target parameter values.", "JalviRex", "DataTools") { }

        public override Guid ComponentGuid => new Guid("E5F1234A-1BCD-2EF3-4567-890ABCDEF123");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(), "Combinations", "C", "List of combinations to sort", GH_ParamAccess.list);
            pManager.AddTextParameter("Targets", "T", "List of target parameters, each line as 'name:value[:weight]' or 'name:value' (weight=1). Empty value after ':' means ignore.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(), "Combination", "C", "Combinations sorted by closeness to targets", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Score", "Sc", "Sum of weighted absolute deviations from targets (lower is better)", GH_ParamAccess.list);
        }

        /// <summary>
        /// All early exits return before any SetDataList call, so on an error neither output
        /// receives data from this solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var combos = new List<Combination>();
            if (!DA.GetDataList(0, combos) || combos.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No combinations provided.");
                return;
            }
            var targetsRaw = new List<string>();
            // A target list that reads successfully but holds only blank or value-less lines is
            // not an error here; it ends in the warning branch below.
            if (!DA.GetDataList(1, targetsRaw))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No target parameters provided.");
                return;
            }

            var targetSpecs = new List<TargetSpec>();
            foreach (var line in targetsRaw)
            {
                // Example: "height:" splits into ["height", ""], and "height" splits into one
                // part; both are skipped. "width:12:3" gives Name "width", Value 12, Weight 3.
                if (string.IsNullOrWhiteSpace(line)) continue;
                var parts = line.Split(':');
                if (parts.Length < 2 || string.IsNullOrWhiteSpace(parts[1])) continue; // ignore if no value after ':'
                // A value such as "width:12.5" or "width:abc" aborts the whole solve instead of
                // skipping just that line.
                if (!int.TryParse(parts[1].Trim(), out var val))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid target format: '{line}'. Expected 'name:value[:weight]'.");
                    return;
                }
                int weight = 1;
                // The weight is clamped to at least 1, so "depth:5:-2" and "depth:5:0" both get
                // weight 1. A third part that is not an integer, such as "depth:5:x", leaves the
                // weight at 1 without any message.
                if (parts.Length >= 3 && int.TryParse(parts[2].Trim(), out var w)) weight = Math.Max(1, w);
                targetSpecs.Add(new TargetSpec(parts[0].Trim(), val, weight));
            }

            // The score list is filled with zeros, one per combination, so both outputs keep the
            // same length.
            if (targetSpecs.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No valid target entries found; output will be original order.");
                DA.SetDataList(0, combos);
                DA.SetDataList(1, Enumerable.Repeat(0, combos.Count));
                return;
            }

            // Both outputs are taken from the same scored result, each entry giving its Combo and
            // its Penalty.
            var scored = CombinationScorer.ScoreAndSort(combos, targetSpecs);
            DA.SetDataList(0, scored.Select(x => x.Combo));
            DA.SetDataList(1, scored.Select(x => x.Penalty));
        }
    }
}
