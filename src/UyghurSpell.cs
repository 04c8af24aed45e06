using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace UyghurEditPP
{
    /// <summary>
    /// Imla lughiti: ereb yéziqidiki sözlerning UNode derixi (mNext keyinki herp, mAlter shu
    /// orundiki bashqa herp, mFreq &gt; 0 söz shu yerde tügeydu). Latin sözler ToUEY arqiliq
    /// izdilidu, tewsiyeliri Latin'gha qayturulidu. Ishletküchining sözliri we qobul qilghan
    /// tüzitishliri sanliq qisquchtiki hojjetlerde saqlinidu.
    /// </summary>
    public class UyghurSpell
    {
        /// <summary>Programma bilen bille kélidighan lughet: exe ning yénidiki Data qisquchida.</summary>
        public static string LughetYoli
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "UyghurLughet.bin"); }
        }

        private readonly string gLughetYoli;
        private readonly string gQisquch;
        private UNode gYiltiz;
        private readonly List<string> gIshletkuchi = new List<string>();
        private readonly Dictionary<string, string> gXataToghra = new Dictionary<string, string>();

        /// <summary>
        /// lughetYoli yoq bolsa (yaki null) lughet bosh bashlinidu; qisquch ishletküchining
        /// hojjetliri turidighan qisquch.
        /// </summary>
        public UyghurSpell(string lughetYoli, string qisquch)
        {
            gLughetYoli = lughetYoli;
            gQisquch = qisquch;
            if (File.Exists(XataToghraYoli))
                foreach (string qur in File.ReadAllLines(XataToghraYoli, Encoding.UTF8))
                {
                    string[] ikki = qur.Split('\t');
                    if (ikki.Length == 2) gXataToghra[ikki[0]] = ikki[1];
                }
            if (File.Exists(IshletkuchiYoli))
                gIshletkuchi.AddRange(File.ReadAllLines(IshletkuchiYoli, Encoding.UTF8).Where(s => s.Length > 0));
            Yukle();
        }

        private string IshletkuchiYoli { get { return Path.Combine(gQisquch, "IshletkuchiLughiti.txt"); } }
        private string XataToghraYoli { get { return Path.Combine(gQisquch, "XataToghra.txt"); } }

        /// <summary>Lughet hojjitini oquydu (KonaTurBaghlighuch bilen), andin shexsiy sözlerni qoshidu.</summary>
        private void Yukle()
        {
            gYiltiz = new UNode();
            if (gLughetYoli != null && File.Exists(gLughetYoli))
                using (FileStream f = File.OpenRead(gLughetYoli))
                    gYiltiz = (UNode)new BinaryFormatter { Binder = new KonaTurBaghlighuch() }.Deserialize(f);
            foreach (string soz in gIshletkuchi) Add(soz, 1);
        }

        private static bool Latinmu(string soz)
        {
            foreach (char c in soz)
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || "éöüÉÖÜ".IndexOf(c) >= 0) return true;
            return false;
        }

        /// <summary>Derixtiki shekli: sözghuchsiz, kichik herp, Latin bolsa ereb yéziqida.</summary>
        private static string Normal(string soz)
        {
            soz = (soz ?? "").Trim().Replace(UyghurTransliterator.Sozghuch, "").ToLowerInvariant();
            return Latinmu(soz) ? UyghurTransliterator.ToUEY(soz) : soz;
        }

        /// <summary>n ning c herpi bilen bashlan'ghan balisi; yoq bolsa null.</summary>
        private static UNode Bala(UNode n, char c)
        {
            UNode k = n.mNext;
            while (k != null && k.mHerp != c) k = k.mAlter;
            return k;
        }

        private UNode Tap(string soz)
        {
            UNode n = gYiltiz;
            foreach (char c in soz)
                if ((n = Bala(n, c)) == null) return null;
            return n;
        }

        /// <summary>Söz lughette barmu; peqet sözghuchtin ibaret (bezesh) qur xata emes.</summary>
        public bool Barmu(string soz)
        {
            string s = Normal(soz);
            UNode n = s.Length > 0 ? Tap(s) : null;
            return s.Length == 0 || (n != null && n.mFreq > 0);
        }

        /// <summary>Sözni derexke qoshidu; bar bolsa tekrari freq tin kichik bolmaydu.</summary>
        public void Add(string soz, int freq)
        {
            soz = Normal(soz);
            if (soz.Length == 0) return;
            UNode n = gYiltiz;
            foreach (char c in soz)
            {
                UNode k = Bala(n, c);
                if (k == null)
                {
                    k = new UNode { mHerp = c, mAlter = n.mNext };
                    n.mNext = k;
                }
                n = k;
            }
            n.mFreq = (short)Math.Max(n.mFreq, Math.Min(Math.Max(freq, 1), short.MaxValue));
        }

        /// <summary>soz bilen bashlinidighan, uningdin uzun eng köp ishlitilidighan n söz.</summary>
        public List<string> Tamamla(string soz, int n)
        {
            string bash = Normal(soz);
            List<NamzatQelip> tizim = new List<NamzatQelip>();
            UNode tugun = bash.Length > 0 ? Tap(bash) : null;
            if (tugun != null) Yighish(tugun.mNext, new StringBuilder(bash), tizim);
            return Tertiple(tizim, Latinmu(soz)).Take(n).ToList();
        }

        private static void Yighish(UNode k, StringBuilder sb, List<NamzatQelip> tizim)
        {
            for (; k != null; k = k.mAlter)
            {
                sb.Append(k.mHerp);
                if (k.mFreq > 0) tizim.Add(new NamzatQelip { soz = sb.ToString(), tekrar = k.mFreq, ariliq = 0 });
                Yighish(k.mNext, sb, tizim);
                sb.Length--;
            }
        }

        /// <summary>
        /// Lughettiki yéqin sözler: töt herpkiche bir, uzunraq sözde ikki tehrir (qoshush,
        /// öchürüsh, almashturush) ariliqidikiler; ariliqi, andin tekrari boyiche.
        /// </summary>
        public List<string> Lookup(string soz)
        {
            string s = Normal(soz);
            List<NamzatQelip> tizim = new List<NamzatQelip>();
            if (s.Length > 0)
            {
                int[] qur = new int[s.Length + 1];
                for (int j = 0; j <= s.Length; j++) qur[j] = j;
                Izde(gYiltiz.mNext, s, qur, new StringBuilder(), s.Length <= 4 ? 1 : 2, tizim);
            }
            return Tertiple(tizim, Latinmu(soz));
        }

        /// <summary>Derexni Levenshtein qurliri bilen aylinidu; ariliq chektin éship ketken shax késilidu.</summary>
        private static void Izde(UNode k, string s, int[] aldinqi, StringBuilder sb, int chek, List<NamzatQelip> tizim)
        {
            for (; k != null; k = k.mAlter)
            {
                int[] qur = new int[s.Length + 1];
                qur[0] = aldinqi[0] + 1;
                int eng = qur[0];
                for (int j = 1; j <= s.Length; j++)
                {
                    qur[j] = Math.Min(Math.Min(qur[j - 1], aldinqi[j]) + 1, aldinqi[j - 1] + (s[j - 1] == k.mHerp ? 0 : 1));
                    eng = Math.Min(eng, qur[j]);
                }
                if (eng > chek) continue;
                sb.Append(k.mHerp);
                if (k.mFreq > 0 && qur[s.Length] <= chek)
                    tizim.Add(new NamzatQelip { soz = sb.ToString(), tekrar = k.mFreq, ariliq = (short)qur[s.Length] });
                Izde(k.mNext, s, qur, sb, chek, tizim);
                sb.Length--;
            }
        }

        private static List<string> Tertiple(List<NamzatQelip> tizim, bool latin)
        {
            return tizim.OrderBy(q => q.ariliq).ThenByDescending(q => q.tekrar).ThenBy(q => q.soz, StringComparer.Ordinal)
                .Select(q => latin ? UyghurTransliterator.ToULY(q.soz) : q.soz).ToList();
        }

        /// <summary>Ishletküchi bu xata söz üchün burun qobul qilghan tüzitish, yaki null.</summary>
        public string Toghrisi(string soz)
        {
            string toghrisi;
            return gXataToghra.TryGetValue((soz ?? "").Trim().ToLowerInvariant(), out toghrisi) ? toghrisi : null;
        }

        public void SaveToXataToghra(string xata, string toghra)
        {
            gXataToghra[xata.Trim().ToLowerInvariant()] = toghra.Trim().ToLowerInvariant();
            Directory.CreateDirectory(gQisquch);
            File.WriteAllLines(XataToghraYoli, gXataToghra.Select(j => j.Key + "\t" + j.Value), Encoding.UTF8);
        }

        /// <summary>Shexsiy lughetning sözliri (LughetForm tehrirleydu).</summary>
        public List<string> Ishletkuchi { get { return new List<string>(gIshletkuchi); } }

        /// <summary>Sözni shexsiy lughet hojjitige qoshidu.</summary>
        public void SaveToIshletkuchi(string soz)
        {
            soz = Normal(soz);
            if (soz.Length == 0 || gIshletkuchi.Contains(soz)) return;
            gIshletkuchi.Add(soz);
            Directory.CreateDirectory(gQisquch);
            File.AppendAllText(IshletkuchiYoli, soz + Environment.NewLine, Encoding.UTF8);
        }

        /// <summary>
        /// Shexsiy lughetni bu sözler bilen almashturidu we saqlaydu; öchürülgen sözler lughettin
        /// chiqsun dep derex qayta oqulidu.
        /// </summary>
        public void IshletkuchiniAlmashtur(IEnumerable<string> sozler)
        {
            gIshletkuchi.Clear();
            foreach (string soz in sozler.Select(Normal))
                if (soz.Length > 0 && !gIshletkuchi.Contains(soz)) gIshletkuchi.Add(soz);
            Directory.CreateDirectory(gQisquch);
            File.WriteAllLines(IshletkuchiYoli, gIshletkuchi, Encoding.UTF8);
            Yukle();
        }
    }
}
