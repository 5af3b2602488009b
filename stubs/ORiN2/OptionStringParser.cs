// Stand-in for ORiN2.CAO.Provider.Utility of the ORiN2 provider SDK, which no registry serves.
// Only the option string parser that src/ uses.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>
    /// Reads an option string of "Key=Value" items separated by commas. Keys compare ignoring
    /// case, and spaces around keys and values are trimmed.
    /// </summary>
    public class OptionStringParser
    {
        private Dictionary<string, string> _options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (string item in (option ?? string.Empty).Split(','))
            {
                int index = item.IndexOf('=');
                if (index >= 0)
                {
                    this._options[item.Substring(0, index).Trim()] = item.Substring(index + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The value of the key, or null when the option string does not hold it.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return this._options.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
