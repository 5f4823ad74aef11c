/*
 * Represents an option identified by an integer index, plus named integer parameters that
 * Combination.CalculateParameterTotals sums across a combination.
 */
using System;

namespace JalviRex.CombinationGenerator.Domain
{
    public class ModuleOption
    {
        /// <summary>
        /// Встроенный числовой идентификатор варианта.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Дополнительные параметры, ассоциированные с вариантом.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> Params { get; set; }

        public ModuleOption(int index, System.Collections.Generic.Dictionary<string, int> @params)
        {
            Index = index;
            // A null dictionary becomes an empty one, so after construction Params can be iterated
            // without a null check.
            Params = @params ?? new System.Collections.Generic.Dictionary<string, int>();
        }

        public override string ToString()
        {
            return Index.ToString();
        }
    }
}
