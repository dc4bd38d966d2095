// Stands in for the LayeredSkin UI library (LayeredSkin.Controls.LayeredListBox): a scrolling
// list of Dui controls that lays them out, paints them and routes mouse input to them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LayeredSkin.DirectUI;

namespace LayeredSkin.Controls
{
    /// <summary>
    /// Vertical: visible items are stacked by Height (the box sets Location.Y, keeps Location.X).
    /// Horizontal: visible items flow left to right in ItemSize cells, wrapping.
    /// Item Locations are content coordinates; an item is drawn at Location.Y + ListTop, where
    /// ListTop (0 or negative) is the scroll offset. Mouse points are box client coordinates.
    /// </summary>
    public class LayeredListBox : LayeredBaseControl
    {
        readonly Timer animationTimer = new Timer { Interval = 100 };
        List<DuiBaseControl> hovered = new List<DuiBaseControl>();
        List<DuiBaseControl> pressed = new List<DuiBaseControl>();
        int listTop, contentHeight, dragStartY, dragStartTop;
        bool dragging, barHot;

        public LayeredListBox()
        {
            SetStyle(ControlStyles.Selectable, true);
            Items = new DuiControlCollection(null, this);
            animationTimer.Tick += (s, e) => Invalidate();
            ItemSize = new Size(100, 100);
            Orientation = ListOrientation.Vertical;
            EnabledMouseWheel = true;
            RollSize = 20;
            ShowScrollBar = true;
            ScrollBarWidth = 6;
            ScrollBarColor = Color.FromArgb(200, 200, 200);
            ScrollBarHoverColor = Color.FromArgb(160, 160, 160);
            ScrollBarBackColor = Color.Transparent;
        }

        public DuiControlCollection Items { get; private set; }

        /// <summary>Take the focus when the pointer enters (so the wheel reaches the box).</summary>
        public bool AutoFocus { get; set; }
        public bool EnabledMouseWheel { get; set; }
        public Size ItemSize { get; set; }
        public ListOrientation Orientation { get; set; }
        /// <summary>Pixels scrolled per wheel notch.</summary>
        public int RollSize { get; set; }
        public bool ShowScrollBar { get; set; }
        public int ScrollBarWidth { get; set; }
        public Color ScrollBarColor { get; set; }
        public Color ScrollBarHoverColor { get; set; }
        public Color ScrollBarBackColor { get; set; }
        public bool SmoothScroll { get; set; }
        public bool Ulmul { get; set; }
        public double Value { get; set; }

        /// <summary>Scroll offset in pixels: 0 at the top, negative when scrolled down.</summary>
        public int ListTop
        {
            get { return listTop; }
            set { if (listTop != value) { listTop = value; RequestRepaint(); } }
        }

        /// <summary>Lays the items out again and repaints.</summary>
        public void RefreshList()
        {
            ArrangeItems();
            RequestRepaint();
        }

        internal bool Animating { get; set; }
        internal bool IsHot(DuiBaseControl c) { return hovered.Contains(c); }
        internal bool IsPressed(DuiBaseControl c) { return pressed.Contains(c) && hovered.Contains(c); }

        void ArrangeItems()
        {
            int n = 0, y = 0;
            int cols = Math.Max(1, ClientSize.Width / Math.Max(1, ItemSize.Width));
            foreach (var item in Items.List)
            {
                if (!item.Visible) continue;
                Point p = Orientation == ListOrientation.Vertical ? new Point(item.Location.X, y)
                    : new Point(n % cols * ItemSize.Width, n / cols * ItemSize.Height);
                if (item.Location != p) item.Location = p;
                y += item.Height;
                n++;
            }
            contentHeight = Orientation == ListOrientation.Vertical ? y : (n + cols - 1) / cols * ItemSize.Height;
        }

        void ScrollTo(int top)
        {
            ListTop = Math.Max(Math.Min(0, ClientSize.Height - contentHeight), Math.Min(0, top));
        }

        // ---- painting ----

        protected override void OnPaint(PaintEventArgs e)
        {
            ArrangeItems();
            Animating = false;
            Graphics g = e.Graphics;
            foreach (var item in Items.List)
                if (item.Visible) PaintTree(g, item, new Point(0, listTop), ClientRectangle);
            g.ResetClip();
            if (BarVisible)
            {
                using (var b = new SolidBrush(ScrollBarBackColor)) if (ScrollBarBackColor.A > 0) g.FillRectangle(b, BarTrack);
                using (var b = new SolidBrush(barHot || dragging ? ScrollBarHoverColor : ScrollBarColor)) g.FillRectangle(b, Thumb);
            }
            animationTimer.Enabled = Animating;
            base.OnPaint(e);
        }

        void PaintTree(Graphics g, DuiBaseControl c, Point origin, Rectangle clip)
        {
            var r = new Rectangle(origin.X + c.Location.X, origin.Y + c.Location.Y, c.Width, c.Height);
            var visible = Rectangle.Intersect(r, clip);
            if (visible.Width <= 0 || visible.Height <= 0) return;
            g.SetClip(visible);
            c.PaintSelf(g, r, this);
            foreach (var child in c.Controls.List)
                if (child.Visible) PaintTree(g, child, r.Location, visible);
            g.SetClip(visible);
            c.Borders.Draw(g, r);
        }

