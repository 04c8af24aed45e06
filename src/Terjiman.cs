namespace UyghurEditPP
{
    /// <summary>
    /// Köznek tili (MainForm.gLang). Achquchlar Uyghurche Latin tékist; Uyghur ereb yéziqi tili
    /// ularni UyghurTransliterator.ToUEY bilen özgertidu we ongdin solgha yézilidu.
    /// </summary>
    public class Terjiman
    {
        /// <summary>TengshekForm ning til tizimi: {kod, isim}.</summary>
        public static readonly string[][] Tillar =
        {
            new[] { "uey", "ئۇيغۇرچە" },
            new[] { "uly", "Uyghurche (Latin)" },
        };

        /// <summary>"uey" yaki "uly"; namelum kod "uey" bolidu.</summary>
        public readonly string Kod;

        public Terjiman(string kod)
        {
            Kod = kod == "uly" ? "uly" : "uey";
        }

        public bool Ong { get { return Kod == "uey"; } }

        public string GetText(string achquch)
        {
            return Ong ? UyghurTransliterator.ToUEY(achquch) : achquch;
        }
    }
}
