namespace UyghurEditPP
{
    /// <summary>
    /// Kartning tégi: teyyar (Kart.Tegler), öz renggi yaki resim. Tor teyyar tallashtin
    /// kélidu we Teyyar bilen bir qimmet, shunga ikkisi oxshash sélishturulidu we saqlinidu.
    /// </summary>
    public enum TegTuri { Teyyar = 0, Custom, Resim, Tor = Teyyar }
}