        bool BarVisible { get { return ShowScrollBar && ScrollBarWidth > 0 && contentHeight > ClientSize.Height; } }

        Rectangle BarTrack { get { return new Rectangle(ClientSize.Width - ScrollBarWidth, 0, ScrollBarWidth, ClientSize.Height); } }

        Rectangle Thumb
        {
            get
            {
                int h = ClientSize.Height, range = contentHeight - h;
                int thumb = Math.Min(h, Math.Max(20, (int)((long)h * h / Math.Max(1, contentHeight))));
                int y = range > 0 ? (int)((long)-listTop * (h - thumb) / range) : 0;
                return new Rectangle(ClientSize.Width - ScrollBarWidth, Math.Max(0, Math.Min(h - thumb, y)), ScrollBarWidth, thumb);
            }
        }

        bool OnBar(Point p) { return BarVisible && BarTrack.Contains(p); }

        // ---- hit testing ----

        /// <summary>The Dui controls under p (box coordinates), outermost first.</summary>
        List<DuiBaseControl> HitPath(Point p)
        {
            ArrangeItems();
            var path = new List<DuiBaseControl>();
            if (OnBar(p)) return path;
            for (int i = Items.Count - 1; i >= 0; i--)
                if (Items[i].Visible && Hit(Items[i], new Point(0, listTop), ClientRectangle, p, path)) break;
            return path;
        }

        static bool Hit(DuiBaseControl c, Point origin, Rectangle clip, Point p, List<DuiBaseControl> path)
        {
            var r = new Rectangle(origin.X + c.Location.X, origin.Y + c.Location.Y, c.Width, c.Height);
            if (!Rectangle.Intersect(r, clip).Contains(p)) return false;
            path.Add(c);
            var children = c.Controls.List;
            for (int i = children.Count - 1; i >= 0; i--)
                if (children[i].Visible && Hit(children[i], r.Location, Rectangle.Intersect(r, clip), p, path)) break;
            return true;
        }

        /// <summary>Raises MouseLeave on controls the pointer left (innermost first) and
        /// MouseEnter on those it entered (outermost first); applies the innermost Cursor.</summary>
        void UpdateHover(List<DuiBaseControl> now)
        {
            var old = hovered;
            hovered = now;
            for (int i = old.Count - 1; i >= 0; i--)
                if (!now.Contains(old[i])) old[i].RaiseMouseLeave();
            foreach (var c in now.ToArray())
                if (!old.Contains(c)) c.RaiseMouseEnter();
            Cursor cursor = Cursors.Default;
            for (int i = now.Count - 1; i >= 0; i--)
                if (now[i].Cursor != null) { cursor = now[i].Cursor; break; }
            if (Cursor != cursor) Cursor = cursor;
            if (old.Count != now.Count || !old.TrueForAll(now.Contains)) Invalidate();
        }

        // ---- mouse input ----

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (AutoFocus && CanFocus && !Focused) Focus();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                int track = ClientSize.Height - Thumb.Height;
                if (track > 0) ScrollTo(dragStartTop - (int)((long)(e.Y - dragStartY) * (contentHeight - ClientSize.Height) / track));
                return;
            }
            bool hot = OnBar(e.Location);
            if (hot != barHot) { barHot = hot; Invalidate(); }
            UpdateHover(HitPath(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            barHot = false;
            UpdateHover(new List<DuiBaseControl>());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (OnBar(e.Location))
            {
                if (Thumb.Contains(e.Location)) { dragging = true; dragStartY = e.Y; dragStartTop = listTop; }
                else ScrollTo(listTop + (e.Y < Thumb.Y ? ClientSize.Height : -ClientSize.Height));
                return;
            }
            UpdateHover(HitPath(e.Location));
            pressed = new List<DuiBaseControl>(hovered);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
            pressed = new List<DuiBaseControl>();
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            DispatchClick(e, 1);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DispatchClick(e, 2);
        }

        /// <summary>Sends the click to the innermost control under the point that handles it,
        /// else to its nearest ancestor that does; X/Y are made relative to that control.</summary>
        void DispatchClick(MouseEventArgs e, int clicks)
        {
            var path = HitPath(e.Location);
            for (int i = path.Count - 1; i >= 0; i--)
            {
                if (!path[i].HasClickHandler(clicks)) continue;
                int x = e.X, y = e.Y - listTop;
                for (int j = 0; j <= i; j++) { x -= path[j].Location.X; y -= path[j].Location.Y; }
                path[i].RaiseClick(new DuiMouseEventArgs(e.Button, clicks, x, y, e.Delta));
                return;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!EnabledMouseWheel) return;
            ArrangeItems();
            int notches = e.Delta / 120;
            if (notches == 0) notches = Math.Sign(e.Delta);
            ScrollTo(listTop + notches * RollSize);
            if (ClientRectangle.Contains(e.Location)) UpdateHover(HitPath(e.Location));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) animationTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
