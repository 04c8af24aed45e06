using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UyghurEditPP
{
    /// <summary>
    /// Imla boyiqi: tallanghan yéziqning sözlirini (WordFinder) lughettin tekshüridu we sanaydu.
    /// Tehrirligüchke dolqunluq sizigh sizidighan WPF qismi Sizghuch'ta (her TextView'gha biri),
    /// shunga bu tür WPF siz yüklinidu.
    /// </summary>
    public class ImlaBoya
    {
        internal static readonly Regex gEreb = new Regex("[\u0621-\u063A\u0640-\u064A\u0674-\u06D3\u06D5]+");
        internal static readonly Regex gLatin = new Regex("[a-zéöü]+(?:['\u2019][a-zéöü]+)*", RegexOptions.IgnoreCase);

        public readonly UyghurSpell SpellChecker;
        private string gYeziq = "";

        public ImlaBoya(UyghurSpell tekshurguch, string yeziq)
        {
            SpellChecker = tekshurguch;
            Yeziq = yeziq;
        }

        /// <summary>Tekshürülidighan sözler; imla taqaq bolsa null.</summary>
        public Regex WordFinder { get { return gYeziq == "uey" ? gEreb : gYeziq == "uly" ? gLatin : null; } }

        /// <summary>"uey" ereb yéziqi, "uly" Latin yéziqi, "" (yaki bashqa) taqaq.</summary>
        public string Yeziq
        {
            get { return gYeziq; }
            set { gYeziq = value == "uey" || value == "uly" ? value : ""; }
        }

        /// <summary>Imla échiq bolsa we söz lughette bolmisa true (Latin söz ToUEY arqiliq izdilidu).</summary>
        public bool IsXata(string soz)
        {
            return WordFinder != null && !SpellChecker.Barmu(soz);
        }

        /// <summary>Tekshürülidighan söz xatamu: bir herplik sözler tekshürülmeydu (ImlaTewsiye'dek).</summary>
        private bool Xatamu(string soz)
        {
            return soz.Length > 1 && IsXata(soz.ToLower());
        }

        /// <summary>Tékistning sözlirini sanaydu; xata sözler bir qétim, tekrari we birinchi tewsiyesi bilen.</summary>
        public ImlaStatistika Sana(string tekist)
        {
            ImlaStatistika st = new ImlaStatistika { Aktip = WordFinder != null };
            if (!st.Aktip || string.IsNullOrEmpty(tekist)) return st;
            Dictionary<string, XataSoz> xatalar = new Dictionary<string, XataSoz>();
            foreach (Match m in WordFinder.Matches(tekist))
            {
                st.Soz++;
                string achquch = m.Value.ToLower();
                XataSoz x;
                if (!xatalar.TryGetValue(achquch, out x))
                {
                    if (!Xatamu(m.Value))
                    {
                        xatalar[achquch] = null;
                        continue;
                    }
                    x = new XataSoz { Soz = m.Value, Toghrisi = BirinchiTewsiye(m.Value) };
                    xatalar[achquch] = x;
                    st.Xatalar.Add(x);
                }
                if (x == null) continue;
                x.Sani++;
                st.Xata++;
            }
            return st;
        }

        private string BirinchiTewsiye(string soz)
        {
            string toghrisi = SpellChecker.Toghrisi(soz);
            if (!string.IsNullOrEmpty(toghrisi)) return toghrisi;
            return SpellChecker.Lookup(soz).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Bir TextView'ning körünüp turghan qurliridiki xata sözlerning astigha qizil dolqunluq
        /// sizigh sizidu (WPF).
        /// </summary>
        public class Sizghuch : Rendering.IBackgroundRenderer
        {
            private readonly ImlaBoya gBoya;

            public Sizghuch(ImlaBoya boya)
            {
                gBoya = boya;
            }

            public Rendering.KnownLayer Layer => Rendering.KnownLayer.Background;

            public void Draw(Rendering.TextView textView, System.Windows.Media.DrawingContext dc)
            {
                if (gBoya.WordFinder == null || !textView.VisualLinesValid || textView.Document == null) return;
                var qurlar = textView.VisualLines;
                if (qurlar.Count == 0) return;
                int bash = qurlar[0].FirstDocumentLine.Offset, axir = qurlar[qurlar.Count - 1].LastDocumentLine.EndOffset;
                if (axir <= bash) return;
                string tekist = textView.Document.GetText(bash, axir - bash);
                var qelem = new System.Windows.Media.Pen(Tema.WBrush(Tema.Xata), 1.1);
                qelem.Freeze();
                foreach (Match m in gBoya.WordFinder.Matches(tekist))
                {
                    if (!gBoya.Xatamu(m.Value)) continue;
                    var bolek = new UyghurEditPP.Document.TextSegment { StartOffset = bash + m.Index, Length = m.Length };
                    foreach (var r in Rendering.BackgroundGeometryBuilder.GetRectsForSegment(textView, bolek, false))
                        dc.DrawGeometry(null, qelem, Dolqun(r.Left, r.Right, r.Bottom - 1.5));
                }
            }

            /// <summary>x1 din x2 giche y ning üsti-astigha 1.5 px, her 3 px da almishidighan sizigh.</summary>
            private static System.Windows.Media.StreamGeometry Dolqun(double x1, double x2, double y)
            {
                var g = new System.Windows.Media.StreamGeometry();
                using (var c = g.Open())
                {
                    c.BeginFigure(new System.Windows.Point(x1, y), false, false);
                    bool ust = true;
                    for (double x = x1 + 3; x <= x2; x += 3, ust = !ust)
                        c.LineTo(new System.Windows.Point(x, ust ? y - 1.5 : y + 1.5), true, true);
                }
                g.Freeze();
                return g;
            }
        }
    }

    /// <summary>Bir tékistning imla sanliri (YardemchiPanel körsitidu).</summary>
    public class ImlaStatistika
    {
        /// <summary>Imla tekshürüsh échiqmu.</summary>
        public bool Aktip;
        /// <summary>Tekshürülgen sözler sani.</summary>
        public int Soz;
        /// <summary>Xata sözlerning hemme uchrishi.</summary>
        public int Xata;
        /// <summary>Her xata söz bir qétim, tékistte birinchi körülgen tertipte.</summary>
        public List<XataSoz> Xatalar = new List<XataSoz>();
    }

    /// <summary>Bir xata söz: tékisttiki shekli, qanche qétim uchrighini we birinchi tewsiyesi (bolmisa "").</summary>
    public class XataSoz
    {
        public string Soz;
        public int Sani;
        public string Toghrisi;
    }
}
