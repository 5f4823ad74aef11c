/*
 * Enumerates every ring-shaped assignment of one option per module, where each neighbouring pair
 * of modules in list order, and the last module back to the first, must appear among the allowed
 * index pairs of some compatibility entry. The entries first become a lookup of allowed index
 * pairs. A nested recursive search then extends one shared working list, pruning as soon as a
 * neighbouring pair is missing, and copies the list into a Combination when the ring closes.
 */
using System.Collections.Generic;
using System.Linq;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Builders
{
    public static class CombinationBuilder
    {
        public static List<Combination> GenerateAll(
            List<ModuleEntry> modules, 
            List<CompatibilityEntry> entries)
        {
            var resultList = new List<Combination>();

            // Keyed by ordered module-name pair, ignoring case as the validator does; both
            // directions are stored so lookups need no swap.
            var variantMap = new Dictionary<(string, string), HashSet<(int, int)>>(DynamicCombinationBuilder.StringTupleComparer.Instance);
            // A later entry for the same module pair replaces the earlier set instead of merging
            // with it; when Module1 equals Module2, the reversed set written second is the one
            // kept.
            foreach (var entry in entries)
            {
                var key1 = (entry.Module1, entry.Module2);
                var key2 = (entry.Module2, entry.Module1);

                variantMap[key1] = new HashSet<(int, int)>(
                    entry.Pairs.Select(p => (p.Item1.Index, p.Item2.Index))
                );
                variantMap[key2] = new HashSet<(int, int)>(
                    entry.Pairs.Select(p => (p.Item2.Index, p.Item1.Index))
                );
            }

            if (modules.Count == 0)
                return resultList;

            var currentCombo = new List<ModOptPair>();

            // On entry currentCombo holds exactly index chosen pairs, so after the Add below the
            // previous module's choice sits at index - 1; for modules A, B, C the checks run A-B,
            // then B-C, then C-A.
            void Backtrack(int index)
            {
                if (index == modules.Count)
                {
                    // Close the cycle: check the pair last -> first
                    var first = currentCombo[0];
                    var last = currentCombo[currentCombo.Count - 1];
                    // With a single module, first and last are the same pair, so its option must
                    // be allowed against itself under the (name, name) key.
                    var key = (last.ModuleName, first.ModuleName);
                    if (variantMap.TryGetValue(key, out var allowed)
                        && allowed.Contains((last.Option.Index, first.Option.Index)))
                    {
                        // Copied because the search keeps mutating currentCombo after this point.
                        var combo = new Combination(new List<ModOptPair>(currentCombo));
                        resultList.Add(combo);
                    }
                    return;
                }

                var current = modules[index];
                var currName = current.Name;

                foreach (var opt in current.Options)
                {
                    currentCombo.Add(new ModOptPair(currName, opt));

                    if (index > 0)
                    {
                        var prevPair = currentCombo[index - 1];
                        var prevName = prevPair.ModuleName;
                        var prevIdx = prevPair.Option.Index;
                        var currIdx = opt.Index;

                        var keyCurr = (prevName, currName);
                        // A module pair with no entry at all rejects every option, just like a
                        // missing index pair.
                        if (!variantMap.TryGetValue(keyCurr, out var allowed) || !allowed.Contains((prevIdx, currIdx)))
                        {
                            currentCombo.RemoveAt(currentCombo.Count - 1);
                            continue;
                        }
                    }

                    Backtrack(index + 1);

                    currentCombo.RemoveAt(currentCombo.Count - 1);
                }
            }

            Backtrack(0);

            return resultList;
        }
    }
}
