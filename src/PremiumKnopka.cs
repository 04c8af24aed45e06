using System;
using System.Drawing;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>
    /// Özi sizilidighan kontrollarning tégi: qosh buférliq, pütünley OnPaint ta sizilidu.
    /// </summary>
    public class SizilghanKontrol : Control
    {
        public SizilghanKontrol()
        {
            // UserPaint with AllPaintingInWmPaint skips the separate background erase, and double
            // buffering then removes flicker. ResizeRedraw is needed because the content is
            // centred on the full Width.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }
    }

    /// <summary>Kok: urghu rengi bilen toldurulghan; Chegra: chégrisi sizilghan.</summary>
    public enum KnopkaUslubi { Kok, Chegra }

    /// <summary>
    /// Belge (ikon xéti) we tékistlik knopka. Tékist özgergende kenglikini tékistke mas qilidu.
    /// </summary>
    public class PremiumKnopka : SizilghanKontrol
    {
        private KnopkaUslubi gUslub;
        private string gBelgisi;
        private bool gOng, gTallandi, gUstide, gBasildi;

        public PremiumKnopka()
        {
            Cursor = Cursors.Hand;
        }

        public KnopkaUslubi Uslub { get { return gUslub; } set { gUslub = value; Invalidate(); } }
        /// <summary>Segoe MDL2 Assets belgisi; null bolsa peqet tékist.</summary>
        public string Belgisi { get { return gBelgisi; } set { gBelgisi = value; Invalidate(); } }
        /// <summary>Ongdin solgha: belge ong terepte turidu.</summary>
        public bool Ong { get { return gOng; } set { gOng = value; Invalidate(); } }
        /// <summary>Almashturghuch knopkining qozghitilghan körünüshi.</summary>
        public bool Tallandi { get { return gTallandi; } set { gTallandi = value; Invalidate(); } }

        private int BelgeChongluqi { get { return Tema.Scale(15); } }
        /// <summary>
        /// The gap exists only when both icon and text are present, so a lone icon or lone text
        /// stays centred.
        /// </summary>
        private int Ara { get { return string.IsNullOrEmpty(gBelgisi) || string.IsNullOrEmpty(Text) ? 0 : Tema.Scale(8); } }
        /// <summary>
        /// The same flags are used to measure and to draw, so the drawn text fits exactly the
        /// measured width.
        /// </summary>
        private const TextFormatFlags Belgiler = TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

        private int XetKenglik { get { return string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font, Size.Empty, Belgiler).Width; } }
        private int BelgeKenglik { get { return string.IsNullOrEmpty(gBelgisi) ? 0 : BelgeChongluqi; } }

        /// <summary>
        /// Kenglikni belge bilen tékistke mas qilidu; tékisti yoq knopka kwadrat bolidu.
        /// </summary>
        public void KenglikniTengshe()
        {
            // With no text the button becomes square, whatever the icon. Otherwise the width is
            // two margins plus the icon, the gap and the text. If Tema.Scale(n) returns n, an icon
            // of 15, a gap of 8 and text of 60 give 32 + 15 + 8 + 60 = 115.
            if (string.IsNullOrEmpty(Text)) Width = Height;
            else Width = Tema.Scale(16) * 2 + BelgeKenglik + Ara + XetKenglik;
        }

        /// <summary>
        /// Width is recomputed on every Text change, so a width set by hand is replaced at the next
        /// change.
        /// </summary>
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); KenglikniTengshe(); Invalidate(); }
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); gUstide = true; Invalidate(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); gUstide = false; Invalidate(); }
        /// <summary>
        /// Only the left button gives the pressed look, but any button's release clears it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (e.Button == MouseButtons.Left) { gBasildi = true; Invalidate(); } }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); gBasildi = false; Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space) { OnClick(EventArgs.Empty); e.Handled = true; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Painting the parent's colour first makes the corners outside the rounded shape blend
            // with the parent.
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            // The half-pixel offset puts 1px strokes on pixel centres. With Width 100, the shape
            // spans x = 0.5 to 99, inside the control.
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            float radius = Tema.Scale(6);

            Color xet;
            if (gUslub == KnopkaUslubi.Kok)
            {
                // Priority is disabled, then pressed, then hover, then normal.
                Color fon = !Enabled ? Tema.Qara3 : (gBasildi ? ControlPaint.Dark(Tema.Blue2, 0.1f) : (gUstide ? Tema.Blue2 : Tema.Blue1));
                Tema.Toldur(g, r, fon, radius);
                xet = Enabled ? Tema.UrghuXet : Tema.TextBright;
            }
            else
            {
                Tema.Toldur(g, r, Enabled && gBasildi ? Tema.Chegra : (Enabled && gUstide ? Tema.Qara3 : Tema.Qara2), radius);
                // The toggled look is a light accent wash with an accent border, as the menu
                // renderer draws checked items.
                if (gTallandi) Tema.Toldur(g, r, Color.FromArgb(Tema.Kechilik ? 48 : 34, Tema.Blue1), radius);
                Tema.Chegrila(g, r, gTallandi ? Tema.Blue1 : Tema.Chegra, radius);
                xet = !Enabled ? Tema.TextBright : (gTallandi ? Tema.Blue1 : Tema.Text);
            }
            // The focus ring is inset 1.5 px so it stays inside the border and both remain
            // visible.
            if (Focused) Tema.Chegrila(g, RectangleF.Inflate(r, -1.5f, -1.5f), Tema.Urghu, radius, 1.5f);

            // Icon and text are centred together; right to left puts the icon after the text.
            int belge = BelgeKenglik, ara = Ara, tekist = XetKenglik;
            // With Width 115 and 15 + 8 + 60 of content, x = 16. Content wider than the control
            // gives a negative x and is clipped on both sides.
            int x = (Width - belge - ara - tekist) / 2;
            int belgeX = gOng ? x + tekist + ara : x;
            int xetX = gOng ? x : x + belge + ara;
            if (belge > 0) Belge.Siz(g, gBelgisi, belge, xet, new Rectangle(belgeX, 0, belge, Height));
            // The text box is exactly the measured width, so HorizontalCenter does not shift it
            // away from the icon.
            if (tekist > 0)
                TextRenderer.DrawText(g, Text, Font, new Rectangle(xetX, 0, tekist, Height), xet,
                    Belgiler | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | QabiqYardem.Yonilish(gOng));
        }
    }
}
