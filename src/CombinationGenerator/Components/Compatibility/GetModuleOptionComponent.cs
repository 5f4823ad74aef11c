/*
 * Looks up the option index chosen for one named module inside a combination. SolveInstance
 * validates the name and the combination, then scans the combination's pairs for the first module
 * name equal to the input, ignoring case. It outputs that pair's option index, or -1 with a
 * warning when no pair matches.
 */
using System;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Compatibility
{
    public class GetModuleOptionComponent : GH_Component
    {
        public GetModuleOptionComponent()
            : base(
                "Get Module Option",
                "GetOpt",
                "Возвращает выбранный вариант (Option) для заданного модуля из ModuleCombinationData",
                "JalviRex",
                "DataTools")
        {
        }

        public override Guid ComponentGuid => new Guid("F12B3D4E-5A6B-47C8-9D0E-1234567890AB");
        protected override Bitmap Icon => null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // --- 1) Имя модуля ---
            pManager.AddTextParameter(
                "ModuleName", "Name",
                "Имя модуля, вариант которого нужно извлечь",
                GH_ParamAccess.item);

            // --- 2) Одна комбинация: *только* через Param_Combination ---
            pManager.AddParameter(
                new Param_Combination(),
                "ModuleCombination", "CMB",
                "Комбинация модулей и вариантов",
                GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter(
                "Option", "Opt",
                "Найденный вариант (Option) для заданного модуля; " +
                "если модуль не найден — будет -1",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string       moduleName      = null;
            CombinationGoo cmb              = null;

            // --- 1) Извлекаем имя модуля ---
            if (!DA.GetData(0, ref moduleName) || string.IsNullOrWhiteSpace(moduleName))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ModuleName не задан.");
                return;
            }

            // --- 2) Извлекаем CombinationGoo (единственный вход) ---
            if (!DA.GetData(1, ref cmb) || cmb == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Combination не задана или некорректна.");
                return;
            }

            // --- 3) Ищем пару ModOptPair по ModuleName ---
            var pair = cmb.Value.Pairs
                             .FirstOrDefault(p =>
                                string.Equals(p.ModuleName, moduleName,
                                StringComparison.OrdinalIgnoreCase));

            // --- 4) Если не нашли, пишем -1 ---
            if (pair == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    $"Модуль '{moduleName}' не найден в комбинации.");
                // -1 serves as the not-found marker. Combinations built by
                // CombinationFromListsComponent never carry negative indices because it skips
                // them, so there the value does not collide with a real option.
                DA.SetData(0, -1);
                return;
            }

            // --- 5) Иначе возвращаем индекс выбранного варианта ---
            DA.SetData(0, pair.Option.Index);
        }
    }
}
