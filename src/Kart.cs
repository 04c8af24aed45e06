/*
 * Holds the settings model for a card and the fixed catalogs it refers to. KartTengshiki stores
 * text, font, background, color, ornament and logo choices, and several of its int fields are
 * indices into Kart's arrays (Olchemler, Tegler, Chegralar, Ayrighuchlar, BezekRengliri), so the
 * order of those arrays is part of every saved setting. Serialize writes most fields, but not
 * Title, Tekist or BetBelgisi, as key=value lines. Deserialize reads them back, using a default
 * for each missing key and a fresh default object on any parse error. UslubniQollan copies a
 * KartUslubi preset into settings, picking fonts from the installed families cached in Fontlar,
 * while Brightness and OngdinSolgha are standalone helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UyghurEditPP
{
    /// <summary>
    /// One output size: Nisbet and Supa are display text only, and Width and Height carry the
    /// actual dimensions.
    /// </summary>
    public class KartOlchimi
    {
        public string Isim, Nisbet, Supa;
        public int Width, Height;
    }

    /// <summary>
    /// A background preset made of two colors and an angle, chosen in the settings by its index in
    /// Kart.Tegler.
    /// </summary>
    public class KartTegi
    {
        public string Isim;
        public Color Reng1, Reng2;
        public float Bulung;
    }

    /// <summary>
    /// A style bundle whose Teg, Chegra, Ayrighuch and BezekRengi are copied into the identically
    /// named settings indices. Fontlar and MawzuFontlar are ordered by preference, and the first
    /// installed entry wins.
    /// </summary>
    public class KartUslubi
    {
        public string Isim;
        public int Teg, Chegra, Ayrighuch, BezekRengi;
        public string[] Fontlar;
        public string[] MawzuFontlar;   // null bolsa "Asasiy Font" ishlitilidu
        public bool Qelin;
    }

    /// <summary>
    /// The field initializers here are the same defaults that Deserialize falls back to for missing
    /// keys.
    /// </summary>
    public class KartTengshiki
    {
        public int Olchem = 1;             // Kart.Olchemler indéksi
        public string Title = "";
        public string Tekist = "";
        public string Signature  = "";
        public string Font = "UKIJ Tuz";
        public string MawzuFont = "";      // mawzu üchün ayrim font ("" bolsa ortaqla Font-ni ishlitidu)
        public bool   Qelin;
        public bool   AptoChongluq  = true;
        public float  Chongluq = 64f;
        public int    Tekshilesh = 1;
        public float  QurAriliqi = 1.45f;

        /// <summary>
        /// Teg applies as a preset index when TegTuri is Teyyar, and Resim holds an image path for
        /// the Resim type.
        /// </summary>
        public TegTuri TegTuri = TegTuri.Teyyar;
        public int Teg = 0;
        public Color Reng1 = Color.FromArgb(14, 107, 92);
        public Color Reng2 = Color.FromArgb(5, 46, 43);
        public float Bulung = 135f;
        public string Resim = "";
        public float Qarangghuluq = 0.45f;

        public bool  XetRengiAvto = true;
        public Color XetRengi = Color.White;

        /// <summary>
        /// Olchem is clamped rather than validated, so an out-of-range value still yields a size.
        /// For example, 9 maps to the last entry (index 7) and -2 maps to index 0.
        /// </summary>
        public KartOlchimi Olchimi => Kart.Olchemler[Math.Max(0, Math.Min(Kart.Olchemler.Length - 1, Olchem))];
        public int Chegra = 3;             // Kart.Chegralar indéksi
        public int Ayrighuch = 3;          // Kart.Ayrighuchlar indéksi
        public int BezekRengi = 0;         // Kart.BezekRengliri indéksi
        public bool KopBet       = false;

        // --- bet belgisi / logo ---
        public string Logo = "";
        public int    LogoOrni = 4;
        public float  LogoChongluqi = 0.12f;
        public float  LogoSuzukluki = 1f;

        public string BetBelgisi = "";

        /// <summary>
        /// A shallow copy is enough because every field is a string, number, bool, enum or Color,
        /// so changing the clone never affects the original.
        /// </summary>
        public KartTengshiki Clone() => (KartTengshiki)MemberwiseClone();

        /// <summary>
        /// Text fields other than Signature, namely Title, Tekist, KopBet, BetBelgisi and
        /// Olchem, are kept, so only the look is carried over.
        /// </summary>
        public void CopyStyleFrom(KartTengshiki u)
        {
            Font = u.Font; MawzuFont = u.MawzuFont; Qelin = u.Qelin;
            AptoChongluq = u.AptoChongluq; Chongluq = u.Chongluq; Tekshilesh = u.Tekshilesh;
            QurAriliqi = u.QurAriliqi;
            TegTuri = u.TegTuri; Teg = u.Teg; Reng1 = u.Reng1; Reng2 = u.Reng2; Bulung = u.Bulung; Resim = u.Resim;
            Qarangghuluq = u.Qarangghuluq;
            XetRengiAvto = u.XetRengiAvto; XetRengi = u.XetRengi;
            Chegra = u.Chegra; Ayrighuch = u.Ayrighuch; BezekRengi = u.BezekRengi;
            Signature = u.Signature; Logo = u.Logo; LogoOrni = u.LogoOrni; LogoChongluqi = u.LogoChongluqi; LogoSuzukluki = u.LogoSuzukluki;
        }

        /// <summary>
        /// Each value is written in invariant culture with newlines replaced by spaces, so one line
        /// always holds one key. Colors are stored as ARGB integers; for example, the default Reng1
        /// (14,107,92) is written as Reng1=-15832228. Signature is stored under the key Imza.
        /// </summary>
        public string Serialize()
        {
            var s = new StringBuilder();
            Action<string, object> put = (n, v) =>
                s.Append(n).Append('=').Append(Convert.ToString(v, CultureInfo.InvariantCulture).Replace("\n", " ")).Append('\n');
            put("Olchem", Olchem);       put("Imza", Signature);  put("Font", Font); put("MawzuFont", MawzuFont);
            put("Qelin", Qelin);         put("AptoChongluq", AptoChongluq); put("Chongluq", Chongluq); put("Tekshilesh", Tekshilesh);
            put("QurAriliqi", QurAriliqi);
            put("TegTuri", (int)TegTuri);   put("Teg", Teg); put("Reng1", Reng1.ToArgb()); put("Reng2", Reng2.ToArgb()); put("Bulung", Bulung); put("Resim", Resim);
            put("Qarangghuluq", Qarangghuluq);
            put("XetRengiAvto", XetRengiAvto); put("XetRengi", XetRengi.ToArgb());
            put("Chegra", Chegra); put("Ayrighuch", Ayrighuch); put("BezekRengi", BezekRengi);
            put("KopBet", KopBet);
            put("Logo", Logo);  put("LogoOrni", LogoOrni); put("LogoChongluqi", LogoChongluqi); put("LogoSuzukluki", LogoSuzukluki);
            return s.ToString();
        }

        /// <summary>
        /// Lines are split at their first '=', so values may themselves contain '='. Lines with no
        /// '=', or with '=' first, are ignored, and a repeated key keeps its last value. Null or
        /// empty input returns defaults.
        /// </summary>
        public static KartTengshiki Deserialize(string s)
        {
            var b = new KartTengshiki();
            if (string.IsNullOrEmpty(s)) return b;
            var d = new Dictionary<string, string>();
            foreach (var q in s.Split('\n')) { int e = q.IndexOf('='); if (e > 0) d[q.Substring(0, e)] = q.Substring(e + 1); }
            Func<string, string, string> g = (n, x) => d.ContainsKey(n) ? d[n] : x;
            var c = CultureInfo.InvariantCulture;
            try
            {
                b.Olchem = int.Parse(g("Olchem", "1"), c); b.Signature = g("Imza", "");
                b.Font = g("Font", b.Font); b.MawzuFont = g("MawzuFont", "");
                b.Qelin = bool.Parse(g("Qelin", "False")); b.AptoChongluq = bool.Parse(g("AptoChongluq", "True"));
                b.Chongluq = float.Parse(g("Chongluq", "64"), c); b.Tekshilesh = int.Parse(g("Tekshilesh", "1"), c);
                b.QurAriliqi = float.Parse(g("QurAriliqi", "1.45"), c);
                b.TegTuri = (TegTuri)int.Parse(g("TegTuri", "0"), c);
                b.Resim = g("Resim", "");
                // An image background whose file is gone falls back to a preset but keeps the
                // path. Resim must be read before this check.
                if (b.TegTuri == TegTuri.Resim && !File.Exists(b.Resim)) b.TegTuri = TegTuri.Teyyar;
                b.Teg = int.Parse(g("Teg", "0"), c);
                // The fallback is the default color formatted in the same invariant ARGB form, so
                // parsing the fallback cannot fail.
                b.Reng1 = Color.FromArgb(int.Parse(g("Reng1", b.Reng1.ToArgb().ToString(c)), c));
                b.Reng2 = Color.FromArgb(int.Parse(g("Reng2", b.Reng2.ToArgb().ToString(c)), c));
                b.Bulung = float.Parse(g("Bulung", "135"), c); b.Qarangghuluq = float.Parse(g("Qarangghuluq", "0.45"), c);
                b.XetRengiAvto = bool.Parse(g("XetRengiAvto", "True"));
                b.XetRengi = Color.FromArgb(int.Parse(g("XetRengi", Color.White.ToArgb().ToString(c)), c));
                b.Chegra = int.Parse(g("Chegra", "3"), c); b.Ayrighuch = int.Parse(g("Ayrighuch", "3"), c);
                b.BezekRengi = int.Parse(g("BezekRengi", "0"), c);
                b.KopBet = bool.Parse(g("KopBet", "False"));
                b.Logo = g("Logo", ""); b.LogoOrni = int.Parse(g("LogoOrni", "4"), c);
                b.LogoChongluqi = float.Parse(g("LogoChongluqi", "0.12"), c); b.LogoSuzukluki = float.Parse(g("LogoSuzukluki", "1"), c);
            }
            catch (Exception) { return new KartTengshiki(); }
            return b;
        }
    }

    public static class Kart
    {
        /// <summary>
        /// Settings store positions in this array, so inserting or reordering entries changes what
        /// saved Olchem values select; the default Olchem of 1 picks the 1080x1350 entry.
        /// </summary>
        public static readonly KartOlchimi[] Olchemler = new KartOlchimi[]
        {
            new KartOlchimi { Isim = "Kwadrat", Nisbet = "1:1", Supa = "Instagram, Facebook", Width = 1080, Height = 1080 },
            new KartOlchimi { Isim = "Tik", Nisbet = "4:5", Supa = "Instagram, Facebook", Width = 1080, Height = 1350 },
            new KartOlchimi { Isim = "Hékaye", Nisbet = "9:16", Supa = "Story, Reels, TikTok, Telegram", Width = 1080, Height = 1920 },
            new KartOlchimi { Isim = "Keng ékran", Nisbet = "16:9", Supa = "YouTube, Telegram, X", Width = 1920, Height = 1080 },
            new KartOlchimi { Isim = "Ulinish", Nisbet = "1.91:1", Supa = "Facebook, LinkedIn", Width = 1200, Height = 628 },
            new KartOlchimi { Isim = "Tik", Nisbet = "3:4", Supa = "Instagram, Telegram", Width = 1080, Height = 1440 },
            new KartOlchimi { Isim = "Yatma", Nisbet = "4:3", Supa = "Telegram, Facebook", Width = 1440, Height = 1080 },
            new KartOlchimi { Isim = "Tik", Nisbet = "2:3", Supa = "Pinterest", Width = 1000, Height = 1500 }
        };

        /// <summary>
        /// Indexed by KartTengshiki.Teg and KartUslubi.Teg. For example, the Qeghez style's Teg of
        /// 8 selects the Qeghez preset here.
        /// </summary>
        public static readonly KartTegi[] Tegler = new KartTegi[]
        {
            new KartTegi { Isim="Zumret", Reng1=R(0x0E6B5C), Reng2=R(0x052E2B), Bulung=135 },
            new KartTegi { Isim="Kéche",  Reng1=R(0x24316F), Reng2=R(0x0A0F2E), Bulung=160 },
            new KartTegi { Isim="Okyan",  Reng1=R(0x1273B2), Reng2=R(0x08294F), Bulung=135 },
            new KartTegi { Isim="Shapaq", Reng1=R(0x7B2FA0), Reng2=R(0xD23B76), Bulung=135 },
            new KartTegi { Isim="Kün pétishi", Reng1=R(0xF7894A), Reng2=R(0xB8255F), Bulung=135 },
            new KartTegi { Isim="Anar", Reng1=R(0x9B1D34), Reng2=R(0x3C0714), Bulung=135 },
            new KartTegi { Isim="Altun", Reng1=R(0xC69332), Reng2=R(0x5E3B0B), Bulung=135 },
            new KartTegi { Isim="Kömür", Reng1=R(0x363A43), Reng2=R(0x111317), Bulung=160 },
            new KartTegi { Isim="Qeghez", Reng1=R(0xFBF5E8), Reng2=R(0xE8DCC2), Bulung=180 },
            new KartTegi { Isim="Asman", Reng1=R(0xEEF6FF), Reng2=R(0xCBE2FA), Bulung=180 },
            new KartTegi { Isim="Yalpuz", Reng1=R(0xEDF9F3), Reng2=R(0xC6ECDA), Bulung=180 },
            new KartTegi { Isim="Qar", Reng1=R(0xFFFFFF), Reng2=R(0xE9EDF2), Bulung=180 }
        };

        /// <summary>
        /// Color.FromArgb on a bare 0xRRGGBB value leaves the alpha at 0, so the color is rebuilt
        /// with alpha 255 to make it opaque.
        /// </summary>
        private static Color R(int rgb) => Color.FromArgb(255, Color.FromArgb(rgb));

        public static readonly KartUslubi[] Uslublar = new KartUslubi[]
        {
            new KartUslubi { Isim="Qeshqer", Teg=0, Chegra=3, Ayrighuch=3, BezekRengi=0,
                Fontlar=new string[]{ "UKIJ Tuz Tom", "UKIJ Tuz" }, MawzuFontlar=new string[]{ "UKIJ Sulus Tom" }, Qelin=false },
            new KartUslubi { Isim="Kéche",  Teg=1, Chegra=4, Ayrighuch=2, BezekRengi=0,
                Fontlar=new string[]{ "UKIJ Nasq", "UKIJ Tuz" }, Qelin=true },
            new KartUslubi { Isim="Qeghez", Teg=8, Chegra=2, Ayrighuch=2, BezekRengi=0,
                Fontlar=new string[]{ "UKIJ Tuz Kitab", "UKIJ Tuz" }, Qelin=false },
            new KartUslubi { Isim="Xettatliq", Teg=5, Chegra=3, Ayrighuch=5, BezekRengi=0,
                Fontlar=new string[]{ "UKIJ Nasq", "UKIJ Tuz" },
                MawzuFontlar=new string[]{ "UKIJ Diwani", "UKIJ Sulus Tom" }, Qelin=false },
            new KartUslubi { Isim="Zamaniwi", Teg=4, Chegra=5, Ayrighuch=1, BezekRengi=2,
                Fontlar=new string[]{ "UKIJ Ekran", "UKIJ Tuz Tom" }, Qelin=true },
            new KartUslubi { Isim="Okyan",  Teg=2, Chegra=1, Ayrighuch=4, BezekRengi=1,
                Fontlar=new string[]{ "UKIJ Tuz Tom", "UKIJ Tuz" }, Qelin=false },
            new KartUslubi { Isim="Addiy",  Teg=7, Chegra=0, Ayrighuch=4, BezekRengi=2,
                Fontlar=new string[]{ "UKIJ Tuz" }, Qelin=false }
        };

        /// <summary>
        /// The settings fields hold indices into these name lists; the defaults Chegra 3 and
        /// Ayrighuch 3 select "Burjek neqishi" and "Yultuz".
        /// </summary>
        public static readonly string[] Chegralar = { "Yoq", "Nazuk siziq", "Qosh siziq", "Burjek neqishi", "Islamiy chégra", "Kartochka", "Chékitlik" };
        public static readonly string[] Ayrighuchlar = { "Yoq", "Siziq", "Almas", "Yultuz", "Üch chékit", "Dolqun" };
        public static readonly string[] BezekRengliri = { "Altun", "Kümüsh", "Xet renggi" };

        private static HashSet<string> gFontlar;
        /// <summary>
        /// The set of installed family names is built on first access and then reused, so fonts
        /// installed afterwards are not seen. Lookups ignore case.
        /// </summary>
        public static HashSet<string> Fontlar
        {
            get
            {
                if (gFontlar == null)
                {
                    gFontlar = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    using (var coll = new InstalledFontCollection())
                        foreach (var f in coll.Families) gFontlar.Add(f.Name);
                }
                return gFontlar;
            }
        }

        /// uslubni hazirqi kartochkigha qollinish
        public static void UslubniQollan(KartUslubi u, KartTengshiki k)
        {
            // Applying a style always switches the background to a preset, even if an image was
            // chosen. The style's Teg becomes the preset index.
            k.TegTuri = TegTuri.Teyyar;
            // Only the preset index is set here; Reng1, Reng2 and Bulung in the settings are left
            // as they were.
            k.Teg = u.Teg; k.Chegra = u.Chegra; k.Ayrighuch = u.Ayrighuch; k.BezekRengi = u.BezekRengi; k.Qelin = u.Qelin;
            // Re-enables the automatic text color, so any manual XetRengi choice stops applying
            // after a style is applied.
            k.XetRengiAvto = true;
            // If none of the style's fonts is installed, the previous Font is kept. For example,
            // with the Qeshqer style and only "UKIJ Tuz" installed, Font becomes "UKIJ Tuz".
            var f = u.Fontlar.FirstOrDefault(x => Fontlar.Contains(x)); if (f != null) k.Font = f;
            // When the list is null or none of its fonts is installed, MawzuFont is cleared rather
            // than left from an earlier style.
            k.MawzuFont = u.MawzuFontlar == null ? "" : (u.MawzuFontlar.FirstOrDefault(x => Fontlar.Contains(x)) ?? "");
        }

        /// <summary>
        /// Applies the Rec. 709 luma weights to raw 0–255 channels, ignoring alpha, and averages
        /// the two colors into a 0–1 value. For example, white and black give (1 + 0) / 2 = 0.5.
        /// </summary>
        public static double Brightness(Color a, Color b)
        {
            Func<Color, double> f = c => (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255.0;
            return (f(a) + f(b)) / 2.0;
        }

        /// <summary>
        /// The first strong character decides the direction: digits, spaces and punctuation are
        /// skipped, and a character in the Hebrew–Arabic blocks or their presentation forms returns
        /// true. Any other letter returns false, as do null or letter-free strings. For example,
        /// "12 سلام" gives true and "A سلام" gives false.
        /// </summary>
        public static bool OngdinSolgha(string s)
        {
            s = s ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                bool ongdinSolghaHerp = (ch >= 0x0590 && ch <= 0x08FF) || (ch >= 0xFB1D && ch <= 0xFDFF) || (ch >= 0xFE70 && ch <= 0xFEFF);
                // The range test must come before the IsLetter test, because right-to-left letters
                // are letters too and would otherwise return false.
                if (ongdinSolghaHerp) return true;
                if (char.IsLetter(ch)) return false;
            }
            return false;
        }
    }
}
