// Stand-in for wyDay's SplitButton (wyDay.Controls.SplitButton): a Windows Forms Button with a split part at its
// right edge. A click there shows SplitMenu under the button; a click anywhere else is an ordinary Click.
// Only the members that 001's ActWindowMenuInjector uses.
using System.Drawing;
using System.Windows.Forms;

namespace wyDay.Controls
{
    public partial class SplitButton : Button
    {
        const int SplitWidth = 18;
        bool showSplit;
        Point lastDown = new Point(-1, -1);

        public bool ShowSplit
        {
            get { return showSplit; }
            set { showSplit = value; Invalidate(); }
        }

        public ContextMenu SplitMenu { get; set; }

        bool InSplit(Point p) { return showSplit && p.X >= Width - SplitWidth; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            lastDown = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnClick(System.EventArgs e)
        {
            bool split = InSplit(lastDown) && SplitMenu != null;
            lastDown = new Point(-1, -1);
            if (split) SplitMenu.Show(this, new Point(0, Height));
            else base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showSplit) return;
            int x = Width - SplitWidth;
            e.Graphics.DrawLine(SystemPens.ButtonShadow, x, 4, x, Height - 5);
            int cx = x + SplitWidth / 2, cy = Height / 2;
            e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
        }
    }
}
