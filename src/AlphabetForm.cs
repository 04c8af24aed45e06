/*
 * Three owner-drawn WinForms controls: a dialog that shows the 32-letter alphabet as a grid of
 * cards, an on/off switch, and a theme picker over Tema.Uslublar. Each one computes its item
 * rectangles in a single helper (KartOrni, Orun) that both hit testing and painting call, so what
 * is drawn and what reacts to the mouse stay in step. Hover is kept as an index field where -1
 * means nothing is under the pointer. A mouse move only triggers a repaint when that index
 * actually changes. Selection changes reach callers through events: CheckedChanged, with Ozgerdi
 * as an alias, on the switch, and Tallandi on the picker.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>
    /// Uyghur Latin yéziqi élipbesi: her bir herp Latin, Uyghurche we Kirilche shekli bilen kartochka bolup körsitilidu.
    /// </summary>
    public class AlphabetForm : HelpDialog
    {
        /// <summary>
        /// Number of cards per row in the alphabet grid.
        /// </summary>
        private const int Qator = 8;
        /// <summary>
        /// Index into Herpler of the card under the pointer, or -1 when there is none.
        /// </summary>
        private int gUstide = -1;

        public AlphabetForm(Func<string, string> t, bool ong) : base(t, ong)
        {
            // Ceiling division that rounds a partial last row up to a whole row: (32 + 8 - 1) / 8
            // = 4 rows, while 33 letters would give 5.
            int qur = (Herpler.Length + Qator - 1) / Qator;
            // Width is two paddings plus eight cards plus the seven gaps between them. Height is
            // the header height plus every row and the gaps between rows, plus one bottom padding.
            ClientSize = new Size(ContentPadding * 2 + Qator * KartW + (Qator - 1) * KartAra, BashEgizliki + qur * KartH + (qur - 1) * KartAra + ContentPadding);
            // Sets the translated texts once the size is fixed; the same method runs again
            // whenever the language changes.
            TilniYengila(ong);
        }

        /// <summary>
        /// Every visible string goes through Translator before the base class gets its turn, so the
        /// texts follow the current language.
        /// </summary>
        public override void TilniYengila(bool ong)
        {
            Text = Translator("Uyghur Latin Yéziqi Élipbesi");
            Title = Translator("Uyghur Latin yéziqi élipbesi");
            Izahat = Translator("32 herp: Latinche, Uyghurche we Silawiyanche yézilishi");
            base.TilniYengila(ong);
        }

        private int KartW { get { return Tema.Scale(96); } }
        private int KartH { get { return Tema.Scale(108); } }
        private int KartAra { get { return Tema.Scale(8); } }

        /// <summary>
        /// Maps a letter index to a grid cell, for example i = 9 gives column 1, row 1. The
        /// rectangle then passes through MirrorRect, so hit testing and painting share the same
        /// mirrored position.
        /// </summary>
        private Rectangle KartOrni(int i)
        {
            int x = i % Qator, y = i / Qator;
            Rectangle r = new Rectangle(ContentPadding + x * (KartW + KartAra), BashEgizliki + y * (KartH + KartAra), KartW, KartH);
            return MirrorRect(r);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int yangi = -1;
            // Checks every card and keeps the last match. Cards are separated by gaps, so at most
            // one card can contain the point.
            for (int i = 0; i < Herpler.Length; i++) if (KartOrni(i).Contains(e.Location)) yangi = i;
            // Repaints only the card the pointer left and the card it entered, not the whole
            // dialog.
            if (yangi != gUstide)
            {
                if (gUstide >= 0) Invalidate(KartOrni(gUstide));
                if (yangi >= 0) Invalidate(KartOrni(yangi));
                gUstide = yangi;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the highlight once the pointer leaves the form.
            if (gUstide >= 0) Invalidate(KartOrni(gUstide));
            gUstide = -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Clears the background before the header and cards are drawn on top of it.
            g.Clear(Tema.Qara1);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            BashniSiz(g, 0);

            using (Font latin = new Font("Segoe UI Semibold", Tema.Scale(20), FontStyle.Regular, GraphicsUnit.Pixel))
            using (Font uyghurche = new Font(Tema.UiFont, Tema.Scale(24), FontStyle.Regular, GraphicsUnit.Pixel))
            using (Font krill = new Font("Segoe UI", Tema.Scale(13), FontStyle.Regular, GraphicsUnit.Pixel))
            {
                for (int i = 0; i < Herpler.Length; i++)
                {
                    Rectangle kart = KartOrni(i);
                    // The half-pixel offset and the one-pixel-smaller size keep the border stroke
                    // inside the card's own rectangle.
                    RectangleF rf = new RectangleF(kart.X + 0.5f, kart.Y + 0.5f, kart.Width - 1, kart.Height - 1);
                    // A hovered card gets the lighter Qara3 fill; every other card gets Qara2.
                    Tema.Toldur(g, rf, i == gUstide ? Tema.Qara3 : Tema.Qara2, Tema.Scale(10));
                    Tema.Chegrila(g, rf, Tema.Chegra, Tema.Scale(10));

                    TextFormatFlags f = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                    // Stacks three bands inside the 108-unit card: Latin at 8–42, the Uyghur form
                    // at 40–76 with RightToLeft set, and Cyrillic at 78–100.
                    TextRenderer.DrawText(g, Herpler[i][0], latin, new Rectangle(kart.X, kart.Y + Tema.Scale(8), kart.Width, Tema.Scale(34)), Tema.Text, f);
                    TextRenderer.DrawText(g, Herpler[i][1], uyghurche, new Rectangle(kart.X, kart.Y + Tema.Scale(40), kart.Width, Tema.Scale(36)), Tema.Blue1,
                        f | TextFormatFlags.RightToLeft);
                    TextRenderer.DrawText(g, Herpler[i][2], krill, new Rectangle(kart.X, kart.Y + Tema.Scale(78), kart.Width, Tema.Scale(22)), Tema.TextMuted, f);
                }
            }
        }

        // Latinche, Uyghurche, Kirilche
        private static readonly string[][] Herpler = new string[][]
        {
            new string[] {"A a", "ئا", "А а"},
            new string[] {"B b", "ب", "Б б"},
            new string[] {"Ch ch", "چ", "Ч ч"},
            new string[] {"D d", "د", "Д д"},
            new string[] {"E e", "ئە", "Ә ә"},
            new string[] {"É é", "ئې", "Е е"},
            new string[] {"F f", "ف", "Ф ф"},
            new string[] {"G g", "گ", "Г г"},
            new string[] {"Gh gh", "غ", "Ғ ғ"},
            new string[] {"H h", "ھ", "Һ һ"},
            new string[] {"I i", "ئى", "И и"},
            new string[] {"J j", "ج", "Җ җ"},
            new string[] {"K k", "ك", "К к"},
            new string[] {"L l", "ل", "Л л"},
            new string[] {"M m", "م", "М м"},
            new string[] {"N n", "ن", "Н н"},
            new string[] {"Ng ng", "ڭ", "Ң ң"},
            new string[] {"O o", "ئو", "О о"},
            new string[] {"Ö ö", "ئۆ", "Ө ө"},
            new string[] {"P p", "پ", "П п"},
            new string[] {"Q q", "ق", "Қ қ"},
            new string[] {"R r", "ر", "Р р"},
            new string[] {"S s", "س", "С с"},
            new string[] {"Sh sh", "ش", "Ш ш"},
            new string[] {"T t", "ت", "Т т"},
            new string[] {"U u", "ئۇ", "У у"},
            new string[] {"Ü ü", "ئۈ", "Ү ү"},
            new string[] {"W w", "ۋ", "В в"},
            new string[] {"X x", "خ", "Х х"},
            new string[] {"Y y", "ي", "Й й"},
            new string[] {"Z z", "ز", "З з"},
            new string[] {"Zh zh", "ژ", "Ж ж"},
        };
    }

    /// <summary>
    /// On/off switch drawn as a rounded track with a sliding knob. Toggled by mouse click or the Space key.
    /// </summary>
    public class AlmashturghuchKnopka : SizilghanKontrol
    {
        /// <summary>
        /// Backing field for Tallandi; OnPaint reads it directly.
        /// </summary>
        private bool gTallandi;

        public event EventHandler CheckedChanged;
        /// <summary>
        /// Alias event that adds to and removes from the same CheckedChanged handler list.
        /// </summary>
        public event EventHandler Ozgerdi { add { CheckedChanged += value; } remove { CheckedChanged -= value; } }

        public AlmashturghuchKnopka()
        {
            Size = new Size(Tema.Scale(46), Tema.Scale(26));
            Cursor = Cursors.Hand;
            TabStop = true;
        }

        /// <summary>
        /// Returns early when the value is unchanged, so CheckedChanged fires only on a real
        /// change. The repaint is requested before handlers run.
        /// </summary>
        public bool Tallandi
        {
            get { return gTallandi; }
            set
            {
                if (gTallandi == value) return;
                gTallandi = value;
                Invalidate();
                if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Goes through the property instead of the field so the event is raised on click.
            Tallandi = !Tallandi;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Space toggles the switch and marks the key handled so it goes no further.
            if (e.KeyCode == Keys.Space) { Tallandi = !Tallandi; e.Handled = true; }
        }

        /// <summary>
        /// Focus changes only alter the focus ring, so a plain repaint is enough.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Fills with the parent's background so the corners outside the rounded track blend
            // in.
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Insets the track slightly; a radius of half the height turns both ends into
            // semicircles.
            RectangleF yer = new RectangleF(1, 1, Width - 2.5f, Height - 2.5f);
            float raduyus = yer.Height / 2;
            if (gTallandi)
            {
                Tema.Toldur(g, yer, Tema.Blue1, raduyus);
            }
            else
            {
                Tema.Toldur(g, yer, Tema.Qara3, raduyus);
                Tema.Chegrila(g, yer, Tema.Chegra, raduyus);
            }
            // The focus ring is drawn 1.5 px inside the track edge.
            if (Focused)
                Tema.Chegrila(g, RectangleF.Inflate(yer, -1.5f, -1.5f), Tema.Text, raduyus, 1.5f);

            bool rtl = RightToLeft == RightToLeft.Yes;
            // XOR picks the knob side. Off in left-to-right sits left, on in left-to-right sits
            // right, on in right-to-left sits left, and off in right-to-left sits right.
            bool ong = gTallandi ^ rtl;
            // The knob is a circle a few scaled units smaller than the track height, with the same
            // margin on its top and its outer side.
            float knopka = yer.Height - Tema.Scale(6);
            float x = ong ? yer.Right - knopka - Tema.Scale(3) : yer.X + Tema.Scale(3);
            Color reng = gTallandi ? Tema.UrghuXet : Tema.TextMuted;
            using (var fir = new SolidBrush(reng))
                g.FillEllipse(fir, x, yer.Y + Tema.Scale(3), knopka, knopka);
        }
    }

    /// <summary>
    /// Theme picker over Tema.Uslublar: either a row of small round swatches or a row of preview cards.
    /// In card mode the Left/Right keys move the selection.
    /// </summary>
    public class RengTallighuch : SizilghanKontrol
    {
        /// <summary>
        /// Tooltip for theme names; only swatch mode shows it.
        /// </summary>
        private readonly ToolTip gIzahat = new ToolTip();
        /// <summary>
        /// Key of the chosen theme, compared against TemaUslubi.Achquch. The property setter keeps
        /// it non-null.
        /// </summary>
        private string gTallanghan = "";
        /// <summary>
        /// Index of the hovered item, or -1.
        /// </summary>
        private int gUstide = -1;
        private bool gKartliq;
        private bool gOng;

        /// <summary>
        /// Defaults to the identity function, so theme names show untranslated until a translator
        /// is assigned. T is an alias for it.
        /// </summary>
        public Func<string, string> Translator = s => s;
        public Func<string, string> T { get { return Translator; } set { Translator = value; } }

        public RengTallighuch()
        {
            Cursor = Cursors.Hand;
            TabStop = false;
            // Sizes the control for swatch mode, which is the default.
            OlchemniTengshe();
        }

        /// <summary>Preview cards instead of swatches; cards also take part in tab navigation.</summary>
        public bool Kartliq { get { return gKartliq; } set { gKartliq = value; TabStop = value; OlchemniTengshe(); } }

        /// <summary>Lays the items out from right to left.</summary>
        public bool RightToLeftLayout { get { return gOng; } set { gOng = value; Invalidate(); } }
        /// <summary>
        /// Alias of RightToLeftLayout.
        /// </summary>
        public bool Ong { get { return RightToLeftLayout; } set { RightToLeftLayout = value; } }
        /// <summary>
        /// Setting the key from code only repaints and does not raise Tallandi; only user selection
        /// through Talla raises it.
        /// </summary>
        public string Tallanghan { get { return gTallanghan; } set { gTallanghan = value ?? ""; Invalidate(); } }

        /// <summary>Raised with the key of the chosen theme.</summary>
        public event Action<string> Tallandi;

        /// <summary>
        /// Item count comes straight from the theme list, so layout follows however many themes
        /// exist.
        /// </summary>
        private int San { get { return Tema.Uslublar.Length; } }
        private int KartW { get { return Tema.Scale(64); } }
        private int KartH { get { return Tema.Scale(44); } }
        private int Chekit { get { return Tema.Scale(20); } }
        /// <summary>
        /// Gap and outer margin differ by mode, so Orun, Tap and OlchemniTengshe all depend on
        /// gKartliq.
        /// </summary>
        private int Ara { get { return gKartliq ? Tema.Scale(8) : Tema.Scale(10); } }
        private int Chet { get { return gKartliq ? Tema.Scale(3) : Tema.Scale(12); } }

        /// <summary>
        /// Width is both margins plus all items plus the gaps between them. With 4 swatches that is
        /// Chet*2 + 4*Chekit + 3*Ara; the height is fixed per mode.
        /// </summary>
        private void OlchemniTengshe()
        {
            if (gKartliq) Size = new Size(Chet * 2 + San * KartW + (San - 1) * Ara, Tema.Scale(76));
            else Size = new Size(Chet * 2 + San * Chekit + (San - 1) * Ara, Tema.Scale(38));
        }

        /// <summary>
        /// Items are laid out from the left. With gOng set, x is mirrored, so item 0 lands at Width
        /// - Chet - en, the rightmost slot. Cards sit at the top margin; swatches are centred
        /// vertically.
        /// </summary>
        private Rectangle Orun(int i)
        {
            int en = gKartliq ? KartW : Chekit;
            int x = Chet + i * (en + Ara);
            if (gOng) x = Width - x - en;
            return gKartliq
                ? new Rectangle(x, Chet, en, KartH)
                : new Rectangle(x, (Height - en) / 2, en, en);
        }

        /// <summary>
        /// The hit area is larger than the drawn item. Cards extend down to the bottom to cover
        /// their name label, and swatches cover the full height. Both grow by half a gap on each
        /// side, so clicks in the gaps still land on a neighbour. Returns the first match, or -1.
        /// </summary>
        private int Tap(Point p)
        {
            for (int i = 0; i < San; i++)
            {
                Rectangle r = Orun(i);
                if (gKartliq) r.Height = Height - r.Y;
                r.Inflate(Ara / 2, gKartliq ? 0 : Height);
                if (r.Contains(p)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Linear search for the selected key; returns -1 when the key matches no theme.
        /// </summary>
        private int TallanghanNomur
        {
            get
            {
                for (int i = 0; i < San; i++) if (Tema.Uslublar[i].Achquch == gTallanghan) return i;
                return -1;
            }
        }

        /// <summary>
        /// Out-of-range indices, including Tap's -1 for empty space, are ignored. A valid index
        /// raises Tallandi even when that theme is already selected.
        /// </summary>
        private void Talla(int i)
        {
            if (i < 0 || i >= San) return;
            gTallanghan = Tema.Uslublar[i].Achquch;
            Invalidate();
            if (Tallandi != null) Tallandi(gTallanghan);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int tapqan = Tap(e.Location);
            if (tapqan != gUstide)
            {
                gUstide = tapqan;
                if (!gKartliq)
                {
                    // Shows the tooltip just below the swatch for 2500 ms; any swatch change hides
                    // or moves it.
                    if (tapqan >= 0) gIzahat.Show(Translator(Tema.Uslublar[tapqan].Isim), this, Orun(tapqan).X - Tema.Scale(8), Height + Tema.Scale(6), 2500);
                    else gIzahat.Hide(this);
                }
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            gUstide = -1;
            gIzahat.Hide(this);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus in card mode so the arrow keys work straight after a click.
            if (gKartliq) Focus();
            if (e.Button == MouseButtons.Left) Talla(Tap(e.Location));
        }

        /// <summary>
        /// Without this the form would use Left/Right for focus navigation; returning true delivers
        /// them to OnKeyDown instead.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left: case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right) return;
            // Right moves toward higher indices unless gOng mirrors the layout. Then item 0 is
            // rightmost, and Right XOR true gives -1 so the selection still moves visually right.
            int siljish = (e.KeyCode == Keys.Right) ^ gOng ? 1 : -1;
            // With nothing selected, either arrow selects the first theme.
            int yeni = TallanghanNomur < 0 ? 0 : TallanghanNomur + siljish;
            // Clamps the index to the valid range. For example, with 5 themes, Right on index 4
            // gives 5, clamped back to 4, and Tallandi fires again.
            Talla(Math.Max(0, Math.Min(San - 1, yeni)));
            e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Paints the parent's colour first so rounded shapes have matching corners.
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (gKartliq) KartlarniSiz(g);
            else ChekitlerniSiz(g);
        }

        // ——— kichik chekitler ———
        private void ChekitlerniSiz(Graphics g)
        {
            // Outlines the whole control with a rounded frame.
            RectangleF rama = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            using (GraphicsPath yol = Tema.YumilaqTikTotbulung(rama, Tema.Scale(10)))
            using (Pen qelem = new Pen(Tema.Chegra))
                g.DrawPath(qelem, yol);

            for (int i = 0; i < San; i++)
            {
                TemaUslubi u = Tema.Uslublar[i];
                RectangleF chember = Orun(i);
                // Each swatch is a disk in the theme's Qara1 colour, with a Blue1-to-Blue2
                // gradient half-disk starting at -45° and sweeping 180°, and a border on top.
                using (SolidBrush fon = new SolidBrush(Tema.Reng(u.Qara1)))
                    g.FillEllipse(fon, chember);
                using (LinearGradientBrush kok = new LinearGradientBrush(chember, Tema.Reng(u.Blue1), Tema.Reng(u.Blue2), LinearGradientMode.ForwardDiagonal))
                    g.FillPie(kok, chember.X, chember.Y, chember.Width, chember.Height, -45, 180);
                using (Pen qelem = new Pen(Tema.Chegra))
                    g.DrawEllipse(qelem, chember);

                bool talla = u.Achquch == gTallanghan;
                // Selected or hovered swatches get an outer ring 3.5 units wider. The selected
                // colour depends on Tema.Kechilik, and hover uses TextMuted.
                if (talla || i == gUstide)
                {
                    float art = Tema.Scale(3.5f);
                    using (Pen qelem = new Pen(talla ? (Tema.Kechilik ? Tema.Urghu : Tema.Blue2) : Tema.TextMuted, Tema.Scale(1.6f)))
                        g.DrawEllipse(qelem, chember.X - art, chember.Y - art, chember.Width + art * 2, chember.Height + art * 2);
                }
            }
        }

        // ——— kartochkilar ———
        private void KartlarniSiz(Graphics g)
        {
            // Label font uses the control's own font family at a scaled pixel size.
            using (Font isimXeti = new Font(Font.FontFamily, Tema.Scale(12.5f), FontStyle.Regular, GraphicsUnit.Pixel))
            for (int i = 0; i < San; i++)
            {
                TemaUslubi u = Tema.Uslublar[i];
                Rectangle kart = Orun(i);
                bool talla = u.Achquch == gTallanghan;
                RectangleF ram = new RectangleF(kart.X + 0.5f, kart.Y + 0.5f, kart.Width - 1, kart.Height - 1);
                float burchek = Tema.Scale(9);

                using (GraphicsPath yol = Tema.YumilaqTikTotbulung(ram, burchek))
                {
                    // kartochka fonı
                    using (SolidBrush fon = new SolidBrush(Tema.Reng(u.Qara0)))
                        g.FillPath(fon, yol);
                    // yan tereptiki bölek
                    Region eslisi = g.Clip;
                    // Graphics.Clip returns a copy, so the saved region is restored afterwards and
                    // then disposed. The clip rounds the side strip to the card's corners.
                    g.SetClip(yol, CombineMode.Intersect);
                    int chekit = Tema.Scale(14);
                    using (SolidBrush yanFir = new SolidBrush(Tema.Reng(u.Qara1)))
                        g.FillRectangle(yanFir, gOng ? kart.Right - chekit : kart.X, kart.Y, chekit, kart.Height);
                    // mawzu sizighi we tékist qurliri
                    g.Clip = eslisi;
                    eslisi.Dispose();
                    // In left-to-right mode the text starts past the side strip. In right-to-left
                    // the strip sits on the right, so the text starts near the left edge. The
                    // width subtracts the strip and 8-unit margins on both sides.
                    int matnX = (gOng ? kart.X + Tema.Scale(8) : kart.X + chekit + Tema.Scale(8));
                    int matnEni = kart.Width - chekit - Tema.Scale(16);
                    // A miniature theme preview: a title bar at 62% of the text width, then two
                    // text lines at 100% and 70%.
                    Tema.Toldur(g, new RectangleF(matnX, kart.Y + Tema.Scale(9), matnEni * 0.62f, Tema.Scale(7)), Tema.Reng(u.Blue1), Tema.Scale(3.5f));
                    using (SolidBrush qurFir = new SolidBrush(Tema.Reng(u.TextMuted)))
                    {
                        g.FillRectangle(qurFir, matnX, kart.Y + Tema.Scale(22), matnEni, Tema.Scale(2));
                        g.FillRectangle(qurFir, matnX, kart.Y + Tema.Scale(29), matnEni * 0.7f, Tema.Scale(2));
                    }
                    // kichik altun chekit
                    using (SolidBrush altun = new SolidBrush(Tema.Reng(u.Altun2)))
                        g.FillEllipse(altun, matnX + matnEni - Tema.Scale(7), kart.Y + Tema.Scale(9), Tema.Scale(7), Tema.Scale(7));

                    bool ustiga = i == gUstide;
                    // The border shows state: a thicker Blue1 border when selected, TextMuted when
                    // hovered, and Chegra otherwise.
                    using (Pen qelem = new Pen(talla ? Tema.Blue1 : (ustiga ? Tema.TextMuted : Tema.Chegra), talla ? Tema.Scale(2) : 1))
                        g.DrawPath(qelem, yol);
                }

                // The focus ring goes only around the selected card, inflated 2.5 units with a
                // matching corner radius.
                if (talla && Focused)
                {
                    RectangleF fokusRam = RectangleF.Inflate(ram, Tema.Scale(2.5f), Tema.Scale(2.5f));
                    using (GraphicsPath yol = Tema.YumilaqTikTotbulung(fokusRam, burchek + Tema.Scale(2.5f)))
                    using (Pen qelem = new Pen(Tema.Urghu, 1.2f))
                        g.DrawPath(qelem, yol);
                }

                // The name label sits below the card and reaches the control's bottom. It is one
                // gap wider than the card so longer names have room.
                Rectangle yaziq = new Rectangle(kart.X - Ara / 2, kart.Bottom + Tema.Scale(5), kart.Width + Ara, Height - kart.Bottom - Tema.Scale(5));
                // Alignment flags for the layout direction come from QabiqYardem.Yonilish(gOng).
                TextRenderer.DrawText(g, Translator(u.Isim), isimXeti, yaziq, talla ? Tema.Text : Tema.TextMuted, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | QabiqYardem.Yonilish(gOng));
            }
        }
    }
}
