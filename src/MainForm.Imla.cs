using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>
    /// Imla: her tehrirligüchning TextView'idiki ImlaBoya sizghuchi, bir ImlaTewsiye, YardemchiPanel,
    /// «Imla» menyusi (tekshürülidighan yéziq, panél, shexsiy lughet) we LughetForm.
    /// </summary>
    public partial class MainForm
    {
        internal ImlaBoya gImlaBoya;
        /// <summary>Birinchi tehrirligüch bilen yasilidu (WPF).</summary>
        private ImlaTewsiye gImlaTewsiye;
        private YardemchiPanel gImlaPanel;
        /// <summary>Tehrirlesh toxtighandin kéyin panélni yéngilaydu.</summary>
        private Timer gImlaWaqti;
        private ToolStripMenuItem gImlaEreb, gImlaLatin, gImlaTaqaq, gImlaPanelTuri;

        partial void ImlaQur()
        {
            gImlaBoya = new ImlaBoya(new UyghurSpell(UyghurSpell.LughetYoli, SanliqQisquch), gTengshek.ImlaYeziq);
            gImlaPanel = new YardemchiPanel { Visible = false };
            gImlaPanel.SozTallandi += ImlaSozTallandi;
            gImlaPanel.Completed += () => ImlaPanelniKorset(false);
            gImlaWaqti = new Timer { Interval = 600 };
            gImlaWaqti.Tick += delegate { gImlaWaqti.Stop(); ImlaPanelniYengila(); };

            gImlaEreb = MenyuTur("Ereb yéziqini tekshürüsh", () => ImlaYeziqTalla("uey"));
            gImlaLatin = MenyuTur("Latin yéziqini tekshürüsh", () => ImlaYeziqTalla("uly"));
            gImlaTaqaq = MenyuTur("Tekshürmeslik", () => ImlaYeziqTalla(""));
            gImlaPanelTuri = MenyuTur("Imla panéli", () => ImlaPanelniKorset(!gImlaPanel.Visible));
            menyuImla.DropDownItems.AddRange(new ToolStripItem[]
            {
                gImlaEreb, gImlaLatin, gImlaTaqaq,
                new ToolStripSeparator(),
                gImlaPanelTuri,
                MenyuTur("Shexsiy lughet", () => LughetniAch()),
            });
            ImlaBelgile();
            ImlaTilYengila();
        }

        partial void ImlaUlash(TehrirBet bet)
        {
            if (gImlaTewsiye == null)
            {
                gImlaTewsiye = new ImlaTewsiye(gImlaBoya);
                gImlaTewsiye.Tuzitildi += (xata, toghra) => ImlaniYengila();
                gImlaTewsiye.Qoshuldi += soz => ImlaniYengila();
                ImlaTengshekYengila();
            }
            bet.Editor.TextArea.TextView.BackgroundRenderers.Add(new ImlaBoya.Sizghuch(gImlaBoya));
            gImlaTewsiye.Ulash(bet.Editor);
            bet.Editor.TextChanged += delegate
            {
                if (bet != HazirqiBet || !gImlaPanel.Visible) return;
                gImlaWaqti.Stop();
                gImlaWaqti.Start();
            };
        }

        partial void ImlaBetAlmashti()
        {
            // The panel is placed beside the editors once a tab exists.
            if (gImlaPanel.Parent == null && HazirqiBet != null) BetlerYenigaQoy(gImlaPanel);
            gImlaTewsiye?.Yosh();
            ImlaPanelniYengila();
        }

        partial void ImlaTilYengila()
        {
            gImlaPanel.Translate = T;
            gImlaPanel.IsRightToLeft = gLang.Ong;
            // The panel stands at the end of the reading direction: left of the editors in
            // right-to-left layout.
            gImlaPanel.Dock = gLang.Ong ? DockStyle.Left : DockStyle.Right;
        }

        partial void ImlaRengYengila()
        {
            gImlaPanel.RenglerniYengila();
            foreach (TehrirBet bet in Betler) bet.Editor.TextArea.TextView.Redraw();
        }

        partial void ImlaTengshekYengila()
        {
            if (gImlaTewsiye == null) return;
            gImlaTewsiye.TamamlashAktip = gTengshek.TamamlashAktip;
            gImlaTewsiye.TuzitishAktip = gTengshek.TuzitishAktip;
            gImlaTewsiye.NamzatSani = gTengshek.NamzatSani;
            gImlaTewsiye.Kechikish = gTengshek.Kechikish;
        }

        /// <summary>Shexsiy lughet: OK bilen özgertilgen bolsa sözler shexsiy lughet bolidu.</summary>
        partial void LughetniAch()
        {
            UyghurSpell imla = gImlaBoya.SpellChecker;
            using (LughetForm f = new LughetForm(T, gLang.Ong, imla.Ishletkuchi))
            {
                if (f.ShowDialog(this) != DialogResult.OK || !f.IsChanged) return;
                imla.IshletkuchiniAlmashtur(f.Sozler);
            }
            ImlaniYengila();
        }

        /// <summary>Tekshürülidighan yéziqni tallaydu, tengshekte saqlaydu, qayta boyaydu we sanaydu.</summary>
        private void ImlaYeziqTalla(string yeziq)
        {
            gTengshek.ImlaYeziq = yeziq;
            TengshekniSaqla();
            gImlaBoya.Yeziq = yeziq;
            ImlaBelgile();
            gImlaTewsiye?.Yosh();
            ImlaniYengila();
        }

        private void ImlaBelgile()
        {
            gImlaEreb.Checked = gImlaBoya.Yeziq == "uey";
            gImlaLatin.Checked = gImlaBoya.Yeziq == "uly";
            gImlaTaqaq.Checked = gImlaBoya.Yeziq == "";
            gImlaPanelTuri.Checked = gImlaPanel.Visible;
        }

        private void ImlaPanelniKorset(bool korunsun)
        {
            gImlaPanel.Visible = korunsun;
            ImlaBelgile();
            ImlaPanelniYengila();
        }

        /// <summary>Hemme tehrirligüchni qayta boyaydu we panélni yéngilaydu.</summary>
        private void ImlaniYengila()
        {
            foreach (TehrirBet bet in Betler) bet.Editor.TextArea.TextView.Redraw();
            ImlaPanelniYengila();
        }

        private void ImlaPanelniYengila()
        {
            gImlaWaqti.Stop();
            if (!gImlaPanel.Visible) return;
            gImlaPanel.Korset(gImlaBoya.Sana(HazirqiBet?.Editor.Text));
        }

        /// <summary>
        /// Panélda tallanghan xata sözning nur (yaki tallanghan tékistning axiri) orunidin kéyinki
        /// uchrishini (axirigha yetse béshidin) tallap, tewsiyesini achidu.
        /// </summary>
        private void ImlaSozTallandi(XataSoz x)
        {
            TehrirBet bet = HazirqiBet;
            if (bet == null || gImlaBoya.WordFinder == null) return;
            TextEditor ed = bet.Editor;
            string soz = x.Soz.ToLower();
            int orun = ed.SelectionStart + ed.SelectionLength;
            Match birinchi = null, keyinki = null;
            foreach (Match m in gImlaBoya.WordFinder.Matches(ed.Text))
            {
                if (m.Value.ToLower() != soz) continue;
                if (birinchi == null) birinchi = m;
                if (m.Index >= orun) { keyinki = m; break; }
            }
            Match tapildi = keyinki ?? birinchi;
            if (tapildi == null) return;
            bet.Fokusla();
            ed.Select(tapildi.Index, tapildi.Length);
            ed.ScrollTo(tapildi.Index);
            // The scroll takes effect at the next layout pass; the popup is placed against the new view.
            ed.UpdateLayout();
            gImlaTewsiye.SozniKorset(ed, tapildi.Index);
        }
    }
}
