using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Builders
{
    public static class CombinationBuilder2
    {
        /// <summary>
        /// Generates every valid “row” of (module, option) assignments,
        /// honoring all “must-not-coexist” exclusions and pair-variant matching.
        /// </summary>
        /// <param name="modules">All modules, each with its variant list.</param>
        /// <param name="entries">Compatibility pair entries (variant-to-variant sets).</param>
        /// <param name="exclusionMap">
        ///   Map from (ModuleName, OptionIndex) → list of modules that must NOT coexist.
        /// </param>
        public static List<Combination> GenerateAllWithExclusions(
            List<ModuleEntry> modules,
            List<CompatibilityEntry> entries,
            Dictionary<(string ModuleName, int OptionIndex), List<string>> exclusionMap,
            GH_Component owner)
        {
            // Each module takes one slot in the excluded arrays, so exclusion marks are looked up
            // by position in this list.
            int totalCount = modules.Count;

            // 1) Build variantMap: “Module1/Module2 → allowed (idx1,idx2)” and reverse.
            var variantMap = new Dictionary<(string M1, string M2), HashSet<(int, int)>>();
            foreach (var entry in entries)
            {
                var key = (entry.Module1, entry.Module2);
                var rev = (entry.Module2, entry.Module1);

                // A later entry for the same module pair overwrites an earlier one here rather
                // than merging with it. The keys use the default tuple comparer, so name case must
                // match exactly.
                variantMap[key] = new HashSet<(int, int)>(
                    entry.Pairs.Select(p => (p.Item1.Index, p.Item2.Index))
                );
                // The reverse key stores each pair swapped, so a lookup works whichever module
                // comes first.
                variantMap[rev] = new HashSet<(int, int)>(
                    entry.Pairs.Select(p => (p.Item2.Index, p.Item1.Index))
                );
            }

            var result = new List<Combination>();
            var current = new List<ModOptPair>();

            // Build quick name→index map
            var nameToIndex = modules
                .Select((m, i) => (Name: m.Name, Idx: i))
                .ToDictionary(x => x.Name, x => x.Idx, StringComparer.OrdinalIgnoreCase);

            void dfs(int startIdx, bool[] excluded)
            {
                // If we’ve already chosen one option for every module that is not excluded…
                int needed = totalCount - excluded.Count(f => f);
                // Every time a module is excluded, the target drops by one. For example, with 5
                // modules and 2 excluded, a row is complete at 3 picks.
                if (current.Count == needed)
                {
                    // Final shape–to–shape check: first↔last pair must match
                    var firstPick = current.First();
                    // With a single pick, first and last are the same entry, so that module must
                    // list (i,i) as allowed with itself.
                    var lastPick = current.Last();
                    // This is the wrap-around check: the last pick must be compatible with the
                    // first, as in a closed ring.
                    var key = (lastPick.ModuleName, firstPick.ModuleName);
                    if (!variantMap.TryGetValue(key, out var allowedSet) ||
                        !allowedSet.Contains((lastPick.Option.Index, firstPick.Option.Index)))
                        return;

                    // Valid complete row
                    result.Add(new Combination(new List<ModOptPair>(current)));
                    return;
                }

                // Otherwise pick next module that is not excluded and not already chosen
                int idx = startIdx;
                while (idx < totalCount && excluded[idx]) idx++;
                // If every remaining module is excluded before the needed count is reached, no row
                // is produced on this branch.
                if (idx >= totalCount) return;

                var mod = modules[idx];
                foreach (var opt in mod.Options)
                {
                    // (1) Exclusion‐check: if this (Module, OptionIndex) has exclusions,
                    //     none of those excluded modules must already be in current
                    bool bad = false;
                    var keyEx = (mod.Name, opt.Index);
                    if (exclusionMap.TryGetValue(keyEx, out var exclList))
                    {
                        // An exclusion only rejects a candidate when an excluded module was picked
                        // earlier. Modules picked later are kept out by the excluded flags
                        // instead.
                        if (exclList.Any(excl => current.Any(p =>
                                 string.Equals(p.ModuleName, excl, StringComparison.OrdinalIgnoreCase))))
                        { bad = true; }
                    }

                    if (bad)
                        continue;

                    // (2) Variant adjacency check (between current.Last() and this candidate)
                    if (current.Count > 0)
                    {
                        var prev = current.Last();
                        var key2 = (prev.ModuleName, mod.Name);
                        // A module pair with no entry counts as fully incompatible, not as
                        // unrestricted.
                        if (!variantMap.TryGetValue(key2, out var allowed) ||
                            !allowed.Contains((prev.Option.Index, opt.Index)))
                        {
                            continue;
                        }
                    }

                    // (3) If ok so far → pick it, mark its exclusions, then recurse
                    current.Add(new ModOptPair(mod.Name, opt));
                    // Each branch gets its own copy of the flags, so going back up needs no manual
                    // undo.
                    var newExcluded = (bool[])excluded.Clone();
                    if (exclusionMap.TryGetValue(keyEx, out var toExclude))
                    {
                        foreach (var excl in toExclude)
                        {
                            int exIdx;
                            // Excluded names that match no module are ignored silently.
                            if (nameToIndex.TryGetValue(excl, out exIdx))
                                newExcluded[exIdx] = true;
                        }
                    }
                    // The search only moves forward, so the picks keep the order of the module
                    // list.
                    dfs(idx + 1, newExcluded);

                    // backtrack
                    current.RemoveAt(current.Count - 1);
                }
            }

            // Kick off recursion with nothing excluded, startIdx=0:
            dfs(0, new bool[totalCount]);
            return result;
        }
    }
}
