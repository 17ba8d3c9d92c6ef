// Stand-in for the Act! SDK: the command bars of the main window (the menu bar and the tool bar), their
// controls and buttons. A bar is a tool strip (DotNetBar stand-in) and each control one item of it, so what the
// plug-ins add, rename, hide or disable shows at once; a click raises the control's own click handler and runs the
// command registered for its URN. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace Act.UI.Core
{
    /// <summary>The command bars of a window, by name.</summary>
    public partial class CommandBarCollection
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        /// <summary>The bar of that name, or null when there is none. The menu bar also answers to "Menu" (002 asks
        /// for it by that name, 001 and 003 by "Menu Bar").</summary>
        public CommandBar this[string name]
        {
            get
            {
                if (name == "Menu") name = ActApplication.MenuBarName;
                return bars.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.Ordinal));
            }
        }

        internal void Add(CommandBar bar) { bars.Add(bar); }
    }

    /// <summary>A menu bar or tool bar.</summary>
    public partial class CommandBar : Bar
    {
        internal readonly ActApplication Application;

        internal CommandBar(ActApplication application, string name)
        {
            Application = application;
            Name = name;
            ControlCollection = new CommandBarControls(this, null);
        }

        /// <summary>The bar's top-level controls.</summary>
        public CommandBarControls ControlCollection { get; private set; }
    }

    /// <summary>The controls of a bar or of a control's drop-down, in order.</summary>
    public partial class CommandBarControls : IEnumerable<CommandBarControl>
    {
        private readonly CommandBar bar;
        private readonly CommandBarControl owner;
        internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();

        internal CommandBarControls(CommandBar bar, CommandBarControl owner)
        {
            this.bar = bar;
            this.owner = owner;
        }

        /// <summary>The control whose command is <paramref name="urn"/>, at any depth; null when there is none.</summary>
        public CommandBarControl this[string urn] { get { return Find(urn); } }

        public CommandBarControl Find(string urn)
        {
            foreach (CommandBarControl c in Items)
            {
                if (string.Equals(c.Command, urn, StringComparison.Ordinal)) return c;
                CommandBarControl found = c.Children.Find(urn);
                if (found != null) return found;
            }
            return null;
        }

        public void Add(CommandBarControl control) { Insert(Items.Count, control); }

        /// <summary>Takes <paramref name="control"/> off the bar, at whatever depth below this collection it stands
        /// (no change when it is not there).</summary>
        public void Remove(CommandBarControl control)
        {
            if (control == null || control.Parent == null) return;
            if (control.Parent != this)
            {
                if (Contains(control)) control.Parent.Remove(control);
                return;
            }
            Items.Remove(control);
            ToolStripItemCollection strip = Strip;
            if (control.Separator != null) strip.Remove(control.Separator);
            strip.Remove(control.Item);
            control.Parent = null;
        }

        private bool Contains(CommandBarControl control)
        {
            return Items.Any(c => c == control || c.Children.Contains(control));
        }

        internal void Insert(int position, CommandBarControl control)
        {
            if (control == null) throw new ArgumentNullException("control");
            if (control.Parent != null) throw new InvalidOperationException("The control " + control.Command + " is already on a bar.");
            position = Math.Max(0, Math.Min(position, Items.Count));
            ToolStripItemCollection strip = Strip;
            int at = position < Items.Count ? strip.IndexOf(Items[position].First) : strip.Count;
            Items.Insert(position, control);
            control.Parent = this;
            if (control.BeginGroup)
            {
                control.Separator = new ToolStripSeparator();
                strip.Insert(at++, control.Separator);
            }
            strip.Insert(at, control.Item);
        }

        internal CommandBar Bar { get { return bar; } }

        private ToolStripItemCollection Strip { get { return owner == null ? bar.Items : owner.Item.DropDownItems; } }

        public IEnumerator<CommandBarControl> GetEnumerator() { return Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A control of a command bar: a menu or a button, named by its command's URN.</summary>
    public abstract partial class CommandBarControl
    {
        /// <summary>How the control shows its image and text.</summary>
        public enum ItemDisplayStyle { Text = 0, ImageAndText = 1, Image = 2 }

        /// <summary>What kind of control it is.</summary>
        public enum CommandType { Menu = 0, Button = 1 }

        internal readonly ButtonItem Item;
        internal readonly CommandBarControls Children;
        internal ToolStripSeparator Separator;
        internal CommandBarControls Parent;
        private readonly EventHandler click;
        private ItemDisplayStyle displayStyle;

        internal CommandBarControl(string text, string toolTip, EventHandler click, string command, Image image,
            ItemDisplayStyle displayStyle, bool beginGroup, string category)
        {
            Item = new ButtonItem(command, text) { ToolTipText = toolTip, Image = image };
            Item.Click += OnClick;
            Children = new CommandBarControls(null, this);
            this.click = click;
            Command = command;
            BeginGroup = beginGroup;
            Category = category;
            DisplayStyle = displayStyle;
        }

        /// <summary>The URN of the command that a click runs.</summary>
        public string Command { get; private set; }

        public string Category { get; private set; }

        /// <summary>Whether a separator stands before the control.</summary>
        public bool BeginGroup { get; private set; }

        public string Text { get { return Item.Text; } set { Item.Text = value; } }
        public string ToolTip { get { return Item.ToolTipText; } set { Item.ToolTipText = value; } }
        public bool Enabled { get { return Item.Enabled; } set { Item.Enabled = value; } }

        public bool IsVisible
        {
            get { return Item.Available; }
            set
            {
                Item.Available = value;
                if (Separator != null) Separator.Available = value;
            }
        }

        public CommandType ControlType { get; set; }

        public ItemDisplayStyle DisplayStyle
        {
            get { return displayStyle; }
            set
            {
                displayStyle = value;
                // An image style with no image would show nothing: the text stands in for it.
                if (value == ItemDisplayStyle.Text || Item.Image == null) Item.DisplayStyle = ToolStripItemDisplayStyle.Text;
                else if (value == ItemDisplayStyle.Image) Item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                else Item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            }
        }

        /// <summary>The controls of this control's drop-down.</summary>
        public CommandBarControl[] SubItems { get { return Children.Items.ToArray(); } }

        public void AddSubItem(CommandBarControl control) { Children.Insert(Children.Items.Count, control); }

        public void AddSubItem(CommandBarControl control, int position) { Children.Insert(position, control); }

        public void RemoveSubItem(CommandBarControl control) { Children.Remove(control); }

        /// <summary>The first strip item of the control (its separator, when it has one).</summary>
        internal ToolStripItem First { get { return (ToolStripItem)Separator ?? Item; } }

        private ActApplication Application
        {
            get
            {
                CommandBarControls c = Parent;
                while (c != null && c.Bar == null)
                {
                    CommandBarControl ownerControl = c.OwnerControl;
                    c = ownerControl == null ? null : ownerControl.Parent;
                }
                return c == null ? null : c.Bar.Application;
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            if (click != null) click(this, e);
            ActApplication application = Application;
            if (application != null) application.ExecuteCommand(Command);
        }
    }

    public partial class CommandBarControls
    {
        internal CommandBarControl OwnerControl { get { return owner; } }
    }

    /// <summary>A button or menu item of a command bar.</summary>
    public partial class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string text, string toolTip, EventHandler click, string command, Image image, Image largeImage, string category)
            : base(text, toolTip, click, command, image ?? largeImage, ItemDisplayStyle.Text, false, category) { }

        public CommandBarButton(string text, string toolTip, EventHandler click, string command, Icon icon, ItemDisplayStyle displayStyle, bool beginGroup)
            : base(text, toolTip, click, command, icon == null ? null : icon.ToBitmap(), displayStyle, beginGroup, null) { }

        public CommandBarButton(string text, string toolTip, EventHandler click, string command, Image image, Image largeImage,
            ItemDisplayStyle displayStyle, bool beginGroup)
            : base(text, toolTip, click, command, image ?? largeImage, displayStyle, beginGroup, null) { }

        public bool Checked { get { return Item.Checked; } set { Item.Checked = value; } }
    }
}
