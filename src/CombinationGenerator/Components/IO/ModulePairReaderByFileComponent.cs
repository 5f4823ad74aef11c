/*
 * Loads module compatibility tables from a spreadsheet through ModulePairReader, using a
 * credentials file path, and converts them into CompatibilityEntry objects. Nothing is fetched
 * until the Run input is true. Each ModulePairData becomes one entry: its first two module names
 * give Module1 and Module2, and its integer pairs become pairs of parameterless ModuleOption
 * values. Any exception from reading or conversion is reported as an error message instead of
 * propagating.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Readers;

namespace JalviRex.CombinationGenerator.Components.IO
{
    public class ModulePairReaderByFileComponent : GH_Component
    {
        public ModulePairReaderByFileComponent()
            : base(
                name: "ModulePairReaderByFile",
                nickname: "MPFReader",
                description: "Генерирует ModuleCompatibilityData из Google Sheets по файлу json.",
                category: "JalviRex",
                subCategory: "DataTools")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Sheet URL", "SheetURL", "URL Google Sheets", GH_ParamAccess.item);
            pManager.AddTextParameter("Сredentials File Path", "CredsPath", "Путь к credentials.json", GH_ParamAccess.item);
            // Run defaults to false, so the load happens only when the user switches it on.
            pManager.AddBooleanParameter("Run", "R", "Нажмите True, чтобы загрузить данные", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(
                new Param_CompatibilityEntry(),
                "CompatibilityEntry",
                "CMP",
                "CompatibilityEntry",
                GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string url = null, credsPath = null;
            bool run   = false;

            if (!DA.GetData(0, ref url))      return;
            if (!DA.GetData(1, ref credsPath)) return;
            if (!DA.GetData(2, ref run))      return;

            // While Run is false the output is set without calling the reader, so ordinary
            // recomputes do not trigger a spreadsheet read.
            if (!run)
            {
                DA.SetData(0, null);
                return;
            }

            try
            {
                IList<ModulePairData> pairLists = ModulePairReader.Read(url, credsPath);
                var entries = new List<CompatibilityEntry>();
                foreach (var data in pairLists)
                {
                    // Module1 and Module2 come from positions 0 and 1 of Modules. A data item with
                    // fewer than two names throws here, and the catch below turns that into an
                    // error message with no output.
                    var entry = new CompatibilityEntry
                    {
                        Module1 = data.Modules[0],
                        Module2 = data.Modules[1],
                        // формируем кортежи вариантов
                        Pairs   = new List<(ModuleOption A, ModuleOption B)>()
                    };

                    foreach (var intPair in data.Pairs)
                    {
                        // Rows with fewer than two integers cannot form a pair and are skipped;
                        // values past the second are ignored.
                        if (intPair.Length < 2) continue;
                        // intPair[0] – вариант из Module1,
                        // intPair[1] – вариант из Module2
                        var optA = new ModuleOption(intPair[0], null);
                        var optB = new ModuleOption(intPair[1], null);
                        entry.Pairs.Add((optA, optB));
                    }

                    entries.Add(entry);
                }
                DA.SetDataList(0, entries);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        public override Guid ComponentGuid
            => new Guid("a1b2c3d4-5678-90ab-cdef-1234567890ab");

        protected override Bitmap Icon => Properties.Resources.modulePairs;
    }
}
