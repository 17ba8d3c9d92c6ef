// Stand-in for the Windows Script Host object library (IWshRuntimeLibrary): WshShell.CreateShortcut and the
// IWshShortcut members that 001 calls (ShortcutHelper, ActClass_UI, Email.InternalUse). There are no shell links
// here: a ".lnk" is a text file whose first line is the target path, followed by "Name=value" lines for the
// other settings.
using System.Collections.Generic;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public partial class WshShell
    {
        /// <summary>Loads the shortcut file when it exists, else an empty shortcut that Save() writes there.</summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(Path.GetFullPath(pathLink));
        }
    }

    internal partial class WshShortcut : IWshShortcut
    {
        internal WshShortcut(string fullName)
        {
            FullName = fullName;
            TargetPath = Arguments = WorkingDirectory = Description = "";
            WindowStyle = 1;
            if (!File.Exists(fullName)) return;
            string[] lines = File.ReadAllLines(fullName);
            if (lines.Length > 0) TargetPath = lines[0];
            var values = new Dictionary<string, string>();
            for (int i = 1; i < lines.Length; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0) values[lines[i].Substring(0, eq)] = lines[i].Substring(eq + 1);
            }
            string v;
            if (values.TryGetValue("Arguments", out v)) Arguments = v;
            if (values.TryGetValue("WorkingDirectory", out v)) WorkingDirectory = v;
            if (values.TryGetValue("Description", out v)) Description = v;
            int style;
            if (values.TryGetValue("WindowStyle", out v) && int.TryParse(v, out style)) WindowStyle = style;
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            File.WriteAllLines(FullName, new[] { TargetPath ?? "", "Arguments=" + Arguments, "WorkingDirectory=" + WorkingDirectory,
                "Description=" + Description, "WindowStyle=" + WindowStyle });
        }
    }
}
