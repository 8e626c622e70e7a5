/*
 * Holds localized strings loaded from embedded CSV resources, keyed by the first column with one
 * array slot per language column. It returns the text for the current or a forced language index.
 * Loading several files merges them, and a later file replaces a repeated key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using SelveVia.Interfaces;
using SelveVia.IO;

namespace SelveVia.Managers
{
    public class StringsManagerBase
    {
        public int LanguageIndex { get; set; }

        /// <summary>
        /// Each array holds the CSV columns after the key, so index 0 is the first language column
        /// and serves as fallback.
        /// </summary>
        protected Dictionary<string, string[]> strings = new Dictionary<string, string[]>();

        public string this[string key]
        {
            get
            {
                return GetString(key);
            }
        }

        public string GetString(string key, int? forcedLanguage = null)
        {
            if (strings.ContainsKey(key))
            {
                // An index beyond the array throws; when the chosen entry fails the IsNullOrEmpty
                // check, column 0 is returned instead.
                int language = forcedLanguage ?? LanguageIndex;
                var result = strings[key][language];
                if (result.IsNullOrEmpty())
                {
                    result = strings[key][0];
                }
                return result;
            }

            // A missing key returns a marker string rather than throwing, so gaps show in the
            // returned text.
            return "Unknown Key: " + key;
        }

        public void AddStringsFromCsv(string embeddedResourceFile, Type typeInAssemblyWithResource)
        {
            string content;
            Container.Get<IFileOperations>().ReadTextEmbeddedResource(embeddedResourceFile, typeInAssemblyWithResource, out content);
            var entries = new Dictionary<string, string[]>();

            using (var reader = new StringReader(content))
            {
                using (var csv = new CsvReader(reader, true, ','))
                {
                    // The header row fixes the column count, so every record gets an array of that
                    // count minus one, for the key column.
                    int fieldCount = csv.GetFieldHeaders().Length;
                    while (csv.ReadNextRecord())
                    {
                        string key = csv[0];

                        // Rows with an empty key or a key beginning with a backslash are skipped,
                        // so the CSV can carry blank and comment rows.
                        if (string.IsNullOrEmpty(key) || key.StartsWith("\\"))
                        {
                            continue;
                        }

                        string[] values = new string[fieldCount - 1];

                        for (int i = 1; i < fieldCount; i++)
                        {
                            string value;

                            // A failed cell read is rethrown as an exception naming the key of the
                            // bad row.
                            try
                            {
                                value = csv[i];
                            }
                            catch
                            {
                                throw new Exception($"Error reading key \"" + key + "\"");
                            }

                            values[i - 1] = value;
                        }

                        strings[key] = values;
                    }
                }
            }
        }
    }
}
