/*
 * Shows one bitmap centered in a card area with a three-layer soft shadow and a caption under it.
 * When there is more than one page, previous and next round buttons sit around a "page / count"
 * label, followed by an optional warning line. The button rectangles are computed during painting
 * and then reused by the mouse handlers for hover and click tests. A click asks for a neighbouring
 * page through BetTallandi; CurrentBet and the picture change only when assigned.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class KartKorunushi : SizilghanKontrol
    {
        /// <summary>
        /// Owned by the control: a replaced bitmap, and the last one on dispose, are disposed here.
        /// </summary>
        private Bitmap gResim;
        private Rectangle gAldinqi, gKeyinki;
        /// <summary>
        /// -1 while over the previous button, 1 over the next button, 0 elsewhere.
        /// </summary>
        private int gUstide;
        public string Izahat = "", Agahlandurush = "";
        public int BetSani = 1, CurrentBet;
        public Bitmap Resim
        {
            get { return gResim; }
            set
            {
                // Assigning the same bitmap again must not dispose it, or the field would point at
                // a disposed image.
                if (gResim != null && !ReferenceEquals(gResim, value)) gResim.Dispose();
                gResim = value;
                Invalidate();
            }
        }
        public Rectangle KartRayoni
        {
            get
            {
                // Leaves 36 scaled pixels on each side, 30 above and 76 below, never under 10 by
                // 10; a 400-pixel-wide control at 100 percent gives a width of 328.
                return new Rectangle(Tema.Scale(36), Tema.Scale(30),
                    Math.Max(10, Width - Tema.Scale(72)), Math.Max(10, Height - Tema.Scale(30) - Tema.Scale(76)));
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && gResim != null) gResim.Dispose();
            base.Dispose(disposing);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Tema.Qara0);
            Rectangle ray = KartRayoni;
            if (gResim != null)
            {
                // The bitmap is drawn unscaled, so a picture larger than the card area starts left
                // of and above it.
                int x = ray.X + (ray.Width - gResim.Width) / 2;
                int y = ray.Y + (ray.Height - gResim.Height) / 2;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                for (int i = 3; i >= 1; i--)
                {
                    // Layer i grows by 3 pixels per side per step and every layer shifts down 6,
                    // so the outermost (i = 3) reaches 9 pixels past each side.
                    RectangleF qat = new RectangleF(x - i * 3, y - i * 3 + 6, gResim.Width + i * 6, gResim.Height + i * 6);
                    // With Tema.Kechilik set the shadow alpha is 40, otherwise 18.
                    Tema.Toldur(g, qat, Color.FromArgb(Tema.Kechilik ? 40 : 18, 0, 0, 0), Tema.Scale(6) + i * 3);
                }
                g.DrawImageUnscaled(gResim, x, y);
                int izahatY = y + gResim.Height + Tema.Scale(14);
                TextRenderer.DrawText(g, Izahat, Font, new Rectangle(0, izahatY, Width, Tema.Scale(22)), Tema.TextMuted,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                if (BetSani > 1)
                {
                    int k = Tema.Scale(30);
                    int oqY = izahatY + Tema.Scale(26);
                    int ottura = Width / 2;
                    // Both buttons sit 60 scaled pixels either side of the center, leaving room
                    // for the counter between them.
                    gAldinqi = new Rectangle(ottura - Tema.Scale(60) - k, oqY, k, k);
                    gKeyinki = new Rectangle(ottura + Tema.Scale(60), oqY, k, k);
                    foreach (var o in new[] { new { R = gAldinqi, Bar = CurrentBet > 0, U = gUstide == -1, B = "\uE76B" },
                                              new { R = gKeyinki, Bar = CurrentBet < BetSani - 1, U = gUstide == 1, B = "\uE76C" } })
                    {
                        // The hover fill appears only when that direction is available; an
                        // unavailable button keeps the plain fill and a different glyph colour.
                        Tema.Toldur(g, o.R, (o.U && o.Bar) ? Tema.Blue1 : Tema.Qara2, k / 2f);
                        Tema.Chegrila(g, o.R, Tema.Chegra, k / 2f, 1);
                        Belge.Siz(g, o.B, Tema.Scale(12), o.Bar ? (o.U ? Tema.UrghuXet : Tema.Text) : Tema.TextBright, o.R);
                    }
                    using (Font qelin = new Font(Font, FontStyle.Bold))
                        TextRenderer.DrawText(g, (CurrentBet + 1) + " / " + BetSani, qelin,
                            new Rectangle(ottura - Tema.Scale(56), oqY, Tema.Scale(112), k), Tema.Text,
                            TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                    // Pushes the warning below the navigation row.
                    izahatY += Tema.Scale(32);
                }
                // The warning, like the caption, is drawn only while a bitmap is set.
                if (!string.IsNullOrEmpty(Agahlandurush))
                    TextRenderer.DrawText(g, Agahlandurush, Font, new Rectangle(Tema.Scale(20), izahatY + Tema.Scale(24), Width - Tema.Scale(40), Tema.Scale(22)), Tema.XataXet,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            }
        }
        public event Action<int> BetTallandi;
        /// <summary>
        /// Hit tests use the rectangles from the last paint, so they stay empty until a page row
        /// has been drawn.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); int u = BetSani > 1 && gAldinqi.Contains(e.Location) ? -1 : BetSani > 1 && gKeyinki.Contains(e.Location) ? 1 : 0; Cursor = u != 0 ? Cursors.Hand : Cursors.Default; if (u != gUstide) { gUstide = u; Invalidate(); } }
        /// <summary>
        /// Only requests the new index; CurrentBet is not changed here, and nothing is raised at
        /// either end of the range.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e) { base.OnMouseClick(e); if (BetSani <= 1 || BetTallandi == null) return; if (gAldinqi.Contains(e.Location) && CurrentBet > 0) BetTallandi(CurrentBet - 1); else if (gKeyinki.Contains(e.Location) && CurrentBet < BetSani - 1) BetTallandi(CurrentBet + 1); }
    }
}
