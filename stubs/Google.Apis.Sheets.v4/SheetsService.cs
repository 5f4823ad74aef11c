// Stand-in for Google.Apis.Sheets.v4 (the Google Sheets client, not served here; Google's Sheets
// and sign-in services can't be reached from here). It holds only what ModulePairReader calls and
// reads spreadsheets from a local store instead of Google's server: the folder that the
// JALVIREX_SHEETS_STORE environment variable names holds one file <spreadsheet id>.json per
// spreadsheet, {"sheets": [{"title": "A-B", "values": [["", "Module 1"], ["Module 1", "TRUE"]]}]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Google.Apis.Services;
using Google.Apis.Sheets.v4.Data;

namespace Google.Apis.Sheets.v4
{
    public class SheetsService : IDisposable
    {
        public const string StoreVariable = "JALVIREX_SHEETS_STORE";

        public SheetsService(BaseClientService.Initializer initializer)
        {
            Spreadsheets = new SpreadsheetsResource();
        }

        public SpreadsheetsResource Spreadsheets { get; }

        /// <summary>
        /// The store is read file by file, so there is no connection to release.
        /// </summary>
        public void Dispose()
        {
        }

        public static class Scope
        {
            public const string SpreadsheetsReadonly = "https://www.googleapis.com/auth/spreadsheets.readonly";
        }
    }

    public class SpreadsheetsResource
    {
        public ValuesResource Values { get; } = new ValuesResource();

        public GetRequest Get(string spreadsheetId) => new GetRequest(spreadsheetId);

        public class GetRequest
        {
            private readonly string spreadsheetId;

            internal GetRequest(string spreadsheetId)
            {
                this.spreadsheetId = spreadsheetId;
            }

            public Spreadsheet Execute() => new Spreadsheet
            {
                Sheets = Store.Load(spreadsheetId).Select(s => new Sheet { Properties = new SheetProperties { Title = s.Title } }).ToList()
            };
        }

        public class ValuesResource
        {
            public GetRequest Get(string spreadsheetId, string range) => new GetRequest(spreadsheetId, range);

            public class GetRequest
            {
                private readonly string spreadsheetId;
                private readonly string range;

                internal GetRequest(string spreadsheetId, string range)
                {
                    this.spreadsheetId = spreadsheetId;
                    this.range = range;
                }

                /// <summary>
                /// The range is a sheet's title; its rows come back as text cells, and a sheet with no
                /// cells comes back without values.
                /// </summary>
                public ValueRange Execute()
                {
                    var sheets = Store.Load(spreadsheetId).Where(s => s.Title == range).ToList();
                    if (sheets.Count == 0) throw new InvalidOperationException($"Unable to parse range: {range}");
                    return new ValueRange
                    {
                        Values = sheets[0].Values.Count == 0 ? null : sheets[0].Values.Select(row => (IList<object>)row.Cast<object>().ToList()).ToList()
                    };
                }
            }
        }
    }

    internal static class Store
    {
        public static List<(string Title, List<List<string>> Values)> Load(string spreadsheetId)
        {
            string folder = Environment.GetEnvironmentVariable(SheetsService.StoreVariable)
                ?? throw new InvalidOperationException($"{SheetsService.StoreVariable} does not name a spreadsheet store");
            string file = Path.Combine(folder, spreadsheetId + ".json");
            if (!File.Exists(file)) throw new InvalidOperationException($"Requested entity was not found: {spreadsheetId}");
            using (var document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                return document.RootElement.GetProperty("sheets").EnumerateArray()
                    .Select(s => (s.GetProperty("title").GetString(),
                        s.GetProperty("values").EnumerateArray()
                            .Select(row => row.EnumerateArray().Select(cell => cell.ToString()).ToList())
                            .ToList()))
                    .ToList();
            }
        }
    }
}

namespace Google.Apis.Sheets.v4.Data
{
    public class Spreadsheet
    {
        public IList<Sheet> Sheets { get; set; }
    }

    public class Sheet
    {
        public SheetProperties Properties { get; set; }
    }

    public class SheetProperties
    {
        public string Title { get; set; }
    }

    public class ValueRange
    {
        public IList<IList<object>> Values { get; set; }
    }
}
