/*
 * Provides a small template editor: a rich text box holding template text, a type list and a field
 * list, and an Insert button that pastes a formatted field token at the caret. Choosing a type
 * refills the field list, either from the customFields array or from the contact field descriptors
 * reached through ixviVex.actfwk.Contacts. New, Open, Save and Save As share two flags:
 * isNewDocument decides whether saving needs a file dialog, and isDirty, set on each text change,
 * decides whether PromptSave must ask before the text is replaced or the form closes. Files are
 * read and written whole as plain text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.Framework.Database;
using IxviVex;

namespace SettingsDialogs
{
	internal partial class MainForm : Form
	{
		#region Variables
		/// <summary>
		/// Descriptors of this type get an extra suffixed entry in the field list, besides their
		/// plain one.
		/// </summary>
		private const FieldDataType ExtraEntryFieldType = (FieldDataType)17;

		private ActClass2 ixviVex;
		/// <summary>
		/// While true, saves go through SaveAs instead of writing to FilePath.
		/// </summary>
		private bool isNewDocument;
		/// <summary>
		/// Set by any text change, programmatic ones included, and cleared only after a write or a
		/// load.
		/// </summary>
		private bool isDirty;
		public string FilePath;
		private string[] customFields;

		private IContainer components;
		private ToolStrip toolStrip;
		private ToolStripButton openButton;
		private ToolStripButton newButton;
		private Button insertButton;
		private Label fieldLabel;
		private ComboBox fieldComboBox;
		private Label typeLabel;
		private ComboBox typeComboBox;
		private RichTextBox templateTextBox;
		private ToolStripSplitButton saveSplitButton;
		private ToolStripMenuItem saveAsMenuItem;
		private PictureBox pictureBox;
		#endregion

		#region form events
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Setting the index raises typeComboBox_SelectedIndexChanged, which fills the field
			// list for the first type.
			typeComboBox.SelectedIndex = 0;
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			if (!isNewDocument && isDirty)
				PromptSave();
			Close();
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			if (!isDirty)
				return;
			// Cancelling at the prompt, or in the Save As dialog, keeps the form open.
			if (!PromptSave())
				e.Cancel = true;
		}

		private void templateTextBox_TextChanged(object sender, EventArgs e)
		{
			isDirty = true;
		}
		#endregion

		#region button actions
		private void insertButton_Click(object sender, EventArgs e)
		{
			if (fieldComboBox.SelectedItem == null)
				return;

			string fieldName = fieldComboBox.Text;
			// When the name ends with a given string-table suffix, part of it is replaced before
			// the token is built.
			if (!string.IsNullOrWhiteSpace(fieldName) && fieldName.EndsWith(StringTable.StringTable.WBPbIhuf66(474)))
				fieldName = fieldName.Replace(StringTable.StringTable.WBPbIhuf66(508), StringTable.StringTable.WBPbIhuf66(542));

			// The token combines the first character of the chosen type with the field name;
			// routing it through the clipboard replaces the clipboard's previous content, and the
			// paste raises TextChanged, marking the text dirty.
			Clipboard.SetText(string.Format(StringTable.StringTable.WBPbIhuf66(548), typeComboBox.Text[0], fieldName));
			templateTextBox.Paste();
		}

		private void openButton_Click(object sender, EventArgs e)
		{
			// Choosing Cancel at the prompt stops here, before the open dialog.
			if (isDirty && !PromptSave())
				return;

			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = ixviVex.templatepath;
			dialog.Filter = StringTable.StringTable.WBPbIhuf66(570);
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			StreamReader reader = new StreamReader(dialog.FileName);
			templateTextBox.Text = reader.ReadToEnd();
			reader.Close();

			isNewDocument = false;
			// Must follow the Text assignment, whose TextChanged event has just set isDirty to
			// true again.
			isDirty = false;
			FilePath = dialog.FileName;
			FileInfo file = new FileInfo(dialog.FileName);
			this.Text = StringTable.StringTable.WBPbIhuf66(622) + file.Name;
		}

		private void newButton_Click(object sender, EventArgs e)
		{
			if (isDirty && !PromptSave())
				return;
			isNewDocument = true;
			templateTextBox.Text = string.Empty;
			// Reset after clearing, since the empty assignment may have just marked the text
			// dirty.
			isDirty = false;
			this.Text = StringTable.StringTable.WBPbIhuf66(648);
		}

		private void saveSplitButton_ButtonClick(object sender, EventArgs e)
		{
			// FilePath can still hold an earlier file after New, so new documents go through a
			// dialog.
			if (isNewDocument)
				SaveAs();
			else
				SaveFile();
		}

		private void saveAsMenuItem_Click(object sender, EventArgs e)
		{
			SaveAs();
		}
		#endregion

		#region save
		private void SaveAs()
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.InitialDirectory = ixviVex.templatepath;
			dialog.DefaultExt = StringTable.StringTable.WBPbIhuf66(698);
			dialog.Filter = StringTable.StringTable.WBPbIhuf66(710);
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			// false overwrites an existing file instead of appending to it.
			StreamWriter writer = new StreamWriter(dialog.FileName, false);
			writer.Write(templateTextBox.Text);
			writer.Close();

			isNewDocument = false;
			// PromptSave reads isDirty after calling this to tell a finished save from a cancelled
			// dialog.
			isDirty = false;
			FilePath = dialog.FileName;
			FileInfo file = new FileInfo(dialog.FileName);
			this.Text = string.Concat(StringTable.StringTable.WBPbIhuf66(762), file.Name);
		}

		private bool PromptSave()
		{
			DialogResult result = MessageBox.Show(StringTable.StringTable.WBPbIhuf66(788), StringTable.StringTable.WBPbIhuf66(902), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (result == DialogResult.Yes)
			{
				if (isNewDocument)
					SaveAs();
				else
					SaveFile();
				// Returns false when SaveAs was cancelled in its dialog, so the text stays
				// unsaved and the caller does not proceed.
				return !isDirty;
			}
			if (result == DialogResult.No)
				return true;
			// Cancel, or dismissing the message box, leaves the caller where it was.
			return false;
		}

		private void SaveFile()
		{
			// Reached only when isNewDocument is false, so FilePath holds the file last opened or
			// saved.
			StreamWriter writer = new StreamWriter(FilePath, false);
			writer.Write(templateTextBox.Text);
			writer.Close();
			isDirty = false;
		}
		#endregion

		#region fields list
		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			fieldComboBox.Items.Clear();

			if (typeComboBox.Text == StringTable.StringTable.WBPbIhuf66(954))
			{
				foreach (string field in customFields)
				{
					if (!string.IsNullOrEmpty(field))
						fieldComboBox.Items.Add(field);
				}
				fieldComboBox.DisplayMember = string.Empty;
				fieldComboBox.Sorted = true;
				// Leaves nothing selected if no non-empty custom field exists.
				if (fieldComboBox.Items.Count > 0)
					fieldComboBox.SelectedIndex = 0;
				return;
			}

			ContactFieldDescriptor[] descriptors = ixviVex.actfwk.Contacts.GetContactFieldDescriptors();
			for (int i = 0; i < descriptors.Length; i++)
			{
				ContactFieldDescriptor descriptor = descriptors[i];
				// Such fields are listed twice, once with the suffix and once plain.
				if (descriptor.ACTFieldType == ExtraEntryFieldType)
					fieldComboBox.Items.Add(new ListItem(descriptor.DisplayName + StringTable.StringTable.WBPbIhuf66(974), descriptor));
				fieldComboBox.Items.Add(new ListItem(descriptor.DisplayName, descriptor));
			}
			fieldComboBox.DisplayMember = StringTable.StringTable.WBPbIhuf66(1008);
			fieldComboBox.ValueMember = StringTable.StringTable.WBPbIhuf66(1026);
			// Sorting reorders the list, so index 0 is the alphabetically first name, not the
			// first descriptor.
			fieldComboBox.Sorted = true;
			fieldComboBox.SelectedIndex = 0;
		}
		#endregion

		#region dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region designer
		/// <summary>
		/// Both combo boxes are drop-down lists, so their Text is the selected item's text.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.toolStrip = new ToolStrip();
			this.newButton = new ToolStripButton();
			this.openButton = new ToolStripButton();
			this.saveSplitButton = new ToolStripSplitButton();
			this.saveAsMenuItem = new ToolStripMenuItem();
			this.templateTextBox = new RichTextBox();
			this.typeLabel = new Label();
			this.typeComboBox = new ComboBox();
			this.insertButton = new Button();
			this.fieldLabel = new Label();
			this.fieldComboBox = new ComboBox();
			this.pictureBox = new PictureBox();
			this.toolStrip.SuspendLayout();
			((ISupportInitialize)this.pictureBox).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.AutoSize = false;
			this.toolStrip.ImageScalingSize = new Size(24, 24);
			this.toolStrip.Items.AddRange(new ToolStripItem[] { this.newButton, this.openButton, this.saveSplitButton });
			this.toolStrip.Location = new Point(0, 0);
			this.toolStrip.Name = StringTable.StringTable.WBPbIhuf66(1036);
			this.toolStrip.RenderMode = ToolStripRenderMode.System;
			this.toolStrip.Size = new Size(498, 31);
			this.toolStrip.Stretch = true;
			this.toolStrip.TabIndex = 0;
			this.toolStrip.Text = StringTable.StringTable.WBPbIhuf66(1060);
			// 
			// newButton
			// 
			this.newButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.newButton.Image = (Image)resources.GetObject(StringTable.StringTable.WBPbIhuf66(1084));
			this.newButton.ImageScaling = ToolStripItemImageScaling.None;
			this.newButton.ImageTransparentColor = Color.Magenta;
			this.newButton.Name = StringTable.StringTable.WBPbIhuf66(1116);
			this.newButton.Size = new Size(28, 28);
			this.newButton.Text = StringTable.StringTable.WBPbIhuf66(1136);
			this.newButton.ToolTipText = StringTable.StringTable.WBPbIhuf66(1172);
			this.newButton.Click += new EventHandler(this.newButton_Click);
			// 
			// openButton
			// 
			this.openButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.openButton.Image = (Image)resources.GetObject(StringTable.StringTable.WBPbIhuf66(1230));
			this.openButton.ImageScaling = ToolStripItemImageScaling.None;
			this.openButton.ImageTransparentColor = Color.Magenta;
			this.openButton.Name = StringTable.StringTable.WBPbIhuf66(1264);
			this.openButton.Size = new Size(28, 28);
			this.openButton.Text = StringTable.StringTable.WBPbIhuf66(1286);
			this.openButton.ToolTipText = StringTable.StringTable.WBPbIhuf66(1322);
			this.openButton.Click += new EventHandler(this.openButton_Click);
			// 
			// saveSplitButton
			// 
			this.saveSplitButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.saveSplitButton.DropDownItems.AddRange(new ToolStripItem[] { this.saveAsMenuItem });
			this.saveSplitButton.Image = (Image)resources.GetObject(StringTable.StringTable.WBPbIhuf66(1376));
			this.saveSplitButton.ImageTransparentColor = Color.Magenta;
			this.saveSplitButton.Name = StringTable.StringTable.WBPbIhuf66(1410);
			this.saveSplitButton.Size = new Size(40, 28);
			this.saveSplitButton.Text = StringTable.StringTable.WBPbIhuf66(1432);
			this.saveSplitButton.ButtonClick += new EventHandler(this.saveSplitButton_ButtonClick);
			// 
			// saveAsMenuItem
			// 
			this.saveAsMenuItem.Name = StringTable.StringTable.WBPbIhuf66(1478);
			this.saveAsMenuItem.Size = new Size(114, 22);
			this.saveAsMenuItem.Text = StringTable.StringTable.WBPbIhuf66(1504);
			this.saveAsMenuItem.Click += new EventHandler(this.saveAsMenuItem_Click);
			// 
			// templateTextBox
			// 
			this.templateTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.templateTextBox.BackColor = Color.White;
			this.templateTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.templateTextBox.Location = new Point(16, 167);
			this.templateTextBox.Name = StringTable.StringTable.WBPbIhuf66(1522);
			this.templateTextBox.Size = new Size(470, 115);
			this.templateTextBox.TabIndex = 6;
			this.templateTextBox.Text = "";
			this.templateTextBox.TextChanged += new EventHandler(this.templateTextBox_TextChanged);
			// 
			// typeLabel
			// 
			this.typeLabel.AutoSize = true;
			this.typeLabel.Location = new Point(16, 42);
			this.typeLabel.Name = StringTable.StringTable.WBPbIhuf66(1550);
			this.typeLabel.Size = new Size(56, 13);
			this.typeLabel.TabIndex = 5;
			this.typeLabel.Text = StringTable.StringTable.WBPbIhuf66(1566);
			// 
			// typeComboBox
			// 
			this.typeComboBox.BackColor = Color.White;
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Items.AddRange(new object[] { StringTable.StringTable.WBPbIhuf66(1590), StringTable.StringTable.WBPbIhuf66(1608), StringTable.StringTable.WBPbIhuf66(1630) });
			this.typeComboBox.Location = new Point(16, 60);
			this.typeComboBox.Name = StringTable.StringTable.WBPbIhuf66(1650);
			this.typeComboBox.Size = new Size(464, 21);
			this.typeComboBox.TabIndex = 4;
			this.typeComboBox.SelectedIndexChanged += new EventHandler(this.typeComboBox_SelectedIndexChanged);
			// 
			// insertButton
			// 
			this.insertButton.Location = new Point(16, 138);
			this.insertButton.Name = StringTable.StringTable.WBPbIhuf66(1668);
			this.insertButton.Size = new Size(75, 23);
			this.insertButton.TabIndex = 3;
			this.insertButton.Text = StringTable.StringTable.WBPbIhuf66(1700);
			this.insertButton.UseVisualStyleBackColor = false;
			this.insertButton.Click += new EventHandler(this.insertButton_Click);
			// 
			// fieldLabel
			// 
			this.fieldLabel.AutoSize = true;
			this.fieldLabel.Location = new Point(16, 93);
			this.fieldLabel.Name = StringTable.StringTable.WBPbIhuf66(1728);
			this.fieldLabel.Size = new Size(34, 13);
			this.fieldLabel.TabIndex = 2;
			this.fieldLabel.Text = StringTable.StringTable.WBPbIhuf66(1744);
			// 
			// fieldComboBox
			// 
			this.fieldComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.fieldComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.fieldComboBox.BackColor = Color.White;
			this.fieldComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.fieldComboBox.FormattingEnabled = true;
			this.fieldComboBox.Location = new Point(16, 111);
			this.fieldComboBox.Name = StringTable.StringTable.WBPbIhuf66(1760);
			this.fieldComboBox.Size = new Size(464, 21);
			this.fieldComboBox.TabIndex = 1;
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = Color.White;
			this.pictureBox.Location = new Point(16, 288);
			this.pictureBox.Name = StringTable.StringTable.WBPbIhuf66(1774);
			this.pictureBox.Size = new Size(470, 28);
			this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.pictureBox.TabIndex = 7;
			this.pictureBox.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.ClientSize = new Size(498, 323);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.templateTextBox);
			this.Controls.Add(this.typeLabel);
			this.Controls.Add(this.typeComboBox);
			this.Controls.Add(this.insertButton);
			this.Controls.Add(this.fieldComboBox);
			this.Controls.Add(this.fieldLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = StringTable.StringTable.WBPbIhuf66(1800);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = StringTable.StringTable.WBPbIhuf66(1834);
			this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new EventHandler(this.MainForm_Load);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			((ISupportInitialize)this.pictureBox).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
