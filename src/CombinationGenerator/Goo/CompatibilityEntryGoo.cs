/*
 * Wraps one CompatibilityEntry for Grasshopper: two module names and the list of option pairs
 * allowed between them. Value is never null after construction. A valid entry needs both module
 * names, and an entry with no pairs still counts as valid.
 */
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using JalviRex.CombinationGenerator.Domain;
using System.Collections.Generic;
using System.Linq;

namespace JalviRex.CombinationGenerator.Goo
{
    public class CompatibilityEntryGoo : GH_Goo<CompatibilityEntry>
    {


        public CompatibilityEntryGoo()
        {
            Value = new CompatibilityEntry();
        }

        public CompatibilityEntryGoo(CompatibilityEntry entry)
        {
            Value = entry ?? new CompatibilityEntry();
        }

        public override IGH_Goo Duplicate()
        {
            // Copies the pair list into a new list, so edits to the copy's list don't reach the
            // original; the ModuleOption items inside are shared.
            var copy = new CompatibilityEntry
            {
                Module1 = Value.Module1,
                Module2 = Value.Module2,
                Pairs = new List<(ModuleOption, ModuleOption)>(Value.Pairs)
            };
            return new CompatibilityEntryGoo(copy);
        }

        public override bool IsValid =>
            Value != null &&
            !string.IsNullOrEmpty(Value.Module1) &&
            !string.IsNullOrEmpty(Value.Module2);

        public override string TypeName => "CompatibilityEntry";
        public override string TypeDescription => "Одна запись совместимости между двумя модулями";

        public override string ToString()
        {
            if (!IsValid) return "Invalid CompatibilityEntry";
            var modules = Value.Module1 + ":" + Value.Module2;
            // Only each option's Index is printed. For example, modules A and B with index pairs
            // 0:2 and 1:1 print as "CMB A:B (0:2)(1:1)".
            var pairs = string.Concat(Value.Pairs.Select(p => $"({p.Item1.Index}:{p.Item2.Index})"));
            return $"CMB {modules} {pairs}";
        }

        public override bool CastFrom(object source)
        {
            if (source is CompatibilityEntry e)
            {
                Value = e;
                return true;
            }
            return false;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(CompatibilityEntry)))
            {
                target = (Q)(object)Value;
                return true;
            }
            // Any other target type is left to the base GH_Goo handling.
            return base.CastTo<Q>(ref target);
        }
    }
}
