using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UyghurEditPP;
using Xunit;

public class KitabTests
{
    static string Yol(string kengeytme) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + kengeytme);

    [Fact]
    public void KitabSaqlinipQaytaOqulidu()
    {
        string yol = Yol(".atkitap");
        var s = new BookSettings { Enabled = true, FontFamily = "Arial", FontSize = 24, Frame = 3, NumberStyle = 5, NumberStart = 7, HideFirstNumber = true, MarginLeftMm = 31.5 };
        BookProject.Save(yol, "بىرىنچى\r\nikkinchi", s);
        var k = BookProject.Load(yol);
        File.Delete(yol);
        Assert.Equal("بىرىنچى\r\nikkinchi", k.Text);
        Assert.Equal(s.ToXml().ToString(), k.Settings.ToXml().ToString());
    }

    /// <summary>A project zip with the given entries; null text or settings leaves that entry out.</summary>
    static string Zip(string settings, byte[] text, bool artuq = false)
    {
        string yol = Yol(".atkitap");
        using (var zip = new ZipArchive(File.Create(yol), ZipArchiveMode.Create))
        {
            if (text != null) using (var s = zip.CreateEntry("text.txt").Open()) s.Write(text, 0, text.Length);
            if (settings != null) using (var w = new StreamWriter(zip.CreateEntry("settings.xml").Open())) w.Write(settings);
            if (artuq) zip.CreateEntry("artuq.txt");
        }
        return yol;
    }

    [Theory]
    [InlineData("entries")]
    [InlineData("version")]
    [InlineData("settings")]
    [InlineData("utf8")]
    public void BuzuqKitabRetQilinidu(string xata)
    {
        byte[] tekist = Encoding.UTF8.GetBytes("tékist");
        string yol = xata == "entries" ? Zip("<book version=\"1\"/>", tekist, true)
            : xata == "version" ? Zip("<book version=\"2\"/>", tekist)
            : xata == "settings" ? Zip("<book version=\"1\" FontSize=\"200\"/>", tekist)
            : Zip("<book version=\"1\"/>", new byte[] { 0x61, 0xFF, 0xFE });
        try
        {
            var ex = Record.Exception(() => BookProject.Load(yol));
            Assert.IsType(xata == "settings" ? typeof(ArgumentException) : xata == "utf8" ? typeof(DecoderFallbackException) : typeof(InvalidDataException), ex);
        }
        finally { File.Delete(yol); }
    }

    [Theory]
    [InlineData(0, "3")]
    [InlineData(1, "– 3 –")]
    [InlineData(2, "— 3 —")]
    [InlineData(3, "═ 3 ═")]
    [InlineData(4, "··· 3 ···")]
    [InlineData(5, "— ◆ 3 ◆ —")]
    public void BetNomuriUslubBoyicheYézilidu(int uslub, string netije)
    {
        Assert.Equal(netije, BookPageRenderer.NumberLabel(new BookSettings { NumberStyle = uslub }, 2));
    }

    [Fact]
    public void YoshurunghanBirinchiNomurWeBashqaBashlinish()
    {
        var s = new BookSettings { HideFirstNumber = true, NumberStart = 10, NumberStyle = 1 };
        Assert.Equal("", BookPageRenderer.NumberLabel(s, 0));
        Assert.Equal("– 11 –", BookPageRenderer.NumberLabel(s, 1));
        s.PageNumbers = false;
        Assert.Equal("", BookPageRenderer.NumberLabel(s, 1));
    }

    [Fact]
    public void WordHojjitiAbzaslarniTertipBoyicheTutidu()
    {
        string yol = Yol(".docx");
        BookWordExport.Write(yol, "بىرىنچى\r\nikki & <üch>\n\ntöt", new BookSettings { FontBold = true }, true);
        try
        {
            using (var zip = new ZipArchive(File.OpenRead(yol)))
            {
                XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                XElement Oqu(string isim) { using (var s = zip.GetEntry(isim).Open()) return XElement.Load(s); }
                Assert.Contains(Oqu("[Content_Types].xml").Elements(), e => (string)e.Attribute("PartName") == "/word/document.xml");
                Assert.Equal("word/document.xml", (string)Oqu("_rels/.rels").Elements().Single().Attribute("Target"));
                var abzaslar = Oqu("word/document.xml").Descendants(w + "p").ToList();
                Assert.Equal(new[] { "بىرىنچى", "ikki & <üch>", "", "töt" }, abzaslar.Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))));
                Assert.All(abzaslar, p => Assert.NotNull(p.Element(w + "pPr").Element(w + "bidi")));
                Assert.NotNull(abzaslar[0].Descendants(w + "b").FirstOrDefault());
            }
        }
        finally { File.Delete(yol); }
    }
}
