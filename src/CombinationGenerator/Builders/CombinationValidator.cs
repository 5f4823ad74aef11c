/*
 * Checks module and compatibility input and reports each problem as an Error runtime message on
 * the owner component. It returns false if a module name repeats ignoring case, a module has a
 * null or empty option list, or a compatibility entry names a module that is not in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Builders
{
    public static class CombinationValidator
    {
        public static bool Validate(
            List<ModuleEntry> modules,
            List<CompatibilityEntry> entries,
            GH_Component owner)
        {
            // Checks never stop early, so a single call reports every problem at once.
            bool isValid = true;
            int count = modules.Count;

            // 1) Duplicate module names under OrdinalIgnoreCase
            var nameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in modules)
            {
                // Add returns false for a repeat, so "Wall" followed by "wall" flags the second.
                if (!nameSet.Add(entry.Name))
                {
                    owner.AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Error,
                        $"Duplicate module name: '{entry.Name}'.");
                    isValid = false;
                }

                // Each module must have at least one option
                if (entry.Options == null || entry.Options.Count == 0)
                {
                    owner.AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Error,
                        $"Module '{entry.Name}' has no variants specified.");
                    isValid = false;
                }
            }

            // 2) All compatibility entries must reference valid module names
            foreach (var pair in entries)
            {
                // The case-insensitive set lets references match module names in any casing.
                if (!nameSet.Contains(pair.Module1) || !nameSet.Contains(pair.Module2))
                {
                    owner.AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Error,
                        $"Compatibility refers to undefined module: ({pair.Module1}, {pair.Module2}).");
                    isValid = false;
                }
            }

            return isValid;
        }
    }
}
