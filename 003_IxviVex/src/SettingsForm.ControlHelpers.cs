/*
 * Static helpers that each do one Windows Forms or settings operation on an object argument, such
 * as setting a property, adding a child control or tool items, hooking an event, or returning an
 * image resource or a named color. Each one casts its first argument to the type it needs, so a
 * wrong type throws InvalidCastException and a null target throws NullReferenceException. When a
 * layout is built through them, the usual order is BeginComponentInit and SuspendControlLayout
 * first, then the property, child and handler setup, then CompleteComponentInit,
 * ResumeControlLayout and PerformControlLayout. Each carries NoInlining, so the JIT keeps every
 * call as its own method frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxviVex.SMS;
using System.Web.Services;
using IxviVex.Properties;
using Microsoft.VisualBasic;
using Microsoft.Win32.TaskScheduler;


namespace CTJZ0pDIEK1NSVX5QP
{
internal partial class SettingsForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Stores the value as a string with no parsing or validation, so a null or badly formatted
    /// text is kept as given.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetAlertTaskEndTime(object c, object e) { ((IxviVex.SMS.Alert_Settings)c).Task_EndTime = (string)e; }

    /// <summary>
    /// Pairs with GetControls2: the collection comes back as object and is passed here. Adding a
    /// control that already has another parent moves it to this one.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddControlToCollection(object c, object e) { ((System.Windows.Forms.Control.ControlCollection)c).Add((System.Windows.Forms.Control)e); }

    /// <summary>
    /// Like SetAlertTaskEndTime, it casts to string and assigns with no checks.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetAlertAnniversary(object c, object e) { ((IxviVex.SMS.Alert_Settings)c).Anniversary = (string)e; }

    /// <summary>
    /// Each call must be matched by a ResumeControlLayout on the same control. Until then the
    /// layout changes made by the setters below are held back instead of being applied one at a
    /// time.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SuspendControlLayout(object c) { ((System.Windows.Forms.Control)c).SuspendLayout(); }

    /// <summary>
    /// Starts the batch setup of a control that implements ISupportInitialize, such as a
    /// NumericUpDown, DataGridView or PictureBox. It must be matched by CompleteComponentInit after
    /// the properties are set, or the control stays in its initializing state.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void BeginComponentInit(object c) { ((System.ComponentModel.ISupportInitialize)c).BeginInit(); }

    /// <summary>
    /// Sets the order in which the Tab key moves focus among sibling controls. Controls that share
    /// an index are visited in z-order.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlTabIndex(object c, int e) { ((System.Windows.Forms.Control)c).TabIndex = e; }

    /// <summary>
    /// Hooks a handler without unhooking any handler already there, so calling it twice with the
    /// same delegate runs that handler twice for each text change.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddTextChangedHandler(object c, object e) { ((System.Windows.Forms.Control)c).TextChanged += (System.EventHandler)e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlSize(object c, System.Drawing.Size e) { ((System.Windows.Forms.Control)c).Size = e; }

    /// <summary>
    /// Anchor and Dock rule each other out: setting one clears the other, so the last of
    /// SetControlAnchor or SetControlDock to run decides the layout.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlAnchor(object c, System.Windows.Forms.AnchorStyles e) { ((System.Windows.Forms.Control)c).Anchor = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlLocation(object c, System.Drawing.Point e) { ((System.Windows.Forms.Control)c).Location = e; }

    /// <summary>
    /// Accepts any ButtonBase, so Button, CheckBox and RadioButton all work here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetButtonVisualStyleBackColor(object c, bool e) { ((System.Windows.Forms.ButtonBase)c).UseVisualStyleBackColor = e; }

    /// <summary>
    /// LinkLabel, GroupBox and RadioButton each have their own TabStop helper because each casts to
    /// that exact type.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetLinkLabelTabStop(object c, bool e) { ((System.Windows.Forms.LinkLabel)c).TabStop = e; }

    /// <summary>
    /// Like the other handler helpers, it adds and never replaces, so handlers pile up across
    /// repeated calls.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddControlClickHandler(object c, object e) { ((System.Windows.Forms.Control)c).Click += (System.EventHandler)e; }

    /// <summary>
    /// With AutoSize on, the control works out its own size, so a size set through SetControlSize
    /// can be overridden.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlAutoSize(object c, bool e) { ((System.Windows.Forms.Control)c).AutoSize = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlName(object c, object e) { ((System.Windows.Forms.Control)c).Name = (string)e; }

    /// <summary>
    /// If the new maximum is below the current Minimum, NumericUpDown lowers Minimum to match. The
    /// current Value is then held inside the new range.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetNumericMaximum(object c, decimal e) { ((System.Windows.Forms.NumericUpDown)c).Maximum = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlForeColor(object c, System.Drawing.Color e) { ((System.Windows.Forms.Control)c).ForeColor = e; }

    /// <summary>
    /// Casts to ListControl, so it works for both ComboBox and ListBox.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetListFormattingEnabled(object c, bool e) { ((System.Windows.Forms.ListControl)c).FormattingEnabled = e; }

    /// <summary>
    /// Sets the same TabIndex property as SetControlTabIndex, but the cast only accepts a TabPage.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetTabPageIndex(object c, int e) { ((System.Windows.Forms.TabPage)c).TabIndex = e; }

    /// <summary>
    /// DockStyle.Fill makes the control take up the space left by siblings docked earlier.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlDock(object c, System.Windows.Forms.DockStyle e) { ((System.Windows.Forms.Control)c).Dock = e; }

    /// <summary>
    /// Returns the embedded image from the project resources as an untyped object, ready for
    /// SetToolItemImage or SetPictureBoxImage.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetAddImage() { return IxviVex.Properties.Resources.@add; }

    /// <summary>
    /// The object must be an Image. A resource of any other type fails the cast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemImage(object c, object e) { ((System.Windows.Forms.ToolStripItem)c).Image = (System.Drawing.Image)e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetRemoveImage() { return IxviVex.Properties.Resources.@remove; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemSize(object c, System.Drawing.Size e) { ((System.Windows.Forms.ToolStripItem)c).Size = e; }

    /// <summary>
    /// When true, the user can remove the selected rows with the Delete key.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetGridAllowRowDelete(object c, bool e) { ((System.Windows.Forms.DataGridView)c).AllowUserToDeleteRows = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetGridRowHeadersVisible(object c, bool e) { ((System.Windows.Forms.DataGridView)c).RowHeadersVisible = e; }

    /// <summary>
    /// With Fill mode, columns share the width left over, split by each column's FillWeight.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetColumnAutoSizeMode(object c, System.Windows.Forms.DataGridViewAutoSizeColumnMode e) { ((System.Windows.Forms.DataGridViewColumn)c).AutoSizeMode = e; }

    /// <summary>
    /// Accepts any DataGridViewBand, so it can lock a whole row as well as a column.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetBandReadOnly(object c, bool e) { ((System.Windows.Forms.DataGridViewBand)c).ReadOnly = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetTabPageLocation(object c, System.Drawing.Point e) { ((System.Windows.Forms.TabPage)c).Location = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlFont(object c, object e) { ((System.Windows.Forms.Control)c).Font = (System.Drawing.Font)e; }

    /// <summary>
    /// Returns Color.Red for use with SetControlForeColor or SetControlBackColor.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static System.Drawing.Color GetRedColor() { return System.Drawing.Color.Red; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetGroupBoxTabStop(object c, bool e) { ((System.Windows.Forms.GroupBox)c).TabStop = e; }

    /// <summary>
    /// ReadOnly blocks typing in the text box, but the up and down arrows can still change the
    /// value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetUpDownReadOnly(object c, bool e) { ((System.Windows.Forms.UpDownBase)c).ReadOnly = e; }

    /// <summary>
    /// The Custom format also needs the picker's CustomFormat string, which none of these helpers
    /// set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetDateTimePickerFormat(object c, System.Windows.Forms.DateTimePickerFormat e) { ((System.Windows.Forms.DateTimePicker)c).Format = e; }

    /// <summary>
    /// Returns the live item collection, not a copy, so AddToolItems changes the strip directly.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetToolStripItems(object c) { return ((System.Windows.Forms.ToolStrip)c).Items; }

    /// <summary>
    /// The argument must be a ToolStripItem array. Items are added in array order, which sets their
    /// order on the strip.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddToolItems(object c, object e) { ((System.Windows.Forms.ToolStripItemCollection)c).AddRange((System.Windows.Forms.ToolStripItem[])e); }

    /// <summary>
    /// Pixels of this color in the item's image are drawn as transparent.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemTransparentColor(object c, System.Drawing.Color e) { ((System.Windows.Forms.ToolStripItem)c).ImageTransparentColor = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemText(object c, object e) { ((System.Windows.Forms.ToolStripItem)c).Text = (string)e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddToolItemClickHandler(object c, object e) { ((System.Windows.Forms.ToolStripItem)c).Click += (System.EventHandler)e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemName(object c, object e) { ((System.Windows.Forms.ToolStripItem)c).Name = (string)e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetNotesEditImage() { return IxviVex.Properties.Resources.notes_edit; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetSaveImage() { return IxviVex.Properties.Resources.Save; }

    /// <summary>
    /// Right alignment pushes the item to the far end of the strip. Right-aligned items are laid
    /// out from the edge inward.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetToolItemAlignment(object c, System.Windows.Forms.ToolStripItemAlignment e) { ((System.Windows.Forms.ToolStripItem)c).Alignment = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetProcessImage() { return IxviVex.Properties.Resources.process; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetPlayImage() { return IxviVex.Properties.Resources.play; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetOpenImage() { return IxviVex.Properties.Resources.Open; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetRadioButtonTabStop(object c, bool e) { ((System.Windows.Forms.RadioButton)c).TabStop = e; }

    /// <summary>
    /// The cast only accepts a CheckBox. A RadioButton has its own CheckedChanged event but fails
    /// this cast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddCheckedChangedHandler(object c, object e) { ((System.Windows.Forms.CheckBox)c).CheckedChanged += (System.EventHandler)e; }

    /// <summary>
    /// Returns Color.White, usually passed to SetControlBackColor.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static System.Drawing.Color GetWhiteColor() { return System.Drawing.Color.White; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetControlBackColor(object c, System.Drawing.Color e) { ((System.Windows.Forms.Control)c).BackColor = e; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetPictureBoxImage(object c, object e) { ((System.Windows.Forms.PictureBox)c).Image = (System.Drawing.Image)e; }

    /// <summary>
    /// Returns the child collection as object so it can be passed to AddControlToCollection.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetControls2(object c) { return ((System.Windows.Forms.Control)c).Controls; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetFormBorderStyle(object c, System.Windows.Forms.FormBorderStyle e) { ((System.Windows.Forms.Form)c).FormBorderStyle = e; }

    /// <summary>
    /// The handler receives FormClosingEventArgs and can set Cancel to keep the form open.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void AddFormClosingHandler(object c, object e) { ((System.Windows.Forms.Form)c).FormClosing += (System.Windows.Forms.FormClosingEventHandler)e; }

    /// <summary>
    /// Lowers the suspend count set by SuspendControlLayout. With false, held layout requests are
    /// not run right away, so PerformControlLayout is called afterwards.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void ResumeControlLayout(object c, bool e) { ((System.Windows.Forms.Control)c).ResumeLayout(e); }

    /// <summary>
    /// Forces a layout pass at once, applying the positions, sizes, anchors and docks set earlier.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void PerformControlLayout(object c) { ((System.Windows.Forms.Control)c).PerformLayout(); }

    /// <summary>
    /// Ends the batch started by BeginComponentInit, and the control applies the property values it
    /// held back. For example, a NumericUpDown checks its Value against Minimum and Maximum only at
    /// this point.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void CompleteComponentInit(object c) { ((System.ComponentModel.ISupportInitialize)c).EndInit(); }
}
}
