using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Builders;
using JalviRex.CombinationGenerator.Domain;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    /// <summary>
    /// Grasshopper-компонент: генерирует все Combination по заданным ModuleEntry и compatibilityEntries.
    /// </summary>
    public class CombinationGeneratorComponent : GH_Component
    {
        /// <summary>
        /// Combination generator that runs CombinationValidator before CombinationBuilder.
        /// </summary>
        public CombinationGeneratorComponent()
          : base("Combination Generator", "CombGen",
                 "Generates all module-variant combinations that satisfy compatibility rules.",
                 "JalviRex", "DataTools")
        {
        }

        public override Guid ComponentGuid =>
            new Guid("28CB655D-3DFC-431D-BB00-A8A2340A2360");

        /// <summary>
        /// Определяет входные параметры компонента:
        ///  • Modules — список объектов ModuleEntry.  
        ///  • CompatibilityEntry — список объектов CompatibilityEntry.  
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModuleEntry(), "Modules", "M",
                                  "List of modules with their variant options",
                                  GH_ParamAccess.list);
            pManager.AddParameter(new Param_CompatibilityEntry(), "CompatibilityEntry", "CMP",
                                  "List of CompatibilityEntry",
                                  GH_ParamAccess.list);
        }

        /// <summary>
        /// Определяет выходной параметр компонента:
        ///  • Combination — список объектов Domain.Combination.  
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_Combination(), "Combination", "CMB",
                                  "All valid combinations of modules:variants",
                                  GH_ParamAccess.list);
        }

        /// <summary>
        /// Выполняет основную логику генерации:
        ///  1) Считывает входные списки ModuleEntry и CompatibilityEntry через DA.GetDataList.  
        ///  2) Проверяет, что они не пусты (иначе выводит RuntimeMessage и завершает метод).  
        ///  3) Вызывает CombinationValidator.Validate; при ошибке валидации метод возвращается.  
        ///  4) Вызывает CombinationBuilder.GenerateAll(modules, compatibilityEntries).  
        ///  5) Если комбинаций нет, добавляет RuntimeMessage с уровнем Warning.  
        ///  6) Выводит полученный список комбинаций (DA.SetDataList(0, allCombos)).  
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1) Подготовка: считываем входные списки
            var modules = new List<ModuleEntry>();
            var compat = new List<CompatibilityEntry>();
            if (!DA.GetDataList(0, modules) || modules.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Module list is missing or empty.");
                return;
            }
            // Unlike the exclusion-rule variant, this one treats an empty compatibility list as an
            // error.
            if (!DA.GetDataList(1, compat) || compat.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Compatibility entries list is missing or empty.");
                return;
            }

            // 2) Валидация входных данных
            if (!CombinationValidator.Validate(modules, compat, this))
                return;

            // 3) Генерация всех комбинаций через Builder
            var allCombos = CombinationBuilder.GenerateAll(modules, compat);
            if (allCombos.Count == 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No valid combinations could be generated.");

            // 4) Вывод результата
            DA.SetDataList(0, allCombos);
        }
    }
}
