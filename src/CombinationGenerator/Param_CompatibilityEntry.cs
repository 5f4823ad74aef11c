/*
 * Grasshopper parameter holding CompatibilityEntryGoo values under JalviRex > Params. It builds
 * empty instances through InstantiateT and cancels both manual prompts, so entries are only
 * received from upstream wires or from the parameter's stored data.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: одна запись совместимости (CompatibilityEntry)
    /// </summary>
    public class Param_CompatibilityEntry : GH_PersistentParam<CompatibilityEntryGoo>
    {
        /// <summary>
        /// Параметр: одна запись совместимости (CompatibilityEntry)
        /// </summary>
        public Param_CompatibilityEntry() 
            : base("CompatibilityEntry", "CompE", "Одна запись совместимости (CompatibilityEntry)", "JalviRex", "Params") { }
        public override Guid ComponentGuid => new Guid("C7CA00AC-B137-4315-B47C-07C43E81D77C");
        protected override CompatibilityEntryGoo InstantiateT() => new CompatibilityEntryGoo();

        /// <summary>
        /// Cancelling here closes the "set one" and "set multiple" menu actions without touching
        /// the current data.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref CompatibilityEntryGoo value) 
            => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<CompatibilityEntryGoo> values) 
            => GH_GetterResult.cancel;
        protected override System.Drawing.Bitmap Icon => null;
    }
}
