/*
 * Performs the same spreadsheet load and conversion as the file-based reader, but takes the
 * credentials as a JSON string. ModulePairReader.Read expects a path, so the string is written to
 * a uniquely named file in the temp folder and used for the read. That file is removed in the
 * finally block whether the read succeeded or failed. Both the idle path and the error path output
 * an empty list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Readers;

namespace JalviRex.CombinationGenerator.Components.IO
{
    public class ModulePairReaderByJsonStringComponent : GH_Component
    {
        public ModulePairReaderByJsonStringComponent()
            : base(
                name: "ModulePairReaderByJsonString",
                nickname: "MPJReader",
                description: "Генерирует ModuleCompatibilityData из Google Sheets по JSON-строке credentials.",
                category: "JalviRex",
                subCategory: "DataTools")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Sheet URL", "SheetURL", "URL Google Sheets", GH_ParamAccess.item);
            pManager.AddTextParameter("Credentials JSON", "CredsJson", "Полный JSON со служебным аккаунтом", GH_ParamAccess.item);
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
            string url       = null;
            string credsJson = null;
            bool run         = false;

            if (!DA.GetData(0, ref url))        return;
            if (!DA.GetData(1, ref credsJson))   return;
            if (!DA.GetData(2, ref run))         return;

            // With Run false the output is an empty list, so downstream components receive no
            // entries and the reader is not called.
            if (!run)
            {
                DA.SetDataList(0, new List<CompatibilityEntry>());
                return;
            }

            string tempPath = null;
            try
            {
                // A fresh GUID in the name keeps repeated or parallel solves from writing into the
                // same file.
                tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".json");
                // The input string is written exactly as given. Whether it holds usable
                // credentials is only discovered when the reader uses it.
                File.WriteAllText(tempPath, credsJson);

                IList<ModulePairData> pairLists = ModulePairReader.Read(url, tempPath);
                var entries = new List<CompatibilityEntry>();
                foreach (var data in pairLists)
                {
                    var entry = new CompatibilityEntry
                    {
                        Module1 = data.Modules[0],
                        Module2 = data.Modules[1],
                        Pairs   = new List<(ModuleOption A, ModuleOption B)>()
                    };

                    foreach (var intPair in data.Pairs)
                    {
                        // This follows the same pairing rule as the file reader: rows shorter than
                        // two values are dropped, and extra values are ignored.
                        if (intPair.Length < 2) continue;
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
                // After an error the output is reset to an empty list, so no entries from this
                // solve are passed on.
                DA.SetDataList(0, new List<CompatibilityEntry>());
            }
            finally
            {
                // tempPath stays null if the exception came before it was assigned. The existence
                // check covers a failure before the file was written.
                if (tempPath != null && File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }

        public override Guid ComponentGuid
            => new Guid("b2c3d4e5-6789-01ab-cdef-234567890abc");

        protected override Bitmap Icon => Properties.Resources.modulePairs;
    }
}
