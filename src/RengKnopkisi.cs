/*
 * A small swatch button that shows the current colour and, when clicked, opens the standard colour
 * dialog seeded with it; choosing OK stores the new colour and raises ColorChanged, while
 * cancelling changes nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>دىئالوگ تىپتىكى رەڭ تاللاش (قارا تېمىغا ماس)</summary>
    public class RengKnopkisi : SizilghanKontrol
    {
        private Color gReng = Color.White;
        /// <summary>
        /// Assigning Reng from code repaints but does not raise ColorChanged; only a dialog choice
        /// does.
        /// </summary>
        public Color Reng { get { return gReng; } set { gReng = value; Invalidate(); } }
        public event EventHandler ColorChanged;
        private bool gUstide;

        public RengKnopkisi()
        {
            Size = new Size(Tema.Scale(54), Tema.Scale(30));
            Cursor = Cursors.Hand;
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // FullOpen shows the custom colour section straight away.
            using (ColorDialog cd = new ColorDialog { Color = gReng, FullOpen = true, AnyColor = true })
            {
                if (cd.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    Reng = cd.Color;
                    if (ColorChanged != null) ColorChanged(this, EventArgs.Empty);
                }
            }
        }
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); gUstide = true; Invalidate(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); gUstide = false; Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Clearing to the parent's background lets the corners outside the rounded frame blend
            // in.
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF rb = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            Tema.Toldur(g, rb, Tema.Qara2, Tema.Scale(6));
            // The hover border is shown only while enabled.
            Tema.Chegrila(g, rb, (gUstide && Enabled) ? Tema.Blue1 : Tema.Chegra, Tema.Scale(6), 1);
            RectangleF rd = RectangleF.Inflate(rb, -Tema.Scale(4), -Tema.Scale(4));
            // When disabled the swatch alpha is replaced with 90, so the colour looks faded over
            // the frame.
            Tema.Toldur(g, rd, Enabled ? gReng : Color.FromArgb(90, gReng), Tema.Scale(4));
            Tema.Chegrila(g, rd, Color.FromArgb(40, 0, 0, 0), Tema.Scale(4), 1);
        }
    }
}
