/*
 * Provides three owner-drawn WinForms controls and one text-view background renderer for a
 * find/replace bar. PremiumTizim is a ComboBox that opens its own borderless ListBox inside a
 * ToolStripDropDown instead of the native list, and copies the pick back into the ComboBox.
 * YumilaqTextBox wraps a borderless TextBox inside a rounded frame. IzdeshBaldiqi lays out two
 * YumilaqTextBox fields and PremiumKnopka buttons, mirroring them for right-to-left, and only
 * raises events. The owner does the searching, then reports back through Netije and can hand a
 * Regex to IzdeshBoyaq, which shades each match in the visible lines.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>Baskuchluq tizim — ToolStripDropDown ichide chekküsiz ListBox.</summary>
    public class PremiumTizim : ComboBox
    {
        public PremiumTizim()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            FlatStyle = FlatStyle.Flat;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer, true);
            ItemHeight = Tema.Scale(30);
            BackColor = Tema.Qara0;
            ForeColor = Tema.Text;
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// True while the pointer is over the control; OnPaint uses it to pick the lighter fill.
        /// </summary>
        private bool gUstide;
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); gUstide = true; Invalidate(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); gUstide = false; Invalidate(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); Invalidate(); }

        /// <summary>
        /// When set, each popup row also shows a sample string drawn in a font whose family name is
        /// the row's text.
        /// </summary>
        public bool XetKorset { get; set; }

        private ToolStripDropDown gQalqip;
        private ToolStripControlHost gQalqipIchi;
        private ListBox gTizimlik;
        /// <summary>
        /// Time the popup last closed; WndProc compares clicks against it.
        /// </summary>
        private DateTime gYepildi = DateTime.MinValue;

        private bool Echiq => gQalqip != null && gQalqip.Visible;

        protected override void WndProc(ref Message m)
        {
            // Clicks are handled here and not passed to base.WndProc, so the native dropdown list
            // does not open from the mouse. A click that has just closed the popup arrives within
            // 250 ms of the Closed handler stamping gYepildi, so it does not reopen the popup at
            // once.
            if (m.Msg == 0x201 /*WM_LBUTTONDOWN*/ || m.Msg == 0x203 /*WM_LBUTTONDBLCLK*/)
            {
                Focus();
                if ((DateTime.Now - gYepildi).TotalMilliseconds > 250)
                    TizimlikniAch();
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Same shortcuts the native ComboBox uses to drop its list; suppressing the key stops
            // the base from acting on it too.
            if (e.KeyCode == Keys.F4 || e.KeyCode == Keys.Space || (e.Alt && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)))
            {
                e.Handled = e.SuppressKeyPress = true;
                TizimlikniAch();
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Builds the popup once, then refreshes it on every open from the ComboBox's current
        /// items, font, direction and selection. Does nothing with no items or while already open.
        /// </summary>
        private void TizimlikniAch()
        {
            if (Items.Count == 0 || Echiq) return;
            if (gQalqip == null)
            {
                gTizimlik = new ListBox
                {
                    BorderStyle = BorderStyle.None,
                    DrawMode = DrawMode.OwnerDrawFixed,
                    IntegralHeight = false,
                };
                gTizimlik.DrawItem += TizimlikSiz;
                // Hover moves the list selection, so the highlighted row follows the mouse before
                // a click commits it.
                gTizimlik.MouseMove += (s, e) =>
                {
                    int i = gTizimlik.IndexFromPoint(e.Location);
                    if (i >= 0 && i != gTizimlik.SelectedIndex) gTizimlik.SelectedIndex = i;
                };
                gTizimlik.MouseClick += (s, e) => Talla();
                gTizimlik.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab) { e.Handled = true; Talla(); }
                    else if (e.KeyCode == Keys.Escape) { e.Handled = true; gQalqip.Close(); }
                };
                // QabiqYardem.QoyuqSiyrilma needs the list's window handle, so it runs when the
                // handle is created.
                gTizimlik.HandleCreated += (s, e) => QabiqYardem.QoyuqSiyrilma(gTizimlik);
                gQalqipIchi = new ToolStripControlHost(gTizimlik) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
                gQalqip = new ToolStripDropDown
                {
                    Padding = new Padding(Tema.Scale(4)),
                    DropShadowEnabled = false,
                };
                gQalqip.Items.Add(gQalqipIchi);
                // Stamping the close time is what lets WndProc ignore the click that caused the
                // close.
                gQalqip.Closed += (s, e) => { gYepildi = DateTime.Now; Invalidate(); };
            }
            gTizimlik.BackColor = Tema.Panel;
            gTizimlik.ForeColor = Tema.Text;
            gTizimlik.Font = Font;
            gTizimlik.RightToLeft = RightToLeft;
            gTizimlik.ItemHeight = ItemHeight;
            gTizimlik.BeginUpdate();
            gTizimlik.Items.Clear();
            // The list holds display strings from GetItemText, not the items themselves;
            // TizimlikSiz casts them back to string.
            foreach (object item in Items) gTizimlik.Items.Add(GetItemText(item));
            gTizimlik.EndUpdate();
            gTizimlik.SelectedIndex = SelectedIndex;

            Rectangle r = Screen.FromControl(this).WorkingArea;
            Point asas = PointToScreen(new Point(0, Height + Tema.Scale(4)));
            // Free height below the control, less Tema.Scale(12) and Tema.Scale(8) of margin; can
            // be negative near the screen bottom.
            int bosh = r.Bottom - asas.Y - Tema.Scale(12) - Tema.Scale(8);
            int toluq = Math.Min(Items.Count, 10) * ItemHeight;
            // Height is at least three rows and at most ten, otherwise whatever fits below. With
            // ItemHeight 30, 25 items and bosh 150: toluq = 300, min(300, 90) = 90, min(300, 150)
            // = 150, so boy = 150. With bosh -20 it stays 90.
            int boy = Math.Max(Math.Min(toluq, ItemHeight * 3), Math.Min(toluq, bosh));
            // The list is narrower than the control by the dropdown's Tema.Scale(4) padding on
            // each side.
            gQalqipIchi.Size = new Size(Width - Tema.Scale(8), boy);
            gTizimlik.Size = gQalqipIchi.Size;
            // Leaves up to three rows above the selected item.
            if (SelectedIndex >= 0) gTizimlik.TopIndex = Math.Max(0, SelectedIndex - 3); // tallan item timsal ichide körünidighan qiliwal
            gQalqip.Show(asas, ToolStripDropDownDirection.BelowRight);
            // The rounded region is set after Show because only then are the dropdown's final
            // Width and Height known. The old region is disposed after the new one is assigned.
            using (var yol = Tema.YumilaqTikTotbulung(new RectangleF(0, 0, gQalqip.Width, gQalqip.Height), Tema.Scale(8)))
            {
                var konaRayon = gQalqip.Region;
                gQalqip.Region = new Region(yol);
                if (konaRayon != null) konaRayon.Dispose();
            }
            gTizimlik.Focus();
            Invalidate();
        }
        /// <summary>
        /// Commits the hovered row. Setting SelectedIndex raises OnSelectedIndexChanged, which
        /// repaints the closed box. Focus then returns to the ComboBox.
        /// </summary>
        private void Talla()
        {
            if (gTizimlik.SelectedIndex >= 0) SelectedIndex = gTizimlik.SelectedIndex;
            gQalqip.Close();
            Focus();
        }

        /// <summary>
        /// Draws a popup row: panel background, a rounded highlight for the hovered row, then text.
        /// The row matching the ComboBox's committed SelectedIndex is drawn in Tema.Blue1, so it
        /// stays marked while another row is hovered.
        /// </summary>
        private void TizimlikSiz(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush f = new SolidBrush(Tema.Panel))
                g.FillRectangle(f, e.Bounds);
            if (e.Index < 0 || e.Index >= gTizimlik.Items.Count) return;
            if ((e.State & DrawItemState.Selected) != 0)
                Tema.Toldur(g, new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 1, e.Bounds.Width - 4, e.Bounds.Height - 2), Tema.Qara3, Tema.Scale(4));

            string matin = (string)gTizimlik.Items[e.Index];
            bool tallandi = e.Index == SelectedIndex;
            var yöne = Ong ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : TextFormatFlags.Default;
            Rectangle s = new Rectangle(e.Bounds.X + Tema.Scale(10), e.Bounds.Y, e.Bounds.Width - Tema.Scale(20), e.Bounds.Height);
            TextRenderer.DrawText(g, matin, Font, s, tallandi ? Tema.Blue1 : Tema.Text,
                yöne | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);

            if (!XetKorset) return;
            // The preview takes two fifths of the text area, at the end opposite the text
            // alignment: a 200 px area gives an 80 px box.
            int kenglik = s.Width * 2 / 5;
            Rectangle nusxa = Ong ? new Rectangle(s.X, s.Y, kenglik, s.Height) : new Rectangle(s.Right - kenglik, s.Y, kenglik, s.Height);
            try
            {
                // Any exception while building or drawing the preview font is swallowed, so that
                // row simply has no preview.
                using (Font nusxaFont = new Font(matin, Font.Size))
                {
                    g.SetClip(nusxa);
                    TextRenderer.DrawText(g, "ئابت Abc", nusxaFont, nusxa, Tema.TextMuted,
                        (Ong ? TextFormatFlags.Left : TextFormatFlags.Right) | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
                    g.ResetClip();
                }
            }
            catch (Exception) { }
        }

        private bool Ong => RightToLeft == RightToLeft.Yes;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Clearing with the parent's colour makes the corners outside the rounded rectangle
            // blend into the parent.
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            float radius = Tema.Scale(8);
            Tema.Toldur(g, r, gUstide ? Tema.Qara3 : Tema.Qara2, radius);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Keeps the focus border while the popup is open, even though focus has moved to the
            // popup list.
            bool fokus = Focused || Echiq;
            using (GraphicsPath yol = Tema.YumilaqTikTotbulung(r, radius))
            using (Pen qelem = new Pen(fokus ? Tema.Blue1 : Tema.Chegra, fokus ? 1.6f : 1f))
                g.DrawPath(qelem, yol);

            int knopkaKenglik = Tema.Scale(34);
            // The arrow button sits on the left in right-to-left layout and on the right
            // otherwise; the text rectangle takes the remaining width.
            Rectangle btn = Ong ? new Rectangle(0, 0, knopkaKenglik, Height) : new Rectangle(Width - knopkaKenglik, 0, knopkaKenglik, Height);
            Belge.Siz(g, "\uE70D", Tema.Scale(12), Tema.TextMuted, btn);
            string matin = SelectedIndex >= 0 ? GetItemText(SelectedItem) : "";
            Rectangle teks = Ong ? new Rectangle(knopkaKenglik, 0, Width - knopkaKenglik - Tema.Scale(12), Height)
                                 : new Rectangle(Tema.Scale(12), 0, Width - knopkaKenglik - Tema.Scale(12), Height);
            TextRenderer.DrawText(g, matin, Font, teks, Tema.Text,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                | (Ong ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : TextFormatFlags.Left));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && gQalqip != null) { gQalqip.Dispose(); gQalqip = null; }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws rows when the ComboBox itself asks for owner drawing. It mirrors TizimlikSiz but
        /// has no preview and no committed-row colour.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            bool tallandi = (e.State & DrawItemState.Selected) != 0;
            Graphics g = e.Graphics;
            using (SolidBrush fon = new SolidBrush(Tema.Panel))
                g.FillRectangle(fon, e.Bounds);
            if (tallandi)
            {
                Rectangle r = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 1, e.Bounds.Width - 4, e.Bounds.Height - 2);
                Tema.Toldur(g, r, Tema.Qara3, Tema.Scale(4));
            }
            Rectangle s = new Rectangle(e.Bounds.X + Tema.Scale(10), e.Bounds.Y, e.Bounds.Width - Tema.Scale(20), e.Bounds.Height);
            TextRenderer.DrawText(g, GetItemText(Items[e.Index]), Font, s, Tema.Text,
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                | (Ong ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : TextFormatFlags.Left));
        }
    }

    /// <summary>Yumilaq textbox</summary>
    public class YumilaqTextBox : SizilghanKontrol
    {
        /// <summary>
        /// Inner TextBox, exposed so owners can hook its events directly, as IzdeshBaldiqi does.
        /// </summary>
        public readonly TextBox Qutisi;

        public YumilaqTextBox()
        {
            // Height is set before Qutisi exists, which is why OrunlashTur checks for null.
            Height = Tema.Scale(34);
            Qutisi = new TextBox
            {
                BorderStyle = BorderStyle.None,
            };
            // The frame colour depends on the inner box's focus, so focus changes repaint the
            // wrapper.
            Qutisi.GotFocus += (s, e) => Invalidate();
            Qutisi.LostFocus += (s, e) => Invalidate();
            Controls.Add(Qutisi);
            Cursor = Cursors.IBeam;
            RenglerniYengila();
        }

        private bool gXata;
        /// <summary>
        /// Error state: the frame is drawn in Tema.Xata regardless of focus.
        /// </summary>
        public bool Xata { get => gXata; set { gXata = value; Invalidate(); } }

        /// <summary>
        /// Text is forwarded to the inner box, so the wrapper's own Text is never stored.
        /// </summary>
        public override string Text { get => Qutisi.Text; set => Qutisi.Text = value; }

        public void RenglerniYengila()
        {
            Qutisi.BackColor = Tema.Qara2;
            Qutisi.ForeColor = Tema.Text;
            Invalidate();
        }

        protected override void OnRightToLeftChanged(EventArgs e) { base.OnRightToLeftChanged(e); Qutisi.RightToLeft = RightToLeft; }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Qutisi.Font = Font; OrunlashTur(); }
        protected override void OnResize(EventArgs e) { base.OnResize(e); OrunlashTur(); }
        /// <summary>
        /// A click on the frame padding moves focus into the text box.
        /// </summary>
        protected override void OnClick(EventArgs e) { base.OnClick(e); Qutisi.Focus(); }

        private void OrunlashTur()
        {
            if (Qutisi == null) return;
            int padding = Tema.Scale(10);
            // Vertically centres the inner box with Tema.Scale(10) padding on both sides, keeping
            // at least 10 px of width.
            Qutisi.SetBounds(padding, (Height - Qutisi.PreferredHeight) / 2, Math.Max(10, Width - padding * 2), Qutisi.PreferredHeight);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            float radius = Tema.Scale(6);
            Tema.Toldur(g, r, Tema.Qara2, radius);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            bool fokus = Qutisi.Focused;
            // Error colour wins over focus colour; either one uses the thicker 1.6 px pen.
            Color ramka = gXata ? Tema.Xata : (fokus ? Tema.Blue1 : Tema.Chegra);
            using (GraphicsPath yol = Tema.YumilaqTikTotbulung(r, radius))
            using (Pen qelem = new Pen(ramka, fokus || gXata ? 1.6f : 1f))
                g.DrawPath(qelem, yol);
        }
    }

    /// <summary>Izdesh we almashturush baldiqi</summary>
    public class IzdeshBaldiqi : SizilghanKontrol
    {
        public readonly YumilaqTextBox IzdeshQutisi;
        public readonly YumilaqTextBox AlmashturushQutisi;
        private readonly PremiumKnopka gKengeyt, gAldinqi, gKeyingi, gChongKichik, gPutunSoz, gQelip, gYap, gAlmashtur, gHemmini;
        /// <summary>
        /// gOng mirrors the layout for right-to-left; gAlmashturushKorunsun shows the second,
        /// replace row.
        /// </summary>
        private bool gNetijeXata, gAlmashturushKorunsun, gOng;
        private Rectangle gNetijeOrni;
        private readonly System.Windows.Forms.ToolTip gIzahat = new System.Windows.Forms.ToolTip();
        private string gNetije = "";

        public event Action IzdeshOzgerdi;
        /// <summary>
        /// The argument is true to search backward: Shift+Enter, Shift+F3 or the previous button.
        /// </summary>
        public event Action<bool> Keyingisi; // arqigha
        public event Action Almashtur;
        public event Action HemminiAlmashtur;
        public event Action CloseRequested;

        public IzdeshBaldiqi()
        {
            BackColor = Tema.Qara1;
            IzdeshQutisi = new YumilaqTextBox();
            AlmashturushQutisi = new YumilaqTextBox();

            gKengeyt = Knopka("\uE76C", null); gKengeyt.Click += (s, e) => AlmashturushKorunsun = !AlmashturushKorunsun;
            gAldinqi = Knopka("\uE70E", null); gAldinqi.Click += (s, e) => KeyingisiniChaqir(true);
            gKeyingi = Knopka("\uE70D", null); gKeyingi.Click += (s, e) => KeyingisiniChaqir(false);
            gChongKichik = Knopka(null, "Aa");
            gPutunSoz = Knopka(null, "ab|");
            gQelip = Knopka(null, ".*");
            gYap = Knopka("\uE711", null); gYap.Click += (s, e) => YepildiniChaqir();
            gAlmashtur = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Height = Tema.Scale(32) }; gAlmashtur.Click += (s, e) => Almashtur?.Invoke();
            gHemmini = new PremiumKnopka { Uslub = KnopkaUslubi.Kok, Height = Tema.Scale(32) }; gHemmini.Click += (s, e) => HemminiAlmashtur?.Invoke();

            Controls.AddRange(new Control[] { IzdeshQutisi, AlmashturushQutisi, gKengeyt, gAldinqi, gKeyingi,
                gChongKichik, gPutunSoz, gQelip, gYap, gAlmashtur, gHemmini });

            // The three option buttons act as toggles, and any change re-raises IzdeshOzgerdi so
            // the owner can search again.
            foreach (var c in new[] { gChongKichik, gPutunSoz, gQelip })
            {
                c.Click += (s, e) => { c.Tallandi = !c.Tallandi; OzgerdiniChaqir(); };
            }

            IzdeshQutisi.Qutisi.TextChanged += (s, e) => OzgerdiniChaqir();
            IzdeshQutisi.Qutisi.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; KeyingisiniChaqir(e.Shift); }
                else if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true; YepildiniChaqir(); }
                else if (e.KeyCode == Keys.F3) { e.SuppressKeyPress = true; KeyingisiniChaqir(e.Shift); }
            };
            AlmashturushQutisi.Qutisi.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    // Ctrl+Enter in the replace box replaces all, plain Enter replaces one.
                    if (e.Control) HemminiAlmashtur?.Invoke(); else Almashtur?.Invoke();
                }
                else if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true; YepildiniChaqir(); }
            };

            // Starts hidden at the single-row height.
            Visible = false;
            Height = BaldaqEgizliki;
        }

        /// <summary>
        /// Icon buttons size themselves with KenglikniTengshe. Text buttons get a bold font and a
        /// fixed Tema.Scale(40) width, which Yengila later uses to recognise them.
        /// </summary>
        private PremiumKnopka Knopka(string belge, string xet)
        {
            var k = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Height = Tema.Scale(32), Belgisi = belge };
            if (xet != null) { k.Font = new Font("Segoe UI", 9f, FontStyle.Bold); k.Text = xet; k.Width = Tema.Scale(40); }
            else k.KenglikniTengshe();
            return k;
        }

        private int BaldaqEgizliki => gAlmashturushKorunsun ? Tema.Scale(96) : Tema.Scale(52);

        public string Izdesh { get => IzdeshQutisi.Text; set => IzdeshQutisi.Text = value; }
        public string AlmashturushXet => AlmashturushQutisi.Text;
        public bool ChongKichik => gChongKichik.Tallandi;
        public bool PutunSoz => gPutunSoz.Tallandi;
        public bool UseRegex => gQelip.Tallandi;

        public bool AlmashturushKorunsun
        {
            get => gAlmashturushKorunsun;
            set
            {
                gAlmashturushKorunsun = value;
                // The expand button's icon reflects the open state and, when closed, the layout
                // direction.
                gKengeyt.Belgisi = value ? "\uE70D" : (gOng ? "\uE76B" : "\uE76C");
                gKengeyt.Invalidate();
                Height = BaldaqEgizliki;
                OrunlashTur();
            }
        }
        /// <summary>
        /// Reassigning AlmashturushKorunsun to itself refreshes the expand icon and layout for the
        /// new direction.
        /// </summary>
        public bool IsRightToLeft { get => gOng; set { gOng = value; IzdeshQutisi.RightToLeft = AlmashturushQutisi.RightToLeft = value ? RightToLeft.Yes : RightToLeft.No; AlmashturushKorunsun = gAlmashturushKorunsun; } }

        /// <summary>
        /// Applies translated strings through T. It then re-fonts children and re-sizes the text
        /// buttons, whose widths depend on the new text, before relaying out.
        /// </summary>
        public void Yengila(Func<string, string> T)
        {
            QabiqYardem.Korsetme(IzdeshQutisi.Qutisi, T("Izdeydighan söz..."));
            QabiqYardem.Korsetme(AlmashturushQutisi.Qutisi, T("Almashturidighan söz..."));
            gAlmashtur.Text = T("Almashturush");
            gHemmini.Text = T("Hemmini almashturush");
            gIzahat.SetToolTip(gKengeyt, T("Almashturushni körsitish"));
            gIzahat.SetToolTip(gAldinqi, T("Aldinqisi") + " (Shift+Enter)");
            gIzahat.SetToolTip(gKeyingi, T("Kéyinkisi") + " (Enter)");
            gIzahat.SetToolTip(gChongKichik, T("Chong-kichik herpni perqlendürüsh"));
            gIzahat.SetToolTip(gPutunSoz, T("Pütün söz"));
            gIzahat.SetToolTip(gQelip, T("Qélip (Regex)"));
            gIzahat.SetToolTip(gYap, T("Taqash") + " (Esc)");
            // Buttons exactly Tema.Scale(40) wide keep their bold font; every other child takes
            // the bar's font.
            foreach (Control c in Controls) c.Font = c is PremiumKnopka k && k.Width == Tema.Scale(40) ? c.Font : Font;
            gAlmashtur.KenglikniTengshe();
            gHemmini.KenglikniTengshe();
            OrunlashTur();
        }

        public void RenglerniYengila()
        {
            BackColor = Tema.Qara1;
            IzdeshQutisi.RenglerniYengila();
            AlmashturushQutisi.RenglerniYengila();
            Invalidate(true);
        }

        /// <summary>
        /// Called by the owner after a search to show a status text. The search box is only flagged
        /// red when it is not empty.
        /// </summary>
        public void Netije(string xet, bool xata)
        {
            gNetije = xet;
            gNetijeXata = xata;
            IzdeshQutisi.Xata = xata && IzdeshQutisi.Text.Length > 0;
            Invalidate();
        }

        private void OzgerdiniChaqir() => IzdeshOzgerdi?.Invoke();
        private void KeyingisiniChaqir(bool arqigha) => Keyingisi?.Invoke(arqigha);
        private void YepildiniChaqir() => CloseRequested?.Invoke();

        protected override void OnResize(EventArgs e) { base.OnResize(e); OrunlashTur(); }

        /// <summary>
        /// Maps a left-to-right x coordinate into the mirrored one when gOng is set, so OrunlashTur
        /// can lay out in one direction only.
        /// </summary>
        private Rectangle Eks(int x, int y, int w, int h) => new Rectangle(gOng ? Width - x - w : x, y, w, h);

        /// <summary>
        /// Lays out from both ends toward the middle: expand on the left; close, options and arrows
        /// from the right; then a 110-unit result area. With Tema.Scale returning its argument and
        /// Width 1000, ongG ends at 618, solG is 48, so the search box gets min(520, 570) = 520.
        /// </summary>
        private void OrunlashTur()
        {
            // gHemmini is the last button the constructor creates; until it exists a resize does
            // nothing.
            if (gHemmini == null) return;
            int padding = Tema.Scale(10), oraliq = Tema.Scale(6), kn = Tema.Scale(32), y = Tema.Scale(10);
            int solX = padding;
            gKengeyt.Bounds = Eks(solX, y, kn, kn);
            solX += kn + oraliq;
            int solG = solX;

            int ongG = Width - padding;
            ongG -= kn; gYap.Bounds = Eks(ongG, y, kn, kn);
            ongG -= Tema.Scale(12);
            foreach (var c in new[] { gQelip, gPutunSoz, gChongKichik })
            {
                ongG -= c.Width; c.Bounds = Eks(ongG, y, c.Width, kn);
                ongG -= Tema.Scale(4);
            }
            ongG -= Tema.Scale(8);
            foreach (var k in new[] { gKeyingi, gAldinqi })
            {
                ongG -= kn; k.Bounds = Eks(ongG, y, kn, kn);
                ongG -= Tema.Scale(4);
            }
            int netijeKengligi = Tema.Scale(110);
            ongG -= netijeKengligi + oraliq;

            // Search box width is clamped to Tema.Scale(120) to Tema.Scale(520); on a narrow bar
            // it can overlap the buttons.
            int qutiKengligi = Math.Max(Tema.Scale(120), Math.Min(Tema.Scale(520), ongG - solG));
            IzdeshQutisi.Bounds = Eks(solG, y - 1, qutiKengligi, kn + 2);
            gNetijeOrni = Eks(solG + qutiKengligi + oraliq, y, netijeKengligi, kn);

            AlmashturushQutisi.Visible = gAlmashturushKorunsun;
            gAlmashtur.Visible = gAlmashturushKorunsun;
            gHemmini.Visible = gAlmashturushKorunsun;
            if (gAlmashturushKorunsun)
            {
                // The replace row sits under the search box, with the two replace buttons
                // following it.
                int ikkinchi = y + kn + Tema.Scale(10);
                AlmashturushQutisi.Bounds = Eks(solG, ikkinchi - 1, qutiKengligi, kn + 2);
                int taki = solG + qutiKengligi + oraliq;
                gAlmashtur.Bounds = Eks(taki, ikkinchi, gAlmashtur.Width, kn);
                taki += gAlmashtur.Width + oraliq;
                gHemmini.Bounds = Eks(taki, ikkinchi, gHemmini.Width, kn);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (var f = new Pen(Tema.Chegra))
                g.DrawLine(f, 0, Height - 1, Width, Height - 1);
            // The result text uses a pixel-sized font, so its size is not affected by the bar
            // font's point size.
            float pikselFont = Tema.Scale(12.5f);
            using (Font f = new Font(Font.FontFamily, pikselFont, FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, gNetije, f, gNetijeOrni, gNetijeXata ? Tema.XataXet : Tema.TextMuted,
                    TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis
                    | (gOng ? (TextFormatFlags.RightToLeft | TextFormatFlags.Right) : TextFormatFlags.Left));
        }
    }

    /// <summary>Izdesh netijilirini tehrirlesh rayonida arqa fon bilen körsitidu</summary>
    public class IzdeshBoyaq : Rendering.IBackgroundRenderer
    {
        public System.Text.RegularExpressions.Regex RegexPattern { get; set; }

        public Rendering.KnownLayer Layer => Rendering.KnownLayer.Background;

        /// <summary>
        /// For each visual line, takes the text from its first to its last document line, runs the
        /// regex and draws a rounded box for every rectangle of each match. Matches are offset by
        /// putunBash to become document offsets, so a match spanning two visual lines is not found.
        /// </summary>
        public void Draw(Rendering.TextView textView, System.Windows.Media.DrawingContext dc)
        {
            if (RegexPattern == null || !textView.VisualLinesValid || textView.Document == null) return;
            var fon = Tema.WBrush(Tema.Altun1, 72);
            var qelem = new System.Windows.Media.Pen(Tema.WBrush(Tema.Altun2, 170), 1);
            qelem.Freeze();
            var hujjet = textView.Document;
            try
            {
                foreach (var line in textView.VisualLines)
                {
                    int putunBash = line.FirstDocumentLine.Offset, putunAyaq = line.LastDocumentLine.EndOffset;
                    if (putunAyaq <= putunBash) continue;
                    string matin = hujjet.GetText(putunBash, putunAyaq - putunBash);
                    foreach (System.Text.RegularExpressions.Match m in RegexPattern.Matches(matin))
                    {
                        // Zero-length matches have no area to draw and are skipped.
                        if (m.Length == 0) continue;
                        var bolek = new UyghurEditPP.Document.TextSegment { StartOffset = putunBash + m.Index, Length = m.Length };
                        foreach (var r in Rendering.BackgroundGeometryBuilder.GetRectsForSegment(textView, bolek, false))
                            dc.DrawRoundedRectangle(fon, qelem, r, 3, 3);
                    }
                }
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException) { }
        }
    }
}
