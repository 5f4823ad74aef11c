/*
 * Runs the two module-pair reader components through Host: one is given a key file path and the
 * other the key's text. Both read the same spreadsheet into compatibility entries. The constructor
 * sets the store environment variable before each test, and Pairs flattens each entry to the two
 * module names followed by their index pairs. An entry with no pairs therefore ends at the colon.
 */
using System;
using System.IO;
using System.Linq;
using Google.Apis.Sheets.v4;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Components.IO;
using JalviRex.CombinationGenerator.Domain;
using Xunit;

namespace JalviRex.Tests
{
    public class SheetsTests
    {
        private const string Url = "https://docs.google.com/spreadsheets/d/modules-test/edit#gid=0";
        /// <summary>
        /// The folder is resolved from the test binaries' base directory, so the data files must
        /// sit beside the build output.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        private static readonly string KeyFile = Path.Combine(Data, "throwaway-service-account.json");

        public SheetsTests()
        {
            // xUnit runs the constructor once per test, so every test sees this store path
            // whatever ran before it.
            Environment.SetEnvironmentVariable(SheetsService.StoreVariable, Path.Combine(Data, "sheets"));
        }

        private static string[] Pairs(GH_Component reader) =>
            reader.Out<CompatibilityEntry>(0).Select(e => $"{e.Module1}-{e.Module2}:" + string.Join(" ", e.Pairs.Select(p => $"{p.A.Index}{p.B.Index}"))).ToArray();

        [Fact]
        public void ModulePairReaderByFileReadsTheCheckedVariantsOfEachModulePairSheet()
        {
            // The third input is set to true; the error-path test shows that leaving it at its
            // default yields a single null item instead.
            var reader = Host.Solve(new ModulePairReaderByFileComponent(), Url, KeyFile, true);

            Assert.Empty(reader.Errors());
            Assert.Equal(new[] { "A-B:00 01", "B-C:92", "C-A:" }, Pairs(reader));
        }

        [Fact]
        public void ModulePairReaderByJsonStringReadsTheSameFromTheKeyText()
        {
            var reader = Host.Solve(new ModulePairReaderByJsonStringComponent(), Url, File.ReadAllText(KeyFile), true);

            Assert.Empty(reader.Errors());
            Assert.Equal(new[] { "A-B:00 01", "B-C:92", "C-A:" }, Pairs(reader));
        }

        [Fact]
        public void SheetsReadersErrorPaths()
        {
            // With the third input left at its default, the file reader emits one null item, while
            // the JSON reader given {} emits none.
            var byFile = Host.Solve(new ModulePairReaderByFileComponent(), Url, KeyFile);
            Assert.Equal(new object[] { null }, byFile.Params.Output[0].VolatileData.AllData(false));

            var byJson = Host.Solve(new ModulePairReaderByJsonStringComponent(), Url, "{}");
            Assert.Empty(byJson.Params.Output[0].VolatileData.AllData(false));

            // This URL lacks the /d/ segment and what follows the ID, and it yields exactly one
            // error.
            Host.Solve(byFile, "https://docs.google.com/spreadsheets/modules-test", KeyFile, true);
            Assert.Equal(new[] { "Не удалось извлечь ID из URL" }, byFile.Errors());

            string missing = Path.Combine(Data, "missing.json");
            // The component is reused, and its single error message must contain the missing
            // file's path.
            Host.Solve(byFile, Url, missing, true);
            Assert.Contains(missing, byFile.Errors().Single());

            // A key holding only a type field fails with exactly one error and no output items.
            Host.Solve(byJson, Url, "{\"type\": \"service_account\"}", true);
            Assert.Single(byJson.Errors());
            Assert.Empty(byJson.Out(0));
        }
    }
}
