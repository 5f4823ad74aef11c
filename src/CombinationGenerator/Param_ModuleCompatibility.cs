/*
 * Grasshopper parameter for ModuleCompatibilityGoo values, placed under JalviRex > Params. It
 * creates blank values through InstantiateT and refuses manual input by returning cancel from both
 * prompts, so values arrive only by wire or from stored data.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: Совместимость между соседними модулями
    /// </summary>
    public class Param_ModuleCompatibility : GH_PersistentParam<ModuleCompatibilityGoo>
    {
        /// <summary>
        /// Параметр: Совместимость между соседними модулями
        /// </summary>
        public Param_ModuleCompatibility() 
            : base("ModuleCompatibility", "ModCompat", "Compatibility between adjacent modules", "JalviRex", "Params") { }
        
        public override Guid ComponentGuid => new Guid("D1811607-8EB7-4156-8487-23FA6160FA42");

        protected override ModuleCompatibilityGoo InstantiateT() => new ModuleCompatibilityGoo();
        /// <summary>
        /// Returning cancel makes the menu's set-value actions end without any change.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref ModuleCompatibilityGoo value) 
            => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<ModuleCompatibilityGoo> values) 
            => GH_GetterResult.cancel;
        protected override System.Drawing.Bitmap Icon => null;
    }
}
