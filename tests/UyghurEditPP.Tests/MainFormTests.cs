using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UyghurEditPP;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void TengshekDynaJsonArqiliqSaqlinipOqulidu()
    {
        string yol = Path.GetTempFileName();
        try
        {
            Sazlima s = new Sazlima
            {
                Tema = "yoruq", Til = "uly", FontIsmi = "Arial", FontChongluqi = 18.5f,
                TamamlashAktip = false, TuzitishAktip = false, NamzatSani = 8, Kechikish = 250,
                AptoSaqla = false, Sessiye = false, SessiyeBetliri = new[] { @"C:\a.txt", "b \"c\".atkitap" },
                ImlaYeziq = "", KartKorunushi = "{\"x\":1}", KartUslubliri = new List<string> { "u1", "u2" },
                YengilashAdresi = "http://127.0.0.1:8080/nesxe.json",
            };
            s.Saqla(yol);
            Assert.NotNull(DynaJson.Parse(File.ReadAllText(yol)));
            Sazlima o = Sazlima.Oqu(yol);
            foreach (FieldInfo f in typeof(Sazlima).GetFields())
            {
                Assert.NotEqual(f.GetValue(new Sazlima()), f.GetValue(s));
                Assert.Equal(f.GetValue(s), f.GetValue(o));
            }
        }
        finally { File.Delete(yol); }
    }

    [Fact]
    public void TengshekHojjitiYoqYakiBuzuqBolsaKonukluk()
    {
        string yol = Path.GetTempFileName();
        try
        {
            string konukluk = DynaJson.Serialize(new Sazlima());
            File.WriteAllText(yol, "{\"Til\": \"uly\", \"NamzatSani\": ");
            Assert.Equal(konukluk, DynaJson.Serialize(Sazlima.Oqu(yol)));
            File.WriteAllText(yol, "{\"Til\": \"uly\", \"NamzatSani\": \"bes\"}");
            Assert.Equal(konukluk, DynaJson.Serialize(Sazlima.Oqu(yol)));
            File.Delete(yol);
            Assert.Equal(konukluk, DynaJson.Serialize(Sazlima.Oqu(yol)));
        }
        finally { File.Delete(yol); }
    }

    [Fact]
    public void TengshekteYoqQimmetKonukluktaQalidu()
    {
        string yol = Path.GetTempFileName();
        try
        {
            File.WriteAllText(yol, "{\"Til\": \"uly\", \"KartKorunushi\": null, \"Namelum\": 3}");
            Sazlima o = Sazlima.Oqu(yol);
            Assert.Equal("uly", o.Til);
            Assert.Equal(new Sazlima().NamzatSani, o.NamzatSani);
            Assert.Null(o.KartKorunushi);
        }
        finally { File.Delete(yol); }
    }

    [Fact]
    public void gLangIkkiTilda()
    {
        Terjiman kona = MainForm.gLang;
        try
        {
            MainForm.gLang = new Terjiman("uly");
            Assert.Equal("Saqlash", MainForm.gLang.GetText("Saqlash"));
            Assert.False(MainForm.gLang.Ong);
            MainForm.gLang = new Terjiman("uey");
            Assert.Equal("ساقلاش", MainForm.gLang.GetText("Saqlash"));
            Assert.True(MainForm.gLang.Ong);
            Assert.Equal("uey", new Terjiman("namelum").Kod);
            Assert.Equal(new[] { "uey", "uly" }, Terjiman.Tillar.Select(t => t[0]));
        }
        finally { MainForm.gLang = kona; }
    }

    [Theory]
    [InlineData(Keys.Return, DialogResult.Yes)]
    [InlineData(Keys.Escape, DialogResult.Cancel)]
    public void MessageDialogKunupkaJawabi(Keys kunupka, DialogResult kutulgen)
    {
        Timer t = new Timer { Interval = 50 };
        t.Tick += delegate
        {
            Form f = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault();
            if (f == null) return;
            t.Stop();
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { new KeyEventArgs(kunupka) });
        };
        t.Start();
        Assert.Equal(kutulgen, MessageDialog.Show(null, "Saqlamsiz?", "Sinaq", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
        t.Dispose();
    }
}
