/*
 * Four Grasshopper parameter types in the VelvaNex Params subcategory. Panel and Module are
 * persistent geometry parameters, and StandardModule and StandardPanel are persistent plain
 * parameters. Each one supplies its goo type through InstantiateT and has a fixed GUID, primary
 * exposure and no icon. None of them offers an interactive way to set values: the Panel prompts
 * return cancel, and the other prompts return accept without changing anything. ModuleParam also
 * implements IGH_PreviewObject by forwarding to the base class preview helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Display;
using JalviRex.Properties;
using System.Diagnostics.CodeAnalysis;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// Параметр для хранения одной панели.
    /// </summary>
    public class PanelParam : GH_PersistentGeometryParam<PanelGoo>
    {
        public PanelParam()
            : base(new GH_InstanceDescription(
                "Panel",                   // Name
                "Pnl",                     // NickName
                "Parameter holding a Panel instance", // Description
                "VelvaNex",               // Category
                "Params"))                // Subcategory
        { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// The GUID is what saved definitions use to find this parameter, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("E3A1B6D4-7F50-4C2A-B8E4-FA29C9D2F3B1");
        protected override Bitmap Icon => null;

        protected override PanelGoo InstantiateT()
        {
            // Grasshopper calls InstantiateT when it needs an empty item, for example when reading
            // stored persistent data, so a default Panel is wrapped here.
            return new PanelGoo(new Panel());
        }

        /// <summary>
        /// Prompt for a single Panel is not implemented.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref PanelGoo value)
        {
            // Returning cancel ends the "set one" request without a result, even though a
            // placeholder is assigned to value.
            value = new PanelGoo(new Panel());
            return GH_GetterResult.cancel;
        }

        /// <summary>
        /// Prompt for multiple Panels is not implemented.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<PanelGoo> values)
        {
            // As with the single prompt, an empty list is assigned and the request is cancelled.
            values = new List<PanelGoo>();
            return GH_GetterResult.cancel;
        }
    }

    /// <summary>
    /// Параметр для хранения одного модуля.
    /// </summary>
    public class ModuleParam : GH_PersistentGeometryParam<ModuleGoo>, IGH_PreviewObject
    {

        public ModuleParam()
            : base(new GH_InstanceDescription(
                "Module",                   // Name
                "M",                     // NickName
                "Parameter holding a Module instance", // Description
                "VelvaNex",               // Category
                "Params"))                 // Subcategory
        { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// The GUID ties saved definitions to this parameter type.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C1D2E3F4-5A6B-7C8D-9E0F-123456789ABC");
        protected override Bitmap Icon => null;

        protected override ModuleGoo InstantiateT() => new ModuleGoo();
        /// <summary>
        /// These prompts return accept without assigning anything, so the value passed in by ref is
        /// left unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref ModuleGoo value) => GH_GetterResult.accept;
        protected override GH_GetterResult Prompt_Plural(ref List<ModuleGoo> values) => GH_GetterResult.accept;

        /// <summary>
        /// Hidden is a plain auto-property. The preview members below pass drawing and the clipping
        /// box to the base Preview_ helpers, which work on the parameter's current data.
        /// </summary>
        public bool Hidden { get; set; }
        /// <summary>
        /// Preview support is reported as always available.
        /// </summary>
        public bool IsPreviewCapable => true;
        public BoundingBox ClippingBox => Preview_ComputeClippingBox();
        public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);
        public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);
    }

    /// <summary>
    /// Параметр Grasshopper для хранения StandardModuleGoo.
    /// </summary>
    [SuppressMessage("Style", "IDE0305:Упростить инициализацию коллекции (простая коллекция)", Justification = "<Ожидание>")]
    public class StandardModuleParam : GH_PersistentParam<StandardModuleGoo>
    {
        /// <summary>
        /// The description is an empty string.
        /// </summary>
        public StandardModuleParam()
            : base("Standard Module", "SM", "", "VelvaNex", "Params") {}

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid => new Guid("3024BAAF-2090-4416-9FCD-5F586BAA4A2F");
        protected override Bitmap Icon => null;

        /// <summary>
        /// A new StandardModuleGoo is the empty item Grasshopper fills when reading stored data.
        /// </summary>
        protected override StandardModuleGoo InstantiateT() => new StandardModuleGoo();

        protected override GH_GetterResult Prompt_Singular(ref StandardModuleGoo value)
        {
            return GH_GetterResult.accept;
        }

        protected override GH_GetterResult Prompt_Plural(ref List<StandardModuleGoo> values)
        {
            return GH_GetterResult.accept;
        }
    }

    /// <summary>
    /// Параметр для хранения списка StandardPanel.
    /// </summary>
    public class StandardPanelParam : GH_PersistentParam<StandardPanelGoo>
    {
        public StandardPanelParam()
            : base("Standard Panel", "SP", "Типовая панель: квадрат со стороной Size и двумя краевыми высотами", "VelvaNex", "Params") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid => new Guid("D1A8B3C7-4F2E-4E3B-9C48-5ABF7D2E1234");
        protected override Bitmap Icon => null;

        /// <summary>
        /// A new StandardPanelGoo holds a default StandardPanel, because its constructor replaces
        /// null.
        /// </summary>
        protected override StandardPanelGoo InstantiateT() => new StandardPanelGoo();

        protected override GH_GetterResult Prompt_Singular(ref StandardPanelGoo value)
        {
            // Accept is returned without assigning anything, so the stored value is left
            // unchanged.
            return GH_GetterResult.accept;
        }
        protected override GH_GetterResult Prompt_Plural(ref List<StandardPanelGoo> values)
        {
            return GH_GetterResult.accept;
        }
    }
}
