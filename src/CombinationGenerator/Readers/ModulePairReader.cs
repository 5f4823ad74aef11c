/*
 * Reads module compatibility tables from a Google Sheets spreadsheet using a read-only
 * service-account credential. Each sheet whose title contains a dash names two modules, as in
 * "A-B". Its grid has variant labels of the form word, space, number across the header row and
 * down the first column. Every marked cell becomes a pair of zero-based variant indices, column
 * first, and each such sheet yields one ModulePairData.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using JalviRex.CombinationGenerator.Domain;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalviRex.CombinationGenerator.Readers
{
    public static class ModulePairReader
    {
        public static IList<ModulePairData> Read(
            string spreadsheetUrl,
            string serviceAccountKeyPath)
        {
            // The service is disposed when Read returns. It makes one request for the sheet list,
            // then one values request for each matching sheet.
            using var sheetsService = CreateSheetsService(serviceAccountKeyPath);
            var spreadsheetId = ExtractId(spreadsheetUrl);
            var sheets = sheetsService.Spreadsheets.Get(spreadsheetId).Execute().Sheets;
            var result = new List<ModulePairData>();

            foreach (var s in sheets)
            {
                if (!s.Properties.Title.Contains("-")) continue;
                // Only the first two parts are used, so a title such as "A-B-C" maps to modules A
                // and B.
                var mods = s.Properties.Title.Split('-');

                var vr = sheetsService.Spreadsheets.Values.Get(
                            spreadsheetId, s.Properties.Title).Execute();
                // A sheet with no cells comes back without values; it reads as an empty header, so
                // its module pair has no fitting variants.
                var all = vr.Values ?? new List<IList<object>> { new List<object>() };
                // The first row is the header.
                var header = all[0];

                // шаблоны для «Module NN» (только латиница/цифры + пробел + цифры)
                var colPattern = new Regex(@"^[A-Za-z0-9]+ \d+$");

                // Column 0 holds the row labels and is skipped. Only header cells that match the
                // label pattern become data columns, and pairedCols keeps their original column
                // positions.
                var pairedCols = header
                  .Select((cell, idx) => new { cell = cell?.ToString() ?? "", idx })
                  .Where(x => x.idx > 0 && colPattern.IsMatch(x.cell))
                  .Select(x => x.idx)
                  .ToList();

                var rowPattern = new Regex(@"^[A-Za-z0-9]+ \d+$");
                // Rows whose first cell doesn't match the pattern, blank rows included, are
                // dropped, so rowParams lines up with dataRows by position.
                var dataRows = all
                  .Skip(1)
                  .Where(row => row.Count > 0 && rowPattern.IsMatch(row[0]?.ToString() ?? ""))
                  .ToList();

                // теперь из "Module 1", "Module 10" и т.д. достаём индексы с нуля: 0 и 9 соответственно
                var colParams = pairedCols
                  .Select(j => {
                      var parts = header[j].ToString().Split(' ');
                      // The pattern guarantees exactly one space, so parts[1] is the digit run;
                      // int.Parse still throws if that run is too large for an int.
                      return int.Parse(parts[1]) - 1;
                  })
                  .ToList();
                var rowParams = dataRows
                  .Select(r => {
                      var parts = r[0].ToString().Split(' ');
                      return int.Parse(parts[1]) - 1;
                  })
                  .ToList();

                // и дальше строим свой список пар
                var pairs = new List<int[]>();
                for (int ri = 0; ri < dataRows.Count; ri++)
                {
                    var row = dataRows[ri];
                    for (int ci = 0; ci < pairedCols.Count; ci++)
                    {
                        int col = pairedCols[ci];
                        // Cells past the end of a short row count as unmarked. "true" matches in
                        // any case, so "TRUE" counts, and any text that contains the check mark
                        // also counts.
                        if (col < row.Count &&
                            (row[col]?.ToString().ToLower() == "true" || row[col].ToString().Contains("✔")))
                        {
                            // For example, a mark under the header "Opt 2" in a row labelled "Opt
                            // 5" adds [1, 4].
                            pairs.Add(new[] { colParams[ci], rowParams[ri] });
                        }
                    }
                }


                // A sheet with no marks still adds an entry, with an empty pair list.
                result.Add(new ModulePairData { Modules = new[] { mods[0], mods[1] }, Pairs = pairs });
            }

            return result;
        }

        private static string ExtractId(string url)
        {
            var uri = new System.Uri(url);
            var segs = uri.AbsolutePath.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            // The ID is the path segment that follows "d"; a URL without that segment, or with
            // nothing after it, throws.
            int i = System.Array.IndexOf(segs, "d");
            if (i >= 0 && i + 1 < segs.Length) return segs[i + 1];
            throw new System.InvalidOperationException("Не удалось извлечь ID из URL");
        }

        private static SheetsService CreateSheetsService(string serviceAccountKeyPath)
        {
            GoogleCredential credential;
            // The key file stream is closed once the credential is built, and the credential is
            // limited to read-only spreadsheet access.
            using (var stream = new System.IO.FileStream(serviceAccountKeyPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                credential = GoogleCredential.FromStream(stream)
                                                    .CreateScoped(SheetsService.Scope.SpreadsheetsReadonly);
            }
            return new SheetsService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                ApplicationName = "JalviRex_ModulePairGenerator"
            });
        }
    }
}
