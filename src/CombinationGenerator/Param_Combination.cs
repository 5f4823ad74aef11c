using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: одна комбинация вариантов модулей
    /// </summary>
    public class Param_Combination : GH_PersistentParam<CombinationGoo>
    {
        /// <summary>
        /// Holds CombinationGoo values; the category and subcategory place it under JalviRex &gt;
        /// Params.
        /// </summary>
        public Param_Combination() 
            : base("ModuleCombination", "ModCombo", "One module-variant combination", "JalviRex", "Params") { }

        /// <summary>
        /// Уникальный ID компонента в Grasshopper
        /// </summary>
        public override Guid ComponentGuid => new Guid("4C6AACC3-8059-456A-9E38-3BD42F642E1D");

        protected override CombinationGoo InstantiateT() => new CombinationGoo();

        /// <summary>
        /// Cancelling both prompts means values cannot be set by hand and must come from wires or
        /// persistent data.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref CombinationGoo value) 
            => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<CombinationGoo> values) 
            => GH_GetterResult.cancel;

        /// <summary>
        /// Иконка компонента
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
    }
}
