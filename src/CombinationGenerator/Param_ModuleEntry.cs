using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator
{
    /// <summary>
    /// Параметр: имя модуля и его варианты (трейт + строковый диапазон)
    /// </summary>
    public class Param_ModuleEntry : GH_PersistentParam<ModuleEntryGoo>
    {
        /// <summary>
        /// Параметр: имя модуля и его варианты (трейт + строковый диапазон)
        /// </summary>
        public Param_ModuleEntry()
            : base("Module Entry", "ModEnt", "Module name with its integer variant options", "JalviRex", "Params"){ }

        /// <summary>
        /// Saved documents refer to this GUID, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A2F5E3C4-9B7D-4C1A-8F2D-123456789ABC");
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// User entry through the right-click set menus is disabled; values must come from wires.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref ModuleEntryGoo value) 
            => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref List<ModuleEntryGoo> values) 
            => GH_GetterResult.cancel;

        /// <summary>
        /// The base class uses this empty instance for casting and deserializing.
        /// </summary>
        protected override ModuleEntryGoo InstantiateT()
        {
            return new ModuleEntryGoo(); // возвращаем пустой ModuleEntryGoo
        }
    }
}
