/*
 * A borderless, topmost, screen-centred form with a message label above a marquee progress bar,
 * which animates without a set progress value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
    public class MM_RequestProgress : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblMessage;
        protected override void Dispose(bool disposing)
        {
            if (!(components == null) && disposing)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 42);
            this.progressBar.MarqueeAnimationSpeed = 10;
            this.progressBar.Name = StringTable.StringTable.WBPbIhuf66(64290);
            this.progressBar.Size = new System.Drawing.Size(286, 23);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 0;
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new Font(StringTable.StringTable.WBPbIhuf66(64318), 9.75f, FontStyle.Regular, GraphicsUnit.Point, Convert.ToByte(0));
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = StringTable.StringTable.WBPbIhuf66(64362);
            this.lblMessage.Size = new System.Drawing.Size(286, 23);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = StringTable.StringTable.WBPbIhuf66(64378);
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MM_RequestProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 77);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar);
            this.Name = StringTable.StringTable.WBPbIhuf66(64444);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = StringTable.StringTable.WBPbIhuf66(64484);
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
