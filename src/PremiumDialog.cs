/*
 * Builds settings dialogs in a shared dark style. The base form sets fixed-dialog behaviour and
 * theme colours at construction. When the theme style changes, it recolours every nested control
 * by mapping each colour of the old style to the same-named colour of the new style. The derived
 * settings dialog lays out labelled rows in a two-column table, seeded from constructor values,
 * and exposes the user's choices through read-only properties. It raises events for style,
 * language and dictionary requests, and on a language change it re-translates every control whose
 * Tag holds an untranslated key.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>
    /// Barliq Premium munasiwetlik / köruniwélerge ortaq taban form:
    /// Istansiyalinishi bilen tayin temiliq + kontélerni tüzitish.
    /// </summary>
    public class PremiumDialog : Form
    {
        /// <summary>
        /// Auto-scaling is turned off because sizes throughout are scaled explicitly through
        /// Tema.Scale.
        /// </summary>
        public PremiumDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Tema.Qara1;
            ForeColor = Tema.Text;
            Font = new Font(Tema.UiFont, 11f);
        }

        /// <summary>
        /// The window chrome is applied here rather than in the constructor because it needs a
        /// window Handle, which exists only from this point on.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Tema.ApplyDarkWindowChrome(Handle);
        }

        /// <summary>
        /// Uslub almashqanda, kona uslubning renglirini yéngi uslubning
        /// renglirige almashturup, ichidiki kontéllarni qaytidin boyaydu.
        /// </summary>
        public void RenglerniAlmashtur(TemaUslubi kona)
        {
            // Builds a lookup from each old-style colour, keyed by ARGB, to its counterpart in the
            // current style. Every name in RengTertipi is read by reflection, so it must be a
            // public int field of TemaUslubi.
            TemaUslubi yeni = Tema.FindStyle(Tema.Achquch);
            var jedwel = new System.Collections.Generic.Dictionary<int, Color>();
            foreach (string ad in RengTertipi)
            {
                FieldInfo f = typeof(TemaUslubi).GetField(ad);
                Color eski = Tema.Reng((int)f.GetValue(kona));
                // When two fields of the old style share a colour, the field earlier in
                // RengTertipi decides the replacement. For example, if Qara1 and Panel were equal,
                // Panel's new colour is ignored.
                if (!jedwel.ContainsKey(eski.ToArgb()))
                    jedwel[eski.ToArgb()] = Tema.Reng((int)f.GetValue(yeni));
            }
            // Chrome is reapplied because the title bar is not a control and the colour walk does
            // not reach it. Invalidate(true) repaints the children too.
            RenglerniAlmashtur(this, jedwel);
            Tema.ApplyDarkWindowChrome(Handle);
            Invalidate(true);
        }

        /// <summary>
        /// The order matters only for resolving duplicate colours, as described in the method
        /// above.
        /// </summary>
        private static readonly string[] RengTertipi =
        {
            "Qara1", "Qara0", "Qara2", "Qara3", "Chegra", "Text", "TextMuted",
            "TextBright", "Panel", "Blue1", "Blue2", "Xata", "XataXet", "Kart1",
        };

        /// <summary>
        /// Recurses through the whole tree, replacing only BackColor and ForeColor values whose
        /// ARGB exactly matches a key. Colours that are not part of the old style are left as they
        /// are.
        /// </summary>
        private static void RenglerniAlmashtur(Control c, System.Collections.Generic.Dictionary<int, Color> jedwel)
        {
            Color yeni;
            if (jedwel.TryGetValue(c.BackColor.ToArgb(), out yeni)) c.BackColor = yeni;
            if (jedwel.TryGetValue(c.ForeColor.ToArgb(), out yeni)) c.ForeColor = yeni;
            foreach (Control k in c.Controls) RenglerniAlmashtur(k, jedwel);
        }

        /// <summary>
        /// Bölek mawzusi üchün qéliq xetlik belge hasil qilidu.
        /// </summary>
        public static Label BolekMawzusi(string xet)
        {
            // Docked to the top with bottom-aligned text and a bottom padding, so the title sits
            // just above whatever follows it.
            return new Label
            {
                Text = xet,
                AutoSize = false,
                Height = Tema.Scale(34),
                Dock = DockStyle.Top,
                ForeColor = Tema.Text,
                Font = new Font(Tema.UiFont, 12f, FontStyle.Bold),
                TextAlign = ContentAlignment.BottomLeft,
                Padding = new Padding(0, 0, 0, Tema.Scale(4)),
            };
        }

        public static ComboBox TizimQutisi()
        {
            // Returns a PremiumTizim typed as ComboBox; the settings dialog casts back to
            // PremiumTizim to enable font previews.
            return new PremiumTizim { Width = Tema.Scale(250) };
        }
    }

    /// <summary>
    /// Tengshek dialogi.
    /// </summary>
    public class TengshekForm : PremiumDialog
    {
        private readonly RengTallighuch gRengler;
        private readonly ComboBox cmbTil;
        private readonly ComboBox cmbFont;
        private readonly ComboBox cmbChongluq;
        private readonly ComboBox cmbSan;
        private readonly ComboBox cmbTezlik;
        /// <summary>
        /// Parallel to cmbTil's items by index: entry i is the code for display item i.
        /// </summary>
        private readonly string[] gTilKodliri;
        private readonly Func<string, string> T;
        /// <summary>
        /// Right-to-left flag, read by the bottom bar's layout handler and by TekistlerniYengila,
        /// and updated by TilniYengila.
        /// </summary>
        private bool gOng;
        private readonly AlmashturghuchKnopka swWindows, swTamamlash, swTuzitish, swAptoSaqla, swSessiye;

        /// <summary>
        /// Returns "windows" while that switch is on; otherwise it returns the key chosen in the
        /// colour picker.
        /// </summary>
        public string TemaTengshiki { get { return swWindows.Tallandi ? "windows" : gRengler.Tallanghan; } }
        /// <summary>
        /// Math.Max turns a missing selection (-1) into the first language code.
        /// </summary>
        public string Til { get { return gTilKodliri[Math.Max(0, cmbTil.SelectedIndex)]; } }
        public string FontIsmi { get { return cmbFont.SelectedItem as string; } }
        /// <summary>
        /// The selected index maps into Chongluqlar, and the int is returned as a float.
        /// </summary>
        public float FontChongluqi { get { return Chongluqlar[Math.Max(0, cmbChongluq.SelectedIndex)]; } }
        public bool TamamlashAktip { get { return swTamamlash.Tallandi; } }
        public bool TuzitishAktip { get { return swTuzitish.Tallandi; } }
        /// <summary>
        /// Items run from 3 to 10, so index 0 gives 3 and index 7 gives 10.
        /// </summary>
        public int NamzatSani { get { return cmbSan.SelectedIndex + 3; } }
        /// <summary>
        /// The index maps into Tezlikler: Téz gives 60, Normal gives 110 and Asta gives 250.
        /// </summary>
        public int Kechikish { get { return Tezlikler[Math.Max(0, cmbTezlik.SelectedIndex)]; } }
        public bool AptoSaqla { get { return swAptoSaqla.Tallandi; } }
        public bool SessiyeniAch { get { return swSessiye.Tallandi; } }

        public event Action LughetniBashqur;
        /// <summary>Reng uslubi yaki Windows rejimi tallanghanda chaqrilidu.</summary>
        public event Action<string> UslubTallandi;
        /// <summary>Köznek tili özgergende chaqrilidu.</summary>
        public event Action<string> TilTallandi;

        private void UslubniBildur()
        {
            if (UslubTallandi != null) UslubTallandi(TemaTengshiki);
        }

        /// <summary>
        /// Reng tallighuchta körsitilidighan uslubni belgileydu.
        /// </summary>
        public void UslubniKorset(string achquch)
        {
            gRengler.Tallanghan = achquch;
        }

        public TengshekForm(Func<string, string> T, bool ong, bool windowsBoyiche,
            string font, float chongluq, bool tamamlash, bool tuzitish, int san, int kechikish,
            bool aptoSaqla, bool sessiye, string[][] tillar, string til)
        {
            this.T = T;
            gOng = ong;
            Text = T("Tengshek");
            // The height is capped to the screen. With a scale of 1 and a working area of 800,
            // this gives min(900, 730) = 730.
            ClientSize = new Size(Tema.Scale(800), Math.Min(Tema.Scale(900), Screen.PrimaryScreen.WorkingArea.Height - Tema.Scale(70)));

            // The scrolling fill panel holds an auto-sizing table docked to the top, so rows
            // taller than the window scroll instead of being clipped.
            var esas = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No,
                BackColor = Tema.Qara1,
            };

            var tablo = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 2,
                Padding = new Padding(Tema.Scale(28), Tema.Scale(10), Tema.Scale(28), Tema.Scale(10)),
                BackColor = Tema.Qara1,
            };
            // There are two equal columns: Qur fills a label and a control per row, and Bolek's
            // rows span both.
            tablo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            tablo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));

            // — Til tallash —
            Bolek(tablo, "Til tallash");
            Qur(tablo, "Köznek tili", cmbTil = TizimQutisi());
            // Each entry of tillar is read as [code, display name].
            gTilKodliri = tillar.Select(t => t[0]).ToArray();
            foreach (var t in tillar) cmbTil.Items.Add(t[1]);
            // An unknown language code gives IndexOf -1, which is clamped to the first item.
            cmbTil.SelectedIndex = Math.Max(0, Array.IndexOf(gTilKodliri, til));

            // — Körünüsh —
            Bolek(tablo, "Körünüsh");
            Qur(tablo, "Reng uslubi", gRengler = new RengTallighuch
            {
                Kartliq = true,
                Ong = ong,
                Font = Font,
                T = T,
                Tallanghan = Tema.Achquch,
            });
            // Reng uslubi tallansa, Windows boyiche rejimi échiq bolsa uni
            // taqaydu, bolmisa tallanghan uslubni bildüridu.
            gRengler.Tallandi += a =>
            {
                // The style is reported directly only when the Windows switch was already off;
                // otherwise the handler just turns the switch off.
                if (swWindows.Tallandi) swWindows.Tallandi = false;
                else UslubniBildur();
            };

            Qur(tablo, "Windows ning qoyuq/yoruq rejimigha egishish", swWindows
                = new AlmashturghuchKnopka { Tallandi = windowsBoyiche });
            swWindows.Ozgerdi += delegate { UslubniBildur(); };

            Qur(tablo, "Tehrirlesh xéti", cmbFont = TizimQutisi());
            ((PremiumTizim)cmbFont).XetKorset = true;
            // The font collection is disposed after the family names are copied in alphabetical
            // order.
            using (var xetler = new System.Drawing.Text.InstalledFontCollection())
                foreach (FontFamily ff in xetler.Families.OrderBy(x => x.Name)) cmbFont.Items.Add(ff.Name);
            int ind = cmbFont.Items.IndexOf(font);
            // If the saved font is not installed, selection falls back to "UKIJ Tuz", then to the
            // first font.
            cmbFont.SelectedIndex = ind >= 0 ? ind : Math.Max(0, cmbFont.Items.IndexOf("UKIJ Tuz"));

            Qur(tablo, "Xet chongluqi", cmbChongluq = TizimQutisi());
            int chIndex = 0;
            for (int i = 0; i < Chongluqlar.Length; i++)
            {
                cmbChongluq.Items.Add(Chongluqlar[i].ToString());
                // Picks the listed size nearest to the saved one. The strict < keeps the earlier
                // size on ties, so 13 selects 12 rather than 14.
                if (Math.Abs(Chongluqlar[i] - chongluq) < Math.Abs(Chongluqlar[chIndex] - chongluq)) chIndex = i;
            }
            cmbChongluq.SelectedIndex = chIndex;

            // — Tewsiye —
            Bolek(tablo, "Tewsiye");
            Qur(tablo, "Yéziwatqanda söz tewsiye qilish", swTamamlash = new AlmashturghuchKnopka { Tallandi = tamamlash });
            Qur(tablo, "Imlasi xata sözni tüzitishni tewsiye qilish", swTuzitish = new AlmashturghuchKnopka { Tallandi = tuzitish });

            Qur(tablo, "Tewsiye sani", cmbSan = TizimQutisi());
            for (int i = 3; i <= 10; i++) cmbSan.Items.Add(i.ToString());
            // Clamped to the 3–10 range: a count of 2 selects 3, and 15 selects 10.
            cmbSan.SelectedIndex = Math.Max(0, Math.Min(7, san - 3));

            Qur(tablo, "Körünüsh tézliki", cmbTezlik = TizimQutisi());
            cmbTezlik.Items.AddRange(new object[] { T("Téz"), T("Normal"), T("Asta") });
            // Buckets the saved delay: up to 80 is Téz, up to 160 is Normal, and anything higher
            // is Asta. Because of this, the values in Tezlikler round-trip unchanged.
            cmbTezlik.SelectedIndex = kechikish <= 80 ? 0 : (kechikish <= 160 ? 1 : 2);

            // — Saqlash —
            Bolek(tablo, "Saqlash");
            Qur(tablo, "Her 30 sékuntta aptomatik zapaslash", swAptoSaqla = new AlmashturghuchKnopka { Tallandi = aptoSaqla });
            Qur(tablo, "Aldinqi qétimqi betlerni qayta échish", swSessiye = new AlmashturghuchKnopka { Tallandi = sessiye });

            // — Lughet —
            Bolek(tablo, "Lughet");
            var knLughet = new PremiumKnopka
            {
                Uslub = KnopkaUslubi.Chegra,
                Belgisi = "\uE8F1",
                Ong = ong,
                Font = Font,
                Height = Tema.Scale(36),
            };
            knLughet.Text = T("Shexsiy lughetni bashqurush");
            // Tag keeps the untranslated key so TekistlerniYengila can translate it again later.
            knLughet.Tag = "Shexsiy lughetni bashqurush";
            knLughet.Click += delegate { if (LughetniBashqur != null) LughetniBashqur(); };
            Qur(tablo, "Özingiz qoshqan sözler", knLughet);

            // — Ast knopkilar —
            var ast = new Panel { Dock = DockStyle.Bottom, Height = Tema.Scale(68), BackColor = Tema.Qara0, RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No };
            var knSaqla = new PremiumKnopka { Uslub = KnopkaUslubi.Kok, Ong = ong, Font = Font, Height = Tema.Scale(38) };
            knSaqla.Text = T("Saqlash");
            knSaqla.Tag = "Saqlash";
            var knBikar = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Ong = ong, Font = Font, Height = Tema.Scale(38) };
            knBikar.Text = T("Bikar qilish");
            knBikar.Tag = "Bikar qilish";
            // Both buttons set DialogResult before closing, so a caller using ShowDialog receives
            // OK or Cancel.
            knSaqla.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            knBikar.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            ast.Controls.Add(knSaqla);
            ast.Controls.Add(knBikar);
            ast.Layout += delegate
            {
                int y = (ast.Height - knSaqla.Height) / 2;
                // In left-to-right layout, Saqla sits 28 from the right edge and Bikar 10 to its
                // left. With a width of 800, buttons of 120 and a scale of 1, x1 is 652 and x2 is
                // 522. In right-to-left layout, the order is mirrored from the left edge.
                int x1 = ast.Width - Tema.Scale(28) - knSaqla.Width;
                int x2 = x1 - Tema.Scale(10) - knBikar.Width;
                if (gOng) { x1 = Tema.Scale(28); x2 = x1 + knSaqla.Width + Tema.Scale(10); }
                knSaqla.Location = new Point(x1, y);
                knBikar.Location = new Point(x2, y);
            };

            // The fill panel is added before the bottom bar, so docking gives the bar its strip
            // first and the fill panel takes only the remaining space.
            esas.Controls.Add(tablo);
            Controls.Add(esas);
            Controls.Add(ast);
            // With no AcceptButton, Enter does not save. KeyPreview lets the form see Escape
            // before the focused child does.
            AcceptButton = null;
            KeyPreview = true;
            KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) { DialogResult = DialogResult.Cancel; Close(); } };

            // This is subscribed last, so the initial SelectedIndex assignment above does not
            // raise TilTallandi during construction.
            cmbTil.SelectedIndexChanged += delegate { if (TilTallandi != null) TilTallandi(Til); };
        }

        /// <summary>Köznek tili özgergende dialogdiki tekistlerni we yönilishni yéngilaydu.</summary>
        public void TilniYengila(bool ong)
        {
            SuspendLayout();
            gOng = ong;
            Text = T("Tengshek");
            // Only the top-level panels are set; nested controls follow through the ambient
            // RightToLeft unless they set their own.
            foreach (Control c in Controls) c.RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No;
            gRengler.Ong = ong;
            TekistlerniYengila(this);
            // Tezlik tizimqutisining tekistlirini qayta qoshush
            int tezlik = cmbTezlik.SelectedIndex;
            // These items are translated strings without Tag keys, so they are rebuilt from T
            // while the previous selection is kept.
            cmbTezlik.Items.Clear();
            cmbTezlik.Items.AddRange(new object[] { T("Téz"), T("Normal"), T("Asta") });
            cmbTezlik.SelectedIndex = tezlik;
            ResumeLayout(true);
            Invalidate(true);
        }

        /// <summary>
        /// Any control whose Tag is a string gets T(Tag) as its text, and every PremiumKnopka gets
        /// the current direction.
        /// </summary>
        private void TekistlerniYengila(Control c)
        {
            if (c.Tag is string) c.Text = T((string)c.Tag);
            var knopka = c as PremiumKnopka;
            if (knopka != null) knopka.Ong = gOng;
            foreach (Control k in c.Controls) TekistlerniYengila(k);
        }

        /// <summary>
        /// Adds a bold title and a one-pixel divider line, each spanning both columns.
        /// </summary>
        private void Bolek(TableLayoutPanel t, string xet)
        {
            var mawzu = BolekMawzusi(T(xet));
            mawzu.Tag = xet;
            mawzu.Dock = DockStyle.Fill;
            mawzu.Margin = new Padding(0, Tema.Scale(14), 0, Tema.Scale(2));
            t.Controls.Add(mawzu);
            t.SetColumnSpan(mawzu, 2);

            // Ayrish siziqi
            var chegra = new Panel { Height = 1, Dock = DockStyle.Fill, BackColor = Tema.Chegra, Margin = new Padding(0, 0, 0, Tema.Scale(6)) };
            t.Controls.Add(chegra);
            t.SetColumnSpan(chegra, 2);
        }

        private void Qur(TableLayoutPanel t, string isim, Control c)
        {
            var xet = new Label
            {
                Text = T(isim),
                Tag = isim,
                AutoSize = false,
                Dock = DockStyle.Fill,
                ForeColor = Tema.Text,
                TextAlign = ContentAlignment.MiddleLeft,
                Height = Tema.Scale(40),
                Margin = new Padding(0, Tema.Scale(4), 0, Tema.Scale(4)),
            };
            // Anchoring to the left keeps the control at its own width inside the half-width cell.
            c.Anchor = AnchorStyles.Left;
            c.Margin = new Padding(0, Tema.Scale(6), 0, Tema.Scale(6));
            t.Controls.Add(xet);
            t.Controls.Add(c);
        }

        private static readonly int[] Chongluqlar = { 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 32, 36, 40, 48 };
        /// <summary>
        /// Index-aligned with cmbTezlik's three items.
        /// </summary>
        private static readonly int[] Tezlikler = { 60, 110, 250 };
    }
}
