/*
 * Runs find and replace in the current editor tab through one shared IzdeshBaldiqi bar.
 * IzdeshOzgerdi turns the bar's text and options into a Regex, stores it in gIzdeshQelipi, counts
 * the matches and hands the pattern to the tab's IzdeshBoyaq for highlighting. The next/previous,
 * replace and replace-all handlers read that stored pattern, so they do nothing until a valid one
 * exists. The editor-bound methods feed the editor text to the static helpers at the end, which
 * work only on strings and Match lists, and then apply what those helpers return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>Izdesh we almashturush: IzdeshBaldiqi we her tehrirligining IzdeshBoyaq'i.</summary>
    public partial class MainForm
    {
        /// <summary>
        /// One bar serves all tabs. It is created in IzdeshQur but joins the form's controls only
        /// on its first show in IzdeshniKorset. Switching tabs points it at the new tab instead of
        /// creating another bar.
        /// </summary>
        private IzdeshBaldiqi gIzdeshBaldiqi;
        /// <summary>Baldaqtin yasalghan qélip; quruq yaki xata bolsa null.</summary>
        private Regex gIzdeshQelipi;

        partial void IzdeshQur()
        {
            // It takes the form's Font, so IzdeshQur must run after the constructor has set Font.
            gIzdeshBaldiqi = new IzdeshBaldiqi { Dock = DockStyle.Top, Font = Font };
            gIzdeshBaldiqi.IzdeshOzgerdi += IzdeshOzgerdi;
            // Next/previous is ignored while there is no tab or while the last pattern was empty
            // or invalid. The bool chooses the direction.
            gIzdeshBaldiqi.Keyingisi += arqigha => { if (HazirqiBet != null && gIzdeshQelipi != null) UchrashmigaBar(HazirqiBet, gIzdeshQelipi, arqigha); };
            gIzdeshBaldiqi.Almashtur += IzdeshAlmashtur;
            gIzdeshBaldiqi.HemminiAlmashtur += IzdeshHemminiAlmashtur;
            gIzdeshBaldiqi.CloseRequested += IzdeshniYosh;
            menyuTehrir.DropDownItems.Add(MenyuTur("Izdesh", () => IzdeshniKorset(false), Keys.Control | Keys.F));
            menyuTehrir.DropDownItems.Add(MenyuTur("Izdesh we almashturush", () => IzdeshniKorset(true), Keys.Control | Keys.H));
            IzdeshTilYengila();
        }

        partial void IzdeshUlash(TehrirBet bet)
        {
            // Each tab gets its own highlighter. IzdeshBoya later finds it by type among the
            // view's background renderers.
            bet.Editor.TextArea.TextView.BackgroundRenderers.Add(new IzdeshBoyaq());
        }

        partial void IzdeshBetAlmashti()
        {
            // There is nothing to refresh while the bar is hidden, because hiding it already
            // cleared the highlighting on every tab.
            if (!gIzdeshBaldiqi.Visible) return;
            // Closing the last tab leaves nothing to search, so the bar is hidden.
            if (HazirqiBet == null) { IzdeshniYosh(); return; }
            // Highlights on the tabs that are not shown are removed. The pattern is then rebuilt
            // and recounted against the newly selected tab.
            foreach (var bet in Betler)
                if (bet != HazirqiBet) IzdeshBoya(bet, null);
            IzdeshOzgerdi();
        }

        partial void IzdeshTilYengila()
        {
            // The bar relabels itself through T. The recount below also rewrites the result text
            // in the new language.
            gIzdeshBaldiqi.Yengila(T);
            gIzdeshBaldiqi.IsRightToLeft = gLang.Ong;
            if (gIzdeshBaldiqi.Visible) IzdeshOzgerdi();
        }

        partial void IzdeshRengYengila()
        {
            gIzdeshBaldiqi.RenglerniYengila();
        }

        partial void IzdeshKunupka(Keys k, ref bool bashqurildi)
        {
            // Only Escape with the bar visible is consumed. Any other key leaves bashqurildi
            // false, so ProcessCmdKey falls through to the base handling.
            if (k != Keys.Escape || !gIzdeshBaldiqi.Visible) return;
            IzdeshniYosh();
            bashqurildi = true;
        }

        /// <summary>Ctrl+F / Ctrl+H: baldaqni hazirqi bet üchün tallanghan tékist bilen achidu.</summary>
        private void IzdeshniKorset(bool almashtur)
        {
            var bet = HazirqiBet;
            if (bet == null) return;
            // Docked Top beside the tabs, the bar lies just above them and is never disposed with a tab.
            if (gIzdeshBaldiqi.Parent == null) BetlerYenigaQoy(gIzdeshBaldiqi);
            // Ctrl+H always shows the replace row. Ctrl+F hides it only when it opens a hidden
            // bar, so pressing Ctrl+F while replace is showing keeps the row.
            if (almashtur || !gIzdeshBaldiqi.Visible) gIzdeshBaldiqi.AlmashturushKorunsun = almashtur;
            gIzdeshBaldiqi.Visible = true;
            string tallanghan = TallanghanXet(bet);
            // A single-line selection fills the search box. An empty or multi-line selection keeps
            // the previous search text.
            if (tallanghan.Length > 0 && tallanghan.IndexOf('\n') < 0) gIzdeshBaldiqi.Izdesh = tallanghan;
            IzdeshOzgerdi();
            gIzdeshBaldiqi.IzdeshQutisi.Qutisi.Focus();
            gIzdeshBaldiqi.IzdeshQutisi.Qutisi.SelectAll();
        }

        /// <summary>Escape / taqash: baldaqni yoshuridu we boyashni tazilaydu.</summary>
        private void IzdeshniYosh()
        {
            gIzdeshBaldiqi.Visible = false;
            // With the pattern cleared, next, replace and replace-all do nothing until the bar is
            // shown again.
            gIzdeshQelipi = null;
            foreach (var bet in Betler) IzdeshBoya(bet, null);
            HazirqiBet?.Fokusla();
        }

        /// <summary>Qélipni qayta yasap hazirqi tehrirlikke béridu; uchrashma sanini yaki xatani körsitidu.</summary>
        private void IzdeshOzgerdi()
        {
            var bet = HazirqiBet;
            string netije = "";
            bool xata = false;
            // The field is reset first so that, if building or counting throws, it stays null and
            // every action that depends on it is skipped.
            gIzdeshQelipi = null;
            try
            {
                var qelip = IzdeshQelipi(gIzdeshBaldiqi.Izdesh, gIzdeshBaldiqi.ChongKichik, gIzdeshBaldiqi.PutunSoz, gIzdeshBaldiqi.UseRegex);
                if (qelip != null && bet != null)
                {
                    // Counting runs the regex over the whole text. A slow pattern can therefore
                    // hit the one-second timeout from IzdeshQelipi and land in the catch below.
                    int sani = Uchrashmilar(qelip, BetTekisti(bet)).Count;
                    netije = sani == 0 ? T("Tépilmidi") : string.Format(T("{0} tépildi"), sani);
                }
                gIzdeshQelipi = qelip;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is RegexMatchTimeoutException)
            {
                // The exception text is shown in the bar as an error, for example for an
                // unbalanced parenthesis in regex mode.
                netije = ex.Message;
                xata = true;
            }
            // On an error this passes null, which clears the tab's highlighting.
            if (bet != null) IzdeshBoya(bet, gIzdeshQelipi);
            gIzdeshBaldiqi.Netije(netije, xata);
        }

        private void IzdeshAlmashtur()
        {
            if (HazirqiBet == null || gIzdeshQelipi == null) return;
            // The text has changed, so the pattern is rebuilt and the count refreshed.
            TallanghiniAlmashtur(HazirqiBet, gIzdeshQelipi, gIzdeshBaldiqi.AlmashturushXet, gIzdeshBaldiqi.UseRegex);
            IzdeshOzgerdi();
        }

        private void IzdeshHemminiAlmashtur()
        {
            if (HazirqiBet == null || gIzdeshQelipi == null) return;
            int sani = BetteHemminiAlmashtur(HazirqiBet, gIzdeshQelipi, gIzdeshBaldiqi.AlmashturushXet, gIzdeshBaldiqi.UseRegex);
            gIzdeshBaldiqi.Netije(string.Format(T("{0} almashturuldi"), sani), false);
        }

        // ---------- WPF tehrirlik bilen ishleydighan qisim (Mono'da chaqirilmaydu) ----------

        private static string BetTekisti(TehrirBet bet) => bet.Editor.Text;

        /// <summary>
        /// A null selection becomes an empty string, so callers can test Length directly.
        /// </summary>
        private static string TallanghanXet(TehrirBet bet) => bet.Editor.SelectedText ?? "";

        /// <summary>Betning IzdeshBoyaq'igha qélipni béridu (null: tazilash) we qayta sizidu.</summary>
        private static void IzdeshBoya(TehrirBet bet, Regex qelip)
        {
            var view = bet.Editor.TextArea.TextView;
            // A null pattern clears the highlights. Redraw shows the change at once.
            foreach (var boyaq in view.BackgroundRenderers.OfType<IzdeshBoyaq>()) boyaq.RegexPattern = qelip;
            view.Redraw();
        }

        /// <summary>Kursordin kéyinki (arqigha: aldinqi) uchrashmini tallap körsitidu.</summary>
        private static void UchrashmigaBar(TehrirBet bet, Regex qelip, bool arqigha)
        {
            var ed = bet.Editor;
            // The selection bounds the search: forward looks from its end and backward from its
            // start, so an already selected match is skipped rather than found again.
            int bash = ed.SelectionStart;
            var m = KeyingiUchrashma(qelip, ed.Text, bash, bash + ed.SelectionLength, arqigha);
            // If the text has no non-empty match, the selection stays as it is.
            if (m == null) return;
            ed.Select(m.Index, m.Length);
            ed.ScrollTo(m.Index);
        }

        /// <summary>Tallanghan tékist bir uchrashma bolsa almashturidu, andin kéyinkisige baridu.</summary>
        private static void TallanghiniAlmashtur(TehrirBet bet, Regex qelip, string yengi, bool qelipmu)
        {
            var ed = bet.Editor;
            if (ed.SelectionLength > 0)
            {
                // The match must start at the selection start and have the selection's exact index
                // and length, so only a selection that is itself a match is replaced. Otherwise
                // the call only moves to the next match, so the first press selects a match and
                // the second press replaces it.
                var m = qelip.Match(ed.Text, ed.SelectionStart);
                if (m.Success && m.Index == ed.SelectionStart && m.Length == ed.SelectionLength)
                {
                    string xet = AlmashturushXeti(m, yengi, qelipmu);
                    ed.Document.Replace(m.Index, m.Length, xet);
                    // The caret goes after the inserted text, so the forward search that follows
                    // continues past the replacement instead of matching inside it.
                    ed.Select(m.Index + xet.Length, 0);
                }
            }
            UchrashmigaBar(bet, qelip, false);
        }

        /// <summary>Hemme uchrashmilarni bir qétimliq qayturush qedemide almashturidu.</summary>
        private static int BetteHemminiAlmashtur(TehrirBet bet, Regex qelip, string yengi, bool qelipmu)
        {
            var doc = bet.Editor.Document;
            // BeginUpdate and EndUpdate bracket all the replacements as one batch of document
            // changes.
            doc.BeginUpdate();
            // The matches come from the text as it was before any change. HemminiAlmashtur applies
            // them from the end backward so each offset is still valid when its replacement runs.
            int sani = HemminiAlmashtur(bet.Editor.Text, qelip, yengi, qelipmu, (orun, uzunluq, xet) => doc.Replace(orun, uzunluq, xet));
            doc.EndUpdate();
            return sani;
        }

        // ---------- WPF'siz qaide (sinaqlar Mono'da chaqiridu) ----------

        /// <summary>
        /// Baldaqning tallashliridin qélip: qélip halitide tékist özi, bolmisa Regex.Escape qilinghan;
        /// pütün söz \b bilen oraydu; chong-kichik tallanmisa IgnoreCase. Quruq tékistte null;
        /// xata qélipta ArgumentException.
        /// </summary>
        public static Regex IzdeshQelipi(string tekist, bool chongKichik, bool putunSoz, bool qelipmu)
        {
            // Null or empty search text gives no pattern, rather than a regex that matches
            // everywhere.
            if (string.IsNullOrEmpty(tekist)) return null;
            // Outside regex mode the text is escaped, so a.b becomes a\.b and matches only a
            // literal dot.
            string qelip = qelipmu ? tekist : Regex.Escape(tekist);
            // The non-capturing group keeps an alternation inside the boundaries. For example,
            // cat|dog becomes \b(?:cat|dog)\b, not \bcat|dog\b, where each \b would bind to only
            // one side.
            if (putunSoz) qelip = @"\b(?:" + qelip + @")\b";
            // Matching is case-sensitive only when chongKichik is true. The one-second timeout
            // surfaces as RegexMatchTimeoutException during matching, and a bad pattern throws
            // ArgumentException here.
            return new Regex(qelip, chongKichik ? RegexOptions.None : RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
        }

        /// <summary>Quruq bolmighan uchrashmilar, tékist tertipi boyiche (quruqlar boyalmaydu we sanalmaydu).</summary>
        public static List<Match> Uchrashmilar(Regex qelip, string tekist)
        {
            var tizim = new List<Match>();
            foreach (Match m in qelip.Matches(tekist))
                if (m.Length > 0) tizim.Add(m);
            return tizim;
        }

        /// <summary>Bash..axir tallashtin kéyinki (arqigha: bashtin aldinqi) uchrashma, uchlarda aylinidu; yoq bolsa null.</summary>
        public static Match KeyingiUchrashma(Regex qelip, string tekist, int bash, int axir, bool arqigha)
        {
            var tizim = Uchrashmilar(qelip, tekist);
            if (tizim.Count == 0) return null;
            // Backward picks the last match that starts before bash and wraps to the last match
            // when there is none. Example: with matches at 2, 10 and 20 and the selection at
            // 10..13, backward gives 2 and forward gives 20; from a selection at 20..23, forward
            // wraps to 2.
            if (arqigha) return tizim.LastOrDefault(m => m.Index < bash) ?? tizim[tizim.Count - 1];
            // Forward picks the first match that starts at or after axir and wraps to the first
            // match when there is none.
            return tizim.FirstOrDefault(m => m.Index >= axir) ?? tizim[0];
        }

        /// <summary>Qélip halitide $1 qatarliq guruppa neqilliri ishleydu; bolmisa yéngi tékist özi.</summary>
        public static string AlmashturushXeti(Match m, string yengi, bool qelipmu) => qelipmu ? m.Result(yengi) : yengi;

        /// <summary>
        /// Hemme uchrashmilarni axiridin bashigha (aldinqilarning orni özgermisun dep) almashtur
        /// arqiliq almashturidu; sanini qayturidu.
        /// </summary>
        public static int HemminiAlmashtur(string tekist, Regex qelip, string yengi, bool qelipmu, Action<int, int, string> almashtur)
        {
            var tizim = Uchrashmilar(qelip, tekist);
            // Going from the last match backward keeps earlier offsets valid. In aXa, replacing a
            // with bb at index 2 first leaves index 0 untouched, whereas replacing index 0 first
            // would move the second a to index 3.
            for (int i = tizim.Count - 1; i >= 0; i--)
                almashtur(tizim[i].Index, tizim[i].Length, AlmashturushXeti(tizim[i], yengi, qelipmu));
            return tizim.Count;
        }
    }
}
