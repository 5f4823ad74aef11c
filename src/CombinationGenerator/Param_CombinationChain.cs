/*
 * Grasshopper parameter for CombinationChainGoo values, listed under JalviRex > Params. Both
 * prompt overrides return cancel, so the parameter's menu cannot set values by hand; values come
 * in only through wires or data stored with the parameter.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: цепочка вариантов (комбинация + индекс токена в выбранном трейте)
    /// </summary>
    public class Param_CombinationChain : GH_PersistentParam<CombinationChainGoo>
    {
        public Param_CombinationChain() 
            : base("CombinationChain", "CombChain", "Chain of module-variant connections", "JalviRex", "Params") { }

        /// <summary>
        /// Гуид компонента
        /// </summary>
        public override Guid ComponentGuid => new Guid("D2B1A1E9-C192-4F0A-8DAD-1234567890AB");

        /// <summary>
        /// Supplies a fresh empty value whenever the base class needs a new instance of the wrapped
        /// type.
        /// </summary>
        protected override CombinationChainGoo InstantiateT() => new CombinationChainGoo();

        protected override GH_GetterResult Prompt_Singular(ref CombinationChainGoo value) 
            => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<CombinationChainGoo> values) 
            => GH_GetterResult.cancel;

        protected override System.Drawing.Bitmap Icon => null;
    }
}
