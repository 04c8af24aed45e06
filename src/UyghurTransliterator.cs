using System.Collections.Generic;
using System.Text;

namespace UyghurEditPP
{
    /// <summary>
    /// Uyghur Latin yéziqi (ULY) bilen Uyghur ereb yéziqi (UEY) otturisida özgertidu.
    /// </summary>
    public static class UyghurTransliterator
    {
        /// <summary>Sözghuch (tatweel): sözni sozidu, sözlerni sélishturghanda tashliwétilidu.</summary>
        public const string Sozghuch = "\u0640";

        private const char Hemze = '\u0626';
        private const string Sozuqlar = "aeéiouöü";

        private static readonly Dictionary<string, char> gQoshHerpler = new Dictionary<string, char>
        {
            { "ch", 'چ' }, { "gh", 'غ' }, { "ng", 'ڭ' }, { "sh", 'ش' }, { "zh", 'ژ' },
        };

        private static readonly Dictionary<char, char> gHerpler = new Dictionary<char, char>
        {
            { 'a', 'ا' }, { 'e', 'ە' }, { 'b', 'ب' }, { 'p', 'پ' }, { 't', 'ت' }, { 'j', 'ج' },
            { 'x', 'خ' }, { 'd', 'د' }, { 'r', 'ر' }, { 'z', 'ز' }, { 's', 'س' }, { 'f', 'ف' },
            { 'q', 'ق' }, { 'k', 'ك' }, { 'g', 'گ' }, { 'l', 'ل' }, { 'm', 'م' }, { 'n', 'ن' },
            { 'h', 'ھ' }, { 'o', 'و' }, { 'u', 'ۇ' }, { 'ö', 'ۆ' }, { 'ü', 'ۈ' }, { 'w', 'ۋ' },
            { 'é', 'ې' }, { 'i', 'ى' }, { 'y', 'ي' },
            { ',', '،' }, { '?', '؟' }, { ';', '؛' },
        };

        private static readonly Dictionary<char, string> gLatinche = new Dictionary<char, string>();

        static UyghurTransliterator()
        {
            foreach (var h in gHerpler) gLatinche[h.Value] = h.Key.ToString();
            foreach (var h in gQoshHerpler) gLatinche[h.Value] = h.Key;
        }

        /// <summary>
        /// Latin tékistni ereb yéziqigha özgertidu (chong-kichik herp perqi yoq); ereb yéziqidiki
        /// we bashqa herpler özgermeydu. Sözning béshidiki we ikki sozuq otturisidiki sozuqning
        /// aldigha hemze qoyulidu; ikki herp otturisidiki ' (n'g) ularni ayriydu, andin kelgen sozuq
        /// hemze alidu (mes'ul).
        /// </summary>
        public static string ToUEY(string tekist)
        {
            if (string.IsNullOrEmpty(tekist)) return tekist;
            string s = tekist.ToLowerInvariant();
            StringBuilder sb = new StringBuilder(s.Length);
            bool sozIchide = false, aldiSozuq = false, ayrildi = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                char h;
                if ((c == '\'' || c == '\u2019') && sozIchide && i + 1 < s.Length && char.IsLetter(s[i + 1]))
                {
                    ayrildi = true;
                    continue;
                }
                if (i + 1 < s.Length && gQoshHerpler.TryGetValue(s.Substring(i, 2), out h))
                {
                    sb.Append(h);
                    i++;
                    sozIchide = true; aldiSozuq = false; ayrildi = false;
                    continue;
                }
                if (char.IsLetter(c) && gHerpler.TryGetValue(c, out h))
                {
                    bool sozuq = Sozuqlar.IndexOf(c) >= 0;
                    if (sozuq && (!sozIchide || aldiSozuq || ayrildi)) sb.Append(Hemze);
                    sb.Append(h);
                    sozIchide = true; aldiSozuq = sozuq; ayrildi = false;
                    continue;
                }
                sb.Append(gHerpler.TryGetValue(c, out h) ? h : c);
                sozIchide = char.IsLetter(c); aldiSozuq = false; ayrildi = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ereb yéziqidiki tékistni Latin'gha özgertidu (Latin imla tekshürüshning tewsiyeliri
        /// üchün): ToUEY qayta öz aldigha qoyidighan hemze tashlinidu, bashqisi we qosh herp
        /// bolup oqulup qalidighan ikki herp ' bilen ayrilidu.
        /// </summary>
        public static string ToULY(string tekist)
        {
            if (string.IsNullOrEmpty(tekist)) return tekist;
            StringBuilder sb = new StringBuilder(tekist.Length);
            for (int i = 0; i < tekist.Length; i++)
            {
                char c = tekist[i];
                char aldi = sb.Length > 0 ? sb[sb.Length - 1] : ' ';
                string l;
                if (c == Hemze)
                {
                    bool keynideSozuq = i + 1 < tekist.Length && gLatinche.TryGetValue(tekist[i + 1], out l) && Sozuqlar.IndexOf(l[0]) >= 0;
                    if (keynideSozuq && char.IsLetter(aldi) && Sozuqlar.IndexOf(aldi) < 0) sb.Append('\'');
                    continue;
                }
                if (!gLatinche.TryGetValue(c, out l))
                {
                    sb.Append(c);
                    continue;
                }
                if ((l[0] == 'h' && "szgc".IndexOf(aldi) >= 0) || (l[0] == 'g' && aldi == 'n')) sb.Append('\'');
                sb.Append(l);
            }
            return sb.ToString();
        }
    }
}
