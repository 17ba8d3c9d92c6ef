// WaitUI: runs the merge behind a small modal "please wait" window (the class is missing; written from its caller
// Merge2Word.MergeDocuments). The work runs on the UI thread once the window shows, as it opens dialogs itself;
// an exception of the work is thrown again to the caller.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
    public static class WaitUI
    {
        public static void DisplayModalDialog(Action work)
        {
            Exception error = null;
            using (var wait = new Form
            {
                Text = "Merge to Word",
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(260, 60),
                ShowInTaskbar = false,
                ControlBox = false
            })
            {
                wait.Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                wait.Shown += (s, e) =>
                {
                    wait.Refresh();
                    try { work(); }
                    catch (Exception ex) { error = ex; }
                    wait.Close();
                };
                wait.ShowDialog();
            }
            if (error != null) throw error;
        }
    }
}
