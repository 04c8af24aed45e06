using System;
using System.IO;
using System.Linq;
using UyghurEditPP;
using Xunit;

public class ImlaTests
{
    static string YengiQisquch() => Path.Combine(Path.GetTempPath(), "h3-" + Guid.NewGuid().ToString("N"));

    static UyghurSpell KichikLughet(string qisquch = null)
    {
        var imla = new UyghurSpell(null, qisquch ?? YengiQisquch());
        imla.Add("كىتاب", 50);
        imla.Add("كىتابلار", 80);
        imla.Add("كىشى", 200);
        imla.Add("كىم", 10);
        return imla;
    }

    [Fact]
    public void ProgrammaLughitiBilenTekshurulidu()
    {
        var boya = new ImlaBoya(new UyghurSpell(UyghurSpell.LughetYoli, YengiQisquch()), "uey");
        Assert.False(boya.IsXata("كىتاب"));
        Assert.True(boya.IsXata("كىتاپ"));
        // A one-letter slip finds the word.
        Assert.Equal("كىتاب", boya.SpellChecker.Lookup("كىتاپ").First());
        // Latin words are looked up through the Arabic script and get Latin suggestions.
        boya.Yeziq = "uly";
        Assert.False(boya.IsXata("mektep"));
        Assert.Equal("mektep", boya.SpellChecker.Lookup("mektap").First());
        Assert.Contains("medeniyet", boya.SpellChecker.Tamamla("meden", 5));
        // Off: nothing is wrong.
        boya.Yeziq = "";
        Assert.Null(boya.WordFinder);
        Assert.False(boya.IsXata("كىتاپ"));
    }

    [Fact]
    public void TamamlashTekrarBoyicheWeCheklik()
    {
        var imla = KichikLughet();
        Assert.Equal(new[] { "كىشى", "كىتابلار" }, imla.Tamamla("كى", 2));
        // The typed word itself is not offered as its own completion.
        Assert.Equal(new[] { "كىتابلار" }, imla.Tamamla("كىتاب", 5));
        // Nearer words come before more frequent ones; farther ones are left out.
        imla.Add("كىتابى", 500);
        Assert.Equal(new[] { "كىتاب", "كىتابى" }, imla.Lookup("كىتاپ"));
    }

    [Fact]
    public void TuzitishWeQoshulghanSozSaqlinidu()
    {
        string qisquch = YengiQisquch();
        var imla = KichikLughet(qisquch);
        imla.SaveToXataToghra("Kitap", "kitab");
        imla.Add("ئاتلان", 1);
        imla.SaveToIshletkuchi("ئاتلان");

        var yengi = new UyghurSpell(null, qisquch);
        Assert.Equal("kitab", yengi.Toghrisi("kitap"));
        Assert.True(yengi.Barmu("ئاتلان"));
        Assert.Equal(new[] { "ئاتلان" }, yengi.Ishletkuchi);
        // The personal dictionary edited in LughetForm replaces the old one; removed words are no longer known.
        yengi.IshletkuchiniAlmashtur(new[] { "atlas" });
        Assert.False(yengi.Barmu("ئاتلان"));
        Assert.True(new UyghurSpell(null, qisquch).Barmu("ئاتلاس"));
    }

    [Theory]
    [InlineData("Chay", "چاي")]
    [InlineData("tagh", "تاغ")]
    [InlineData("ming", "مىڭ")]
    [InlineData("shu", "شۇ")]
    [InlineData("zhurnal", "ژۇرنال")]
    [InlineData("aile", "ئائىلە")]      // word-initial vowel and a vowel after a vowel take the hamza
    [InlineData("min'gen", "مىنگەن")]   // the apostrophe splits n'g
    [InlineData("sen'et", "سەنئەت")]    // a vowel after the apostrophe takes the hamza
    [InlineData("bar, yoq? كىتاب", "بار، يوق؟ كىتاب")]
    public void ToUEY(string latin, string ereb)
    {
        Assert.Equal(ereb, UyghurTransliterator.ToUEY(latin));
        // Back to Latin keeps what ToUEY needs to give the same word again.
        Assert.Equal(ereb, UyghurTransliterator.ToUEY(UyghurTransliterator.ToULY(ereb)));
    }

    [Fact]
    public void StatistikaTekrarlanghanXataniBirQetimSanaydu()
    {
        var boya = new ImlaBoya(KichikLughet(), "uey");
        // A line of tatweels only (decoration) is no wrong word; an Arabic full stop ends a word.
        var st = boya.Sana("كىتاب۔ كىتاپ، كىتاپ قەلەمم abc ك ــــ");
        Assert.True(st.Aktip);
        Assert.Equal(6, st.Soz);
        Assert.Equal(3, st.Xata);
        Assert.Equal(new[] { "كىتاپ", "قەلەمم" }, st.Xatalar.Select(x => x.Soz));
        Assert.Equal(new[] { 2, 1 }, st.Xatalar.Select(x => x.Sani));
        Assert.Equal(new[] { "كىتاب", "" }, st.Xatalar.Select(x => x.Toghrisi));
        boya.Yeziq = "";
        Assert.False(boya.Sana("كىتاپ").Aktip);
    }
}
