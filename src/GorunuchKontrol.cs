/*
 * Draws a dark custom tab strip with a close glyph on the selected or hovered tab, and renders
 * checked toolbar buttons with a solid fill. Mouse moves hit-test the native control through
 * TCM_HITTEST and store the tab under the cursor in HotTabIndex, whose change triggers a repaint.
 * OnPaintBackground and OnPaint then use that index together with SelectedIndex to pick fills and
 * text colors, and to decide whether the close glyph is drawn. WndProc widens tab padding to leave
 * room for the glyph, can suppress the page-area adjustment, and on a left press inside the hot
 * tab's close rectangle calls RemoveTab before normal processing. GetCloseButtonRect serves both
 * drawing and click testing, so the drawn glyph and the clickable area always match.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class NorvarioTab : TabControl
    {
        const int WM_NULL = 0x00;
        const int WM_SETFONT = 0x30;
        const int WM_FONTCHANGE = 0x1D;
        const int WM_LBUTTONDOWN = 513;

        const int TCM_FIRST = 0x1300;
        const int TCM_HITTEST = TCM_FIRST + 13;
        const int TCM_SETPADDING = TCM_FIRST + 43;
        const int TCM_ADJUSTRECT = TCM_FIRST + 40;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// This overload passes the struct by reference so the native control can read the point;
        /// the return value is the hit tab index, or -1 when the point is over no tab.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wParam, ref TCHITTESTINFO lParam);

        /// <summary>
        /// The layout must match the native hit-test structure, which is a point made of two 32-bit
        /// coordinates followed by a flags value, because it is marshalled by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct TCHITTESTINFO
        {
            public TCHITTESTINFO(int x, int y)
            {
                pt = new Point(x, y);
                flags = TCHITTESTFLAGS.TCHT_NOWHERE;
            }

            public Point pt;
            public TCHITTESTFLAGS flags;
        }

        [Flags]
        enum TCHITTESTFLAGS
        {
            TCHT_NOWHERE = 0x0001,
            TCHT_ONITEMICON = 0x0002,
            TCHT_ONITEMLABEL = 0x0004,
            /// <summary>
            /// ONITEM is the union of the icon and label bits, so a test against it matches a hit
            /// on either part.
            /// </summary>
            TCHT_ONITEM = TCHT_ONITEMICON | TCHT_ONITEMLABEL
        }

        public NorvarioTab()
        {
            // UserPaint hands all drawing to OnPaintBackground and OnPaint, and double buffering
            // keeps the hover repaints from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        private int CloseButtonHeight => Tema.Scale(16);

        private int _hotTabIndex = -1;
        /// <summary>
        /// The setter invalidates only when the index actually changes, so moving within one tab
        /// does not repaint on every mouse move.
        /// </summary>
        private int HotTabIndex
        {
            get => _hotTabIndex;
            set
            {
                if (_hotTabIndex != value)
                {
                    _hotTabIndex = value;
                    Invalidate();
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            var hitTestInfo = new TCHITTESTINFO(e.X, e.Y);
            HotTabIndex = SendMessage(this.Handle, TCM_HITTEST, IntPtr.Zero, ref hitTestInfo);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            HotTabIndex = -1;
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Qara0 fills the whole client area first; unselected tabs that are not hovered get no
            // extra fill and show this color.
            using (var brush = new SolidBrush(Tema.Qara0))
            {
                pevent.Graphics.FillRectangle(brush, ClientRectangle);
            }

            for (int index = 0; index < TabCount; index++) DrawTabBackground(pevent.Graphics, index);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            for (int index = 0; index < TabCount; index++) DrawTabContent(e.Graphics, index);
        }

        /// <summary>
        /// When SerlewhiniYoshur is true, WndProc answers TCM_ADJUSTRECT itself. RemoveTab is
        /// invoked with the index of the tab whose close glyph was clicked.
        /// </summary>
        public bool SerlewhiniYoshur { get; set; } = false;
        public delgRemoveTab RemoveTab = null;
        protected override void WndProc(ref Message m)
        {
            // Outside the designer this message is answered with result 1 and never reaches
            // base.WndProc, so the native control's own rectangle adjustment does not run.
            if (m.Msg == TCM_ADJUSTRECT && SerlewhiniYoshur && !DesignMode)
            {
                m.Result = new IntPtr(1);
            }
            else
            {
                // The horizontal padding is enlarged before the message goes on. For example,
                // Padding.X 6, Padding.Y 3 and a close height of 16 give lo 28 and hi 3, so lParam
                // becomes (3 << 16) | 28 = 196636.
                if (m.Msg == TCM_SETPADDING) m.LParam = MAKELPARAM(Padding.X + CloseButtonHeight + 6, Padding.Y);

                if (m.Msg == WM_LBUTTONDOWN && !DesignMode && HotTabIndex >= 0 && HotTabIndex < TabCount)
                {
                    // The cursor is read again here because WM_LBUTTONDOWN's lParam is not decoded.
                    // HotTabIndex comes from the last mouse move.
                    Point mousePosition = PointToClient(Cursor.Position);

                    if (GetCloseButtonRect(HotTabIndex).Contains(mousePosition))
                    {
                        // base.WndProc still receives the press after the delegate runs.
                        RemoveTab?.Invoke(HotTabIndex);
                    }
                }
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Packs lo into the low 16 bits and hi into the high 16 bits. Only lo is masked, so hi
        /// must fit in 16 bits.
        /// </summary>
        private IntPtr MAKELPARAM(int lo, int hi)
        {
            return new IntPtr((hi << 16) | (lo & 0xFFFF));
        }

        private void DrawTabBackground(Graphics graphics, int id)
        {
            Rectangle bounds = GetTabRect(id);
            // The fill is inset by a scaled 2 on each side and 6 from the top, which leaves a gap
            // between neighbouring tabs and above them.
            RectangleF rect = new RectangleF(bounds.X + Tema.Scale(2), bounds.Y + Tema.Scale(6), bounds.Width - Tema.Scale(4), bounds.Height - Tema.Scale(6));

            if (id == SelectedIndex)
            {
                using (var brush = new SolidBrush(Tema.Qara2))
                {
                    graphics.FillRectangle(brush, rect);
                }

                using (var brush = new SolidBrush(Tema.Blue1))
                {
                    // The selected tab also gets a Blue1 strip along the top edge of its inset
                    // fill, with a scaled height of 2.
                    graphics.FillRectangle(brush, rect.X, rect.Y, rect.Width, Tema.Scale(2));
                }
            }
            else if (id == HotTabIndex)
            {
                using (var brush = new SolidBrush(Tema.Qara3))
                {
                    graphics.FillRectangle(brush, rect);
                }
            }
        }

        private void DrawTabContent(Graphics graphics, int id)
        {
            bool selected = (id == SelectedIndex);
            bool draw = selected || id == HotTabIndex;

            Rectangle tabRect = GetTabRect(id);
            Rectangle closeButtonRect = GetCloseButtonRect(id);
            // The text area starts 8 right of the tab edge and ends 2 left of the close glyph, so
            // long titles are ellipsized before they reach it.
            Rectangle textRect = new Rectangle(tabRect.X + 8, tabRect.Y + 5, closeButtonRect.Left - tabRect.X - 10, tabRect.Height - 5);
            Color textColor = draw ? Tema.Text : Tema.TextMuted;

            TextRenderer.DrawText(graphics, TabPages[id].Text, Font, textRect, textColor, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            // The close glyph is drawn only on the selected or hovered tab, while WndProc tests
            // for a close click only on the hovered tab.
            if (draw)
            {
                DrawCloseButton(graphics, closeButtonRect, selected);
            }
        }

        private void DrawCloseButton(Graphics graphics, Rectangle bounds, bool selected)
        {
            Belge.Siz(graphics, "\uE711", Tema.Scale(9), selected ? Tema.Text : Tema.TextMuted, bounds);
        }

        /// <summary>
        /// Top and bottom tabs put the glyph 8 from the right edge, centred vertically and shifted
        /// down by 2. For example, a tab at (0,0) of size 100x30 with a close height of 16 gives a
        /// rectangle at (76, 9). Left tabs centre it horizontally at the top, and right tabs centre
        /// it horizontally at the bottom.
        /// </summary>
        private Rectangle GetCloseButtonRect(int id)
        {
            Rectangle bounds = GetTabRect(id);
            Rectangle rect = new Rectangle(bounds.Left, bounds.Top, CloseButtonHeight, CloseButtonHeight);

            switch (Alignment)
            {
                case TabAlignment.Left: rect.Offset((bounds.Width - rect.Width) / 2, 0); break;
                case TabAlignment.Right: rect.Offset((bounds.Width - rect.Width) / 2, bounds.Height - rect.Height); break;
                default: rect.Offset(bounds.Width - rect.Width - 8, (bounds.Height - rect.Height) / 2 + 2); break;
            }

            return rect;
        }
    }

    /// <summary>
    /// Only buttons that toggle on click and are currently checked get a fixed blue fill over their
    /// whole bounds; every other button keeps the default professional background.
    /// </summary>
    internal class MyRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripButton button = e.Item as ToolStripButton;
            if (button != null && button.CheckOnClick && button.Checked)
            {
                Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
                Color checkedColor = Color.FromArgb(0, 147, 230);
                using (SolidBrush brush = new SolidBrush(checkedColor))
                    e.Graphics.FillRectangle(brush, bounds);
            }
            else
                base.OnRenderButtonBackground(e);
        }
    }
}
