/*
 * Grasshopper parameter that passes ModuleCombinationConnectionsGoo values between components
 * under JalviRex > Params. It offers no manual entry: both prompt methods return cancel, so data
 * reaches it only from a connected source or from what the parameter itself has stored.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: Связи вариантов между соседними модулями
    /// </summary>
    public class Param_ModuleCombinationConnections : GH_PersistentParam<ModuleCombinationConnectionsGoo>
    {
        /// <summary>
        /// Параметр: Связи вариантов между соседними модулями 
        /// </summary>
        public Param_ModuleCombinationConnections() 
            : base("ModuleCombinationConnections", "ConnData", "Связи вариантов между соседними модулями", "JalviRex", "Params") { }

        public override Guid ComponentGuid => new Guid("D9A5C5E1-3B72-4F5C-B8B4-1234567890CD");

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Gives the persistent base class an empty connections value to fill whenever it must
        /// create one.
        /// </summary>
        protected override ModuleCombinationConnectionsGoo InstantiateT() => new ModuleCombinationConnectionsGoo();
        protected override GH_GetterResult Prompt_Singular(ref ModuleCombinationConnectionsGoo value) 
            => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<ModuleCombinationConnectionsGoo> values) 
            => GH_GetterResult.cancel;
    }
}
