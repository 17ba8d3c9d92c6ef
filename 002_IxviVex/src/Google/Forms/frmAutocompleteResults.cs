// IxviVex.Google.Forms.frmAutocompleteResults: the list of Places suggestions to choose from (missing; written from
// ActPlugin.mnu_LookupAddress and Addresses4act). The search text can be changed and searched again.
using System.Collections.Generic;
using System.Windows.Forms;
using IxviVex.Google.APIs;
using IxviVex.Google.Models;

namespace IxviVex.Google.Forms
{
    internal class frmAutocompleteResults : Form
    {
        private readonly Places_AutoComplete google;
        private readonly bool useShortNames;
        internal readonly TextBox txtSearch = new TextBox { Name = "txtSearch", Dock = DockStyle.Top };
        internal readonly ListBox lstResults = new ListBox { Name = "lstResults", Dock = DockStyle.Fill };

        /// <summary>The suggestion chosen (null until one is chosen).</summary>
        public Prediction Selected_Prediction { get { return lstResults.SelectedItem == null ? null : ((Item)lstResults.SelectedItem).Prediction; } }

        /// <param name="isTrial">the add-on runs on its trial: the days left are shown</param>
        /// <param name="trialDaysLeft">days left of the trial</param>
        /// <param name="useShortNames">list the places by their short name instead of the whole description</param>
        public frmAutocompleteResults(Places_AutoComplete google, List<Prediction> predictions, bool isTrial, int? trialDaysLeft, bool useShortNames)
        {
            this.google = google;
            this.useShortNames = useShortNames;
            Text = Properties.Resources.Product_Name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(460, 320);
            txtSearch.Text = google.Input;
            var search = new Button { Name = "btnSearch", Text = "Search", Dock = DockStyle.Top };
            search.Click += (s, e) => { google.Input = txtSearch.Text; Show_Results(google.SendRequest()); };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            if (isTrial) buttons.Controls.Add(new Label { Name = "lblTrial", AutoSize = true, Text = "Trial: " + trialDaysLeft + " days left" });
            lstResults.DoubleClick += (s, e) => { if (lstResults.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };
            Controls.Add(lstResults);
            Controls.Add(search);
            Controls.Add(txtSearch);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Show_Results(predictions);
        }

        private void Show_Results(List<Prediction> predictions)
        {
            lstResults.Items.Clear();
            foreach (Prediction p in predictions) lstResults.Items.Add(new Item { Prediction = p, ShortName = useShortNames });
            if (lstResults.Items.Count > 0) lstResults.SelectedIndex = 0;
        }

        private class Item
        {
            public Prediction Prediction;
            public bool ShortName;
            public override string ToString()
            {
                return ShortName && Prediction.structured_formatting != null ? Prediction.structured_formatting.main_text : Prediction.description;
            }
        }
    }
}
