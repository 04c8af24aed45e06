/*
 * Draws a spell-check side panel and a base for help dialogs, both painted by hand. YardemchiPanel
 * paints a header with a title, an error-count chip and a word-count line, and below it either an
 * owner-drawn list of misspelled words or an empty-state message. Korset feeds it statistics;
 * OnPaint and the list's DrawItem handler then both read the shared gStat and the right-to-left
 * flag gOng. Clicking a list row raises SozTallandi with that row's XataSoz, and a left click on
 * the small glyph square at the top raises Completed. HelpDialog supplies Escape-to-close,
 * centering over an owner form clamped to the screen's working area, right-to-left mirroring and a
 * title/description header for subclasses to paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class YardemchiPanel : SizilghanKontrol
    {
        public event Action<XataSoz> SozTallandi;
        public event Action Completed;

        /// <summary>
        /// Defaults to the identity function, so every label is drawn untranslated until a caller
        /// assigns a translator.
        /// </summary>
        public Func<string, string> Translate = s => s;
        /// <summary>
        /// Starts as a fresh ImlaStatistika so OnPaint has something to read before Korset is first
        /// called.
        /// </summary>
        ImlaStatistika gStat = new ImlaStatistika();
        readonly ListBox gTizim;
        bool gOng;
        /// <summary>
        /// Index of the list row under the mouse, or -1 for none; TizimSiz fills that row with a
        /// hover background.
        /// </summary>
        int gUstide = -1;
        /// <summary>
        /// Whether the mouse is over YapquOrni; tracked so the cursor and repaint change only on
        /// entering or leaving it.
        /// </summary>
        bool gYapUstide;

        public YardemchiPanel()
        {
            BackColor = Tema.Qara1;
            Width = Tema.Scale(290);
            gTizim = new ListBox
            {
                BorderStyle = BorderStyle.None, BackColor = Tema.Qara1, ForeColor = Tema.Text,
                DrawMode = DrawMode.OwnerDrawFixed, IntegralHeight = false,
                ItemHeight = Tema.Scale(58), Cursor = Cursors.Hand
            };
            gTizim.DrawItem += TizimSiz;
            // Invalidates only when the hovered index changes, not on every mouse move;
            // IndexFromPoint gives -1 away from any item.
            gTizim.MouseMove += (s, e) => { int i = gTizim.IndexFromPoint(e.Location); if (i != gUstide) { gUstide = i; gTizim.Invalidate(); } };
            gTizim.MouseLeave += (s, e) => { gUstide = -1; gTizim.Invalidate(); };
            // The bounds check ignores clicks in the empty space below the last item.
            gTizim.MouseClick += (s, e) => { int i = gTizim.IndexFromPoint(e.Location); if (i >= 0 && i < gTizim.Items.Count) SozTallandi?.Invoke((XataSoz)gTizim.Items[i]); };
            // Applied once the handle exists; RenglerniYengila reapplies it after a theme change.
            gTizim.HandleCreated += (s, e) => QabiqYardem.QoyuqSiyrilma(gTizim);
            Controls.Add(gTizim);
        }

        public bool IsRightToLeft { get => gOng; set { gOng = value; Invalidate(); gTizim.Invalidate(); } }

        int Pad => Tema.Scale(16);
        /// <summary>
        /// Header height: the list starts just below it and OnPaint draws the separator line at
        /// this y.
        /// </summary>
        int BashEgizliki => Tema.Scale(76);

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting Width in the constructor raises OnResize before gTizim is assigned, so this
            // guard is needed.
            if (gTizim == null) return;
            int yan = Tema.Scale(8);
            // If Tema.Scale returns its argument, a 290×600 panel places the list at (8, 82) with
            // size 273×512; Math.Max keeps the height at 0 when the panel is shorter than the
            // header.
            gTizim.SetBounds(yan, BashEgizliki + Tema.Scale(6), Width - yan * 2 - 1, Math.Max(0, Height - BashEgizliki - Tema.Scale(12)));
        }

        public void RenglerniYengila()
        {
            BackColor = Tema.Qara1;
            gTizim.BackColor = Tema.Qara1; gTizim.ForeColor = Tema.Text;
            // Only when the handle exists; otherwise the HandleCreated handler applies it later.
            if (gTizim.IsHandleCreated) QabiqYardem.QoyuqSiyrilma(gTizim);
            Invalidate(true);
        }

        /// <summary>
        /// Replaces the statistics and rebuilds the list inside BeginUpdate/EndUpdate, so it
        /// redraws once rather than once per item.
        /// </summary>
        public void Korset(ImlaStatistika st)
        {
            gStat = st;
            gTizim.BeginUpdate();
            gTizim.Items.Clear();
            foreach (XataSoz x in st.Xatalar) gTizim.Items.Add(x);
            gTizim.EndUpdate();
            // Hiding the list when checking is off or nothing was found lets OnPaint's empty-state
            // drawing show underneath.
            gTizim.Visible = st.Aktip && st.Xatalar.Count > 0;
            Invalidate();
        }

        /// <summary>
        /// Mirrors horizontally within the panel width in right-to-left mode: with Width 290, a
        /// rectangle at X 16 and width 100 (Right 116) moves to X 174.
        /// </summary>
        Rectangle Eks(Rectangle rc) => gOng ? new Rectangle(Width - rc.Right, rc.Y, rc.Width, rc.Height) : rc;
        TextFormatFlags Bash => gOng ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : 0;

        /// <summary>
        /// Square used both for hit-testing and for painting the glyph. With Scale as identity and
        /// Width 290 it spans X 252 to 280 at Y 12, or X 10 to 38 when mirrored.
        /// </summary>
        Rectangle YapquOrni
        {
            get
            {
                int hajim = Tema.Scale(28);
                return Eks(new Rectangle(Width - Pad + Tema.Scale(6) - hajim, Tema.Scale(12), hajim, hajim));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool ud = YapquOrni.Contains(e.Location);
            // Invalidates only the glyph square, not the whole panel.
            if (ud != gYapUstide) { gYapUstide = ud; Cursor = ud ? Cursors.Hand : Cursors.Default; Invalidate(YapquOrni); }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (gYapUstide) { gYapUstide = false; Invalidate(YapquOrni); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && YapquOrni.Contains(e.Location)) Completed?.Invoke();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Border line on the inner edge: x 0 in left-to-right mode, Width - 1 in right-to-left
            // mode.
            g.Clear(BackColor);
            using (Pen bosugh = new Pen(Tema.Chegra))
            { int cheti = gOng ? Width - 1 : 0; g.DrawLine(bosugh, cheti, 0, cheti, Height); }

            int yan = Pad, ish = Width - yan * 2;
            FontFamily sim = Font.FontFamily;
            Rectangle orun = YapquOrni;
            if (gYapUstide) Tema.Toldur(g, orun, Tema.Qara3, Tema.Scale(6));
            Belge.Siz(g, "\uE711", Tema.Scale(10), gYapUstide ? Tema.Text : Tema.TextMuted, orun);
            // Title width shortened by the glyph width so the title text cannot run under the
            // glyph.
            int mawzuEn = ish - orun.Width;

            // 1 — mawzu + xata sani
            using (Font tf = new Font(sim, Tema.Scale(15), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                string tex = Translate("Imla");
                Size ts = TextRenderer.MeasureText(g, tex, tf);
                TextRenderer.DrawText(g, tex, tf, Eks(new Rectangle(yan, Tema.Scale(12), mawzuEn, Tema.Scale(28))), Tema.Text, Bash | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                // The chip appears only while checking is active and at least one error exists.
                if (gStat.Aktip && gStat.Xata > 0)
                {
                    string san = gStat.Xata.ToString("N0");
                    using (Font cf = new Font("Segoe UI", Tema.Scale(11.5f), FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        // The chip is at least 24 scaled pixels wide, otherwise the number's width
                        // plus 10 of padding.
                        int sw = Math.Max(Tema.Scale(24), TextRenderer.MeasureText(san, cf).Width + Tema.Scale(10));
                        // Placed just after the measured title width, then mirrored with
                        // everything else.
                        Rectangle cip = Eks(new Rectangle(yan + ts.Width + Tema.Scale(8), Tema.Scale(16), sw, Tema.Scale(20)));
                        // Fill alpha is 51 or 28 depending on Tema.Kechilik.
                        Tema.Toldur(g, cip, Color.FromArgb(Tema.Kechilik ? 51 : 28, Tema.Xata), Tema.Scale(10));
                        TextRenderer.DrawText(g, san, cf, cip, Tema.XataXet, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                    }
                }
            }

            // 2 — matin
            string mt = gStat.Aktip
                ? string.Format(Translate("{0} söz tekshürüldi"), gStat.Soz.ToString("N0"))
                : Translate("Imla tekshürüsh taqaq");
            using (Font mf = new Font(sim, Tema.Scale(12.5f), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, mt, mf, Eks(new Rectangle(yan, Tema.Scale(42), ish, Tema.Scale(22))), Tema.TextMuted, Bash | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);

            // 3 — ayrighuch sizigh
            using (Pen bosugh = new Pen(Tema.Chegra)) g.DrawLine(bosugh, yan, BashEgizliki, Width - yan, BashEgizliki);

            // Same condition under which Korset shows the list; the list then covers the area
            // below the header, so no empty state is drawn.
            if (gStat.Aktip && gStat.Xatalar.Count > 0) return;

            // 4 — bosh ekran
            int bh = BashEgizliki + Tema.Scale(36);
            Belge.Siz(g, gStat.Aktip ? "\uE930" : "\uE73E", Tema.Scale(26), gStat.Aktip ? Tema.Blue1 : Tema.TextMuted,
                new Rectangle(yan, bh, ish, Tema.Scale(36)));
            string sr = gStat.Aktip ? Translate("Xata tépilmidi") : Translate("Imla tekshürüsh taqaq");
            string qoshumche = gStat.Aktip ? Translate("Barliq sözler imla lughitide bar.") : Translate("«Imla» menyusidin tekshüridighan yéziqni tallang.");
            using (Font f1 = new Font(sim, Tema.Scale(14), FontStyle.Bold, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, sr, f1, new Rectangle(yan, bh + Tema.Scale(44), ish, Tema.Scale(24)), Tema.Text, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | QabiqYardem.Yonilish(gOng));
            using (Font f2 = new Font(sim, Tema.Scale(12.5f), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, qoshumche, f2, new Rectangle(yan, bh + Tema.Scale(72), ish, Tema.Scale(48)), Tema.TextMuted, TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak | QabiqYardem.Yonilish(gOng));
        }

        /// <summary>
        /// Draws a zigzag underline: points every dolghun pixels from x1 to x2, alternating le
        /// above and below y. From x1 10 to x2 22 with dolghun 3, points fall at 10, 13, 16, 19 and
        /// 22. A span shorter than dolghun yields one point and draws nothing. The caller's
        /// SmoothingMode is restored because the Graphics is shared.
        /// </summary>
        static void DolqunSiz(Graphics g, float x1, float x2, float y)
        {
            float dolghun = Tema.Scale(3), le = Math.Max(1.2f, Tema.Scale(1.5f));
            List<PointF> p = new List<PointF>();
            bool ust = true;
            for (float x = x1; x <= x2; x += dolghun)
            { p.Add(new PointF(x, ust ? y - le : y + le)); ust = !ust; }
            if (p.Count < 2) return;
            var had = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen kem = new Pen(Tema.Xata, Math.Max(1f, Tema.Scale(1.1f))))
                g.DrawLines(kem, p.ToArray());
            g.SmoothingMode = had;
        }

        void TizimSiz(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // The background is cleared before the index check, so even calls with an invalid
            // index erase the slot.
            using (SolidBrush arqa = new SolidBrush(Tema.Qara1)) g.FillRectangle(arqa, e.Bounds);
            if (e.Index < 0 || e.Index >= gTizim.Items.Count) return;
            XataSoz x = (XataSoz)gTizim.Items[e.Index];
            // Inset 2 pixels at the top and bottom so neighbouring hover fills do not touch.
            Rectangle satir = new Rectangle(e.Bounds.X, e.Bounds.Y + Tema.Scale(2), e.Bounds.Width, e.Bounds.Height - Tema.Scale(4));
            if (e.Index == gUstide) Tema.Toldur(g, satir, Tema.Qara3, Tema.Scale(6));

            int ichki = Tema.Scale(10);
            FontFamily sim = Font.FontFamily;
            TextFormatFlags bas = (gOng ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : 0) | TextFormatFlags.NoPadding
                | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;

            using (Font f1 = new Font(sim, Tema.Scale(15), FontStyle.Regular, GraphicsUnit.Pixel))
            using (Font f2 = new Font(sim, Tema.Scale(13), FontStyle.Regular, GraphicsUnit.Pixel))
            using (Font sf = new Font("Segoe UI", Tema.Scale(11.5f), FontStyle.Regular, GraphicsUnit.Pixel))
            {
                int sanEn = 0;
                // The "×n" count is drawn only for words seen more than once, at the trailing edge
                // (the left in right-to-left mode); sanEn then reserves its width plus an 8-pixel
                // gap.
                if (x.Sani > 1)
                {
                    string st = "×" + x.Sani;
                    sanEn = TextRenderer.MeasureText(st, sf).Width;
                    Rectangle sr = new Rectangle(gOng ? satir.X + ichki : satir.Right - ichki - sanEn, satir.Y + Tema.Scale(8), sanEn, Tema.Scale(22));
                    TextRenderer.DrawText(g, st, sf, sr, Tema.TextMuted, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                    sanEn += Tema.Scale(8);
                }
                int wm = satir.Width - ichki * 2 - sanEn;
                Rectangle rm = new Rectangle(gOng ? satir.Right - ichki - wm : satir.X + ichki, satir.Y + Tema.Scale(6), wm, Tema.Scale(24));
                TextRenderer.DrawText(g, x.Soz, f1, rm, Tema.XataXet, bas | TextFormatFlags.VerticalCenter);
                // Underline width is the measured word width capped at wm, so the wave never
                // extends past a truncated word; in right-to-left mode it starts at rm.Right - tw.
                int tw = Math.Min(wm, TextRenderer.MeasureText(g, x.Soz, f1, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width);
                float tx = gOng ? rm.Right - tw : rm.X;
                DolqunSiz(g, tx, tx + tw, rm.Bottom + Tema.Scale(1));

                Rectangle rt = new Rectangle(rm.X, satir.Y + Tema.Scale(32), wm, Tema.Scale(20));
                // A null or empty suggestion shows the "no suggestion" text; otherwise an arrow
                // pointing in reading direction precedes the suggestion.
                if (string.IsNullOrEmpty(x.Toghrisi))
                    TextRenderer.DrawText(g, Translate("Tewsiye yoq"), f2, rt, Tema.TextBright, bas | TextFormatFlags.VerticalCenter);
                else
                    TextRenderer.DrawText(g, (gOng ? "← " : "→ ") + x.Toghrisi, f2, rt, Tema.Blue1, bas | TextFormatFlags.VerticalCenter);
            }
        }
    }

    public class HelpDialog : PremiumDialog
    {
        protected readonly Func<string, string> Translator;
        protected bool IsRightToLeft;
        protected string Title = "", Izahat = "";

        /// <summary>
        /// User-painted and double-buffered so subclasses can paint the whole client area without
        /// flicker.
        /// </summary>
        public HelpDialog(Func<string, string> t, bool ong)
        {
            Translator = t; IsRightToLeft = ong;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Tema.Qara1; KeyPreview = true;
        }
        protected int ContentPadding => Tema.Scale(24);
        protected int BashEgizliki => Tema.Scale(78);
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the dialog and returns true so the key is not processed further.
            if (keyData == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Centers over the owner form, then clamps into the working area of the screen holding the
        /// owner. An owner at Left 0 and Width 400 with a 600-wide dialog gives x = -100, clamped
        /// to the working area's left edge. It reads Width and Height, so the dialog must be sized
        /// first.
        /// </summary>
        public void OtturigaQoy(Form igisi)
        {
            StartPosition = FormStartPosition.Manual;
            Rectangle wa = Screen.FromControl(igisi).WorkingArea;
            int x = igisi.Left + (igisi.Width - Width) / 2;
            int y = igisi.Top + (igisi.Height - Height) / 2;
            Location = new Point(Math.Max(wa.Left, Math.Min(x, wa.Right - Width)),
                Math.Max(wa.Top, Math.Min(y, wa.Bottom - Height)));
        }
        /// <summary>
        /// Virtual so subclasses can re-lay out their own content when the direction changes.
        /// </summary>
        public virtual void TilniYengila(bool ong)
        {
            IsRightToLeft = ong;
            PerformLayout();
            Invalidate(true);
        }
        protected TextFormatFlags Bash => IsRightToLeft ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : 0;
        /// <summary>
        /// Mirrors against ClientSize.Width, so the window border is excluded.
        /// </summary>
        protected Rectangle MirrorRect(Rectangle rc) => IsRightToLeft ? new Rectangle(ClientSize.Width - rc.Right, rc.Y, rc.Width, rc.Height) : rc;
        /// <summary>
        /// ongBosh reserves extra width at the end of the header line; both the title and the
        /// Izahat line are narrowed by it.
        /// </summary>
        protected void BashniSiz(Graphics g, int ongBosh)
        {
            int ish = ClientSize.Width - ContentPadding * 2 - ongBosh;
            using (Font tf = new Font(Tema.UiFont, Tema.Scale(17), FontStyle.Bold, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, Title, tf, MirrorRect(new Rectangle(ContentPadding, Tema.Scale(18), ish, Tema.Scale(28))), Tema.Text, Bash | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            using (Font f = new Font(Tema.UiFont, Tema.Scale(13), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, Izahat, f, MirrorRect(new Rectangle(ContentPadding, Tema.Scale(48), ish, Tema.Scale(22))), Tema.TextMuted, Bash | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }
    }
}
