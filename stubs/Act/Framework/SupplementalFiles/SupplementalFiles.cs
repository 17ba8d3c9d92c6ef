// Stand-in for the Act! SDK: attachments and the workgroup folder (a folder "<database name>-workgroup" next to the
// database file). An attachment copies the file into the workgroup's Attachments folder; a shortcut attachment
// keeps the file where it is. Either way the record keeps the file's path. Called members only.
using System;
using System.IO;

namespace Act.Framework.SupplementalFiles
{
    /// <summary>What kind of record a file is attached to.</summary>
    public enum AttachmentMate
    {
        History,
    }

    /// <summary>A file attached to a record: its path and the name shown for it.</summary>
    public partial class Attachment
    {
        internal Attachment(string fileName, string displayName, bool isShortcut)
        {
            FileName = fileName;
            DisplayName = string.IsNullOrEmpty(displayName) ? Path.GetFileName(fileName) : displayName;
            IsShortcut = isShortcut;
        }

        /// <summary>The full path of the attached file.</summary>
        public string FileName { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsShortcut { get; private set; }

        public override string ToString() { return DisplayName; }
    }

    /// <summary>A folder of the database's supplemental files.</summary>
    public partial class SupplementalFolder
    {
        internal SupplementalFolder(string path) { Path = path; }

        public string Path { get; private set; }

        public override string ToString() { return Path; }
    }

    /// <summary>The database's supplemental files: the workgroup folder and attachments.</summary>
    public partial class SupplementalFileManager
    {
        internal readonly ActFramework Framework;
        internal SupplementalFileManager(ActFramework framework) { Framework = framework; }

        /// <summary>The workgroup folder of the database (created when missing).</summary>
        public SupplementalFolder Workgroup
        {
            get
            {
                Database.ActStore s = Framework.Store;
                string dir = System.IO.Path.GetDirectoryName(s.Path) ?? Environment.CurrentDirectory;
                string path = System.IO.Path.Combine(dir, System.IO.Path.GetFileNameWithoutExtension(s.Path) + "-workgroup");
                Directory.CreateDirectory(path);
                return new SupplementalFolder(path);
            }
        }

        /// <summary>Copies the file into the workgroup's Attachments folder and returns the attachment of the copy.</summary>
        public Attachment CreateAttachment(AttachmentMate mate, string fileName, string displayName, bool holdFiles)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("The file to attach does not exist.", fileName);
            string folder = System.IO.Path.Combine(Workgroup.Path, "Attachments");
            Directory.CreateDirectory(folder);
            string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string ext = System.IO.Path.GetExtension(fileName);
            string target = System.IO.Path.Combine(folder, name + ext);
            for (int i = 1; File.Exists(target); i++) target = System.IO.Path.Combine(folder, name + "(" + i + ")" + ext);
            File.Copy(fileName, target);
            return new Attachment(target, displayName, false);
        }

        /// <summary>An attachment that points at the file where it is.</summary>
        public Attachment CreateShortcutAttachment(AttachmentMate mate, string fileName, string displayName, bool holdFiles)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentException("No file was named.");
            return new Attachment(System.IO.Path.GetFullPath(fileName), displayName, true);
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private SupplementalFiles.SupplementalFileManager supplementalFiles;
        public SupplementalFiles.SupplementalFileManager SupplementalFileManager
        {
            get { return supplementalFiles ?? (supplementalFiles = new SupplementalFiles.SupplementalFileManager(this)); }
        }
    }
}
