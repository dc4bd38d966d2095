// Stand-in for the CCWin skin library (SkinButton and SkinComboBox), written for this project.
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinControl
{
    public enum DrawStyle { None, Img }

    /// <summary>
    /// A Button that, when DrawType is Img and NormlBack is set, draws NormlBack / MouseBack /
    /// DownBack stretched as its face by mouse state, with its Text centred on top.
    /// Otherwise it paints as a normal Button.
    /// </summary>
    public class SkinButton : Button
    {
        private Image normlBack, mouseBack, downBack;
        private bool hover, down;

        public ControlState ControlState { get; set; }
        public DrawStyle DrawType { get; set; }
        public bool IsEnabledDraw { get; set; }
        public int Radius { get; set; }
        public Image NormlBack { get { return normlBack; } set { normlBack = value; Invalidate(); } }
        public Image MouseBack { get { return mouseBack; } set { mouseBack = value; Invalidate(); } }
        public Image DownBack { get { return downBack; } set { downBack = value; Invalidate(); } }

        protected override void OnMouseEnter(System.EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(System.EventArgs e) { hover = false; down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { down = true; Invalidate(); } base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image img = down ? downBack : hover ? mouseBack : normlBack;
            if (img == null) img = normlBack;
            if (DrawType != DrawStyle.Img || img == null)
            {
                base.OnPaint(e);
                return;
            }
            // Repaint the (possibly transparent) background, then the state image and the text.
            OnPaintBackground(e);
            e.Graphics.DrawImage(img, ClientRectangle);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle,
                Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }

    /// <summary>A ComboBox that draws its own items (the designer sets DrawMode = OwnerDrawFixed).</summary>
    public class SkinComboBox : ComboBox
    {
        public Color BaseColor { get; set; }
        public string WaterText { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                bool selected = (e.State & DrawItemState.Selected) != 0;
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font ?? Font, e.Bounds,
                    selected ? SystemColors.HighlightText : ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
