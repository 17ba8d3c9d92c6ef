// Stand-in for the DevComponents DotNetBar control library: a dock site holding bars, a bar of button items,
// and button items with sub-items, drawn by plain Windows Forms tool strips. A click on an item raises its Click
// event. Called members only.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>Where an item's image stands beside its text.</summary>
    public enum eImagePosition { Left, Right, Top, Bottom }

    /// <summary>How a button shows its image and text.</summary>
    public enum eButtonStyle { ImageAndText }

    /// <summary>A docking area at the edge of a window; its controls are the bars docked in it.</summary>
    public partial class DockSite : Panel
    {
        public DockSite()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }

    /// <summary>A bar of items (a tool bar or a menu bar): its Items are ButtonItems and other tool strip items.</summary>
    public partial class Bar : MenuStrip
    {
        public Bar()
        {
            Dock = DockStyle.Top;
        }
    }

    /// <summary>A button on a bar or in a drop-down; its sub-items make a drop-down menu.</summary>
    public partial class ButtonItem : ToolStripMenuItem
    {
        private eImagePosition imagePosition = eImagePosition.Left;

        // Set by name (reflection) by the plug-ins; the item shows image and text whatever it holds.
        private eButtonStyle ImageBackgroundStyle = eButtonStyle.ImageAndText;

        public ButtonItem(string name, string text) : base(text)
        {
            Name = name;
        }

        /// <summary>The items of the drop-down that this button opens.</summary>
        public ToolStripItemCollection SubItems { get { return DropDownItems; } }

        public string Tooltip
        {
            get { return ToolTipText; }
            set { ToolTipText = value; }
        }

        /// <summary>Whether the item is shared between bars (no effect here).</summary>
        public bool GlobalItem { get; set; }

        public eImagePosition ImagePosition
        {
            get { return imagePosition; }
            set
            {
                imagePosition = value;
                switch (value)
                {
                    case eImagePosition.Top: TextImageRelation = TextImageRelation.ImageAboveText; break;
                    case eImagePosition.Bottom: TextImageRelation = TextImageRelation.TextAboveImage; break;
                    case eImagePosition.Right: TextImageRelation = TextImageRelation.TextBeforeImage; break;
                    default: TextImageRelation = TextImageRelation.ImageBeforeText; break;
                }
            }
        }
    }
}
