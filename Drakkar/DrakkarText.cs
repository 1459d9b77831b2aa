using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// Text tables: Tables[table][language][key]. A table is loaded on first use from the text
    /// asset "Text/&lt;table&gt;" in Resources, one "key=text" a line; language 0 is English, the
    /// only one shipped.
    /// </summary>
    public static class DrakkarText
    {
        public static readonly TableSet Tables = new TableSet();

        public class TableSet
        {
            private readonly Dictionary<string, Dictionary<string, string>[]> loaded = new Dictionary<string, Dictionary<string, string>[]>();

            public Dictionary<string, string>[] this[string table]
            {
                get
                {
                    if (!loaded.TryGetValue(table, out Dictionary<string, string>[] languages))
                        loaded[table] = languages = Load(table);
                    return languages;
                }
            }
        }

        private static Dictionary<string, string>[] Load(string table)
        {
            Dictionary<string, string> english = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Text/" + table).text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) english[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return new[] { english };
        }
    }
}
