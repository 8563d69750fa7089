using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TellaDor.Configuration
{
    /// <summary>
    /// Settings read from a file of key=value lines. Lines without '=' are skipped; a key that is not
    /// in the file has no value (null).
    /// </summary>
    public class FileConfiguration : IConfiguration
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// Reads the settings file that ships with the program.
        /// </summary>
        public FileConfiguration() : this(Path.Combine(Application.streamingAssetsPath, "settings.ini"))
        {
        }

        public FileConfiguration(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    _values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string GetStrValue(string key)
        {
            return _values.TryGetValue(key, out string value) ? value : null;
        }
    }
}
