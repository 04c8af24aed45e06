/*
 * Provides two dialog forms. LughetForm lets the user view, filter, add, delete, import and export
 * a word list. MessageDialog is an icon-and-text box whose button captions pass through
 * MainForm.gLang.GetText, and LughetForm uses it for confirmations and errors. LughetForm edits
 * its own copy of the list it receives; words added or imported, and the filter text, all go
 * through Normallashtur, and each edit ends with TizimniYengila rebuilding the visible rows. After
 * the dialog closes, the caller reads Sozler and IsChanged and decides by DialogResult whether to
 * keep the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class LughetForm : PremiumDialog
    {
        /// <summary>
        /// Working copy of the word list; it is re-sorted ordinally after each add or import, and
        /// Sozler returns it.
        /// </summary>
        private readonly List<string> gSozler;
        private readonly ListBox gTizim;
        private readonly YumilaqTextBox gIzdesh, gYengi;
        private readonly Label gSan, gQuruq;
        private readonly Func<string, string> T;
        /// <summary>
        /// True selects right-to-left layout, which mirrors control positions and text alignment by
        /// hand.
        /// </summary>
        private readonly bool gOng;
        /// <summary>
        /// Row under the mouse pointer, or -1 when the pointer is over no row; TizimSiz uses it for
        /// the hover highlight.
        /// </summary>
        private int gUstide = -1;

        /// <summary>تەھرىرلەپ بولغان سۆزلۈك (تاماملانغان/ئ.ت.ل شەكلىدە)</summary>
        public List<string> Sozler { get { return gSozler; } }
        /// <summary>
        /// Set by adding a new word, by deleting after confirmation, or by importing at least one
        /// new word; it is never reset. Sozler keeps the edits even when the dialog is cancelled,
        /// so callers must also check DialogResult.
        /// </summary>
        public bool IsChanged { get; private set; }

        public LughetForm(Func<string, string> t, bool ong, List<string> sozler)
        {
            T = t; gOng = ong;
            // Copying the list means the caller's list stays untouched while the user edits.
            gSozler = new List<string>(sozler);
            Text = T("Shexsiy lughet");
            RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No;
            ClientSize = new Size(Tema.Scale(560), Tema.Scale(640));

            int pad = Tema.Scale(24);

            // ئۈستى قىسىم: قوشۇش بۆلەكلىرى
            Panel ust = new Panel { Dock = DockStyle.Top, Height = Tema.Scale(150), BackColor = Tema.Qara1 };
            Label mawzu = new Label { Text = T("Özingiz qoshqan sözler"), Font = new Font(Tema.UiFont, 13F, FontStyle.Bold),
                ForeColor = Tema.Text, AutoSize = false, Height = Tema.Scale(36), TextAlign = ContentAlignment.MiddleLeft };
            gSan = new Label { ForeColor = Tema.TextMuted, AutoSize = false, Height = Tema.Scale(24), TextAlign = ContentAlignment.MiddleLeft };

            gIzdesh = new YumilaqTextBox { RightToLeft = RightToLeft, Font = Font };
            QabiqYardem.Korsetme(gIzdesh.Qutisi, T("Izdesh..."));
            // The filter reruns on every keystroke.
            gIzdesh.Qutisi.TextChanged += (s, e) => TizimniYengila();

            gYengi = new YumilaqTextBox { RightToLeft = RightToLeft, Font = Font };
            QabiqYardem.Korsetme(gYengi.Qutisi, T("Yéngi söz..."));
            PremiumKnopka knQosh = new PremiumKnopka { Uslub = KnopkaUslubi.Kok, Belgisi = "\uE710", Ong = ong, Font = Font, Height = Tema.Scale(34) };
            knQosh.Text = T("Qoshush");
            knQosh.Click += (s, e) => SozQosh();
            // Enter adds the word, and SuppressKeyPress keeps the key from reaching the text box.
            gYengi.Qutisi.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; SozQosh(); } };

            ust.Controls.AddRange(new Control[] { mawzu, gSan, gIzdesh, gYengi, knQosh });
            // The button keeps its own width, and the remaining row is split into two equal boxes
            // with 10-pixel gaps. For example, at 560 wide with scaling left unchanged and a
            // 100-wide button, en is 512 and kenglik is 402. Each box is then 196 wide, at x 24
            // and 230, and the button sits at x 436.
            ust.Resize += (s, e) =>
            {
                int en = ust.Width - pad * 2;
                mawzu.SetBounds(pad, Tema.Scale(12), en, mawzu.Height);
                gSan.SetBounds(pad, Tema.Scale(46), en, gSan.Height);
                int sety = Tema.Scale(78), kenglik = en - knQosh.Width - Tema.Scale(10);
                int iz = (kenglik - Tema.Scale(10)) / 2;
                Rectangle izRc = new Rectangle(pad, sety, iz, Tema.Scale(36));
                Rectangle yRc = new Rectangle(pad + iz + Tema.Scale(10), sety, iz, Tema.Scale(36));
                Rectangle kRc = new Rectangle(pad + kenglik + Tema.Scale(10), sety + 1, knQosh.Width, Tema.Scale(34));
                // Mirrors each rectangle across the panel; a box whose right edge is 220 in a
                // 560-wide panel moves to x 340.
                if (ong) { izRc.X = ust.Width - izRc.Right; yRc.X = ust.Width - yRc.Right; kRc.X = ust.Width - kRc.Right; }
                gIzdesh.Bounds = izRc; gYengi.Bounds = yRc; knQosh.Bounds = kRc;
            };

            // سۆزلەر تىزىمى
            gTizim = new ListBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                BackColor = Tema.Qara1,
                ForeColor = Tema.Text,
                DrawMode = DrawMode.OwnerDrawFixed,
                ItemHeight = Tema.Scale(38),
                IntegralHeight = false,
                SelectionMode = SelectionMode.MultiExtended,
                RightToLeft = RightToLeft.No,
            };
            gTizim.DrawItem += TizimSiz;
            // The list is repainted only when the hovered index changes, not on every mouse move.
            gTizim.MouseMove += (s, e) => { int i = gTizim.IndexFromPoint(e.Location); if (i != gUstide) { gUstide = i; gTizim.Invalidate(); } };
            gTizim.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) TallanghanniOchur(); };
            gTizim.HandleCreated += (s, e) => QabiqYardem.QoyuqSiyrilma(gTizim);

            Panel c = new Panel { Dock = DockStyle.Fill, Padding = new Padding(pad, 0, pad, 0), BackColor = Tema.Qara1 };
            gQuruq = new Label { Dock = DockStyle.Fill, ForeColor = Tema.TextMuted, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
            // Both controls fill the panel; TizimniYengila makes exactly one of them visible.
            c.Controls.Add(gTizim); c.Controls.Add(gQuruq);

            // ئاستى: ھەرىكەتلەر
            Panel ast = new Panel { Dock = DockStyle.Bottom, Height = Tema.Scale(68), BackColor = Tema.Qara0 };
            PremiumKnopka knOchur = AstKnopka(T("Öchürüsh"), "\uE74D", KnopkaUslubi.Chegra);
            PremiumKnopka knEkir = AstKnopka(T("Ekirish"), "\uE8B5", KnopkaUslubi.Chegra);
            PremiumKnopka knChiqir = AstKnopka(T("Chiqirish"), "\uEDE1", KnopkaUslubi.Chegra);
            PremiumKnopka knSaqla = AstKnopka(T("Saqlash"), null, KnopkaUslubi.Kok);
            PremiumKnopka knBikar = AstKnopka(T("Bikar qilish"), null, KnopkaUslubi.Chegra);
            knOchur.Click += (s, e) => TallanghanniOchur();
            knEkir.Click += (s, e) => Ekir();
            knChiqir.Click += (s, e) => Chiqir();
            knSaqla.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            knBikar.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            ast.Controls.AddRange(new Control[] { knOchur, knEkir, knChiqir, knSaqla, knBikar });
            // In left-to-right layout, delete, import and export run rightward from the left edge,
            // while save and cancel run leftward from the right edge, which puts save rightmost.
            // Right-to-left layout swaps the two sides.
            ast.Resize += (s, e) =>
            {
                int u = (ast.Height - knSaqla.Height) / 2, x = pad;
                foreach (PremiumKnopka k in new[] { knOchur, knEkir, knChiqir })
                {
                    k.Location = new Point(ong ? ast.Width - x - k.Width : x, u);
                    x += k.Width + Tema.Scale(8);
                }
                x = pad;
                foreach (PremiumKnopka k in new[] { knSaqla, knBikar })
                {
                    k.Location = new Point(ong ? x : ast.Width - x - k.Width, u);
                    x += k.Width + Tema.Scale(8);
                }
            };

            // Docked controls added later are laid out first, so the top and bottom panels claim
            // their strips and the fill panel takes what is left.
            Controls.Add(c); Controls.Add(ust); Controls.Add(ast);
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { DialogResult = DialogResult.Cancel; Close(); } };
            TizimniYengila();
        }

        private PremiumKnopka AstKnopka(string xet, string belge, KnopkaUslubi uslub)
        {
            PremiumKnopka k = new PremiumKnopka { Uslub = uslub, Belgisi = belge, Ong = gOng, Font = Font, Height = Tema.Scale(38) };
            k.Text = xet;
            return k;
        }

        /// <summary>
        /// Rebuilds the rows from gSozler, keeping the words that contain the normalized filter
        /// text (ordinal, case-sensitive). Rebuilding clears the selection. When no rows remain,
        /// the placeholder shows either a hint for an empty dictionary or a no-match message.
        /// </summary>
        private void TizimniYengila()
        {
            string izd = Normallashtur(gIzdesh.Text);
            gTizim.BeginUpdate();
            gTizim.Items.Clear();
            foreach (string soz in gSozler)
                if (izd.Length == 0 || soz.Contains(izd)) gTizim.Items.Add(soz);
            gTizim.EndUpdate();
            gQuruq.Text = gSozler.Count == 0
                ? T("Téxi söz qoshulmighan. Yuqiridiki «Yéngi söz» qutisigha yézip «Qosh» ni bésing.")
                : T("Mas kélidighan söz yoq");
            gQuruq.Visible = gTizim.Items.Count == 0;
            gTizim.Visible = !gQuruq.Visible;
            // The match count is appended only while filtering; with 120 words and 3 matches, both
            // counts appear, separated by a dot.
            gSan.Text = string.Format(T("Jemiy {0} söz"), gSozler.Count) + (izd.Length > 0 ? "  ·  " + string.Format(T("{0} söz tépildi"), gTizim.Items.Count) : "");
        }

        /// <summary>
        /// Trims the text, lower-cases it and strips UyghurTransliterator.Sozghuch, then converts
        /// the result with ToUEY. If the conversion returns null or empty, the trimmed form is
        /// kept, so the result is never null for non-null input.
        /// </summary>
        private static string Normallashtur(string soz)
        {
            soz = soz.Trim().ToLower().Replace(UyghurTransliterator.Sozghuch, "");
            string uey = UyghurTransliterator.ToUEY(soz);
            return string.IsNullOrEmpty(uey) ? soz : uey;
        }

        private void SozQosh()
        {
            string soz = Normallashtur(gYengi.Text);
            // Blank or whitespace-only input adds nothing and leaves the box as it is.
            if (soz.Length == 0) return;
            if (!gSozler.Contains(soz))
            {
                gSozler.Add(soz);
                gSozler.Sort(StringComparer.Ordinal);
                IsChanged = true;
            }
            // The box is cleared even when the word already exists; in that case the existing
            // entry is only selected.
            gYengi.Text = "";
            TizimniYengila();
            // IndexOf is -1 when the current filter hides the word, and then nothing is selected.
            int i = gTizim.Items.IndexOf(soz);
            if (i >= 0) { gTizim.ClearSelected(); gTizim.SelectedIndex = i; }
        }

        private void TallanghanniOchur()
        {
            if (gTizim.SelectedItems.Count == 0) return;
            // The selection is copied first because TizimniYengila clears the rows that
            // SelectedItems reads from.
            List<string> tallan = gTizim.SelectedItems.Cast<string>().ToList();
            string soal = tallan.Count == 1
                ? string.Format(T("«{0}» ni öchüremsiz?"), tallan[0])
                : string.Format(T("{0} sözni öchüremsiz?"), tallan.Count);
            if (MessageDialog.Show(this, soal, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // Remove deletes only the first equal entry.
            foreach (string soz in tallan) gSozler.Remove(soz);
            IsChanged = true;
            TizimniYengila();
        }

        private void Ekir()
        {
            using (OpenFileDialog ol = new OpenFileDialog { Filter = "Text|*.txt|*.*|*.*" })
            {
                if (ol.ShowDialog(this) != DialogResult.OK) return;
                int qoshup = 0;
                try
                {
                    // The whole file is read before any word is added, so a read failure adds
                    // nothing.
                    foreach (string qator in File.ReadAllLines(ol.FileName, Encoding.UTF8))
                    {
                        // Only the first space- or tab-separated token of each line is used, so a
                        // line such as a word followed by a number imports just the word. Blank
                        // lines are skipped.
                        string[] bolekler = qator.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (bolekler.Length == 0) continue;
                        string soz = Normallashtur(bolekler[0]);
                        if (soz.Length > 0 && !gSozler.Contains(soz)) { gSozler.Add(soz); qoshup++; }
                    }
                }
                catch (Exception ex)
                {
                    MessageDialog.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Sorting runs even when nothing was added, so an unsorted starting list also
                // becomes sorted.
                gSozler.Sort(StringComparer.Ordinal);
                if (qoshup > 0) IsChanged = true;
                TizimniYengila();
                MessageDialog.Show(this, string.Format(T("{0} yéngi söz qoshuldi"), qoshup), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void Chiqir()
        {
            using (SaveFileDialog s = new SaveFileDialog { Filter = "Text|*.txt", FileName = "shexsiy_lughet.txt" })
            {
                if (s.ShowDialog(this) != DialogResult.OK) return;
                // Writes one word per line as UTF-8, the same encoding Ekir reads, so an exported
                // file can be imported again.
                try { File.WriteAllLines(s.FileName, gSozler, Encoding.UTF8); }
                catch (Exception ex) { MessageDialog.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }
        }

        private void TizimSiz(object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // The row background is painted before the index check, so empty or invalid rows are
            // still cleared.
            using (SolidBrush sb = new SolidBrush(Tema.Qara1)) g.FillRectangle(sb, e.Bounds);
            if (e.Index < 0 || e.Index >= gTizim.Items.Count) return;
            bool tallan = (e.State & DrawItemState.Selected) != 0;
            bool ust = e.Index == gUstide;
            // A 2-pixel inset at the top and bottom leaves a gap between the rounded row fills.
            Rectangle rc = new Rectangle(e.Bounds.X, e.Bounds.Y + Tema.Scale(2), e.Bounds.Width, e.Bounds.Height - Tema.Scale(4));
            if (tallan) Tema.Toldur(g, rc, Color.FromArgb(Tema.Kechilik ? 48 : 34, Tema.Blue1), Tema.Scale(6));
            else if (ust) Tema.Toldur(g, rc, Tema.Qara3, Tema.Scale(6));
            Rectangle xetRc = new Rectangle(rc.X + Tema.Scale(14), rc.Y, rc.Width - Tema.Scale(28), rc.Height);
            // The ListBox itself is left-to-right; right-to-left alignment is applied here through
            // the text flags.
            TextRenderer.DrawText(g, (string)gTizim.Items[e.Index], Font, xetRc, Tema.Text,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis |
                (gOng ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0));
        }
    }

    /// <summary>
    /// ئۇيغۇرچە سوئال-جاۋاپ دىئالوگى — سىستېما قۇتىسىنىڭ ئورنىدا ئۆزىمىز سىزغان كۆزنەك.
    /// </summary>
    public class MessageDialog : PremiumDialog
    {
        private readonly string gXet;
        private readonly string gBelge;
        private readonly Color gBelgeRengi;
        private readonly Rectangle gBelgeRc, gXetRc;
        private readonly bool gOng;
        /// <summary>
        /// Result returned for Escape: No for YesNo, Cancel for YesNoCancel, and OK otherwise.
        /// </summary>
        private readonly DialogResult gEsc;

        /// <summary>
        /// Shows the dialog modally, returns the result of the button pressed, and disposes the
        /// form. Without an owner, the dialog is centred on the screen.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string xet, string mawzu, MessageBoxButtons knopkilar, MessageBoxIcon belge)
        {
            using (MessageDialog f = new MessageDialog(xet, mawzu, knopkilar, belge))
            {
                if (owner == null) f.StartPosition = FormStartPosition.CenterScreen;
                return f.ShowDialog(owner);
            }
        }

        private MessageDialog(string xet, string mawzu, MessageBoxButtons knopkilar, MessageBoxIcon belge)
        {
            Func<string, string> t = MainForm.gLang.GetText;
            gOng = MainForm.gLang.Ong;
            RightToLeft = gOng ? RightToLeft.Yes : RightToLeft.No;
            Text = mawzu;
            gXet = xet;
            DoubleBuffered = true;
            // Hand, Stop, Exclamation and Asterisk share values with Error and Warning or
            // Information, so they reach the same cases; None shows no icon and no icon space.
            switch (belge)
            {
                case MessageBoxIcon.Question: gBelge = "\uE9CE"; gBelgeRengi = Tema.Blue1; break;
                case MessageBoxIcon.Error: gBelge = "\uEA39"; gBelgeRengi = Tema.Xata; break;
                case MessageBoxIcon.Warning: gBelge = "\uE7BA"; gBelgeRengi = Tema.Altun2; break;
                case MessageBoxIcon.Information: gBelge = "\uE946"; gBelgeRengi = Tema.Blue1; break;
                default: gBelge = null; gBelgeRengi = Color.Empty; break;
            }

            List<KeyValuePair<string, DialogResult>> turler = new List<KeyValuePair<string, DialogResult>>();
            // Any other button set, such as OKCancel, gets a single OK button.
            switch (knopkilar)
            {
                case MessageBoxButtons.YesNo:
                    turler.Add(new KeyValuePair<string, DialogResult>(t("He'e"), DialogResult.Yes));
                    turler.Add(new KeyValuePair<string, DialogResult>(t("Yaq"), DialogResult.No));
                    gEsc = DialogResult.No;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    turler.Add(new KeyValuePair<string, DialogResult>(t("He'e"), DialogResult.Yes));
                    turler.Add(new KeyValuePair<string, DialogResult>(t("Yaq"), DialogResult.No));
                    turler.Add(new KeyValuePair<string, DialogResult>(t("Bikar qilish"), DialogResult.Cancel));
                    gEsc = DialogResult.Cancel;
                    break;
                default:
                    turler.Add(new KeyValuePair<string, DialogResult>(t("Maqul"), DialogResult.OK));
                    gEsc = DialogResult.OK;
                    break;
            }

            int pad = Tema.Scale(24), belgeEn = gBelge == null ? 0 : Tema.Scale(32), ariliq = gBelge == null ? 0 : Tema.Scale(14);
            int en = Tema.Scale(460);
            int yaziKen = en - 2 * pad - belgeEn - ariliq;
            // The text is measured with the same flags OnPaint draws with, so the wrapped height
            // matches what is painted. With an icon, yaziKen is 460 − 48 − 32 − 14 = 366 at scale
            // 1.
            Size olcem = TextRenderer.MeasureText(xet, Font, new Size(yaziKen, 0), XetBelgiliri());
            // For text 60 pixels high next to a 32-pixel icon, the content height is 60 + 48 =
            // 108, and the client height becomes 108 + 64 = 172.
            int egizlik = Math.Max(belgeEn, olcem.Height) + 2 * pad;
            Panel ast = new Panel { Dock = DockStyle.Bottom, Height = Tema.Scale(64), BackColor = Tema.Qara0 };
            List<PremiumKnopka> knlar = new List<PremiumKnopka>();
            foreach (KeyValuePair<string, DialogResult> tur in turler)
            {
                // The first button gets the highlighted style, and Enter also returns its result.
                PremiumKnopka k = new PremiumKnopka { Uslub = knlar.Count == 0 ? KnopkaUslubi.Kok : KnopkaUslubi.Chegra, Ong = gOng, Font = Font, Height = Tema.Scale(36) };
                k.Text = tur.Key;
                k.Width = Math.Max(k.Width, Tema.Scale(86));
                // Each click handler keeps its own copy of the result for its button.
                DialogResult netije = tur.Value;
                k.Click += (s, e) => { DialogResult = netije; Close(); };
                knlar.Add(k);
                ast.Controls.Add(k);
            }
            // In left-to-right layout, buttons are placed leftward from the right edge in list
            // order, so the first button is rightmost. In right-to-left layout, they run rightward
            // from the left edge, and the first is leftmost.
            ast.Resize += (s, e) =>
            {
                int u = (ast.Height - Tema.Scale(36)) / 2, x = gOng ? pad : ast.Width - pad;
                foreach (PremiumKnopka k in knlar)
                {
                    if (gOng)
                    {
                        k.Location = new Point(x, u);
                        x += k.Width + Tema.Scale(10);
                    }
                    else
                    {
                        x -= k.Width;
                        k.Location = new Point(x, u);
                        x -= Tema.Scale(10);
                    }
                }
            };
            Controls.Add(ast);
            ClientSize = new Size(en, egizlik + ast.Height);
            // The icon sits at the leading side: left normally, right in right-to-left layout,
            // where the text starts at pad instead.
            gBelgeRc = new Rectangle(gOng ? en - pad - belgeEn : pad, pad, belgeEn, belgeEn);
            // When the text is shorter than the icon, it is centred on the icon: with belgeEn 32 and
            // a text height of 20, it starts 6 pixels below pad. Max(0, …) keeps taller text
            // starting at pad.
            gXetRc = new Rectangle(gOng ? pad : pad + belgeEn + ariliq, pad + Math.Max(0, (belgeEn - olcem.Height) / 2), yaziKen, olcem.Height);
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return) { DialogResult = turler[0].Value; Close(); }
                else if (e.KeyCode == Keys.Escape) { DialogResult = gEsc; Close(); }
            };
        }

        /// <summary>
        /// This is shared by measuring and drawing; WordBreak wraps the text inside gXetRc, and
        /// NoPrefix keeps "&amp;" literal.
        /// </summary>
        private TextFormatFlags XetBelgiliri()
        {
            return TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix |
                   (gOng ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (gBelge != null) Belge.Siz(g, gBelge, Tema.Scale(30), gBelgeRengi, gBelgeRc);
            // The text is drawn in the rectangle sized at construction, so it wraps exactly as it
            // did when measured.
            TextRenderer.DrawText(g, gXet, Font, gXetRc, Tema.Text, XetBelgiliri());
        }
    }
}
