// Stand-in for Storage.AppSettings, the settings of the customer's waste-initiatives library that 001's
// CustomFunctionatlity loads (TorraRio extra): LoadFromFile reads "Name=Value" lines (SettingOne ... SettingFive)
// from the given file; GetSettingFour/GetSettingFive are the spec-sheet and case-study folders. Called members only.
using System;
using System.Collections.Generic;
using System.IO;

namespace Storage
{
    public class AppSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The settings in <paramref name="file"/>, or null when there is no such file.</summary>
        public static AppSettings LoadFromFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
            var settings = new AppSettings();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) settings.values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }

        public string GetSettingFour() { return Value("SettingFour"); }
        public string GetSettingFive() { return Value("SettingFive"); }

        private string Value(string name) { string v; return values.TryGetValue(name, out v) ? v : ""; }
    }
}
