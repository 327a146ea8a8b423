// Stand-in for Unity Localization's LocalizedStringDatabase (UnityEngine.Localization.Settings): the string tables. A table
// is the CSV text asset Resources/Localization/<table name>: a header "Key,<locale code>,<locale code>..." and a line per
// entry. An entry is read in the selected locale's column, or the first locale's when none is selected.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    /// <summary>
    /// Looks up an entry by loading the text asset Localization/&lt;table&gt; from Resources,
    /// parsing it as CSV and caching the rows per table name, then giving the key row's cell in the
    /// selected locale's column. A missing asset is cached as an empty table, so it is not loaded
    /// again. Unity Localization instead loads StringTable assets through Addressables, not CSV
    /// text.
    /// </summary>
    public class LocalizedStringDatabase
    {
        public struct TableEntryResult
        {
            public StringTableEntry Entry { get; internal set; }
        }

        private readonly Dictionary<string, List<string[]>> m_Tables = new Dictionary<string, List<string[]>>();

        // The entry, or a result with no Entry when the table or the key is missing.
        public TableEntryResult GetTableEntry(string tableReference, string tableEntryReference)
        {
            List<string[]> rows = LoadTable(tableReference);
            TableEntryResult result = new TableEntryResult();
            if (rows.Count == 0)
            {
                return result;
            }
            string[] header = rows[0];
            Locale locale = LocalizationSettings.SelectedLocale;
            int column = locale != null ? System.Array.IndexOf(header, locale.Identifier.Code) : 1;
            if (column < 1)
            {
                return result;
            }
            foreach (string[] row in rows)
            {
                if (row[0] == tableEntryReference && row != header)
                {
                    result.Entry = new StringTableEntry(column < row.Length ? row[column] : string.Empty);
                    break;
                }
            }
            return result;
        }

        private List<string[]> LoadTable(string table)
        {
            if (!m_Tables.TryGetValue(table ?? string.Empty, out List<string[]> rows))
            {
                TextAsset asset = Resources.Load<TextAsset>("Localization/" + table);
                rows = asset != null ? ParseCsv(asset.text) : new List<string[]>();
                m_Tables[table ?? string.Empty] = rows;
            }
            return rows;
        }

        // Comma-separated fields; a field in double quotes may hold commas, line breaks and doubled quotes.
        private static List<string[]> ParseCsv(string text)
        {
            List<string[]> rows = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    fields.Add(field.ToString());
                    field.Clear();
                    rows.Add(fields.ToArray());
                    fields.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || fields.Count > 0)
            {
                fields.Add(field.ToString());
                rows.Add(fields.ToArray());
            }
            return rows;
        }
    }
}
