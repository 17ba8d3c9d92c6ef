namespace SmsReplies
{
    internal partial class RepliesForm : System.Windows.Forms.Form
    {

        private IxviVex.ActClass_SMS smsClass;
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private System.Windows.Forms.Button checkButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.DataGridView repliesGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn matchColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dateColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn messageIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn phoneColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn messageColumn;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private void CheckButton_Click(object sender, System.EventArgs e)
        {
            checkButton.Text = StringTable.StringTable.WBPbIhuf66(115090);
            SetEnabled(closeButton, checkButton.Enabled = false);
            try
            {
                var replies = smsClass.CheckForReplies(true);
                if (GetReplyCount(replies) > 0)
                {
                    foreach (var reply in replies)
                    {
                        ((System.Windows.Forms.DataGridViewRowCollection)GetRows(repliesGrid)).Add(new object[] { reply.MatchFound ? StringTable.StringTable.WBPbIhuf66(115158) : StringTable.StringTable.WBPbIhuf66(115138), reply.ReplyDate, reply.MessageID, reply.PhoneNumber, reply.MessageText });
                    }
                }
                else
                {
                    if (System.Environment.UserInteractive)
                        System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(115182));
                }
            }
            catch (System.Exception ex)
            {
                if (System.Environment.UserInteractive)
                    System.Windows.Forms.MessageBox.Show((string)GetExceptionMessage(ex), StringTable.StringTable.WBPbIhuf66(115218), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            finally
            {
                SetEnabled(closeButton, checkButton.Enabled = true);
                SetText(checkButton, StringTable.StringTable.WBPbIhuf66(115238));
            }
        }

        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                DisposeObject(components);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle matchCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dateCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle messageIdCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle phoneCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle messageCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            checkButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            repliesGrid = new System.Windows.Forms.DataGridView();
            matchColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            phoneColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)repliesGrid).BeginInit();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendControlLayout(this);
            checkButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            checkButton.Location = new System.Drawing.Point(496, 343);
            checkButton.Name = StringTable.StringTable.WBPbIhuf66(115278);
            checkButton.Size = new System.Drawing.Size(144, 24);
            checkButton.TabIndex = 1;
            SetText(checkButton, StringTable.StringTable.WBPbIhuf66(115298));
            checkButton.UseVisualStyleBackColor = true;
            AddClickHandler(checkButton, new System.EventHandler(CheckButton_Click));
            closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            closeButton.Location = new System.Drawing.Point(646, 343);
            closeButton.Name = StringTable.StringTable.WBPbIhuf66(115338);
            closeButton.Size = new System.Drawing.Size(90, 24);
            closeButton.TabIndex = 2;
            closeButton.Text = StringTable.StringTable.WBPbIhuf66(115360);
            SetUseVisualStyleBackColor(closeButton, true);
            AddClickHandler(closeButton, new System.EventHandler(CloseButton_Click));
            repliesGrid.AllowUserToAddRows = false;
            repliesGrid.AllowUserToDeleteRows = false;
            repliesGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            repliesGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            repliesGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            repliesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            repliesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { matchColumn, dateColumn, messageIdColumn, phoneColumn, messageColumn });
            SetGridColor(repliesGrid, System.Drawing.SystemColors.ControlLight);
            repliesGrid.Location = new System.Drawing.Point(12, 12);
            repliesGrid.Name = StringTable.StringTable.WBPbIhuf66(115376);
            repliesGrid.ReadOnly = true;
            repliesGrid.RowHeadersVisible = false;
            repliesGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            repliesGrid.Size = new System.Drawing.Size(724, 319);
            repliesGrid.TabIndex = 3;
            matchColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            matchCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            matchColumn.DefaultCellStyle = matchCellStyle;
            matchColumn.Frozen = true;
            SetHeaderText(matchColumn, StringTable.StringTable.WBPbIhuf66(115406));
            matchColumn.Name = StringTable.StringTable.WBPbIhuf66(115422);
            matchColumn.ReadOnly = true;
            matchColumn.Width = 62;
            dateColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            SetAlignment(dateCellStyle, System.Windows.Forms.DataGridViewContentAlignment.TopLeft);
            SetFormat(dateCellStyle, StringTable.StringTable.WBPbIhuf66(115458));
            SetNullValue(dateCellStyle, null);
            dateColumn.DefaultCellStyle = dateCellStyle;
            dateColumn.HeaderText = StringTable.StringTable.WBPbIhuf66(115464);
            dateColumn.Name = StringTable.StringTable.WBPbIhuf66(115476);
            dateColumn.ReadOnly = true;
            dateColumn.Width = 55;
            SetAutoSizeMode(messageIdColumn, System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells);
            messageIdCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            SetDefaultCellStyle(messageIdColumn, messageIdCellStyle);
            messageIdColumn.HeaderText = StringTable.StringTable.WBPbIhuf66(115496);
            messageIdColumn.Name = StringTable.StringTable.WBPbIhuf66(115518);
            SetReadOnly(messageIdColumn, true);
            messageIdColumn.Width = 86;
            phoneColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            phoneCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            phoneColumn.DefaultCellStyle = phoneCellStyle;
            phoneColumn.HeaderText = StringTable.StringTable.WBPbIhuf66(115548);
            SetColumnName(phoneColumn, StringTable.StringTable.WBPbIhuf66(115576));
            phoneColumn.ReadOnly = true;
            phoneColumn.Width = 103;
            messageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            messageCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            SetWrapMode(messageCellStyle, System.Windows.Forms.DataGridViewTriState.True);
            messageColumn.DefaultCellStyle = messageCellStyle;
            messageColumn.HeaderText = StringTable.StringTable.WBPbIhuf66(115610);
            messageColumn.Name = StringTable.StringTable.WBPbIhuf66(115634);
            messageColumn.ReadOnly = true;
            SetBackColor(logoPictureBox, System.Drawing.Color.White);
            SetImage(logoPictureBox, IxviVex.Properties.Resources.prinolio_28);
            logoPictureBox.Location = new System.Drawing.Point(12, 339);
            logoPictureBox.Name = StringTable.StringTable.WBPbIhuf66(115664);
            logoPictureBox.Size = new System.Drawing.Size(136, 28);
            SetSizeMode(logoPictureBox, System.Windows.Forms.PictureBoxSizeMode.Zoom);
            logoPictureBox.TabIndex = 5;
            logoPictureBox.TabStop = false;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = GetWhiteColor();
            ClientSize = new System.Drawing.Size(748, 376);
            Controls.Add(logoPictureBox);
            AddControl(GetControls(this), repliesGrid);
            AddControl(Controls, closeButton);
            Controls.Add(checkButton);
            SetFormBorderStyle(this, System.Windows.Forms.FormBorderStyle.FixedDialog);
            MaximizeBox = false;
            SetMinimizeBox(this, false);
            SetControlName(this, StringTable.StringTable.WBPbIhuf66(115690));
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = StringTable.StringTable.WBPbIhuf66(115710);
            ((System.ComponentModel.ISupportInitialize)repliesGrid).EndInit();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEnabled(object c, bool e)
        {
            ((System.Windows.Forms.Control)c).Enabled = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetReplyCount(object c)
        {
            return ((System.Collections.Generic.List<IxviVex.PrinoLio_Reply>)c).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRows(object c)
        {
            return ((System.Windows.Forms.DataGridView)c).Rows;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object c)
        {
            return ((System.Exception)c).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetText(object c, object e)
        {
            ((System.Windows.Forms.Control)c).Text = (string)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object c)
        {
            ((System.IDisposable)c).Dispose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object c)
        {
            ((System.Windows.Forms.Control)c).SuspendLayout();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object c, object e)
        {
            ((System.Windows.Forms.Control)c).Click += (System.EventHandler)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object c, bool e)
        {
            ((System.Windows.Forms.ButtonBase)c).UseVisualStyleBackColor = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetGridColor(object c, System.Drawing.Color e)
        {
            ((System.Windows.Forms.DataGridView)c).GridColor = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetHeaderText(object c, object e)
        {
            ((System.Windows.Forms.DataGridViewColumn)c).HeaderText = (string)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetAlignment(object c, System.Windows.Forms.DataGridViewContentAlignment e)
        {
            ((System.Windows.Forms.DataGridViewCellStyle)c).Alignment = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormat(object c, object e)
        {
            ((System.Windows.Forms.DataGridViewCellStyle)c).Format = (string)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNullValue(object c, object e)
        {
            ((System.Windows.Forms.DataGridViewCellStyle)c).NullValue = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetAutoSizeMode(object c, System.Windows.Forms.DataGridViewAutoSizeColumnMode e)
        {
            ((System.Windows.Forms.DataGridViewColumn)c).AutoSizeMode = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDefaultCellStyle(object c, object e)
        {
            ((System.Windows.Forms.DataGridViewBand)c).DefaultCellStyle = (System.Windows.Forms.DataGridViewCellStyle)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReadOnly(object c, bool e)
        {
            ((System.Windows.Forms.DataGridViewBand)c).ReadOnly = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetColumnName(object c, object e)
        {
            ((System.Windows.Forms.DataGridViewColumn)c).Name = (string)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWrapMode(object c, System.Windows.Forms.DataGridViewTriState e)
        {
            ((System.Windows.Forms.DataGridViewCellStyle)c).WrapMode = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetBackColor(object c, System.Drawing.Color e)
        {
            ((System.Windows.Forms.Control)c).BackColor = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetImage(object c, object e)
        {
            ((System.Windows.Forms.PictureBox)c).Image = (System.Drawing.Image)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSizeMode(object c, System.Windows.Forms.PictureBoxSizeMode e)
        {
            ((System.Windows.Forms.PictureBox)c).SizeMode = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Drawing.Color GetWhiteColor()
        {
            return System.Drawing.Color.White;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetControls(object c)
        {
            return ((System.Windows.Forms.Control)c).Controls;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControl(object c, object e)
        {
            ((System.Windows.Forms.Control.ControlCollection)c).Add((System.Windows.Forms.Control)e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object c, System.Windows.Forms.FormBorderStyle e)
        {
            ((System.Windows.Forms.Form)c).FormBorderStyle = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetMinimizeBox(object c, bool e)
        {
            ((System.Windows.Forms.Form)c).MinimizeBox = e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlName(object c, object e)
        {
            ((System.Windows.Forms.Control)c).Name = (string)e;
        }
    }
}
