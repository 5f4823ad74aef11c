/*
 * Ranks combinations by how far their parameter totals fall from named targets, lowest penalty
 * first.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using JalviRex.CombinationGenerator.Domain;
namespace JalviRex.CombinationGenerator.Utils
{
    public static class CombinationScorer
    {
        public static List<(Combination Combo, int Penalty)> ScoreAndSort(
            IEnumerable<Combination>   combos,
            IEnumerable<TargetSpec>    targets)
        {
            // Names match ignoring case, and duplicate target names make ToDictionary throw.
            var specs = targets
                .ToDictionary(t => t.Name, t => t, StringComparer.OrdinalIgnoreCase);

            // Ties in penalty keep the input order through the recorded index.
            return combos
                .Select(c =>
                {
                    var residuals = c.CalculateParameterTotals();
                    int penalty = 0;
                    foreach (var kv in specs)
                    {
                        // A target with no matching total counts that total as the default zero.
                        // For example, a total of 5, a target of 8 and a weight of 2 add 6 to the
                        // penalty.
                        residuals.TryGetValue(kv.Key, out var r);
                        penalty += Math.Abs(r - kv.Value.Value) * kv.Value.Weight;
                    }
                    return (Combo: c, Penalty: penalty);
                })
                .Select((x, idx) => (x.Combo, x.Penalty, Index: idx))
                .OrderBy(x => x.Penalty)          
                .ThenBy(x => x.Index) 
                .Select(x => (x.Combo, x.Penalty))
                .ToList();
        }
    }
}
