/*
 * Lets the user design a picture card while seeing it live. The side panel's controls edit one
 * shared KartTengshiki (Tengshek). Each edit writes into it and calls Yengila, which restarts a
 * short timer. When the timer fires, KorunushniSiz splits the settings into pages with
 * KartSizghuchi.Betler and renders the chosen page into the preview, scaled to fit.
 * KontrollarniYengila runs the other way, copying the settings into the controls while
 * gYuklewatidu is set, so the change handlers do not write back. Saving, copying and sharing each
 * render pages at scale 1 and send them to files, the clipboard or temporary PNGs. User styles
 * live in the caller's string list as name, separator and serialized settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RectangleF = System.Drawing.RectangleF;

namespace UyghurEditPP
{
    /// <summary>Kart közniki — barliq tallashlar kórünüshte; kartni birla qarighanda körüp turup yasaysiz.</summary>
    public class CardEditorForm : PremiumDialog
    {
        /// <summary>
        /// Text lookup function that every user-visible string goes through; it is also handed to
        /// NameDialog when a style is named.
        /// </summary>
        private readonly Func<string, string> T;
        /// <summary>
        /// When true the layout is mirrored: the side panel docks left, labels become RightToLeft,
        /// and buttons and row controls are placed from the opposite edge.
        /// </summary>
        private readonly bool gOng;
        /// <summary>
        /// The editor changes this exact instance in place, so the object the caller passed in
        /// holds all edits once the form closes.
        /// </summary>
        public readonly KartTengshiki Tengshek;
        /// <summary>
        /// Debounce timer. Yengila stops and restarts it on every change, so a burst of changes
        /// such as a slider drag renders only once, 60 ms after the last one. Its Tick handler
        /// stops it first, so each start gives a single render.
        /// </summary>
        private readonly System.Windows.Forms.Timer gWaqit = new System.Windows.Forms.Timer { Interval = 60 };
        /// <summary>
        /// Clears the status label 5 seconds after the most recent Halet call; each new message
        /// restarts the countdown.
        /// </summary>
        private readonly System.Windows.Forms.Timer gHaletWaqit = new System.Windows.Forms.Timer { Interval = 5000 };
        /// <summary>
        /// Preview surface; KorunushniSiz gives it the rendered bitmap, page count, current page,
        /// size caption and overflow warning.
        /// </summary>
        private readonly KartKorunushi gKorunush;
        private readonly Label gHalet;

        /// <summary>
        /// Separates the style name from its serialized settings in each gOzUslublar entry.
        /// UslubniSaqla strips it out of names, so the first occurrence is always the boundary.
        /// </summary>
        private const char UslubAyrighuchi = '\u001F';
        /// <summary>
        /// Tile index of the custom-gradient background. The preset tiles come first, so this value
        /// has to equal Kart.Tegler.Length for the tile and the index to line up.
        /// </summary>
        private const int OziTeg = 12;
        /// <summary>
        /// Tile index of the image background, the tile appended right after the custom one
        /// (Kart.Tegler.Length + 1).
        /// </summary>
        private const int ResimTeg = 13;

        // Közniki qátarlirining tutquchliri.
        private TallashTaxtisi gUslublar, gOlchemler, gTegler, gChegralar, gAyrighuchlar, gBezekRengliri;
        private YumilaqTextBox gMawzu, gImza;
        private TextBox gTekist;
        private ComboBox gFont, gMawzuFont;
        private AlmashturghuchKnopka swQelin, swApto, swXetAvto;
        private SiliqTayaq gChongluq, gAriliq, gBulung, gQarangghuluq;
        private PremiumKnopka[] gTekshilesh;
        private RengKnopkisi gXetRengi, gReng1, gReng2;
        /// <summary>
        /// Rows for custom colours and for the image background, shown or hidden by
        /// TegQatarliriniKorset according to the current background type.
        /// </summary>
        private Control gOziQatar1, gOziQatar2, gOziQatar3, gResimQatar1, gResimQatar2;
        /// <summary>
        /// True while code pushes settings into the controls. Change handlers check it and skip
        /// writing back, and Yengila returns early, so loading neither changes Tengshek nor
        /// schedules renders.
        /// </summary>
        private bool gYuklewatidu;
        /// <summary>
        /// The caller's list, changed in place when styles are saved or deleted. Each entry looks
        /// like "name" + UslubAyrighuchi + serialized settings.
        /// </summary>
        private readonly List<string> gOzUslublar;

        /// <summary>
        /// Pages produced by the latest preview render; gBet is the page shown and is clamped into
        /// range on every render.
        /// </summary>
        private List<KartTengshiki> gBetler = new List<KartTengshiki>();
        private int gBet;
        private AlmashturghuchKnopka swKopBet;
        private TallashTaxtisi gLogoOrni;
        private SiliqTayaq gLogoChongluqi, gLogoSuzukluki;
        /// <summary>
        /// Logo rows hidden together with gLogoOrni when no usable logo file is set.
        /// </summary>
        private Control gLogoQatar1, gLogoQatar3, gLogoQatar4;
        private PremiumKnopka gLogoOchur;

        /// <summary>
        /// Builds the side panel first because KontrollarniYengila, called at the end, touches
        /// nearly every control field that TengsheklarniYasa creates.
        /// </summary>
        public CardEditorForm(Func<string, string> t, bool ong, KartTengshiki k, List<string> ozUslublar)
        {
            T = t;
            gOng = ong;
            Tengshek = k;
            // A null list is replaced by a private empty one, so styles saved in that case are not
            // seen by the caller.
            gOzUslublar = ozUslublar ?? new List<string>();
            Text = T("Resimlik kart yasash");
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            // Example: on a 1366×728 working area at 100% scaling the client size becomes
            // min(1200, 1306) × min(820, 668) = 1200 × 668.
            var ish = Screen.PrimaryScreen.WorkingArea;
            ClientSize = new Size(Math.Min(Tema.Scale(1200), ish.Width - Tema.Scale(60)),
                Math.Min(Tema.Scale(820), ish.Height - Tema.Scale(60)));
            MinimumSize = new Size(Tema.Scale(940), Tema.Scale(620));
            KeyPreview = true;
            // The preview takes whatever space the side panel and bottom bar leave.
            gKorunush = new KartKorunushi { Dock = DockStyle.Fill, Font = Font };
            // A preview resize changes the fitting scale, so it goes through the debounced render.
            gKorunush.Resize += (s, e) => Yengila();
            // Picking a page in the preview renders at once instead of waiting for the timer,
            // since only the page index changed.
            gKorunush.BetTallandi += i => { gBet = i; KorunushniSiz(); };
            // One-shot: the timer is stopped before rendering so it will not fire again until
            // Yengila restarts it.
            gWaqit.Tick += delegate { gWaqit.Stop(); KorunushniSiz(); };

            Control tengsheklar = TengsheklarniYasa();
            // Bottom action bar with Save, Copy, Share, Close and the status label; its top edge
            // is drawn as a one-pixel border line.
            var ast = new Panel { Dock = DockStyle.Bottom, Height = Tema.Scale(68), BackColor = Tema.Qara1 };
            ast.Paint += delegate(object s, PaintEventArgs e)
            {
                using (Pen ch = new Pen(Tema.Chegra)) e.Graphics.DrawLine(ch, 0, 0, ast.Width, 0);
            };
            var knSaqla = Knopka(KnopkaUslubi.Kok, "\uE74E", T("Saqlash"));
            var knKochur = Knopka(KnopkaUslubi.Chegra, "\uE8C8", T("Köchürüsh"));
            var knHembehirle = Knopka(KnopkaUslubi.Chegra, "\uE72D", T("Hembehirlesh"));
            var knTaqa = Knopka(KnopkaUslubi.Chegra, null, T("Taqash"));
            knSaqla.Click += delegate { Saqla(); };
            knKochur.Click += delegate { Kochur(); };
            knHembehirle.Click += delegate { Hembehirle(); };
            knTaqa.Click += delegate { Close(); };
            gHalet = new Label
            {
                AutoSize = false, ForeColor = Tema.TextMuted, BackColor = Tema.Qara1,
                TextAlign = ContentAlignment.MiddleLeft,
                RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No,
                AutoEllipsis = true
            };
            // When the status timer fires, the message is cleared and the timer stops until the
            // next Halet.
            gHaletWaqit.Tick += delegate { gHaletWaqit.Stop(); gHalet.Text = ""; };
            ast.Controls.AddRange(new Control[] { knSaqla, knKochur, knHembehirle, knTaqa, gHalet });
            // Lays out the bar. Save, Copy and Share go from the far edge inward with 10 px gaps,
            // Close sits at the near edge, and the status label fills the gap between. Example,
            // not mirrored: width 1000, margin 24, Save 100 wide gives x = 876, so Save is at 876.
            // Mirrored, 1000 − 876 − 100 = 24, so it lands at the left.
            ast.Resize += delegate
            {
                int yan = Tema.Scale(24), ort = (ast.Height - knSaqla.Height) / 2;
                int x = ast.Width - yan;
                foreach (PremiumKnopka kn in new[] { knSaqla, knKochur, knHembehirle })
                {
                    x -= kn.Width;
                    kn.Location = new Point(ong ? ast.Width - x - kn.Width : x, ort);
                    x -= Tema.Scale(10);
                }
                knTaqa.Location = new Point(ong ? ast.Width - yan - knTaqa.Width : yan, ort);
                int soldin = yan + knTaqa.Width + Tema.Scale(16);
                // The status width is held to at least 10 px so a narrow window never gives the
                // label a negative width.
                int geng = Math.Max(10, x - soldin);
                gHalet.SetBounds(ong ? ast.Width - soldin - geng : soldin, 0, geng, ast.Height);
            };

            // The Fill control is added before the side and bottom panels. In WinForms docking,
            // later-added controls claim their edges first, so the preview gets only the space
            // that remains.
            Controls.Add(gKorunush);
            Controls.Add(tengsheklar);
            Controls.Add(ast);
            // The first fill of the controls runs with the loading flag on. Nothing is written
            // back and no render is scheduled; the first render waits for OnShown.
            gYuklewatidu = true;
            KontrollarniYengila();
            gYuklewatidu = false;
        }

        /// <summary>
        /// Shared factory for the bottom-bar buttons: given style, icon glyph and caption, 38
        /// scaled pixels high, mirrored like the form.
        /// </summary>
        private PremiumKnopka Knopka(KnopkaUslubi uslub, string belge, string xet)
        {
            return new PremiumKnopka
            {
                Uslub = uslub, Belgisi = belge, Ong = gOng, Font = Font,
                Text = xet, Height = Tema.Scale(38)
            };
        }

        /// <summary>
        /// ProcessCmdKey runs before the focused control handles the key, so Escape and Ctrl+S work
        /// even while a text box has focus.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape) { Close(); return true; }
            if (keyData == (Keys.S | Keys.Control)) { Saqla(); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Disposes both timers and the pre-rendered tile bitmaps of the style, size, border and
        /// separator boards. The remaining boards draw through Painter delegates and hold no
        /// bitmaps.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            gWaqit.Dispose();
            gHaletWaqit.Dispose();
            foreach (TallashTaxtisi tx in new[] { gUslublar, gOlchemler, gChegralar, gAyrighuchlar })
                foreach (var tr in tx.Turler) if (tr.Resim != null) tr.Resim.Dispose();
            base.OnFormClosed(e);
        }

        // ====== Közniki qátarliri ======

        private Control TengsheklarniYasa()
        {
            var panel = new Panel
            {
                Dock = gOng ? DockStyle.Left : DockStyle.Right,
                Width = Tema.Scale(450), AutoScroll = true, BackColor = Tema.Qara1,
                Padding = new Padding(Tema.Scale(22), Tema.Scale(6), Tema.Scale(22), Tema.Scale(20))
            };
            // Draws a divider on the edge that faces the preview: the right edge when the panel is
            // docked left in mirrored mode, otherwise the left edge.
            panel.Paint += delegate(object s, PaintEventArgs e)
            {
                using (Pen ch = new Pen(Tema.Chegra))
                {
                    int x = gOng ? panel.Width - 1 : 0;
                    e.Graphics.DrawLine(ch, x, 0, x, panel.Height);
                }
            };
            var qatlar = new List<Control>();

            // Teyyar uslub
            Bolek(qatlar, T("Teyyar uslub"));
            // The style board is the only board created with names shown under its tiles.
            gUslublar = Taxta(Tema.Scale(108), Tema.Scale(132), true);
            UslublarniSiz();
            // Indices below the preset count apply a built-in style. Higher indices are user
            // styles at i − preset count, whose stored settings are deserialized and copied in
            // through CopyStyleFrom. The controls are then reloaded under the loading flag, and
            // the tile is marked again because KontrollarniYengila resets the style selection to
            // −1.
            gUslublar.Tallandi += delegate(int i)
            {
                if (i < Kart.Uslublar.Length)
                    Kart.UslubniQollan(Kart.Uslublar[i], Tengshek);
                else
                    Tengshek.CopyStyleFrom(KartTengshiki.Deserialize(OzUslubTengshiki(i - Kart.Uslublar.Length)));
                gYuklewatidu = true;
                KontrollarniYengila();
                gYuklewatidu = false;
                gUslublar.Tallanghan = i;
                Yengila();
            };
            // Right-click offers deletion for user styles only; preset tiles return at once.
            gUslublar.OngChekildi += delegate(int i, Point nerde)
            {
                if (i < Kart.Uslublar.Length) return; // yasalma uslub öchürülmeydu
                var menyu = new ContextMenuStrip { Font = Font, Renderer = new PremiumRenderer(),
                    RightToLeft = gOng ? RightToLeft.Yes : RightToLeft.No };
                menyu.Items.Add(T("Öchürüsh"), null, delegate
                {
                    // Uses the same index mapping as selection. The board is rebuilt and the
                    // selection cleared because every later tile index shifts down by one.
                    gOzUslublar.RemoveAt(i - Kart.Uslublar.Length);
                    UslublarniSiz();
                    gUslublar.Tallanghan = -1;
                });
                // Disposal is posted with BeginInvoke so the menu is not disposed while its own
                // Closed event is still running.
                menyu.Closed += delegate { BeginInvoke((Action)menyu.Dispose); };
                menyu.Show(gUslublar, nerde);
            };
            qatlar.Add(gUslublar);
            Boshluq(qatlar, 8);
            var knUslub = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Belgisi = "\uE710", Ong = gOng, Font = Font,
                Text = T("Hazirqi uslubni saqlash"), Height = Tema.Scale(32) };
            knUslub.Click += delegate { UslubniSaqla(); };
            qatlar.Add(Qur("", knUslub));

            // Ölchem
            Bolek(qatlar, T("Ölchem"));
            // Size board. Each tile shows the size name with its pixel dimensions as a tooltip and
            // a painted shape from OlchemBelgisi.
            gOlchemler = Taxta(Tema.Scale(170), Tema.Scale(70), false);
            foreach (KartOlchimi olchem in Kart.Olchemler)
            {
                gOlchemler.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Izahat = T(olchem.Isim) + " · " + olchem.Width + " × " + olchem.Height,
                    Painter = delegate(Graphics g, Rectangle r) { OlchemBelgisi(g, r, olchem); }
                });
            }
            // The tile index is stored directly as Olchem, so the tile order has to match
            // Kart.Olchemler.
            gOlchemler.Tallandi += delegate(int i)
            {
                Tengshek.Olchem = i;
                Yengila();
            };
            qatlar.Add(gOlchemler);

            // Tékist
            Bolek(qatlar, T("Tékist"));
            gMawzu = new YumilaqTextBox { Font = new Font(Tema.UiFont, 11.5f), Dock = DockStyle.Top };
            // On every edit the direction is re-detected from the text, and the rounded wrapper
            // takes the inner box's direction. The value reaches Tengshek only when the change
            // comes from the user, not from loading.
            gMawzu.Qutisi.TextChanged += delegate
            {
                YonilishniBekit(gMawzu.Qutisi);
                gMawzu.RightToLeft = gMawzu.Qutisi.RightToLeft;
                if (!gYuklewatidu) { Tengshek.Title = gMawzu.Text; Yengila(); }
            };
            // Heading row for the title, with an emoji button that inserts into the title's inner
            // text box.
            TekistBeshi(qatlar, T("Mawzu"), gMawzu.Qutisi);
            qatlar.Add(gMawzu);
            Boshluq(qatlar, 10);
            // Borderless multi-line body editor, placed inside a padded panel that draws the
            // rounded frame around it.
            gTekist = new TextBox
            {
                Multiline = true, AcceptsReturn = true, BorderStyle = BorderStyle.None,
                BackColor = Tema.Qara2, ForeColor = Tema.Text, Font = new Font(Tema.UiFont, 11.5f),
                Dock = DockStyle.Fill
            };
            var tekistRamka = new Panel
            {
                Height = Tema.Scale(140), BackColor = Tema.Qara1,
                Padding = new Padding(Tema.Scale(10), Tema.Scale(8), Tema.Scale(10), Tema.Scale(8))
            };
            tekistRamka.Controls.Add(gTekist);
            // Paints the frame with a rounded fill. The border turns blue and thicker while the
            // text box has focus, which is why focus changes invalidate the frame.
            tekistRamka.Paint += delegate(object s, PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                RectangleF r = new RectangleF(0.5f, 0.5f, tekistRamka.Width - 1.5f, tekistRamka.Height - 1.5f);
                Tema.Toldur(g, r, Tema.Qara2, Tema.Scale(6));
                Tema.Chegrila(g, r, gTekist.Focused ? Tema.Blue1 : Tema.Chegra, Tema.Scale(6), gTekist.Focused ? 1.6f : 1f);
            };
            gTekist.GotFocus += delegate { tekistRamka.Invalidate(); };
            gTekist.LostFocus += delegate { tekistRamka.Invalidate(); };
            // Clicking the frame's padding moves focus into the text box.
            tekistRamka.Click += delegate { gTekist.Focus(); };
            gTekist.TextChanged += delegate
            {
                YonilishniBekit(gTekist);
                if (!gYuklewatidu) { Tengshek.Tekist = gTekist.Text; Yengila(); }
            };
            TekistBeshi(qatlar, T("Asasiy tékist"), gTekist);
            qatlar.Add(tekistRamka);
            Boshluq(qatlar, 6);
            swKopBet = new AlmashturghuchKnopka();
            // Turning multi-page on or off resets to the first page, since the page count can
            // change completely.
            swKopBet.Ozgerdi += delegate { if (!gYuklewatidu) { Tengshek.KopBet = swKopBet.Tallandi; gBet = 0; Yengila(); } };
            qatlar.Add(Qur(T("Köp betlik kart"), swKopBet));
            qatlar.Add(KichikMawzu(T("Uzun tékist sighmisa, bir qanche kartigha bölünidu.")));
            Boshluq(qatlar, 10);

            gImza = new YumilaqTextBox { Font = new Font(Tema.UiFont, 11.5f), Dock = DockStyle.Top };
            gImza.Qutisi.TextChanged += delegate
            {
                YonilishniBekit(gImza.Qutisi);
                gImza.RightToLeft = gImza.Qutisi.RightToLeft;
                if (!gYuklewatidu) { Tengshek.Signature = gImza.Text; Yengila(); }
            };
            TekistBeshi(qatlar, T("Imza (kanal, tor béket, isim)"), gImza.Qutisi);
            qatlar.Add(gImza);

            Bolek(qatlar, T("Xet nusxisi"));
            // Both font lists are sorted the same way: names starting with the prefix tested below
            // come first, then everything in alphabetical order.
            gFont = PremiumDialog.TizimQutisi();
            ((PremiumTizim)gFont).XetKorset = true; // her biri öz xéti bilen
            string[] fontlar = Kart.Fontlar.OrderBy(f =>
                f.StartsWith("UKIJ", StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(f => f).ToArray();
            gFont.Items.AddRange(fontlar);
            gFont.Dock = DockStyle.Top;
            gFont.SelectedIndexChanged += delegate
            {
                if (gYuklewatidu || gFont.SelectedItem == null) return;
                Tengshek.Font = (string)gFont.SelectedItem;
                Yengila();
            };
            qatlar.Add(KichikMawzu(T("Asasiy tékist xéti")));
            qatlar.Add(gFont);
            Boshluq(qatlar, 8);
            gMawzuFont = PremiumDialog.TizimQutisi();
            ((PremiumTizim)gMawzuFont).XetKorset = true;
            // Item 0 means "same as body text" and is stored as an empty string; the real font
            // names follow it, so SelectedItem can be stored directly for any other index.
            gMawzuFont.Items.Add(T("Asasiy tékist bilen birxil"));
            gMawzuFont.Items.AddRange(fontlar);
            gMawzuFont.SelectedIndexChanged += delegate
            {
                if (gYuklewatidu || gMawzuFont.SelectedIndex < 0) return;
                Tengshek.MawzuFont = gMawzuFont.SelectedIndex == 0 ? "" : (string)gMawzuFont.SelectedItem;
                Yengila();
            };
            qatlar.Add(KichikMawzu(T("Mawzu xéti")));
            qatlar.Add(gMawzuFont);
            Boshluq(qatlar, 6);
            swQelin = new AlmashturghuchKnopka();
            swQelin.Ozgerdi += delegate { if (!gYuklewatidu) { Tengshek.Qelin = swQelin.Tallandi; Yengila(); } };
            qatlar.Add(Qur(T("Qélin xet"), swQelin));
            swApto = new AlmashturghuchKnopka();
            // Font size slider from 24 to 140 in steps of 1, labelled as a whole number. It is
            // disabled while automatic sizing is on, both here and in KontrollarniYengila.
            gChongluq = Tayaq(24, 140, 1, delegate(float v) { return ((int)v).ToString(); });
            swApto.Ozgerdi += delegate
            {
                gChongluq.Enabled = !swApto.Tallandi;
                if (!gYuklewatidu) { Tengshek.AptoChongluq = swApto.Tallandi; Yengila(); }
            };
            gChongluq.ValueChanged += delegate { if (!gYuklewatidu) { Tengshek.Chongluq = gChongluq.Qimmet; Yengila(); } };
            qatlar.Add(Qur(T("Chongluqni özi tallash"), swApto));
            qatlar.Add(Qur(T("Xet chongluqi"), gChongluq));
            // Three alignment buttons that act as a radio group: a click stores index 0–2 in
            // Tekshilesh and marks only the clicked button as selected.
            var teripler = new Panel { Height = Tema.Scale(36) };
            string[] teripBelgileri = { "\uE8E2", "\uE8E3", "\uE8E4" };
            gTekshilesh = new PremiumKnopka[3];
            for (int i = 0; i < 3; i++)
            {
                // Copy of the loop counter for the closure. The handlers run after the loop, when
                // i would be 3 for every one of them.
                int ii = i;
                var kn = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Belgisi = teripBelgileri[i], Height = Tema.Scale(34) };
                kn.KenglikniTengshe();
                kn.Click += delegate { Tengshek.Tekshilesh = ii; for (int j = 0; j < 3; j++) gTekshilesh[j].Tallandi = j == ii; Yengila(); };
                gTekshilesh[i] = kn;
                kn.Location = new Point(i * (kn.Width + Tema.Scale(6)), 0);
                teripler.Controls.Add(kn);
            }
            // Panel width is three button widths plus two 6 px gaps. Example: buttons 34 wide give
            // 3·34 + 12 = 114 at 100% scaling.
            teripler.Width = 3 * gTekshilesh[0].Width + 2 * Tema.Scale(6);
            qatlar.Add(Qur(T("Tekshilesh"), teripler));
            // Line spacing from 1.00 to 2.20 in 0.05 steps, shown with two decimals.
            gAriliq = Tayaq(1f, 2.2f, 0.05f, delegate(float v) { return v.ToString("0.00"); });
            gAriliq.ValueChanged += delegate { if (!gYuklewatidu) { Tengshek.QurAriliqi = gAriliq.Qimmet; Yengila(); } };
            qatlar.Add(Qur(T("Qur ariliqi"), gAriliq));
            swXetAvto = new AlmashturghuchKnopka();
            gXetRengi = new RengKnopkisi();
            // With automatic text colour on, the colour picker is disabled and the renderer's
            // automatic choice is used.
            swXetAvto.Ozgerdi += delegate
            {
                gXetRengi.Enabled = !swXetAvto.Tallandi;
                if (!gYuklewatidu) { Tengshek.XetRengiAvto = swXetAvto.Tallandi; Yengila(); }
            };
            gXetRengi.ColorChanged += delegate { Tengshek.XetRengi = gXetRengi.Reng; Yengila(); };
            qatlar.Add(Qur(T("Xet renggini özi tallash"), swXetAvto));
            qatlar.Add(Qur(T("Xet renggi"), gXetRengi));

            // Tégi
            Bolek(qatlar, T("Tégi"));
            // Background board: one tile per preset gradient, then the custom-colour tile at
            // OziTeg, then the image tile at ResimTeg.
            gTegler = Taxta(Tema.Scale(46), Tema.Scale(46), false);
            for (int i = 0; i < Kart.Tegler.Length; i++)
            {
                KartTegi teg = Kart.Tegler[i];
                gTegler.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Izahat = T(teg.Isim),
                    Painter = delegate(Graphics g, Rectangle r) { Tegrengi(g, r, teg.Reng1, teg.Reng2, teg.Bulung); }
                });
            }
            // This tile paints from Tengshek's current custom colours, so it has to be invalidated
            // whenever those colours or the angle change.
            gTegler.Turler.Add(new TallashTaxtisi.TileItem
            {
                Izahat = T("Özingiz tallighan reng"),
                Painter = delegate(Graphics g, Rectangle r)
                {
                    Tegrengi(g, r, Tengshek.Reng1, Tengshek.Reng2, Tengshek.Bulung);
                    Belge.Siz(g, "\uE790", Tema.Scale(14), Color.White, r);
                }
            });
            gTegler.Turler.Add(new TallashTaxtisi.TileItem
            {
                Izahat = T("Resim"),
                Painter = delegate(Graphics g, Rectangle r) { Belge.Siz(g, "\uE91B", Tema.Scale(16), Tema.Text, r); }
            });
            // Choosing the image tile with no usable image file opens the file picker. If the user
            // cancels, the highlight goes back to the current background and nothing changes.
            // Otherwise the type is set from the index, and Teg is overwritten only for preset
            // tiles, so the last preset index survives a switch to custom or image.
            gTegler.Tallandi += delegate(int i)
            {
                if (i == ResimTeg && (string.IsNullOrEmpty(Tengshek.Resim) || !System.IO.File.Exists(Tengshek.Resim)) && !ResimTalla())
                {
                    gTegler.Tallanghan = TegIndeksi();
                    return;
                }
                Tengshek.TegTuri = i == OziTeg ? TegTuri.Custom : i == ResimTeg ? TegTuri.Resim : TegTuri.Tor;
                if (i < OziTeg) Tengshek.Teg = i;
                TegQatarliriniKorset();
                Yengila();
            };
            qatlar.Add(gTegler);
            Boshluq(qatlar, 6);
            gReng1 = new RengKnopkisi();
            gReng2 = new RengKnopkisi();
            // Colour edits repaint the background board because the custom tile draws itself from
            // these colours.
            gReng1.ColorChanged += delegate { Tengshek.Reng1 = gReng1.Reng; gTegler.Invalidate(); Yengila(); };
            gReng2.ColorChanged += delegate { Tengshek.Reng2 = gReng2.Reng; gTegler.Invalidate(); Yengila(); };
            // Gradient angle from 0 to 360 in 5° steps, labelled like "45°".
            gBulung = Tayaq(0f, 360f, 5f, delegate(float v) { return ((int)v) + "°"; });
            gBulung.ValueChanged += delegate { if (!gYuklewatidu) { Tengshek.Bulung = gBulung.Qimmet; gTegler.Invalidate(); Yengila(); } };
            gOziQatar1 = Qur(T("Birinchi reng"), gReng1);
            gOziQatar2 = Qur(T("Ikkinchi reng"), gReng2);
            gOziQatar3 = Qur(T("Yönilish"), gBulung);
            qatlar.Add(gOziQatar1);
            qatlar.Add(gOziQatar2);
            qatlar.Add(gOziQatar3);
            var knResim = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Belgisi = "\uE8E5", Ong = gOng, Font = Font,
                Text = T("Resim tallash"), Height = Tema.Scale(32) };
            // Picking an image from this button switches the background to image and marks the
            // image tile; a cancelled dialog leaves everything as it was.
            knResim.Click += delegate
            {
                if (ResimTalla())
                {
                    Tengshek.TegTuri = TegTuri.Resim;
                    gTegler.Tallanghan = ResimTeg;
                    Yengila();
                }
            };
            // Darkening over the image from 0 to 0.85, shown as a rounded percentage; for example
            // 0.35 shows as "35%".
            gQarangghuluq = Tayaq(0f, 0.85f, 0.05f,
                delegate(float v) { return ((int)Math.Round(v * 100)) + "%"; });
            gQarangghuluq.ValueChanged += delegate { if (!gYuklewatidu) { Tengshek.Qarangghuluq = gQarangghuluq.Qimmet; Yengila(); } };
            gResimQatar1 = Qur(T("Resim"), knResim);
            gResimQatar2 = Qur(T("Qarangghulitish"), gQarangghuluq);
            qatlar.Add(gResimQatar1);
            qatlar.Add(gResimQatar2);

            // Bézek
            Bolek(qatlar, T("Bézek"));
            qatlar.Add(KichikMawzu(T("Chégra")));
            // Border board. Each tile is drawn by ChegraBelgisi over the current background in the
            // current accent colour, which is why Yengila and TegQatarliriniKorset invalidate it.
            gChegralar = Taxta(Tema.Scale(74), Tema.Scale(74), false);
            for (int i = 0; i < Kart.Chegralar.Length; i++)
            {
                int ii = i;
                gChegralar.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Izahat = T(Kart.Chegralar[i]),
                    Painter = delegate(Graphics g, Rectangle r) { ChegraBelgisi(g, r, ii); }
                });
            }
            gChegralar.Tallandi += delegate(int i) { Tengshek.Chegra = i; Yengila(); };
            qatlar.Add(gChegralar);
            Boshluq(qatlar, 10);
            qatlar.Add(KichikMawzu(T("Ayrighuch (mawzu bilen tékist arisida)")));
            // Separator board. Tile 0 is drawn as a text label and has no bitmap; every other tile
            // gets a pre-rendered separator image, disposed when the form closes.
            gAyrighuchlar = Taxta(Tema.Scale(96), Tema.Scale(44), false);
            for (int i = 0; i < Kart.Ayrighuchlar.Length; i++)
            {
                int ii = i;
                gAyrighuchlar.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Izahat = T(Kart.Ayrighuchlar[i]),
                    Resim = i == 0 ? null : KartSizghuchi.AyrighuchResimi(i, Tema.Scale(150), Tema.Scale(44), Tema.Text),
                    Painter = i == 0 ? (Action<Graphics, Rectangle>)delegate(Graphics g, Rectangle r)
                    {
                        TextRenderer.DrawText(g, T("Yoq"), Font, r, Tema.TextMuted,
                            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    } : null
                });
            }
            gAyrighuchlar.Tallandi += delegate(int i) { Tengshek.Ayrighuch = i; Yengila(); };
            qatlar.Add(gAyrighuchlar);
            Boshluq(qatlar, 10);
            qatlar.Add(KichikMawzu(T("Bézek renggi")));
            // Accent colour board. Its tiles have no tooltip; the painter draws a swatch and the
            // name itself.
            gBezekRengliri = Taxta(Tema.Scale(118), Tema.Scale(36), false);
            for (int i = 0; i < Kart.BezekRengliri.Length; i++)
            {
                int ii = i;
                string isim = T(Kart.BezekRengliri[i]);
                gBezekRengliri.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Painter = delegate(Graphics g, Rectangle r) { BezekRengiBelgisi(g, r, ii, isim); }
                });
            }
            gBezekRengliri.Tallandi += delegate(int i) { Tengshek.BezekRengi = i; Yengila(); };
            qatlar.Add(gBezekRengliri);

            Bolek(qatlar, T("Logo"));
            // Logo pick and remove buttons side by side; mirrored mode swaps which one comes
            // first.
            var qaturma = new Panel { Height = Tema.Scale(34) };
            var knLogo = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Belgisi = "\uE8E5", Ong = gOng, Font = Font,
                Text = T("Logo tallash"), Height = Tema.Scale(32) };
            gLogoOchur = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Belgisi = "\uE74D", Font = Font,
                Text = "", Height = Tema.Scale(32) };
            gLogoOchur.KenglikniTengshe();
            new ToolTip().SetToolTip(gLogoOchur, T("Logoni éliwétish"));
            knLogo.Click += delegate { if (LogoTalla()) { LogoQatarliriniKorset(); Yengila(); } };
            gLogoOchur.Click += delegate
            {
                // An empty path means no logo; LogoQatarliriniKorset then hides the position and
                // size rows and disables this button.
                Tengshek.Logo = "";
                LogoQatarliriniKorset();
                Yengila();
            };
            qaturma.Controls.Add(knLogo);
            qaturma.Controls.Add(gLogoOchur);
            qaturma.Width = knLogo.Width + Tema.Scale(6) + gLogoOchur.Width;
            knLogo.Location = new Point(gOng ? gLogoOchur.Width + Tema.Scale(6) : 0, 1);
            gLogoOchur.Location = new Point(gOng ? 0 : knLogo.Width + Tema.Scale(6), 1);
            qatlar.Add(Qur(T("Logo resimi"), qaturma));
            gLogoQatar1 = KichikMawzu(T("Orni"));
            gLogoOrni = Taxta(Tema.Scale(54), Tema.Scale(42), false);
            // Position index layout: 0–2 are top and 3–5 bottom, and index % 3 picks the
            // horizontal slot, as drawn by LogoOrniBelgisi.
            string[] ornilar = { "Yuqiri ong", "Yuqiri ottura", "Yuqiri sol", "Töwen ong", "Töwen ottura", "Töwen sol" };
            for (int i = 0; i < ornilar.Length; i++)
            {
                int ii = i;
                gLogoOrni.Turler.Add(new TallashTaxtisi.TileItem
                {
                    Izahat = T(ornilar[i]),
                    Painter = delegate(Graphics g, Rectangle r) { LogoOrniBelgisi(g, r, ii); }
                });
            }
            gLogoOrni.Tallandi += delegate(int i)
            {
                Tengshek.LogoOrni = i;
                Yengila();
            };
            // Logo size from 6% to 30% and opacity from 20% to 100%, both labelled as rounded
            // percentages.
            gLogoChongluqi = Tayaq(0.06f, 0.3f, 0.01f, delegate(float v) { return ((int)Math.Round(v * 100)) + "%"; });
            gLogoChongluqi.ValueChanged += delegate
            {
                if (!gYuklewatidu) { Tengshek.LogoChongluqi = gLogoChongluqi.Qimmet; Yengila(); }
            };
            gLogoSuzukluki = Tayaq(0.2f, 1, 0.05f, delegate(float v) { return ((int)Math.Round(v * 100)) + "%"; });
            gLogoSuzukluki.ValueChanged += delegate
            {
                if (!gYuklewatidu) { Tengshek.LogoSuzukluki = gLogoSuzukluki.Qimmet; Yengila(); }
            };
            gLogoQatar3 = Qur(T("Logo chongluqi"), gLogoChongluqi);
            gLogoQatar4 = Qur(T("Körünüsh derijisi"), gLogoSuzukluki);
            qatlar.Add(gLogoQatar1);
            qatlar.Add(gLogoOrni);
            qatlar.Add(gLogoQatar3);
            qatlar.Add(gLogoQatar4);

            // Added in reverse with Dock = Top. The last-added control docks first at the very
            // top, so qatlar[0] ends up topmost and the visual order matches the list.
            for (int i = qatlar.Count - 1; i >= 0; i--)
            {
                qatlar[i].Dock = DockStyle.Top;
                panel.Controls.Add(qatlar[i]);
            }
            return panel;
        }

        /// <summary>
        /// Creates a tile board with the given tile size; isim turns on names under the tiles.
        /// </summary>
        private TallashTaxtisi Taxta(int w, int h, bool isim)
        {
            return new TallashTaxtisi { KartW = w, KartH = h, IsimKorset = isim, RightToLeft = gOng, Font = Font };
        }

        /// <summary>
        /// Creates a slider with range, step and label formatter, a fixed width of 210 scaled
        /// pixels, and the form's direction.
        /// </summary>
        private SiliqTayaq Tayaq(float min, float max, float qedem, Func<float, string> format)
        {
            return new SiliqTayaq { Min = min, Max = max, Qedem = qedem, Format = format, RightToLeft = gOng, Font = Font,
                Width = Tema.Scale(210) };
        }

        /// <summary>
        /// Adds a section heading as a 14 px gap, the heading label, a one-pixel rule and a 10 px
        /// gap, all as separate rows.
        /// </summary>
        private void Bolek(List<Control> qatlar, string xet)
        {
            Boshluq(qatlar, 14);
            Label mawzu = PremiumDialog.BolekMawzusi(xet);
            mawzu.TextAlign = ContentAlignment.BottomLeft;
            mawzu.RightToLeft = gOng ? RightToLeft.Yes : RightToLeft.No;
            qatlar.Add(mawzu);
            qatlar.Add(new Panel { Height = 1, BackColor = Tema.Chegra });
            Boshluq(qatlar, 10);
        }

        private Label KichikMawzu(string xet)
        {
            return new Label
            {
                Text = xet, AutoSize = false, Height = Tema.Scale(26), ForeColor = Tema.TextMuted,
                TextAlign = ContentAlignment.MiddleLeft,
                RightToLeft = gOng ? RightToLeft.Yes : RightToLeft.No
            };
        }

        /// <summary>
        /// Adds an empty spacer row; h is given unscaled and scaled here.
        /// </summary>
        private static void Boshluq(List<Control> qatlar, int h)
        {
            qatlar.Add(new Panel { Height = Tema.Scale(h) });
        }

        /// <summary>
        /// Builds a 42 px row with the control centred vertically at one edge and the label filling
        /// the rest minus a 12 px gap, mirrored when gOng is set. Placement happens on Resize
        /// because the row's width is known only after docking.
        /// </summary>
        private Control Qur(string isim, Control c)
        {
            var qur = new Panel { Height = Tema.Scale(42) };
            var l = new Label
            {
                Text = isim, AutoSize = false, ForeColor = Tema.Text, TextAlign = ContentAlignment.MiddleLeft,
                RightToLeft = gOng ? RightToLeft.Yes : RightToLeft.No, AutoEllipsis = true
            };
            qur.Controls.Add(c);
            qur.Controls.Add(l);
            qur.Resize += delegate
            {
                int ust = (qur.Height - c.Height) / 2;
                c.Location = new Point(gOng ? 0 : qur.Width - c.Width, ust);
                int geng = Math.Max(10, qur.Width - c.Width - Tema.Scale(12));
                l.SetBounds(gOng ? qur.Width - geng : 0, 0, geng, qur.Height);
            };
            return qur;
        }

        /// <summary>
        /// Adds a labelled row with an emoji picker button. The chosen emoji replaces the target
        /// box's selection, or is inserted at the caret when nothing is selected, and focus returns
        /// to the box. The row is then reduced to 36 px.
        /// </summary>
        private void TekistBeshi(List<Control> qatlar, string isim, TextBox nishan)
        {
            var kn = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Height = Tema.Scale(30), Font = Font,
                Text = "", Belgisi = "\uE76E" };
            kn.KenglikniTengshe();
            kn.Click += delegate
            {
                EmojiTaxtisi.CreateDropDown(kn, delegate(string emoji)
                {
                    nishan.SelectedText = emoji;
                    nishan.Focus();
                });
            };
            new ToolTip().SetToolTip(kn, T("Émoji qoshush"));
            Control qur = Qur(isim, kn);
            qur.Height = Tema.Scale(36);
            qatlar.Add(qur);
        }

        /// <summary>
        /// Sets the box direction from its text. Empty text keeps the previous direction, and the
        /// property is assigned only when it actually differs.
        /// </summary>
        private static void YonilishniBekit(TextBox t)
        {
            RightToLeft yon = Kart.OngdinSolgha(t.Text) ? RightToLeft.Yes : RightToLeft.No;
            if (t.Text.Length > 0 && t.RightToLeft != yon) t.RightToLeft = yon;
        }

        /// <summary>
        /// Maps the background type back to its tile: custom goes to OziTeg, image to ResimTeg, and
        /// anything else to the stored preset index.
        /// </summary>
        private int TegIndeksi()
        {
            return Tengshek.TegTuri == TegTuri.Custom ? OziTeg : Tengshek.TegTuri == TegTuri.Resim ? ResimTeg : Tengshek.Teg;
        }

        /// <summary>
        /// Must run with gYuklewatidu set. Otherwise every assignment below would write back into
        /// Tengshek and schedule renders.
        /// </summary>
        private void KontrollarniYengila()
        {
            KartTengshiki k = Tengshek;
            gUslublar.Tallanghan = -1;
            gOlchemler.Tallanghan = k.Olchem;
            gMawzu.Text = k.Title;
            gTekist.Text = k.Tekist;
            gImza.Text = k.Signature;
            // An unknown body font falls back to a specific font name. If that is missing as well,
            // Math.Max(0, −1) selects the first list item.
            int font = gFont.Items.IndexOf(k.Font);
            if (font < 0) font = gFont.Items.IndexOf("UKIJ Tuz");
            gFont.SelectedIndex = Math.Max(0, font);
            // An empty title font selects item 0 ("same as body"). An unknown name gives IndexOf
            // −1, which also ends up at item 0.
            int mawzuFont = string.IsNullOrEmpty(k.MawzuFont) ? 0 : gMawzuFont.Items.IndexOf(k.MawzuFont);
            gMawzuFont.SelectedIndex = Math.Max(0, mawzuFont);
            swQelin.Tallandi = k.Qelin;
            swApto.Tallandi = k.AptoChongluq;
            gChongluq.Qimmet = k.Chongluq;
            gChongluq.Enabled = !k.AptoChongluq;
            for (int i = 0; i < 3; i++) gTekshilesh[i].Tallandi = i == k.Tekshilesh;
            gAriliq.Qimmet = k.QurAriliqi;
            swXetAvto.Tallandi = k.XetRengiAvto;
            gXetRengi.Reng = k.XetRengi;
            gXetRengi.Enabled = !k.XetRengiAvto;
            gTegler.Tallanghan = TegIndeksi();
            gReng1.Reng = k.Reng1;
            gReng2.Reng = k.Reng2;
            gBulung.Qimmet = k.Bulung;
            gQarangghuluq.Qimmet = k.Qarangghuluq;
            gChegralar.Tallanghan = k.Chegra;
            gAyrighuchlar.Tallanghan = k.Ayrighuch;
            gBezekRengliri.Tallanghan = k.BezekRengi;
            swKopBet.Tallandi = k.KopBet;
            gLogoOrni.Tallanghan = k.LogoOrni;
            gLogoChongluqi.Qimmet = k.LogoChongluqi;
            gLogoSuzukluki.Qimmet = k.LogoSuzukluki;
            // Row visibility depends on the logo path and background type just loaded, so it is
            // refreshed last.
            LogoQatarliriniKorset();
            TegQatarliriniKorset();
        }

        /// <summary>
        /// Shows the custom-colour rows only for the custom type and the image rows only for the
        /// image type. The border and accent boards are repainted because their tiles draw over the
        /// current background.
        /// </summary>
        private void TegQatarliriniKorset()
        {
            bool ozi = Tengshek.TegTuri == TegTuri.Custom;
            bool resim = Tengshek.TegTuri == TegTuri.Resim;
            gOziQatar1.Visible = gOziQatar2.Visible = gOziQatar3.Visible = ozi;
            gResimQatar1.Visible = gResimQatar2.Visible = resim;
            gChegralar.Invalidate();
            gBezekRengliri.Invalidate();
        }

        /// <summary>
        /// Stores the chosen file path and reports whether a file was picked. It does not change
        /// the background type; callers do that.
        /// </summary>
        private bool ResimTalla()
        {
            using (var d = new OpenFileDialog { Filter = T("Resim") + "|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.webp;*.tif;*.tiff" })
            {
                if (d.ShowDialog(this) != DialogResult.OK) return false;
                Tengshek.Resim = d.FileName;
                return true;
            }
        }

        /// <summary>
        /// Skipped while loading. Otherwise it repaints the two boards that mirror the current look
        /// and restarts the debounce timer, so the preview updates once, 60 ms after the last call.
        /// </summary>
        private void Yengila()
        {
            if (gYuklewatidu) return;
            gChegralar.Invalidate();
            gBezekRengliri.Invalidate();
            gWaqit.Stop();
            gWaqit.Start();
        }

        /// <summary>
        /// The first render waits until the form is shown, when the preview has its real size.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            KorunushniSiz();
        }

        /// <summary>
        /// Renders the current page at the largest scale that fits the preview. Example: a 600×400
        /// area and a 1080×1080 card give min(0.556, 0.370) = 0.370. A collapsed preview gives 0
        /// and returns before any work. Pages are recomputed each time and gBet is clamped, so
        /// shortening the text from 3 pages to 1 moves page index 2 to 0.
        /// </summary>
        private void KorunushniSiz()
        {
            KartOlchimi o = Tengshek.Olchimi;
            Rectangle r = gKorunush.KartRayoni;
            float scale = Math.Min((float)r.Width / o.Width, (float)r.Height / o.Height);
            if (scale <= 0) return;
            gBetler = KartSizghuchi.Betler(Tengshek);
            gBet = Math.Max(0, Math.Min(gBet, gBetler.Count - 1));
            bool sighmidi;
            gKorunush.Resim = KartSizghuchi.RenderCard(gBetler[gBet], scale, out sighmidi);
            gKorunush.BetSani = gBetler.Count;
            gKorunush.CurrentBet = gBet;
            gKorunush.Izahat = o.Nisbet + "  ·  " + o.Width + " × " + o.Height + "  ·  " + o.Supa;
            // The warning text depends on KopBet. When it is off, the hint also suggests
            // turning on multi-page cards.
            gKorunush.Agahlandurush = !sighmidi ? ""
                : Tengshek.KopBet
                    ? T("Tékist sighmidi: tékistni qisqartip yaki xet chongluqini kichiklitip béqing.")
                    : T("Tékist sighmidi: tékistni qisqartip, xet chongluqini kichiklitip yaki «Köp betlik kart»ni échip béqing.");
        }

        /// <summary>
        /// Shows a status message and restarts the 5-second countdown that clears it.
        /// </summary>
        private void Halet(string xet)
        {
            gHalet.Text = xet;
            gHaletWaqit.Stop();
            gHaletWaqit.Start();
        }

        /// <summary>Pütkül ölchem boyiche chong toluq resim (shekilge tartqanda körünüshni qozghimidu).</summary>
        private Bitmap ToluqResim()
        {
            var betler = KartSizghuchi.Betler(Tengshek);
            bool sighmidi;
            return KartSizghuchi.RenderCard(betler[Math.Max(0, Math.Min(gBet, betler.Count - 1))], 1f, out sighmidi);
        }

        /// <summary>
        /// JPEG output uses the JPEG encoder at quality 95 on a flattened 24-bit copy, since JPEG
        /// stores no alpha; PNG output saves the bitmap unchanged, transparency included.
        /// </summary>
        private static void ResimSaqla(Bitmap b, string yol, bool jpeg)
        {
            if (jpeg)
            {
                var kodek = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders()
                    .First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                using (var par = new System.Drawing.Imaging.EncoderParameters(1))
                using (Bitmap kop = Rgb(b))
                {
                    par.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
                    kop.Save(yol, kodek, par);
                }
            }
            else
                b.Save(yol, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Returns a new 24-bit bitmap with the source drawn over white, so transparent areas come
        /// out white. The caller disposes it.
        /// </summary>
        private static Bitmap Rgb(Bitmap b)
        {
            var t = new Bitmap(b.Width, b.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(t))
            {
                g.Clear(Color.White);
                g.DrawImageUnscaled(b, 0, 0);
            }
            return t;
        }

        /// <summary>
        /// File name built from a fixed prefix, the local time as yyyyMMdd-HHmmss, and the given
        /// extension; an empty extension gives just the base name.
        /// </summary>
        private string HojjetIsmi(string kengeytme)
        {
            return "Norvario-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + kengeytme;
        }

        /// <summary>
        /// Saves every page at full size. JPEG is chosen by the second filter or a .jpg/.jpeg name.
        /// One page keeps the exact name; several pages become base-1.ext, base-2.ext and so on in
        /// the same folder (for example card-1.png to card-3.png). Any exception goes to the status
        /// label instead of propagating.
        /// </summary>
        private void Saqla()
        {
            using (var d = new SaveFileDialog { Filter = "PNG|*.png|JPEG|*.jpg", FileName = HojjetIsmi(".png"), InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) })
            {
                if (d.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    bool jpeg = d.FilterIndex == 2 || d.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                        || d.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase);
                    var betler = KartSizghuchi.Betler(Tengshek);
                    string qisquch = System.IO.Path.GetDirectoryName(d.FileName);
                    string asas = System.IO.Path.GetFileNameWithoutExtension(d.FileName);
                    string kengeytme = System.IO.Path.GetExtension(d.FileName);
                    for (int i = 0; i < betler.Count; i++)
                    {
                        string yol = betler.Count == 1 ? d.FileName : System.IO.Path.Combine(qisquch, asas + "-" + (i + 1) + kengeytme);
                        bool dummy;
                        using (Bitmap b = KartSizghuchi.RenderCard(betler[i], 1f, out dummy)) ResimSaqla(b, yol, jpeg);
                    }
                    Halet(betler.Count == 1
                        ? T("Saqlandi") + ": " + d.FileName
                        : string.Format(T("{0} bet saqlandi: {1}"), betler.Count, qisquch));
                }
                catch (Exception ex)
                {
                    Halet(T("Saqlighili bolmidi") + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Puts the current page on the clipboard in two forms: a white-backed 24-bit image for the
        /// standard image format, and the original with transparency as a PNG stream under the
        /// "PNG" format name. The second argument true keeps the data after the program exits.
        /// </summary>
        private void Kochur()
        {
            try
            {
                using (Bitmap b = ToluqResim())
                using (Bitmap rgb = Rgb(b))
                {
                    var data = new DataObject();
                    data.SetImage(rgb);
                    var ms = new System.IO.MemoryStream();
                    b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    data.SetData("PNG", false, ms);
                    Clipboard.SetDataObject(data, true);
                }
                Halet(string.Format(T("Köchürüldi: {0} yaki bashqa programmigha chaplang ({1})."),
                    "Telegram, Facebook", "Ctrl+V"));
            }
            catch (Exception ex)
            {
                Halet(T("Köchürgili bolmidi") + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Runs as an async void click handler, so every failure is caught here. First all pages
        /// are written as PNGs to a fixed temporary folder; a failure there reports and stops. Then
        /// the share call is awaited, and if it throws, the current page is copied to the clipboard
        /// and the status says to paste it instead.
        /// </summary>
        private async void Hembehirle()
        {
            var yollar = new List<string>();
            try
            {
                // The folder name is fixed, and its old PNGs are deleted first so earlier shares
                // do not pile up. A file that cannot be deleted, for instance one still in use, is
                // skipped silently.
                string temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "BravoDor-kart");
                System.IO.Directory.CreateDirectory(temp);
                foreach (string kona in System.IO.Directory.GetFiles(temp, "*.png"))
                    try { System.IO.File.Delete(kona); } catch (Exception) { }
                var betler = KartSizghuchi.Betler(Tengshek);
                string isim = HojjetIsmi("");
                for (int i = 0; i < betler.Count; i++)
                {
                    // A single page gets the plain base name; several pages get -1, -2 and so on,
                    // matching Saqla's numbering.
                    string yol = System.IO.Path.Combine(temp, isim + (betler.Count > 1 ? "-" + (i + 1) : "") + ".png");
                    bool sighmidi;
                    using (Bitmap b = KartSizghuchi.RenderCard(betler[i], 1f, out sighmidi)) b.Save(yol, System.Drawing.Imaging.ImageFormat.Png);
                    yollar.Add(yol);
                }
            }
            catch (Exception ex)
            {
                Halet(T("Saqlighili bolmidi") + ": " + ex.Message);
                return;
            }
            try
            {
                await Hembehirlesh.ResimlerniHembehirle(Handle, yollar, T("Resimlik kart"));
            }
            catch (Exception)
            {
                Kochur();
                Halet(T("Hembehirlesh közniki échilmidi; resim köchürüldi, uni chaplap hembehirleng."));
            }
        }

        /// <summary>
        /// Rebuilds the style tiles. Old bitmaps are disposed, then a fixed sample card is rendered
        /// once per preset and once per user style, scaled so its width comes to 96 scaled pixels.
        /// For a card 1000 px wide the scale is 96/1000 = 0.096. User samples clear the signature,
        /// and OlchemniTengshe refits the board to the new tile count.
        /// </summary>
        private void UslublarniSiz()
        {
            foreach (var tur in gUslublar.Turler) if (tur.Resim != null) tur.Resim.Dispose();
            gUslublar.Turler.Clear();
            var misal = new KartTengshiki { Title = T("Misal"), Tekist = "ئانا تىل — قەلبىمىز", Olchem = 1 };
            float scale = (float)Tema.Scale(96) / misal.Olchimi.Width;
            foreach (var uslub in Kart.Uslublar)
            {
                var k = misal.Clone();
                Kart.UslubniQollan(uslub, k);
                gUslublar.Turler.Add(new TallashTaxtisi.TileItem { Isim = T(uslub.Isim), Resim = KartSizghuchi.RenderCard(k, scale, out _) });
            }
            for (int i = 0; i < gOzUslublar.Count; i++)
            {
                var k = misal.Clone();
                k.CopyStyleFrom(KartTengshiki.Deserialize(OzUslubTengshiki(i)));
                k.Signature = "";
                gUslublar.Turler.Add(new TallashTaxtisi.TileItem { Isim = OzUslubIsmi(i), Izahat = T("Öchürüsh üchün ong chéking"), Resim = KartSizghuchi.RenderCard(k, scale, out _) });
            }
            gUslublar.OlchemniTengshe();
        }

        /// <summary>
        /// Name part of a stored style: text before the first separator, or the whole entry when
        /// there is none.
        /// </summary>
        private string OzUslubIsmi(int i)
        {
            string s = gOzUslublar[i];
            int x = s.IndexOf(UslubAyrighuchi);
            return x < 0 ? s : s.Substring(0, x);
        }

        /// <summary>
        /// Settings part of a stored style: text after the first separator, or an empty string that
        /// is still passed to Deserialize.
        /// </summary>
        private string OzUslubTengshiki(int i)
        {
            string s = gOzUslublar[i];
            int x = s.IndexOf(UslubAyrighuchi);
            return x < 0 ? "" : s.Substring(x + 1);
        }

        /// <summary>
        /// Asks for a name, suggesting the next number (with 2 saved styles the default ends in
        /// "3"). A blank or cancelled answer aborts. The name is trimmed and separators and
        /// newlines become spaces, keeping the entry's first separator as the boundary. The new
        /// tile is last in the board and is selected.
        /// </summary>
        private void UslubniSaqla()
        {
            string xet = NameDialog.Sora(this, T("Uslubni saqlash"), T("Uslub ismi"),
                T("Méning uslubum") + " " + (gOzUslublar.Count + 1), gOng, T);
            if (string.IsNullOrWhiteSpace(xet)) return;
            gOzUslublar.Add(xet.Trim().Replace(UslubAyrighuchi, ' ').Replace('\n', ' ') + UslubAyrighuchi + Tengshek.Serialize());
            UslublarniSiz();
            gUslublar.Tallanghan = gUslublar.Turler.Count - 1;
        }

        /// <summary>
        /// Stores the chosen logo path and returns whether a file was picked; callers refresh the
        /// rows and the preview.
        /// </summary>
        private bool LogoTalla()
        {
            using (var d = new OpenFileDialog { Filter = T("Resim") + "|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp" })
            {
                if (d.ShowDialog(this) != DialogResult.OK) return false;
                Tengshek.Logo = d.FileName;
                return true;
            }
        }

        /// <summary>
        /// A path whose file no longer exists counts as no logo: the rows are hidden and the remove
        /// button is disabled.
        /// </summary>
        private void LogoQatarliriniKorset()
        {
            bool logo = !string.IsNullOrEmpty(Tengshek.Logo) && System.IO.File.Exists(Tengshek.Logo);
            gLogoQatar1.Visible = gLogoOrni.Visible = gLogoQatar3.Visible = gLogoQatar4.Visible = logo;
            gLogoOchur.Enabled = logo;
        }

        /// <summary>
        /// Draws a small upright card outline, at most 0.8 of its height wide, with a square
        /// marking the logo spot. orni % 3 gives 0 right, 1 centre, 2 left; orni ≤ 2 means top.
        /// Example: orni 4 puts the square centred at the bottom.
        /// </summary>
        private void LogoOrniBelgisi(Graphics g, Rectangle r, int orni)
        {
            RectangleF belge = RectangleF.Inflate(r, -Tema.Scale(8), -Tema.Scale(4));
            float én = Math.Min(belge.Width, belge.Height * 0.8f);
            RectangleF karta = new RectangleF(belge.X + (belge.Width - én) / 2, belge.Y, én, belge.Height);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Tema.Chegrila(g, karta, Tema.TextMuted, Tema.Scale(3), 1f);
            float logo = Tema.Scale(7);
            float x = orni % 3 == 0 ? karta.Right - logo - Tema.Scale(3)
                : orni % 3 == 2 ? karta.Left + Tema.Scale(3) : karta.Left + (karta.Width - logo) / 2;
            float y = orni <= 2 ? karta.Top + Tema.Scale(3) : karta.Bottom - logo - Tema.Scale(3);
            Tema.Toldur(g, new RectangleF(x, y, logo, logo), Tema.Blue1, Tema.Scale(2));
        }

        /// <summary>
        /// Draws the size shape in a square of side min(height − 8, width / 3), keeping the aspect
        /// ratio. Example: side 60 and a 1080×1920 size give scale min(0.0556, 0.03125), so the
        /// shape is 33.75×60. The ratio text goes in the upper half in a larger font and the
        /// description wraps in the lower half; mirrored mode moves the shape to the right.
        /// </summary>
        private void OlchemBelgisi(Graphics g, Rectangle r, KartOlchimi o)
        {
            int belgi = Math.Min(r.Height - Tema.Scale(8), r.Width / 3);
            float scale = Math.Min((float)belgi / o.Width, (float)belgi / o.Height);
            float nW = o.Width * scale, nH = o.Height * scale;
            RectangleF grt = new RectangleF(gOng ? r.Right - Tema.Scale(4) - belgi + (belgi - nW) / 2 : r.X + Tema.Scale(4) + (belgi - nW) / 2,
                r.Y + (r.Height - nH) / 2, nW, nH);
            Tema.Toldur(g, grt, Color.FromArgb(Tema.Kechilik ? 70 : 40, Tema.Blue1), Tema.Scale(3));
            Tema.Chegrila(g, grt, Tema.Blue1, Tema.Scale(3), 1.4f);
            int chekinish = Tema.Scale(10) + belgi;
            Rectangle ustunki = new Rectangle(gOng ? r.X : r.X + chekinish, r.Y + Tema.Scale(2), r.Width - chekinish, r.Height / 2);
            using (Font chongXet = new Font("Segoe UI Semibold", Tema.Scale(14), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, o.Nisbet, chongXet, ustunki, Tema.Text,
                    TextFormatFlags.NoPadding | TextFormatFlags.Bottom | TextFormatFlags.SingleLine | (gOng ? TextFormatFlags.Right : 0));
            Rectangle pastki = new Rectangle(ustunki.X, r.Y + r.Height / 2 + Tema.Scale(2), ustunki.Width, r.Height / 2 - Tema.Scale(2));
            using (Font kichikXet = new Font("Segoe UI", Tema.Scale(10.5f), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, o.Supa, kichikXet, pastki, Tema.TextMuted,
                    TextFormatFlags.NoPadding | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | (gOng ? TextFormatFlags.Right : 0));
        }

        /// <summary>
        /// The brush rectangle is inflated by one pixel because a LinearGradientBrush repeats its
        /// pattern, and exact edges could pick up the wrapped colour. A faint dark outline is drawn
        /// on top.
        /// </summary>
        private static void Tegrengi(Graphics g, RectangleF r, Color r1, Color r2, float bulung)
        {
            using (GraphicsPath path = Tema.YumilaqTikTotbulung(r, Tema.Scale(5)))
            using (LinearGradientBrush br = new LinearGradientBrush(RectangleF.Inflate(r, 1, 1), r1, r2, bulung))
                g.FillPath(br, path);
            using (GraphicsPath path = Tema.YumilaqTikTotbulung(r, Tema.Scale(5)))
            using (Pen ch = new Pen(Color.FromArgb(30, 0, 0, 0)))
                g.DrawPath(ch, path);
        }

        /// <summary>
        /// Colours used for tile previews. Custom uses the stored colours and angle, image uses a
        /// fixed dark gradient at 135°, and a preset index is clamped into Kart.Tegler's range.
        /// </summary>
        private void HazirqiTeg(out Color r1, out Color r2, out float bulung)
        {
            if (Tengshek.TegTuri == TegTuri.Custom)
            {
                r1 = Tengshek.Reng1; r2 = Tengshek.Reng2; bulung = Tengshek.Bulung;
                return;
            }
            if (Tengshek.TegTuri == TegTuri.Resim)
            {
                r1 = Color.FromArgb(68, 74, 85); r2 = Color.FromArgb(28, 31, 37); bulung = 135;
                return;
            }
            KartTegi teg = Kart.Tegler[Math.Max(0, Math.Min(Kart.Tegler.Length - 1, Tengshek.Teg))];
            r1 = teg.Reng1; r2 = teg.Reng2; bulung = teg.Bulung;
        }

        /// <summary>
        /// Accent colour for tile previews. Style 1 and the default case each pick from a fixed
        /// pair depending on whether the background is light; style 2 follows the text colour. With
        /// automatic text colour, style 2 is dark on light backgrounds and white on dark ones.
        /// </summary>
        private Color BezekRengi(int uslub, bool yoruq)
        {
            switch (uslub)
            {
                case 1: return yoruq ? Color.FromArgb(95, 107, 122) : Color.FromArgb(220, 227, 234);
                case 2: return Tengshek.XetRengiAvto ? (yoruq ? Color.FromArgb(30, 36, 48) : Color.White) : Tengshek.XetRengi;
                default: return yoruq ? Color.FromArgb(168, 120, 31) : Color.FromArgb(232, 194, 106);
            }
        }

        /// <summary>
        /// Draws a border sample over the current background. Brightness above 0.6 counts as light,
        /// except image backgrounds, which are always treated as dark. Style numbers outside 0–6
        /// draw only the background.
        /// </summary>
        private void ChegraBelgisi(Graphics g, Rectangle r, int uslub)
        {
            Color r1, r2; float bulung;
            HazirqiTeg(out r1, out r2, out bulung);
            bool yoruq = Kart.Brightness(r1, r2) > 0.6 && Tengshek.TegTuri != TegTuri.Resim;
            Tegrengi(g, r, r1, r2, bulung);
            Color reng = BezekRengi(Tengshek.BezekRengi, yoruq);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF k = RectangleF.Inflate(r, -Tema.Scale(7), -Tema.Scale(7));
            float qelinliq = Math.Max(1, Tema.Scale(1.2f));
            using (Pen qelem = new Pen(reng, qelinliq))
            using (SolidBrush tolgholi = new SolidBrush(reng))
            {
                switch (uslub)
                {
                    case 0:
                        using (Pen p = new Pen(Color.FromArgb(70, reng), qelinliq) { DashStyle = DashStyle.Dash })
                            g.DrawRectangle(p, k.X, k.Y, k.Width, k.Height);
                        break;
                    case 1: // Yumilaq burjek
                        using (GraphicsPath path = Tema.YumilaqTikTotbulung(k, Tema.Scale(5)))
                            g.DrawPath(qelem, path);
                        break;
                    case 2: // Qosh chegralim
                        using (Pen p = new Pen(reng, qelinliq * 2)) g.DrawRectangle(p, k.X, k.Y, k.Width, k.Height);
                        g.DrawRectangle(qelem, k.X + Tema.Scale(4), k.Y + Tema.Scale(4), k.Width - Tema.Scale(8), k.Height - Tema.Scale(8));
                        break;
                    case 3:
                        // Corner brackets with arms 32% of the inner width. For each corner, yon
                        // holds ±1 factors that point the arms and the small diamond inward from
                        // that corner.
                        float u = k.Width * 0.32f;
                        foreach (PointF yon in new[] { new PointF(1, 1), new PointF(-1, 1), new PointF(1, -1), new PointF(-1, -1) })
                        {
                            float x = yon.X > 0 ? k.Left : k.Right, y = yon.Y > 0 ? k.Top : k.Bottom;
                            g.DrawLines(qelem, new[] {
                                new PointF(x, y + yon.Y * u), new PointF(x, y), new PointF(x + yon.X * u, y) });
                            float o = Tema.Scale(4);
                            g.FillPolygon(tolgholi, new[] { new PointF(x + yon.X * (o + 2), y + yon.Y * 2),
                                new PointF(x + yon.X * (2 * o + 2), y + yon.Y * (o + 2)),
                                new PointF(x + yon.X * (o + 2), y + yon.Y * (2 * o + 2)),
                                new PointF(x + yon.X * 2, y + yon.Y * (o + 2)) });
                        }
                        break;
                    case 4:
                        g.DrawRectangle(qelem, k.X, k.Y, k.Width, k.Height);
                        // Two frames 9 scaled pixels apart, with four stars per side at 12.5%,
                        // 37.5%, 62.5% and 87.5% along it. The stars sit midway in the gap with a
                        // radius of 0.38 of the gap.
                        float ichkiY = Tema.Scale(9);
                        g.DrawRectangle(qelem, k.X + ichkiY, k.Y + ichkiY, k.Width - 2 * ichkiY, k.Height - 2 * ichkiY);
                        const int nuqtiSani = 4;
                        for (int i = 0; i < nuqtiSani; i++)
                        {
                            float ulush = (i + 0.5f) / nuqtiSani;
                            foreach (PointF merkiz in new[] { new PointF(k.X + k.Width * ulush, k.Y + ichkiY / 2),
                                new PointF(k.X + k.Width * ulush, k.Bottom - ichkiY / 2),
                                new PointF(k.X + ichkiY / 2, k.Y + k.Height * ulush),
                                new PointF(k.Right - ichkiY / 2, k.Y + k.Height * ulush) })
                                Yultuzche(g, tolgholi, merkiz.X, merkiz.Y, ichkiY * 0.38f);
                        }
                        break;
                    case 5: // Yarimchaq agh
                        // Translucent white panel, much more opaque on light backgrounds (alpha
                        // 200) than on dark ones (40).
                        RectangleF agh = RectangleF.Inflate(r, -Tema.Scale(10), -Tema.Scale(10));
                        using (GraphicsPath path = Tema.YumilaqTikTotbulung(agh, Tema.Scale(6)))
                        using (SolidBrush br = new SolidBrush(yoruq ? Color.FromArgb(200, 255, 255, 255)
                            : Color.FromArgb(40, 255, 255, 255)))
                            g.FillPath(br, path);
                        break;
                    case 6: // Nuqtiluq sizik
                        using (Pen p = new Pen(reng, qelinliq * 1.6f) { DashStyle = DashStyle.Dot })
                        using (GraphicsPath path = Tema.YumilaqTikTotbulung(k, Tema.Scale(5)))
                            g.DrawPath(p, path);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills an eight-pointed star: 16 vertices every 22.5°, starting straight up at −π/2,
        /// alternating between the full radius and 0.6 of it.
        /// </summary>
        private static void Yultuzche(Graphics g, Brush br, float x, float y, float r)
        {
            var nuqta = new PointF[16];
            for (int i = 0; i < 16; i++)
            {
                double burj = -Math.PI / 2 + i * Math.PI / 8;
                float uz = i % 2 == 0 ? r : r * 0.6f;
                nuqta[i] = new PointF(x + (float)(Math.Cos(burj) * uz), y + (float)(Math.Sin(burj) * uz));
            }
            g.FillPolygon(br, nuqta);
        }

        /// <summary>
        /// Draws a small swatch of the current background with a dot in the given accent colour,
        /// and the name beside it. Mirrored mode puts the swatch on the right and draws the text
        /// right-to-left.
        /// </summary>
        private void BezekRengiBelgisi(Graphics g, Rectangle r, int uslub, string isim)
        {
            Color r1, r2; float bulung;
            HazirqiTeg(out r1, out r2, out bulung);
            bool yoruq = Kart.Brightness(r1, r2) > 0.6 && Tengshek.TegTuri != TegTuri.Resim;
            int olchem = Tema.Scale(18);
            Rectangle grt = new Rectangle(gOng ? r.Right - olchem - Tema.Scale(2) : r.X + Tema.Scale(2), r.Y + (r.Height - olchem) / 2, olchem, olchem);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Tegrengi(g, grt, r1, r2, bulung);
            using (SolidBrush br = new SolidBrush(BezekRengi(uslub, yoruq)))
                g.FillEllipse(br, RectangleF.Inflate(grt, -Tema.Scale(4), -Tema.Scale(4)));
            Rectangle matin = new Rectangle(gOng ? r.X : grt.Right + Tema.Scale(6), r.Y, r.Width - olchem - Tema.Scale(8), r.Height);
            TextRenderer.DrawText(g, isim, Font, matin, Tema.Text, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                | TextFormatFlags.EndEllipsis | (gOng ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0));
        }

    }
}
