// Stands in for the LayeredSkin UI library (LayeredSkin.DirectUI): lightweight, windowless
// controls that a LayeredListBox lays out, paints and feeds with mouse events. Only the members
// the YouBook project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using LayeredSkin.Controls;

namespace LayeredSkin.DirectUI
{
    /// <summary>Mouse arguments passed to Dui handlers; X/Y are relative to the control.</summary>
    public class DuiMouseEventArgs : MouseEventArgs
    {
        public DuiMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta) { }
    }

    /// <summary>Children of a Dui control, or the Items of a LayeredListBox. Adding sets Parent
    /// (null for list items) at once; every change repaints the owning list box.</summary>
    public class DuiControlCollection : IEnumerable<DuiBaseControl>
    {
        readonly List<DuiBaseControl> list = new List<DuiBaseControl>();
        readonly DuiBaseControl owner;
        readonly LayeredListBox box;

        internal DuiControlCollection(DuiBaseControl owner, LayeredListBox box)
        {
            this.owner = owner;
            this.box = box;
        }

        internal List<DuiBaseControl> List { get { return list; } }

        public int Count { get { return list.Count; } }

        public DuiBaseControl this[int index] { get { return list[index]; } }

        public void Add(DuiBaseControl item)
        {
            if (item == null) return;
            list.Add(item);
            item.Parent = owner;
            item.Box = box;
            Changed();
        }

        /// <summary>Adds every non-null entry, in order.</summary>
        public void AddRange(IEnumerable<DuiBaseControl> items)
        {
            if (items == null) return;
            foreach (var item in new List<DuiBaseControl>(items))
            {
                if (item == null) continue;
                list.Add(item);
                item.Parent = owner;
                item.Box = box;
            }
            Changed();
        }

        public void Remove(DuiBaseControl item)
        {
            if (item != null && list.Remove(item)) { Detach(item); Changed(); }
        }

        public void RemoveRange(int index, int count)
        {
            var removed = list.GetRange(index, count);
            list.RemoveRange(index, count);
            removed.ForEach(Detach);
            Changed();
        }

        public void Clear()
        {
            list.ForEach(Detach);
            list.Clear();
            Changed();
        }

        public void CopyTo(DuiBaseControl[] array, int index) { list.CopyTo(array, index); }

        /// <summary>Enumerates a snapshot, so handlers may change the collection meanwhile.</summary>
        public IEnumerator<DuiBaseControl> GetEnumerator() { return ((IEnumerable<DuiBaseControl>)list.ToArray()).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        static void Detach(DuiBaseControl item)
        {
            item.Parent = null;
            item.Box = null;
        }

        void Changed()
        {
            if (owner != null) owner.Changed();
            else box.RequestRepaint();
        }
    }

    /// <summary>A windowless rectangle: Location is relative to the Parent (for list items, to
    /// the list content); painted with BackColor, BackgroundImage, Borders and its Controls,
    /// all clipped to its bounds.</summary>
    public class DuiBaseControl
    {
        Point location;
        Size size = new Size(100, 23);
        Color backColor = Color.Transparent;
        Image backgroundImage;
        ImageLayout backgroundImageLayout = ImageLayout.None;
        bool visible = true;

        public DuiBaseControl()
        {
            Controls = new DuiControlCollection(this, null);
            Borders = new Borders { Changed = Changed };
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public Cursor Cursor { get; set; }
        public DuiBaseControl Parent { get; internal set; }
        public DuiControlCollection Controls { get; private set; }
        public Borders Borders { get; private set; }

        /// <summary>Set on top-level items of a LayeredListBox.</summary>
        internal LayeredListBox Box { get; set; }

        public Point Location { get { return location; } set { Set(ref location, value); } }
        public Size Size { get { return size; } set { Set(ref size, value); } }
        public int Width { get { return size.Width; } set { Size = new Size(value, size.Height); } }
        public int Height { get { return size.Height; } set { Size = new Size(size.Width, value); } }
        public Color BackColor { get { return backColor; } set { Set(ref backColor, value); } }
        public Image BackgroundImage { get { return backgroundImage; } set { Set(ref backgroundImage, value); } }
        public ImageLayout BackgroundImageLayout { get { return backgroundImageLayout; } set { Set(ref backgroundImageLayout, value); } }
        public bool Visible { get { return visible; } set { Set(ref visible, value); } }

        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event EventHandler<DuiMouseEventArgs> MouseClick;
        public event EventHandler<DuiMouseEventArgs> MouseDoubleClick;

        internal bool HasClickHandler(int clicks) { return clicks == 2 ? MouseDoubleClick != null : MouseClick != null; }

        internal void RaiseClick(DuiMouseEventArgs e)
        {
            var handler = e.Clicks == 2 ? MouseDoubleClick : MouseClick;
            handler?.Invoke(this, e);
        }

        internal void RaiseMouseEnter() { MouseEnter?.Invoke(this, EventArgs.Empty); }
        internal void RaiseMouseLeave() { MouseLeave?.Invoke(this, EventArgs.Empty); }

        internal void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Changed();
        }

        /// <summary>Repaints the list box that shows this control, if any.</summary>
        internal void Changed()
        {
            var root = this;
            while (root.Parent != null) root = root.Parent;
            if (root.Box != null) root.Box.RequestRepaint();
        }

        /// <summary>Paints this control's own content into r (box coordinates); children and
        /// borders are painted by the list box afterwards.</summary>
        internal virtual void PaintSelf(Graphics g, Rectangle r, LayeredListBox box)
        {
            if (BackColor.A > 0)
                using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, r);
            if (BackgroundImage != null) DrawImage(g, BackgroundImage, r, BackgroundImageLayout);
        }

        internal static void DrawImage(Graphics g, Image img, Rectangle r, ImageLayout layout)
        {
            switch (layout)
            {
                case ImageLayout.Stretch:
                    g.DrawImage(img, r);
                    break;
                case ImageLayout.Center:
                    g.DrawImage(img, r.X + (r.Width - img.Width) / 2, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height);
                    break;
                case ImageLayout.Zoom:
                    float k = Math.Min((float)r.Width / img.Width, (float)r.Height / img.Height);
                    int w = (int)(img.Width * k), h = (int)(img.Height * k);
                    g.DrawImage(img, r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
                    break;
                case ImageLayout.Tile:
                    for (int y = r.Y; y < r.Bottom; y += img.Height)
                        for (int x = r.X; x < r.Right; x += img.Width)
                            g.DrawImage(img, x, y, img.Width, img.Height);
                    break;
                default:
                    g.DrawImage(img, r.X, r.Y, img.Width, img.Height);
                    break;
            }
        }
    }

    /// <summary>Text in Font (the list box's Font when null), ForeColor and TextAlign, on one line
    /// trimmed with an ellipsis.</summary>
    public class DuiLabel : DuiBaseControl
    {
        string text = "";
        Font font;
        Color foreColor = Color.Black;
        ContentAlignment textAlign = ContentAlignment.TopLeft;
        TextRenderingHint textRenderMode = TextRenderingHint.SystemDefault;

        public string Text { get { return text; } set { Set(ref text, value ?? ""); } }
        public Font Font { get { return font; } set { Set(ref font, value); } }
        public Color ForeColor { get { return foreColor; } set { Set(ref foreColor, value); } }
        public ContentAlignment TextAlign { get { return textAlign; } set { Set(ref textAlign, value); } }
        public TextRenderingHint TextRenderMode { get { return textRenderMode; } set { Set(ref textRenderMode, value); } }

        internal override void PaintSelf(Graphics g, Rectangle r, LayeredListBox box)
        {
            base.PaintSelf(g, r, box);
            if (text.Length == 0) return;
            int a = (int)textAlign;
            using (var sf = new StringFormat(StringFormatFlags.NoWrap))
            using (var b = new SolidBrush(foreColor))
            {
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                sf.LineAlignment = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far;
                g.TextRenderingHint = textRenderMode;
                g.DrawString(text, font ?? box.Font, b, r, sf);
            }
        }
    }

    /// <summary>An image button: NormalImage, HoverImage while the pointer is over it,
    /// PressedImage while the mouse is down on it (stretched to its bounds), then its children.</summary>
    public class DuiButton : DuiBaseControl
    {
        Image normalImage, hoverImage, pressedImage;

        public bool AdaptImage { get; set; }
        public Image NormalImage { get { return normalImage; } set { Set(ref normalImage, value); } }
        public Image HoverImage { get { return hoverImage; } set { Set(ref hoverImage, value); } }
        public Image PressedImage { get { return pressedImage; } set { Set(ref pressedImage, value); } }

        internal override void PaintSelf(Graphics g, Rectangle r, LayeredListBox box)
        {
            base.PaintSelf(g, r, box);
            Image img = box.IsPressed(this) && pressedImage != null ? pressedImage
                : box.IsHot(this) && hoverImage != null ? hoverImage : normalImage;
            if (img != null) g.DrawImage(img, r);
        }
    }

    /// <summary>Shows Image (stretched or at natural size), or while AutoPlay the Images in turn,
    /// one frame per 100 ms.</summary>
    public class DuiPictureBox : DuiBaseControl
    {
        Image image;
        Image[] images;
        bool autoPlay;
        PictureBoxSizeMode sizeMode = PictureBoxSizeMode.Normal;

        public Image Image { get { return image; } set { Set(ref image, value); } }
        public Image[] Images { get { return images; } set { Set(ref images, value); } }
        public bool AutoPlay { get { return autoPlay; } set { Set(ref autoPlay, value); } }
        public PictureBoxSizeMode SizeMode { get { return sizeMode; } set { Set(ref sizeMode, value); } }
        public bool MultiImageAnimation { get; set; }

        internal override void PaintSelf(Graphics g, Rectangle r, LayeredListBox box)
        {
            base.PaintSelf(g, r, box);
            Image img = image;
            if (autoPlay && images != null && images.Length > 0)
            {
                img = images[(int)((uint)Environment.TickCount / 100 % (uint)images.Length)];
                box.Animating = true;
            }
            if (img == null) return;
            if (sizeMode == PictureBoxSizeMode.StretchImage) g.DrawImage(img, r);
            else g.DrawImage(img, r.X, r.Y, img.Width, img.Height);
        }
    }
}
