using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UyghurEditPP
{
    /// <summary>
    /// The program's own updater: reads the update manifest, downloads and checks the zip,
    /// unpacks it and copies it over the program's folder (elevated, in --yengila mode).
    /// </summary>
    public static class Yengilash
    {
        /// <summary>Set after an installed update; Program starts the program again on exit.</summary>
        public static bool QaytaQozghitish;

        /// <summary>This assembly's version.</summary>
        public static Version HazirqiNesxe => typeof(Yengilash).Assembly.GetName().Version;

        /// <summary>Download and unpack folder.</summary>
        public static string Qisquch => Path.Combine(Path.GetTempPath(), "UyghurEditPP-Yengilash");

        /// <summary>The folder the program runs from.</summary>
        public static string ProgrammaQisquchi => Path.GetDirectoryName(typeof(Yengilash).Assembly.Location);

        /// <summary>
        /// Short form for display, trailing zero parts dropped: 1.2.0.0 is "1.2", 1.2.3.0 is "1.2.3".
        /// </summary>
        public static string Qisqa(Version v)
        {
            return v.ToString(v.Revision > 0 ? 4 : v.Build > 0 ? 3 : 2);
        }

        /// <summary>A web client that names the program and reads text as UTF-8.</summary>
        public static WebClient YengiKlient()
        {
            WebClient k = new WebClient { Encoding = Encoding.UTF8 };
            k.Headers[HttpRequestHeader.UserAgent] = "UyghurEditPP/" + HazirqiNesxe;
            return k;
        }

        /// <summary>
        /// Reads the manifest at adres: the newer version's info, or null when it is not newer.
        /// Throws on a network or format failure. A relative "adres" resolves against adres.
        /// </summary>
        public static NesxeUchuri Tekshur(string adres)
        {
            Uri manba = new Uri(adres);
            string json;
            using (WebClient k = YengiKlient()) json = k.DownloadString(manba);
            dynamic j = DynaJson.Parse(json);
            NesxeUchuri u = new NesxeUchuri
            {
                Nesxe = new Version((string)j.nesxe),
                Sha256 = (string)j.sha256,
                HojjetAdresi = new Uri(manba, (string)j.adres),
                Chongluqi = j.IsDefined("chongluq") ? (long)j.chongluq : 0,
                Ozgirishler = j.IsDefined("ozgirishler") ? (string[])j.ozgirishler : new string[0]
            };
            return u.Nesxe > HazirqiNesxe ? u : null;
        }

        /// <summary>
        /// Checks the downloaded zip's size and SHA-256 and unpacks it into the prepared folder it
        /// returns. A mismatch or a broken zip throws and leaves no prepared folder.
        /// </summary>
        public static string Teyyarla(NesxeUchuri u, string zip)
        {
            string teyyarQisquch = Path.Combine(Qisquch, "Teyyar-" + u.Nesxe);
            if (Directory.Exists(teyyarQisquch)) Directory.Delete(teyyarQisquch, true);
            if (u.Chongluqi > 0 && new FileInfo(zip).Length != u.Chongluqi)
                throw new InvalidDataException("Chüshürülgen hojjetning chongluqi xata.");
            string hash;
            using (SHA256 sha = SHA256.Create())
            using (FileStream f = File.OpenRead(zip))
                hash = BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "");
            if (!string.Equals(hash, u.Sha256.Trim(), StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Chüshürülgen hojjetning SHA-256 qimmiti xata.");
            try { ZipFile.ExtractToDirectory(zip, teyyarQisquch); }
            catch (Exception)
            {
                if (Directory.Exists(teyyarQisquch)) Directory.Delete(teyyarQisquch, true);
                throw;
            }
            return teyyarQisquch;
        }

        /// <summary>
        /// Runs this program elevated in --yengila mode and waits; a non-zero exit throws.
        /// </summary>
        public static void QachilaHoquqBilen(string teyyarQisquch, string programmaQisquchi)
        {
            ProcessStartInfo psi = new ProcessStartInfo(typeof(Yengilash).Assembly.Location,
                "--yengila \"" + teyyarQisquch + "\" \"" + programmaQisquchi + "\"") { UseShellExecute = true, Verb = "runas" };
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("Yéngilash qachilanmidi (" + p.ExitCode + ").");
            }
        }

        /// <summary>
        /// Copies the prepared files over the program's folder. A file in use (the running program)
        /// is renamed aside to name.kona first, since Windows lets a running file be renamed.
        /// </summary>
        public static void Qachila(string teyyarQisquch, string programmaQisquchi)
        {
            if (!Directory.Exists(programmaQisquchi)) throw new DirectoryNotFoundException(programmaQisquchi);
            teyyarQisquch = Path.GetFullPath(teyyarQisquch).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string hojjet in Directory.GetFiles(teyyarQisquch, "*", SearchOption.AllDirectories))
            {
                string nishan = Path.Combine(programmaQisquchi, hojjet.Substring(teyyarQisquch.Length));
                Directory.CreateDirectory(Path.GetDirectoryName(nishan));
                try { File.Copy(hojjet, nishan, true); }
                catch (IOException) when (File.Exists(nishan))
                {
                    string kona = nishan + ".kona";
                    if (File.Exists(kona)) File.Delete(kona);
                    File.Move(nishan, kona);
                    File.Copy(hojjet, nishan);
                }
            }
        }
    }
}
