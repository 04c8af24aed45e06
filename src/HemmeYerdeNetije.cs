namespace UyghurEditPP
{
    /// <summary>HemmeYerdeKozniki qandaq taqaldi: peqet taqaldi, tüzitilgen tékist eslige qoyulsun yaki köchürülsun.</summary>
    public enum HemmeYerdeNetije
    {
        Taqaldi,
        Almashtur,
        Kochur
    }
}
