using System;
using System.Collections.Generic;
using System.Linq;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Builders
{
    /// <summary>
    /// Generates all valid combinations of module variants, enforcing both 
    /// pairwise compatibility and global exclusions dynamically during backtracking.
    /// </summary>
    public static class DynamicCombinationBuilder
    {
        // Comparer for tuples of strings: case‐insensitive equality & hash.
        internal class StringTupleComparer : IEqualityComparer<(string, string)>
        {
            /// <summary>
            /// A single shared instance is enough because this comparer holds no state.
            /// </summary>
            public static readonly StringTupleComparer Instance = new StringTupleComparer();

            public bool Equals((string, string) x, (string, string) y)
                => StringComparer.OrdinalIgnoreCase.Equals(x.Item1, y.Item1)
                && StringComparer.OrdinalIgnoreCase.Equals(x.Item2, y.Item2);

            /// <summary>
            /// The 397 multiplier makes (A,B) and (B,A) hash differently, which matters because the
            /// map holds both directions.
            /// </summary>
            public int GetHashCode((string, string) obj)
                => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item1) * 397
                 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item2);
        }

        public static List<Combination> GenerateAll(
            List<ModuleEntry> modules,
            List<CompatibilityEntry> entries,
            Dictionary<(string, int), List<string>> exclusionMap)
        {
            // ────── 1) Build symmetric lookup for entry.Pairs in O(N) ──────
            //    compat[(A,B)] = set of (i,j) allowed when switching A→B.
            //    Both directions are filled (so order of entries is irrelevant).
            var compat = new Dictionary<(string, string), HashSet<(int, int)>>(StringTupleComparer.Instance);
            foreach (var entry in entries)
            {
                // ModuleEntry names are stored in OrdinalIgnoreCase-friendly form;
                // we force "ToLowerInvariant()" as a belt-and-braces approach.
                string A = entry.Module1.ToLowerInvariant();
                // The keys are lowered here and also compared case-insensitively, so both lookups
                // agree.
                string B = entry.Module2.ToLowerInvariant();

                var indices = entry
                    .Pairs
                    .Select(p => (p.Item1.Index, p.Item2.Index))
                    .ToHashSet();

                // Forward: (A → B)
                compat[(A, B)] = new HashSet<(int, int)>(indices);

                // Reverse: (B → A), but swap the int pair
                compat[(B, A)] = new HashSet<(int, int)>(
                    indices.Select(p => (p.Item2, p.Item1))
                );
            }

            var result = new List<Combination>();

            // ────── 2) Start DFS at (0, empty list, no exclusions) ──────
            DynamicDFS(
                idx: 0,
                combo: new List<ModOptPair>(),
                removed: new HashSet<string>(StringComparer.OrdinalIgnoreCase),
                modules,
                compat,
                exclusionMap,
                result
            );

            // Different search paths can build the same row. Rows are merged by their lowered
            // name:index sequence, for example "a:0|b:2", and the first one found is kept.
            var finalList = result
                .GroupBy(c => string.Join(
                    "|",
                    c.Pairs.Select(p => $"{p.ModuleName.ToLowerInvariant()}:{p.Option.Index}")
                ))
                .Select(grp => grp.First())
                .ToList();

            return finalList;
        }

        /// <summary>
        /// Returns true if at least one row is appended.
        /// </summary>
        private static bool DynamicDFS(
            int idx,
            List<ModOptPair> combo,
            HashSet<string> removed,
            List<ModuleEntry> modules,
            Dictionary<(string, string), HashSet<(int, int)>> compat,
            Dictionary<(string, int), List<string>> exclusionMap,
            List<Combination> result)
        {
            // ──────────────────────────────────────────────────────
            // 1) If we’ve visited EVERY module (idx == modules.Count),
            //    check cycle: first.Option ↔ last.Option.
            //    If compatible, add that combination as a “valid row” and return true.
            //
            if (idx >= modules.Count)
            {
                // Both the first and the last module must be part of the combination (an empty
                // module list has neither, so it gives no row):
                string firstName = modules.FirstOrDefault()?.Name;
                // Both the first and last modules must appear in the row. If an exclusion removes
                // either one, that branch produces nothing.
                string lastName = modules.LastOrDefault()?.Name;

                bool existsFirst = combo.Any(p => p.ModuleName.Equals(firstName, StringComparison.OrdinalIgnoreCase));
                bool existsLast = combo.Any(p => p.ModuleName.Equals(lastName, StringComparison.OrdinalIgnoreCase));
                if (!existsFirst || !existsLast)
                    return false;

                // If we did find them, do the real compatibility lookup
                var firstPair = combo.First(p => p.ModuleName.Equals(firstName, StringComparison.OrdinalIgnoreCase));
                var lastPair = combo.First(p => p.ModuleName.Equals(lastName, StringComparison.OrdinalIgnoreCase));
                // The wrap check goes from the last module's option back to the first module's
                // option.
                string A = lastPair.ModuleName.ToLowerInvariant();
                string B = firstPair.ModuleName.ToLowerInvariant();
                int iA = lastPair.Option.Index;
                int iB = firstPair.Option.Index;

                if (compat.TryGetValue((A, B), out var okSet) && okSet.Contains((iA, iB)))
                {
                    // The pairs are copied so the stored row does not share its list with later
                    // branches.
                    result.Add(new Combination(combo.Select(p => new ModOptPair(p.ModuleName, p.Option)).ToList()));
                    return true;
                }
                return false;
            }

            var mod = modules[idx];
            string lowerName = mod.Name.ToLowerInvariant();

            // ──────────────────────────────────────────────────────
            // 2) If THIS module is already removed by a prior pick’s exclusions,
            //    skip directly to idx+1:
            //
            if (removed.Contains(lowerName))
            {
                // Since it’s excluded, just skip to the next module:
                return DynamicDFS(idx + 1, combo, removed, modules, compat, exclusionMap, result);
            }

            // ──────────────────────────────────────────────────────
            // 3) Otherwise, we must pick exactly one variant for “mod”:
            //
            bool pickedAny = false;

            foreach (var opt in mod.Options)
            {
                //   3a) Copy current state
                var newCombo = new List<ModOptPair>(combo);
                // Each option works on its own copies, so one option's exclusions never leak into
                // its siblings.
                var newRemoved = new HashSet<string>(removed, StringComparer.OrdinalIgnoreCase);

                //   3b) Compute exclusions from (mod, opt):
                //       exclusionMap[(lowerName, opt.Index)] → list of EXCLUDED module-names
                //       Those names are marked as removed and dropped from newCombo:
                //
                if (exclusionMap.TryGetValue((lowerName, opt.Index), out var toExclude))
                {
                    foreach (var nm in toExclude)
                    {
                        string nml = nm.ToLowerInvariant();
                        // Removed names are stored lowered, and the set itself also ignores case.
                        newRemoved.Add(nml);

                        // If some earlier pair has exactly that module‐name, remove it:
                        // (Because that option is invalid given our new pick.)
                        newCombo.RemoveAll(p => p.ModuleName.Equals(nm, StringComparison.OrdinalIgnoreCase));
                    }

                    // Picks on both sides of a dropped one become neighbours, so every link left
                    // in the row must still fit.
                    bool linksFit = newCombo.Zip(newCombo.Skip(1), (p, q) =>
                            compat.TryGetValue((p.ModuleName.ToLowerInvariant(), q.ModuleName.ToLowerInvariant()), out var linkSet)
                            && linkSet.Contains((p.Option.Index, q.Option.Index)))
                        .All(fits => fits);
                    if (!linksFit)
                        continue;
                }

                //   3c) Pairwise check: newCombo.Last() vs. (mod, opt).
                //       (Note: newCombo.Last() may have been removed if it was excluded above.)
                if (newCombo.Count > 0)
                {
                    var prev = newCombo.Last();
                    string A = prev.ModuleName.ToLowerInvariant();
                    string B = lowerName;
                    int i = prev.Option.Index;
                    int j = opt.Index;

                    // Because exclusions may have dropped earlier picks, the predecessor checked
                    // here can be an earlier surviving module instead of the one picked just
                    // before.
                    if (!compat.TryGetValue((A, B), out var okSet) || !okSet.Contains((i, j)))
                    {
                        // Not compatible → skip this opt
                        continue;
                    }
                }

                //   3d) Append this (mod, opt) pair, then recurse to idx+1 with updated exclusions:
                var afterPick = new List<ModOptPair>(newCombo)
                {
                    new ModOptPair(mod.Name, opt)
                };
                if (DynamicDFS(idx + 1, afterPick, newRemoved, modules, compat, exclusionMap, result))
                    pickedAny = true;

                //   (No need to “un-pick” the last element here, because
                //    “afterPick” was a copy, so we never actually removed from `combo`.)
            }

            // 4) If no variant was good (or all options were blocked), we must skip `mod`:
            //
            if (!pickedAny)
            {
                // The module is skipped only when no option led to a row, so a module is optional
                // only when it could not be placed.
                var skipRemoved = new HashSet<string>(removed, StringComparer.OrdinalIgnoreCase)
            {
                lowerName
            };
                // A module that was skipped is also marked as removed for the deeper calls of this
                // branch.
                if (DynamicDFS(idx + 1, combo, skipRemoved, modules, compat, exclusionMap, result))
                    pickedAny = true;
            }

            return pickedAny;
        }
    }
}
