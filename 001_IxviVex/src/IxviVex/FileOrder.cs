// FileOrder: the dialog in which the user puts the selected documents in the order they are attached or joined
// (the form is missing; written from its callers in Merge2Word.MergeEntity/.MergeRecordsAndFollowUp and ActPlugin: ctor(files), ShowDialog,
// ordered_files).
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IxviVex
{
    public class FileOrder : Form
    {
        private readonly ListBox lstFiles = new ListBox { Location = new Point(8, 8), Size = new Size(380, 220) };

        /// <summary>The files in the order the user left them (set on OK).</summary>
        public List<string> ordered_files;

        public FileOrder(List<string> files)
        {
            Text = "Order of the documents";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(480, 240);
            ordered_files = new List<string>(files ?? new List<string>());
            foreach (string f in ordered_files) lstFiles.Items.Add(new FileItem(f));
            if (lstFiles.Items.Count > 0) lstFiles.SelectedIndex = 0;

            var up = new Button { Text = "Up", Location = new Point(396, 8), Name = "btnUp" };
            var down = new Button { Text = "Down", Location = new Point(396, 40), Name = "btnDown" };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(396, 172), Name = "btnOK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(396, 204), Name = "btnCancel" };
            up.Click += (s, e) => Move(-1);
            down.Click += (s, e) => Move(1);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { lstFiles, up, down, ok, cancel });
            FormClosing += (s, e) =>
            {
                if (DialogResult == DialogResult.OK) ordered_files = lstFiles.Items.Cast<FileItem>().Select(i => i.Path).ToList();
            };
        }

        /// <summary>Moves the selected file one place up (-1) or down (+1).</summary>
        public void Move(int by)
        {
            int i = lstFiles.SelectedIndex, j = i + by;
            if (i < 0 || j < 0 || j >= lstFiles.Items.Count) return;
            object item = lstFiles.Items[i];
            lstFiles.Items.RemoveAt(i);
            lstFiles.Items.Insert(j, item);
            lstFiles.SelectedIndex = j;
        }

        private class FileItem
        {
            public readonly string Path;
            public FileItem(string path) { Path = path; }
            public override string ToString() { return System.IO.Path.GetFileName(Path); }
        }
    }
}
