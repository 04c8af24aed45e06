/*
 * A wrapping grid of selectable tiles, each showing an optional image scaled to fit, an optional
 * custom painter and an optional name underneath, with a tooltip per tile. The column count
 * follows the control's width, and the control sets its own height to fit all rows, either in
 * OlchemniTengshe or when resized. Hovering highlights a tile and shows its tooltip. A left click
 * selects it and raises Tallandi, while a right click raises OngChekildi with the tile and mouse
 * position and leaves the selection alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>چىزما تىپتىكى تاللاش تاختىسى — سۈرەتلەرنىڭ ئۆزىنى چىزىدۇ</summary>
    public class TallashTaxtisi : SizilghanKontrol
    {
        public class TileItem
        {
            public string Isim;
            public string Izahat;
            public Image Resim;
            /// <summary>
            /// Called after the image is drawn, with the tile's inner rectangle, so it paints on
            /// top of any Resim.
            /// </summary>
            public Action<Graphics, Rectangle> Painter;
        }
        public readonly List<TileItem> Turler = new List<TileItem>();
        public int KartW = 100, KartH = 100;
        public bool IsimKorset = true;
        public new bool RightToLeft;
        private readonly ToolTip gIzahat = new ToolTip();
        private int gTallanghan = -1, gUstide = -1, gIzahatTuri = -1;
        /// <summary>
        /// Setting the selection from code repaints but does not raise Tallandi; -1 means nothing
        /// selected.
        /// </summary>
        public int Tallanghan { get { return gTallanghan; } set { gTallanghan = value; Invalidate(); } }
        public event Action<int> Tallandi;
        public event Action<int, Point> OngChekildi;

        public TallashTaxtisi() { Cursor = Cursors.Hand; }
        private int Ara { get { return Tema.Scale(8); } }
        private int IsimH { get { return IsimKorset ? Tema.Scale(24) : 0; } }
        /// <summary>
        /// Counts how many KartW-wide tiles fit with Ara gaps between them: a width of 340 with
        /// KartW 100 and Ara 8 gives (340 + 8) / 108 = 3 columns.
        /// </summary>
        private int Ston { get { return Math.Max(1, (Width + Ara) / (KartW + Ara)); } }

        /// <summary>
        /// Changes to Turler do not trigger layout, so this has to be called after filling or
        /// editing the list.
        /// </summary>
        public void OlchemniTengshe()
        {
            int qetar = (Turler.Count + Ston - 1) / Ston;
            // No gap follows the last row; seven tiles in three columns give three rows of KartH
            // plus IsimH and two gaps.
            Height = Math.Max(1, qetar * (KartH + IsimH) + Math.Max(0, qetar - 1) * Ara);
            Invalidate();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int q = (Turler.Count + Ston - 1) / Ston;
            int h = Math.Max(1, q * (KartH + IsimH) + Math.Max(0, q - 1) * Ara);
            // Changing Height raises OnResize again, and the comparison stops that second pass
            // from looping.
            if (h != Height) Height = h;
        }
        private Rectangle Orun(int i)
        {
            int ston = Ston;
            int s = i % ston, q = i / ston;
            // Tiles stretch to share the width evenly, so with a width of 340 and three columns
            // each is 108 wide rather than KartW.
            int w = (Width - (ston - 1) * Ara) / ston;
            int x = s * (w + Ara);
            // Mirrors the column position so the first tile sits at the right edge.
            if (RightToLeft) x = Width - x - w;
            return new Rectangle(x, q * (KartH + IsimH + Ara), w, KartH);
        }
        private int Tap(Point p)
        {
            for (int i = 0; i < Turler.Count; i++)
            {
                Rectangle r = Orun(i);
                // The name strip under a tile counts as part of it for hover and clicks.
                r.Height += IsimH;
                if (r.Contains(p)) return i;
            }
            return -1;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int t = Tap(e.Location);
            if (t != gUstide) { gUstide = t; Invalidate(); }
            // The tooltip is reset only when the hovered tile changes, so it does not follow the
            // pointer within one tile.
            if (t != gIzahatTuri)
            {
                gIzahatTuri = t;
                string iz = t >= 0 ? Turler[t].Izahat : null;
                if (string.IsNullOrEmpty(iz)) gIzahat.Hide(this);
                else gIzahat.Show(iz, this, e.X + Tema.Scale(12), e.Y + Tema.Scale(18), 3000);
            }
        }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); gUstide = gIzahatTuri = -1; gIzahat.Hide(this); Invalidate(); }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int t = Tap(e.Location);
            // A right click is reported only when OngChekildi has a handler; otherwise it does
            // nothing.
            if (t >= 0 && e.Button == MouseButtons.Right && OngChekildi != null) OngChekildi(t, e.Location);
            else if (t >= 0 && e.Button == MouseButtons.Left) { Tallanghan = t; if (Tallandi != null) Tallandi(t); }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            float egrilik = Tema.Scale(8);
            for (int i = 0; i < Turler.Count; i++)
            {
                TileItem tur = Turler[i];
                Rectangle h = Orun(i);
                bool tallan = i == gTallanghan, ustide = i == gUstide;
                // The half-pixel offset and one-pixel shrink keep the one-pixel border on whole
                // pixels inside the tile.
                RectangleF qay = new RectangleF(h.X + 0.5f, h.Y + 0.5f, h.Width - 1, h.Height - 1);
                Tema.Toldur(g, qay, (ustide && !tallan) ? Tema.Qara3 : Tema.Qara2, egrilik);
                Rectangle sin = Rectangle.Inflate(h, -Tema.Scale(6), -Tema.Scale(6));
                if (tur.Resim != null)
                {
                    // Takes the smaller of the two ratios so the whole image fits the inset area
                    // with its aspect ratio kept, centered on the spare axis.
                    float k = Math.Min((float)sin.Width / tur.Resim.Width, (float)sin.Height / tur.Resim.Height);
                    int rw = (int)(tur.Resim.Width * k), rh = (int)(tur.Resim.Height * k);
                    g.DrawImage(tur.Resim, sin.X + (sin.Width - rw) / 2, sin.Y + (sin.Height - rh) / 2, rw, rh);
                }
                if (tur.Painter != null) tur.Painter(g, sin);
                // The selected tile gets a thicker highlight border, and its name uses the Text
                // colour instead of TextMuted.
                if (tallan) Tema.Chegrila(g, qay, Tema.Blue1, egrilik, Tema.Scale(2));
                else Tema.Chegrila(g, qay, Tema.Chegra, egrilik, 1);
                if (IsimKorset && !string.IsNullOrEmpty(tur.Isim))
                {
                    // The name strip is 4 pixels wider than the tile on each side, giving labels a
                    // little more room before they are cut with an ellipsis.
                    Rectangle im = new Rectangle(h.X - Tema.Scale(4), h.Bottom, h.Width + Tema.Scale(8), IsimH);
                    TextRenderer.DrawText(g, tur.Isim, Font, im, tallan ? Tema.Text : Tema.TextMuted,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
                        TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                }
            }
        }
    }
}
