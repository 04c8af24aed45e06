using System.Drawing;
using UyghurEditPP;
using Xunit;

public class KartTests
{
    [Fact]
    public void KorunushSaqlinipQaytaOqulidu()
    {
        var k = new KartTengshiki
        {
            Title = "Mawzu", Tekist = "Tékist", Signature = "Imza=1", Font = "F1", MawzuFont = "F2", Qelin = true,
            Chongluq = 50.5f, TegTuri = TegTuri.Tor, Teg = 4, Reng1 = Color.FromArgb(1, 2, 3),
            Chegra = 6, KopBet = true, Logo = "logo.png", LogoChongluqi = 0.2f
        };
        string s = k.Serialize();
        var q = KartTengshiki.Deserialize(s);
        Assert.Equal(s, q.Serialize());
        // A tile-chosen preset (Tor) comes back as the preset it is.
        Assert.Equal(TegTuri.Teyyar, q.TegTuri);
        Assert.Equal("", q.Title);
        Assert.Equal("", q.Tekist);
    }

    [Fact]
    public void YoqResimTeyyarTegkeQaytidu()
    {
        var k = new KartTengshiki { TegTuri = TegTuri.Resim, Resim = "/yoq/resim.png", Teg = 5 };
        var q = KartTengshiki.Deserialize(k.Serialize());
        Assert.Equal(TegTuri.Teyyar, q.TegTuri);
        Assert.Equal(5, q.Teg);
    }

    [Fact]
    public void BuzuqQimmetAsliHalgheQaytidu()
    {
        Assert.Equal("UKIJ Tuz", KartTengshiki.Deserialize("Font=F1\nChongluq=abc").Font);
    }

    [Fact]
    public void UslubTunjiOrnitilghanFontniAlidu()
    {
        Kart.Fontlar.Add("Kart Sinaq A");
        Kart.Fontlar.Add("Kart Sinaq B");
        var u = new KartUslubi
        {
            Teg = 7, Chegra = 2, Fontlar = new[] { "Kart Yoq", "Kart Sinaq A", "Kart Sinaq B" },
            MawzuFontlar = new[] { "Kart Yoq", "Kart Sinaq B" }
        };
        var k = new KartTengshiki { TegTuri = TegTuri.Resim, XetRengiAvto = false };
        Kart.UslubniQollan(u, k);
        Assert.Equal("Kart Sinaq A", k.Font);
        Assert.Equal("Kart Sinaq B", k.MawzuFont);
        Assert.Equal(TegTuri.Teyyar, k.TegTuri);
        Assert.Equal(7, k.Teg);
        Assert.True(k.XetRengiAvto);
    }

    [Fact]
    public void UslubFontiYoqBolsaMawzuFontiBoshitilidu()
    {
        var u = new KartUslubi { Fontlar = new[] { "Kart Yoq" }, MawzuFontlar = new[] { "Kart Yoq" } };
        var k = new KartTengshiki { Font = "F1", MawzuFont = "F2" };
        Kart.UslubniQollan(u, k);
        Assert.Equal("F1", k.Font);
        Assert.Equal("", k.MawzuFont);
    }

    [Fact]
    public void OngdinSolghaTunjiHerptinBelgilinidu()
    {
        Assert.True(Kart.OngdinSolgha("12, «سالام» abc"));
        Assert.False(Kart.OngdinSolgha("1 abc سالام"));
        Assert.False(Kart.OngdinSolgha(null));
    }
}
