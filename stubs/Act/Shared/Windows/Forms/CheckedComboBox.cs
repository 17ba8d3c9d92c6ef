// Stand-in for the Act! SDK's shared controls: a combo box whose drop-down is a list of check boxes. Its text is
// the checked items joined by ';' (or what the user types). Called members only.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Act.Shared.Windows.Forms
{
    public partial class CheckedComboBox : UserControl
    {
        private readonly TextBox text = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        private readonly Button open = new Button { Dock = DockStyle.Right, Width = 20, Text = "▾", FlatStyle = FlatStyle.Flat };
        private readonly CheckedListBox list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown { Padding = Padding.Empty };

        public CheckedComboBox()
        {
            Height = text.PreferredHeight;
            Controls.Add(text);
            Controls.Add(open);
            dropDown.Items.Add(new ToolStripControlHost(list) { Padding = Padding.Empty, AutoSize = false });
            open.Click += (s, e) => ShowDropDown();
            dropDown.Closed += (s, e) => CloseDropDown();
        }

        /// <summary>Raised when the drop-down closes, after the text has taken the checked items.</summary>
        public event EventHandler ComboBoxClosed;

        /// <summary>The items; Add(item, isChecked) adds a checked or unchecked one.</summary>
        public CheckedListBox.ObjectCollection Items { get { return list.Items; } }

        public CheckedListBox.CheckedItemCollection CheckedItems { get { return list.CheckedItems; } }

        public override string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        private void ShowDropDown()
        {
            list.Width = Width;
            list.Height = Math.Min(200, Math.Max(1, list.Items.Count) * list.ItemHeight + 4);
            dropDown.Items[0].Size = list.Size;
            dropDown.Show(this, 0, Height);
        }

        private void CloseDropDown()
        {
            if (list.Items.Count > 0) text.Text = string.Join(";", list.CheckedItems.Cast<object>().Select(o => Convert.ToString(o)));
            EventHandler h = ComboBoxClosed;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
