using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UyghurEditPP;
using Xunit;

public class YengilashTests : IDisposable
{
    readonly HttpListener gServer = new HttpListener();
    readonly Dictionary<string, byte[]> gHojjetler = new Dictionary<string, byte[]>();
    readonly string gBash;
    readonly string gQisquch = Path.Combine(Path.GetTempPath(), "h4-yengilash-" + Guid.NewGuid().ToString("N"));
    readonly byte[] gZip;
    readonly Version gYengi = new Version(Yengilash.HazirqiNesxe.Major, Yengilash.HazirqiNesxe.Minor + 1, 0, 0);

    public YengilashTests()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int port = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        gBash = "http://127.0.0.1:" + port + "/";
        gServer.Prefixes.Add(gBash);
        gServer.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var c = gServer.GetContext();
                    byte[] b;
                    lock (gHojjetler) gHojjetler.TryGetValue(c.Request.Url.AbsolutePath, out b);
                    c.Response.StatusCode = b == null ? 404 : 200;
                    if (b != null) c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        Directory.CreateDirectory(gQisquch);
        using (var m = new MemoryStream())
        {
            using (var z = new ZipArchive(m, ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(z.CreateEntry("UyghurEditPP.exe").Open())) w.Write("yengi programma");
                using (var w = new StreamWriter(z.CreateEntry("Data/lughet.txt").Open())) w.Write("söz");
            }
            gZip = m.ToArray();
        }
        Qoy("/nesxe.zip", gZip);
    }

    public void Dispose()
    {
        gServer.Close();
        Directory.Delete(gQisquch, true);
    }

    void Qoy(string yol, byte[] b) { lock (gHojjetler) gHojjetler[yol] = b; }

    string Xesh(byte[] b)
    {
        using (var s = SHA256.Create()) return BitConverter.ToString(s.ComputeHash(b)).Replace("-", "").ToLowerInvariant();
    }

    NesxeUchuri Tekshur(Version v, string sha)
    {
        Qoy("/yengilash/manifest.json", Encoding.UTF8.GetBytes(DynaJson.Serialize(new
        {
            nesxe = v.ToString(), sha256 = sha, adres = "../nesxe.zip", chongluq = gZip.Length,
            ozgirishler = new[] { "Imla \"tüzitildi\"", "Yéngi kart" }
        })));
        return Yengilash.Tekshur(gBash + "yengilash/manifest.json");
    }

    [Fact]
    public void Tekshur_YengiNesxiniQayturidu_OxshashNesxigeNull()
    {
        var u = Tekshur(gYengi, Xesh(gZip));
        Assert.Equal(gYengi, u.Nesxe);
        Assert.Equal(new Uri(gBash + "nesxe.zip"), u.HojjetAdresi);
        Assert.Equal(gZip.Length, u.Chongluqi);
        Assert.Equal(new[] { "Imla \"tüzitildi\"", "Yéngi kart" }, u.Ozgirishler);
        Assert.Null(Tekshur(Yengilash.HazirqiNesxe, Xesh(gZip)));
    }

    [Fact]
    public void Tekshur_ManifestBuzuqBolsa_Tashlaydu()
    {
        Qoy("/buzuq.json", Encoding.UTF8.GetBytes("<html>"));
        Assert.ThrowsAny<Exception>(() => Yengilash.Tekshur(gBash + "buzuq.json"));
        Assert.Throws<WebException>(() => Yengilash.Tekshur(gBash + "yoq.json"));
    }

    [Fact]
    public void ChushurupTeyyarlash_HojjetlerniChiqiridu_AndinQachila_ProgrammaQisquchigaQoyidu()
    {
        var u = Tekshur(gYengi, Xesh(gZip).ToUpperInvariant());
        string zip = Path.Combine(gQisquch, "x.zip");
        using (var k = Yengilash.YengiKlient()) k.DownloadFile(u.HojjetAdresi, zip);
        string teyyarQisquch = Yengilash.Teyyarla(u, zip);
        Assert.Equal("söz", File.ReadAllText(Path.Combine(teyyarQisquch, "Data", "lughet.txt")));

        string programma = Path.Combine(gQisquch, "programma");
        Directory.CreateDirectory(programma);
        File.WriteAllText(Path.Combine(programma, "UyghurEditPP.exe"), "kona");
        File.WriteAllText(Path.Combine(programma, "sazlima.json"), "{}");
        Yengilash.Qachila(teyyarQisquch, programma);
        Assert.Equal("yengi programma", File.ReadAllText(Path.Combine(programma, "UyghurEditPP.exe")));
        Assert.Equal("söz", File.ReadAllText(Path.Combine(programma, "Data", "lughet.txt")));
        Assert.Equal("{}", File.ReadAllText(Path.Combine(programma, "sazlima.json")));
        Assert.Throws<DirectoryNotFoundException>(() => Yengilash.Qachila(teyyarQisquch, Path.Combine(gQisquch, "yoq")));
        Directory.Delete(teyyarQisquch, true);
    }

    [Fact]
    public void Teyyarla_XataSha256_RetQilidu_WeHechnersiTeyyarlimaydu()
    {
        var u = Tekshur(gYengi, Xesh(new byte[] { 1, 2, 3 }));
        string zip = Path.Combine(gQisquch, "x.zip");
        File.WriteAllBytes(zip, gZip);
        Assert.Throws<InvalidDataException>(() => Yengilash.Teyyarla(u, zip));
        Assert.False(Directory.Exists(Path.Combine(Yengilash.Qisquch, "Teyyar-" + gYengi)));
    }
}
