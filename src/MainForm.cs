/*
 * Builds the main window with its menu strip, toolbar and a NorvarioTab of TehrirBet editor tabs,
 * and handles opening, saving, closing and backing up those tabs. Other partial files plug in
 * through partial-method hooks: the Qur hooks run once in the constructor, the Ulash hooks for
 * each new tab, the BetAlmashti hooks on every selection change, and the TilYengila and
 * RengYengila hooks after language or theme changes. Settings are read from and written to a file
 * in the user's application-data folder. A timer writes modified tabs to a backup folder, and
 * closing the window decides which paths and backups carry over to the next session.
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
    /// <summary>NorvarioTab bet taqash knopkisi bésilghanda chaqiridu; betning nomuri.</summary>
    public delegate void delgRemoveTab(int index);

    /// <summary>
    /// Asasiy köznek: menyular, qorallar baldiqi we hojjet betliri. Özgichilikler (imla, izdesh,
    /// kitab...) öz partial hojjetliride, bu yerdiki hook'lar arqiliq ulinidu.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Starts with a default language key. The constructor replaces it from the settings, and
        /// TilniAlmashtur replaces it again on a language change.
        /// </summary>
        public static Terjiman gLang = new Terjiman("uey");

        /// <summary>
        /// Loaded once in the constructor. TengshekniAch edits this same object and TengshekniSaqla
        /// writes it back.
        /// </summary>
        internal Sazlima gTengshek;
        internal ToolStripMenuItem menyuHojjet, menyuTehrir, menyuImla, menyuQorallar, menyuYardem;
        private readonly MenuStrip gMenyu;
        private readonly ToolStrip gQoral;
        private readonly NorvarioTab gBetler;
        private readonly StartupLoadingForm gYuklesh;
        /// <summary>
        /// Ticks every 30 seconds. Each tick backs up modified tabs, but only while auto-save is
        /// on.
        /// </summary>
        private readonly Timer gZapasWaqti;
        /// <summary>Til almashqanda qayta terjime qilinidighan türler we ularning achquchi.</summary>
        private readonly List<KeyValuePair<ToolStripItem, string>> gTerjimeler = new List<KeyValuePair<ToolStripItem, string>>();

        /// <summary>
        /// These are feature hooks. A partial method that no part implements is removed together
        /// with every call to it, so the form calls all of them unconditionally.
        /// </summary>
        partial void ImlaQur();
        partial void IzdeshQur();
        partial void HemmeYerdeQur();
        partial void YengilashQur();
        partial void KozniklarQur();
        partial void KitabQur();
        partial void ImlaUlash(TehrirBet bet);
        partial void IzdeshUlash(TehrirBet bet);
        partial void KitabUlash(TehrirBet bet);
        partial void ImlaBetAlmashti();
        partial void IzdeshBetAlmashti();
        partial void KitabBetAlmashti();
        partial void ImlaTilYengila();
        partial void IzdeshTilYengila();
        partial void KitabTilYengila();
        partial void ImlaRengYengila();
        partial void IzdeshRengYengila();
        partial void KitabRengYengila();
        partial void HemmeYerdeYepildi();
        /// <summary>
        /// Lets the find feature claim a key before the form's normal command-key processing.
        /// Setting bashqurildi stops any further handling.
        /// </summary>
        partial void IzdeshKunupka(Keys k, ref bool bashqurildi);
        partial void HemmeYerdeWndProc(ref Message m);
        partial void LughetniAch();
        partial void ImlaTengshekYengila();
        partial void KitabTextOzgerdi(TehrirBet bet);

        /// <summary>Ishletküchining sanliq qisquchi (%AppData%\UyghurEditPP), bolmisa qurulidu.</summary>
        public static string SanliqQisquch
        {
            // Creates the folder on every access if it is missing and otherwise returns the
            // existing one, so callers can write straight into it.
            get { return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UyghurEditPP")).FullName; }
        }

        private static string TengshekYoli { get { return Path.Combine(SanliqQisquch, "tengshek.json"); } }
        /// <summary>Saqlanmighan betlerning zapas tékistliri turidighan qisquch.</summary>
        private static string ZapasQisquchi { get { return Directory.CreateDirectory(Path.Combine(SanliqQisquch, "zapas")).FullName; } }

        public string T(string achquch) { return gLang.GetText(achquch); }

        /// <summary>
        /// This is null when no tab is selected, so command handlers check it before use.
        /// </summary>
        internal TehrirBet HazirqiBet { get { return gBetler.SelectedTab as TehrirBet; } }
        internal IEnumerable<TehrirBet> Betler { get { return gBetler.TabPages.OfType<TehrirBet>(); } }

        internal MainForm(string path, StartupLoadingForm loader)
        {
            gYuklesh = loader;
            // Settings are read first because the language, the theme and everything built after
            // them depend on them.
            gTengshek = Sazlima.Oqu(TengshekYoli);
            gLang = new Terjiman(gTengshek.Til);
            Tema.Almashtur(gTengshek.Tema);

            Size = new Size(Tema.Scale(1100), Tema.Scale(760));
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font(Tema.UiFont, 10f);
            BackColor = Tema.Qara0;

            gMenyu = new MenuStrip { Renderer = new PremiumRenderer(), Font = Font, Padding = new Padding(Tema.Scale(6), Tema.Scale(2), 0, Tema.Scale(2)) };
            menyuHojjet = Menyu("Hojjet");
            menyuTehrir = Menyu("Tehrirlesh");
            menyuImla = Menyu("Imla");
            menyuQorallar = Menyu("Qorallar");
            menyuYardem = Menyu("Yardem");
            menyuHojjet.DropDownItems.AddRange(new ToolStripItem[]
            {
                MenyuTur("Yéngi", () => YengiBet("", null, null), Keys.Control | Keys.N),
                MenyuTur("Échish", HojjetAch, Keys.Control | Keys.O),
                MenyuTur("Saqlash", () => Saqla(HazirqiBet, false), Keys.Control | Keys.S),
                MenyuTur("Bashqa nam bilen saqlash", () => Saqla(HazirqiBet, true), Keys.Control | Keys.Shift | Keys.S),
                MenyuTur("Betni taqash", () => BetniTaqa(HazirqiBet), Keys.Control | Keys.W),
                new ToolStripSeparator(),
                MenyuTur("Chiqish", Close),
            });
            // Tehrirlesh türliri qisqa kunupkini tutmaydu (peqet körsitidu), bolmisa izdesh qutisidiki
            // Ctrl+V qatarliqlarni tehrirligüch tartiwalidu; tehrirligüch ularni özi bijiridu.
            menyuTehrir.DropDownItems.AddRange(new ToolStripItem[]
            {
                TehrirTuri("Qayturush", b => b.Editor.Undo(), "Ctrl+Z"),
                TehrirTuri("Qayta ishlesh", b => b.Editor.Redo(), "Ctrl+Y"),
                new ToolStripSeparator(),
                TehrirTuri("Késish", b => b.Editor.Cut(), "Ctrl+X"),
                TehrirTuri("Köchürüsh", b => b.Editor.Copy(), "Ctrl+C"),
                TehrirTuri("Chaplash", b => b.Editor.Paste(), "Ctrl+V"),
                new ToolStripSeparator(),
                TehrirTuri("Hemmini tallash", b => b.Editor.SelectAll(), "Ctrl+A"),
            });
            menyuQorallar.DropDownItems.Add(MenyuTur("Tengshek", TengshekniAch));

            gQoral = new ToolStrip { Renderer = new PremiumRenderer(), Font = Font, GripStyle = ToolStripGripStyle.Hidden, Padding = new Padding(Tema.Scale(6), Tema.Scale(2), Tema.Scale(6), Tema.Scale(2)) };
            QoralTuri("Yéngi", () => YengiBet("", null, null));
            QoralTuri("Échish", HojjetAch);
            QoralTuri("Saqlash", () => Saqla(HazirqiBet, false));
            gQoral.Items.Add(new ToolStripLabel { Tag = PremiumRenderer.AyrighuchBelgisi, AutoSize = false, Width = Tema.Scale(9), Height = Tema.Scale(28) });
            QoralTuri("Qayturush", () => HazirqiBet?.Editor.Undo());
            QoralTuri("Qayta ishlesh", () => HazirqiBet?.Editor.Redo());
            gQoral.Items.Add(new ToolStripLabel { Tag = PremiumRenderer.AyrighuchBelgisi, AutoSize = false, Width = Tema.Scale(9), Height = Tema.Scale(28) });
            QoralTuri("Tengshek", TengshekniAch);

            gBetler = new NorvarioTab { Dock = DockStyle.Fill, Padding = new Point(Tema.Scale(10), Tema.Scale(5)) };
            // The tab's close button goes through BetniTaqa, so it asks about unsaved changes just
            // as Ctrl+W does.
            gBetler.RemoveTab = i => BetniTaqa(gBetler.TabPages[i] as TehrirBet);
            gBetler.SelectedIndexChanged += delegate { BetAlmashti(); };

            // Docking is laid out from the last-added control backward, so the menu ends up at the
            // very top, the toolbar below it, and the tabs fill the rest.
            Controls.Add(gBetler);
            Controls.Add(gQoral);
            Controls.Add(gMenyu);
            MainMenuStrip = gMenyu;
            YonilishniQoy();

            // Feature setup runs after the menus exist, because the hooks add items to them.
            ImlaQur();
            IzdeshQur();
            HemmeYerdeQur();
            YengilashQur();
            KozniklarQur();
            KitabQur();

            gZapasWaqti = new Timer { Interval = 30000 };
            gZapasWaqti.Tick += delegate { if (gTengshek.AptoSaqla) ZapasSaqla(); };

            IlkBetler(path);
            // Tutqu téxi yoq, shunga SelectedTab qoyulsa SelectedIndexChanged chiqmaydu.
            BetAlmashti();
            // The backup timer starts only after the initial tabs are in place.
            gZapasWaqti.Start();
        }

        /// <summary>
        /// Buyruq qatiridiki hojjet; bolmisa (sessiye échiq bolsa) aldinqi qétimqi betler; andin
        /// qalghan zapaslar (aldinqi qétim tuyuqsiz taqalghan bolsa); héch bet bolmisa bir yéngi bet.
        /// </summary>
        private void IlkBetler(string path)
        {
            // A command-line file replaces session restore completely. Leftover backups are still
            // recovered below.
            if (path != null) Ach(path);
            else if (gTengshek.Sessiye)
                foreach (string yol in gTengshek.SessiyeBetliri ?? new string[0])
                    if (Path.GetDirectoryName(yol) == ZapasQisquchi) ZapasniAch(yol);
                    else if (File.Exists(yol)) Ach(yol);
            // A .txt file left in the backup folder that no tab owns is reopened so its text is
            // not lost. The check keeps a backup that was already restored through the session
            // from opening twice.
            foreach (string yol in Directory.GetFiles(ZapasQisquchi, "*.txt"))
                if (!Betler.Any(b => b.ZapasYoli == yol)) ZapasniAch(yol);
            // This ensures there is at least one tab.
            if (gBetler.TabCount == 0) YengiBet("", null, null);
        }

        private void ZapasniAch(string yol)
        {
            string tekist;
            try { tekist = File.ReadAllText(yol, Encoding.UTF8); }
            catch (Exception) { return; }
            TehrirBet bet = YengiBet(tekist, null, null);
            // Keeping the path makes later backups overwrite this same file, and it lets saving or
            // closing the tab delete it.
            bet.ZapasYoli = yol;
            // The tab is marked as changed so closing asks to save and the timer keeps backing it
            // up.
            bet.Ozgertildi = true;
        }

        /// <summary>Yéngi bet qurup, hook'larni ulap tallaydu.</summary>
        internal TehrirBet YengiBet(string tekist, string yol, BookSettings kitab)
        {
            TehrirBet bet = new TehrirBet(tekist, yol, kitab);
            Korunush(bet);
            // Every text change refreshes the tab title and passes the change to book mode.
            bet.Editor.TextChanged += delegate
            {
                bet.MawzuniYengila();
                KitabTextOzgerdi(bet);
            };
            ImlaUlash(bet);
            IzdeshUlash(bet);
            KitabUlash(bet);
            gBetler.TabPages.Add(bet);
            // If the new page is already the selected one, setting SelectedTab raises no change
            // event, so BetAlmashti is called directly. Otherwise selecting the page raises
            // SelectedIndexChanged, which calls BetAlmashti.
            if (gBetler.SelectedTab == bet) BetAlmashti();
            else gBetler.SelectedTab = bet;
            return bet;
        }

        /// <summary>
        /// Kontrolni betlerning ata kontroligha, z tertipte betlerning del keynige qoyidu; shunga u
        /// Dock boyiche menyu we qoral baldiqining astida, betlerning yénida orunlishidu.
        /// </summary>
        private void BetlerYenigaQoy(Control c)
        {
            Controls.Add(c);
            // The index right after gBetler places the control between the toolbar and the tabs in
            // docking order.
            Controls.SetChildIndex(c, Controls.GetChildIndex(gBetler) + 1);
        }

        /// <summary>Tengshektiki xet we hazirqi tilning yönilishini betning tehrirligüchige qoyidu.</summary>
        private void Korunush(TehrirBet bet) => bet.Korunush(gTengshek.FontIsmi, gTengshek.FontChongluqi, gLang.Ong);

        private void BetAlmashti()
        {
            // This also runs when no tab is left. Each feature hook then refreshes for the new
            // selection.
            MawzuniYengila();
            HazirqiBet?.Fokusla();
            ImlaBetAlmashti();
            IzdeshBetAlmashti();
            KitabBetAlmashti();
        }

        private void MawzuniYengila()
        {
            TehrirBet bet = HazirqiBet;
            // Shows the tab name followed by the translated window title, or only the title when
            // no tab is open.
            Text = (bet == null ? "" : bet.Isim + " - ") + T("Atlan Tehrir");
        }

        /// <summary>Tékist hojjiti (UTF-8, BOM bilen yaki BOM siz) yaki .atkitap ni yéngi bette achidu.</summary>
        private void Ach(string yol)
        {
            string tekist;
            BookSettings kitab = null;
            try
            {
                if (BookProject.IsProject(yol))
                {
                    BookProjectData k = BookProject.Load(yol);
                    tekist = k.Text;
                    kitab = k.Settings;
                    // A book project always opens in book mode, whatever Enabled value was stored.
                    kitab.Enabled = true;
                }
                else tekist = File.ReadAllText(yol, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // A failed read shows an error and opens no tab.
                XataKorset(T("Hojjetni achalmidi") + ": " + ex.Message);
                return;
            }
            // The full path is stored so that session lists and later saves use an absolute path.
            YengiBet(tekist, Path.GetFullPath(yol), kitab);
        }

        private void HojjetAch()
        {
            // Each chosen file is opened on its own, so one failure does not stop the others.
            using (OpenFileDialog d = new OpenFileDialog { Filter = Suzguch(), Multiselect = true })
                if (d.ShowDialog(this) == DialogResult.OK)
                    foreach (string yol in d.FileNames) Ach(yol);
        }

        private string Suzguch()
        {
            // The filter order matters: Saqla selects entry 2 for book tabs and entry 1 otherwise.
            return T("Tékist hojjiti") + " (*.txt)|*.txt|" + T("Kitab hojjiti") + " (*.atkitap)|*.atkitap|" + T("Hemme hojjetler") + " (*.*)|*.*";
        }

        /// <summary>
        /// Betni saqlaydu; yoli bolmisa, bashqa nam bilen saqlash yaki kitab rejimidiki bet .atkitap
        /// emes hojjette bolsa, yolni soraydu. Saqlansa true.
        /// </summary>
        private bool Saqla(TehrirBet bet, bool bashqaNam)
        {
            if (bet == null) return false;
            string yol = bet.HojjetYoli;
            bool kitab = bet.Kitab?.Enabled == true;
            // The dialog appears for Save As, for a tab with no path, or for a book-mode tab whose
            // file is not a book project, such as book mode turned on for notes.txt.
            if (bashqaNam || yol == null || (kitab && !BookProject.IsProject(yol)))
            {
                // FilterIndex is 1-based: 2 selects the book filter and 1 the text filter.
                using (SaveFileDialog d = new SaveFileDialog { Filter = Suzguch(), FilterIndex = kitab ? 2 : 1, FileName = Path.GetFileNameWithoutExtension(bet.Isim) })
                {
                    // Cancelling returns false, and SorapSaqla passes that on to stop a tab close
                    // or a window close.
                    if (d.ShowDialog(this) != DialogResult.OK) return false;
                    yol = d.FileName;
                }
            }
            try { bet.Saqla(yol); }
            catch (Exception ex)
            {
                XataKorset(T("Hojjetni saqliyalmidi") + ": " + ex.Message);
                return false;
            }
            // After a successful save, the backup file is deleted and the title refreshed.
            ZapasniOchur(bet);
            MawzuniYengila();
            return true;
        }

        /// <summary>Özgertilgen betni saqlamsiz dep soraydu; dawamlashsa (saqlandi yaki tashlandi) true.</summary>
        private bool SorapSaqla(TehrirBet bet)
        {
            // Unchanged tabs continue without a question.
            if (!bet.Ozgertildi) return true;
            // The tab is selected first so the question is asked in front of the document it
            // concerns.
            gBetler.SelectedTab = bet;
            DialogResult j = MessageDialog.Show(this, string.Format(T("«{0}» özgertildi. Saqlamsiz?"), bet.Isim), T("Atlan Tehrir"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Yes continues only if the save succeeds, No continues without saving, and Cancel
            // returns false.
            if (j == DialogResult.Yes) return Saqla(bet, false);
            return j == DialogResult.No;
        }

        private void BetniTaqa(TehrirBet bet)
        {
            if (bet == null || !SorapSaqla(bet)) return;
            // The order is: ask, delete the backup, remove and dispose the tab, then BetAlmashti.
            // That last step lets the features follow the newly selected tab or react when no tab
            // is left.
            ZapasniOchur(bet);
            gBetler.TabPages.Remove(bet);
            bet.Dispose();
            BetAlmashti();
        }

        private void XataKorset(string xet)
        {
            // Before the form is visible, for example for errors while opening the startup tabs,
            // the dialog gets no owner.
            MessageDialog.Show(Visible ? this : null, xet, T("Xataliq"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private ToolStripMenuItem Menyu(string achquch)
        {
            ToolStripMenuItem m = new ToolStripMenuItem();
            Terjime(m, achquch);
            gMenyu.Items.Add(m);
            return m;
        }

        /// <summary>T(achquch) mawzuluq menyu türi; til almashqanda qayta terjime qilinidu.</summary>
        internal ToolStripMenuItem MenyuTur(string achquch, Action ish, Keys qisqa = Keys.None)
        {
            ToolStripMenuItem m = new ToolStripMenuItem { ShortcutKeys = qisqa };
            m.Click += delegate { ish(); };
            Terjime(m, achquch);
            return m;
        }

        private ToolStripMenuItem TehrirTuri(string achquch, Action<TehrirBet> ish, string qisqa)
        {
            // Edit items act on whichever tab is current at click time and are ignored when there
            // is no tab.
            ToolStripMenuItem m = MenyuTur(achquch, () => { if (HazirqiBet != null) ish(HazirqiBet); });
            // Only the shortcut text is shown. No ShortcutKeys are set, so the key itself reaches
            // whichever control has focus.
            m.ShortcutKeyDisplayString = qisqa;
            return m;
        }

        /// <summary>Qorallar baldiqidiki bésilidighan belge (Tag i Action).</summary>
        private void QoralTuri(string achquch, Action ish)
        {
            ToolStripLabel l = new ToolStripLabel { IsLink = true, LinkBehavior = LinkBehavior.NeverUnderline, Tag = ish, Padding = new Padding(Tema.Scale(6), 0, Tema.Scale(6), 0) };
            l.Click += delegate { ish(); };
            Terjime(l, achquch);
            gQoral.Items.Add(l);
        }

        private void Terjime(ToolStripItem tur, string achquch)
        {
            tur.Text = T(achquch);
            // Each item is registered once, and TilniAlmashtur walks this list to retranslate
            // every item.
            gTerjimeler.Add(new KeyValuePair<ToolStripItem, string>(tur, achquch));
        }

        private void YonilishniQoy()
        {
            RightToLeft = gLang.Ong ? RightToLeft.Yes : RightToLeft.No;
        }

        /// <summary>Köznek tilini almashturidu: menyular, betler, échiq dialoglar we yönilish.</summary>
        private void TilniAlmashtur(string til)
        {
            // A new translator is built, then the text of every registered menu and toolbar item
            // is read again through T.
            gLang = new Terjiman(til);
            foreach (KeyValuePair<ToolStripItem, string> t in gTerjimeler) t.Key.Text = T(t.Value);
            YonilishniQoy();
            foreach (TehrirBet bet in Betler)
            {
                bet.MawzuniYengila();
                Korunush(bet);
            }
            MawzuniYengila();
            // The open forms are copied to a list first, so forms that open or close during the
            // loop do not break the enumeration.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is HelpDialog) ((HelpDialog)f).TilniYengila(gLang.Ong);
                else if (f is TengshekForm) ((TengshekForm)f).TilniYengila(gLang.Ong);
            }
            ImlaTilYengila();
            IzdeshTilYengila();
            KitabTilYengila();
        }

        /// <summary>Uslubni almashturup échiq dialoglarni, menyularni, betlerni qayta boyaydu.</summary>
        private void TemaniAlmashtur(string achquch)
        {
            // The old style is captured before switching and passed to each open dialog's
            // RenglerniAlmashtur.
            TemaUslubi kona = Tema.FindStyle(Tema.Achquch);
            Tema.Almashtur(achquch);
            foreach (PremiumDialog d in Application.OpenForms.OfType<PremiumDialog>().ToList()) d.RenglerniAlmashtur(kona);
            BackColor = Tema.Qara0;
            Tema.ApplyDarkWindowChrome(Handle);
            foreach (TehrirBet bet in Betler) Korunush(bet);
            ImlaRengYengila();
            IzdeshRengYengila();
            KitabRengYengila();
            // Invalidate(true) repaints the child controls as well.
            Invalidate(true);
        }

        /// <summary>
        /// Tengshek dialogi: uslub bilen til derhal almishidu; Saqlash hemmisini saqlaydu, Bikar
        /// qilish burunqi uslub bilen tilni qayturidu.
        /// </summary>
        private void TengshekniAch()
        {
            Sazlima s = gTengshek;
            // s is the live settings object. The dialog receives copies of its values, and they
            // are written back only on OK.
            using (TengshekForm f = new TengshekForm(T, gLang.Ong, s.Tema == "windows", s.FontIsmi, s.FontChongluqi,
                s.TamamlashAktip, s.TuzitishAktip, s.NamzatSani, s.Kechikish, s.AptoSaqla, s.Sessiye, Terjiman.Tillar, gLang.Kod))
            {
                // Theme and language changes apply immediately while the dialog is open.
                f.UslubTallandi += TemaniAlmashtur;
                f.TilTallandi += TilniAlmashtur;
                f.LughetniBashqur += delegate { LughetniAch(); };
                if (f.ShowDialog(this) != DialogResult.OK)
                {
                    // On cancel, only the values that differ from the stored ones are switched
                    // back.
                    if (f.TemaTengshiki != s.Tema) TemaniAlmashtur(s.Tema);
                    if (gLang.Kod != s.Til) TilniAlmashtur(s.Til);
                    return;
                }
                s.Tema = f.TemaTengshiki;
                s.Til = f.Til;
                // A null font name keeps the previous font.
                s.FontIsmi = f.FontIsmi ?? s.FontIsmi;
                s.FontChongluqi = f.FontChongluqi;
                s.TamamlashAktip = f.TamamlashAktip;
                s.TuzitishAktip = f.TuzitishAktip;
                s.NamzatSani = f.NamzatSani;
                s.Kechikish = f.Kechikish;
                s.AptoSaqla = f.AptoSaqla;
                s.Sessiye = f.SessiyeniAch;
            }
            // Font changes reach every open tab, then the spelling settings refresh and the
            // settings file is written.
            foreach (TehrirBet bet in Betler) Korunush(bet);
            ImlaTengshekYengila();
            TengshekniSaqla();
        }

        internal void TengshekniSaqla()
        {
            // Write failures are ignored, and the settings stay in memory.
            try { gTengshek.Saqla(TengshekYoli); }
            catch (Exception) { }
        }

        /// <summary>Özgertilgen her betning tékistini sanliq qisquchqa zapaslaydu.</summary>
        private void ZapasSaqla()
        {
            foreach (TehrirBet bet in Betler)
                if (bet.Ozgertildi) Zapasla(bet);
        }

        private static void Zapasla(TehrirBet bet)
        {
            // The first backup of a tab picks a new file name; the Guid "N" format gives 32 hex
            // digits without hyphens. Later ticks overwrite that same file.
            if (bet.ZapasYoli == null) bet.ZapasYoli = Path.Combine(ZapasQisquchi, Guid.NewGuid().ToString("N") + ".txt");
            // Encoding.UTF8 writes a byte-order mark, and ZapasniAch reads the file back with the
            // same encoding.
            try { File.WriteAllText(bet.ZapasYoli, bet.Editor.Text, Encoding.UTF8); }
            catch (Exception) { }
        }

        private static void ZapasniOchur(TehrirBet bet)
        {
            // Delete errors are ignored, so a file that could not be deleted can be recovered as a
            // stray backup at the next start.
            try { if (bet.ZapasYoli != null) File.Delete(bet.ZapasYoli); }
            catch (Exception) { }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The dark window chrome is applied whenever a handle is created, including when it is
            // re-created.
            Tema.ApplyDarkWindowChrome(Handle);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The startup loading window closes once the main window has been shown.
            gYuklesh?.Close();
            Activate();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool bashqurildi = false;
            IzdeshKunupka(keyData, ref bashqurildi);
            // Base handling runs only when no hook has claimed the key.
            return bashqurildi || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            // The hook sees every message before the base form processes it.
            HemmeYerdeWndProc(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Özgertilgen betlerni soraydu (sessiye échiq bolsa, héch saqlanmighan betler sorimay
        /// zapaslinidu), sessiyeni saqlaydu we sessiyede bolmighan zapaslarni öchüridu.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base runs first so FormClosing handlers can cancel. If the close is cancelled,
            // nothing further happens.
            base.OnFormClosing(e);
            if (e.Cancel) return;
            bool sessiye = gTengshek.Sessiye;
            foreach (TehrirBet bet in Betler.ToList())
                if (!(sessiye && bet.HojjetYoli == null) && !SorapSaqla(bet)) { e.Cancel = true; return; }
            List<string> betler = new List<string>();
            if (sessiye)
                foreach (TehrirBet bet in Betler)
                {
                    // Example with the session option on: a saved file is stored by its path, an
                    // untitled tab with text has its backup rewritten and that backup's path
                    // stored, and an empty untitled tab is dropped.
                    if (bet.HojjetYoli != null) betler.Add(bet.HojjetYoli);
                    else if (bet.Editor.Text.Length > 0)
                    {
                        Zapasla(bet);
                        betler.Add(bet.ZapasYoli);
                    }
                }
            // Every file in the backup folder that is not in the session list is deleted. With the
            // session option off the list is empty, so all backups are removed.
            foreach (string yol in Directory.GetFiles(ZapasQisquchi))
                if (!betler.Contains(yol))
                    try { File.Delete(yol); }
                    catch (Exception) { }
            gZapasWaqti.Stop();
            // The stored session list replaces the previous one, and the settings file is written.
            gTengshek.SessiyeBetliri = betler.ToArray();
            TengshekniSaqla();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Feature cleanup runs before the base raises FormClosed.
            HemmeYerdeYepildi();
            base.OnFormClosed(e);
        }
    }
}
