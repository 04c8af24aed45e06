/*
 * Shows an offer to update with the new and current version, a list of changes, a status line and
 * two buttons. On request it downloads the new package, installs it and closes with OK. The
 * constructor sizes the window using the same spacing arithmetic that OnPaint draws with, so the
 * two must change together. YengilashniBashla drives the run: it hides the start button, feeds
 * progress into gPirsent and gHalet through Halet, which repaints, and then prepares and installs
 * on a worker thread. gIshlewatidu and gKlient together decide whether closing cancels the
 * download or is refused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class YengilashKozniki : HelpDialog
    {
        readonly NesxeUchuri gUchur;
        readonly PremiumKnopka gYengila, gKeyinche;
        /// <summary>
        /// Non-null only while the download is in flight; the Kéyinche button and OnFormClosing use
        /// this to choose between cancelling the download and closing.
        /// </summary>
        WebClient gKlient;
        /// <summary>
        /// True from the start of YengilashniBashla until it either succeeds or fails; while true,
        /// OnFormClosing will not allow a plain close.
        /// </summary>
        bool gIshlewatidu;
        /// <summary>
        /// Tells Orunlashtur to skip the start button so that Kéyinche moves into the rightmost
        /// slot.
        /// </summary>
        bool gYengilaYoshurun;
        string gHalet;
        bool gXata;
        const int Ken = 520;
        /// <summary>
        /// A value of -1 hides the progress bar; values from 0 to 100 give its fill.
        /// </summary>
        int gPirsent = -1;

        public YengilashKozniki(Func<string, string> t, bool ong, NesxeUchuri u)
            : base(t, ong)
        {
            gUchur = u;
            Text = Translator("Yéngilash");
            Title = Translator("Yéngi nusxisi chiqti");
            string yengi = Yengilash.Qisqa(u.Nesxe), hazirqi = Yengilash.Qisqa(Yengilash.HazirqiNesxe);
            // When the short forms of both versions come out equal, the full version strings
            // prefixed with "v" are shown instead, so the two values can still differ on screen.
            if (yengi == hazirqi) { yengi = "v" + u.Nesxe; hazirqi = "v" + Yengilash.HazirqiNesxe; }
            Izahat = Translator("Yéngi nusxa") + ": " + yengi + "     " + Translator("Hazirqi nusxa") + ": " + hazirqi;
            // Starts the status line with the package size when it is known; otherwise it stays
            // empty and OnPaint draws no status text.
            gHalet = u.Chongluqi > 0 ? Translator("Chongluqi") + ": " + MB(u.Chongluqi) : "";
            gYengila = new PremiumKnopka { Uslub = KnopkaUslubi.Kok, Ong = ong, Height = Tema.Scale(36), Font = Font, Text = Translator("Hazir yéngilang") };
            gKeyinche = new PremiumKnopka { Uslub = KnopkaUslubi.Chegra, Ong = ong, Height = Tema.Scale(36), Font = Font, Text = Translator("Kéyinche") };
            gYengila.Click += (s, e) => YengilashniBashla();
            // During a download this cancels it, which makes the await in YengilashniBashla throw
            // and reset the dialog; at any other time it closes the dialog.
            gKeyinche.Click += (s, e) => { if (gKlient != null) gKlient.CancelAsync(); else Close(); };
            Controls.Add(gYengila); Controls.Add(gKeyinche);
            // The height sum below must mirror OnPaint step for step: header, 16 of spacing, then
            // 30 plus each wrapped line and 6 if there are changes, then 12, the status area and
            // the button row.
            int isKen = Tema.Scale(Ken) - ContentPadding * 2;
            int bh = BashEgizliki + Tema.Scale(16);
            if (u.Ozgirishler.Length > 0)
            {
                bh += Tema.Scale(30);
                using (Font f = XetFont()) foreach (string o in u.Ozgirishler) bh += SatirEgizliki(o, f, isKen - Tema.Scale(22)) + Tema.Scale(6);
            }
            bh += Tema.Scale(12) + HaletEgizliki + KnopkaEgizliki;
            ClientSize = new Size(Tema.Scale(Ken), bh);
            Orunlashtur();
        }

        int BashEgizliki { get { return Tema.Scale(92); } }
        int LogoChongluqi { get { return Tema.Scale(52); } }
        int HaletEgizliki { get { return Tema.Scale(62); } }
        int KnopkaEgizliki { get { return Tema.Scale(60); } }

        static string LTR(string s) { return "\u202A" + s + "\u202C"; }      // LRE..PDF
        /// <summary>
        /// Divides by 1048576, so 5242880 bytes shows as "5.0 MB", wrapped by LTR so the number
        /// keeps its order inside right-to-left text.
        /// </summary>
        static string MB(long b) { return LTR(string.Format("{0:0.0} MB", b / 1048576.0)); }
        static Font XetFont() { return new Font(Tema.UiFont, Tema.Scale(13), FontStyle.Regular, GraphicsUnit.Pixel); }

        /// <summary>
        /// Returns the wrapped height of the translated line at width w, with a minimum of
        /// Scale(20). The constructor and OnPaint both call it so that their heights agree.
        /// </summary>
        int SatirEgizliki(string s, Font f, int w)
        {
            return Math.Max(Tema.Scale(20),
                TextRenderer.MeasureText(Translator(s), f, new Size(w, int.MaxValue), TextFormatFlags.WordBreak).Height);
        }

        /// <summary>
        /// Places the buttons leftward from the right edge with an 8 gap: the start button first,
        /// then Kéyinche. With right-to-left layout each x is reflected about the client width.
        /// </summary>
        void Orunlashtur()
        {
            int cy = ClientSize.Height - KnopkaEgizliki + Tema.Scale(6);
            int x = ClientSize.Width - ContentPadding;
            foreach (PremiumKnopka btn in new[] { gYengila, gKeyinche })
            {
                if (btn == gYengila && gYengilaYoshurun) continue;
                x -= btn.Width;
                btn.Location = new Point(IsRightToLeft ? ClientSize.Width - x - btn.Width : x, cy);
                x -= Tema.Scale(8);
            }
        }

        void Halet(string xet, bool xata = false)
        {
            gHalet = xet; gXata = xata; Invalidate();
        }

        async void YengilashniBashla()
        {
            gIshlewatidu = true;
            gYengilaYoshurun = true;
            gYengila.Visible = false;
            gKeyinche.Text = Translator("Toxtitish");
            Orunlashtur();
            gPirsent = 0;
            Halet(Translator("Chüshürüliwatidu") + "...");
            string zip = Path.Combine(Yengilash.Qisquch, "NorvarioImla-" + gUchur.Nesxe + ".zip");
            try
            {
                // The zip is named after the new version, so a retry writes to the same path.
                Directory.CreateDirectory(Yengilash.Qisquch);
                // The using block disposes the client once the download finishes; gKlient is
                // cleared right after so that the close logic no longer tries to cancel it.
                using (gKlient = Yengilash.YengiKlient())
                {
                    gKlient.DownloadProgressChanged += (s, e) =>
                    {
                        // Prefers the total reported by the server and falls back to the size from
                        // gUchur. If neither is positive, the update is skipped to avoid dividing
                        // by zero.
                        long jemi = e.TotalBytesToReceive > 0 ? e.TotalBytesToReceive : gUchur.Chongluqi;
                        if (jemi <= 0) return;
                        // For example, 3000000 of 12000000 bytes gives 25; Math.Min keeps the
                        // value from going past 100.
                        gPirsent = (int)Math.Min(100, e.BytesReceived * 100L / jemi);
                        Halet(Translator("Chüshürüliwatidu") + "...   " + LTR(string.Format("{0:0.0} MB / {1:0.0} MB   {2}%",
                            e.BytesReceived / 1048576.0, jemi / 1048576.0, gPirsent)));
                    };
                    await gKlient.DownloadFileTaskAsync(gUchur.HojjetAdresi, zip);
                }
                gKlient = null;
                // From here on the install cannot be cancelled, so Kéyinche is disabled and
                // OnFormClosing refuses to close because gKlient is null.
                gKeyinche.Enabled = false;
                gPirsent = 100;
                Halet(Translator("Qachiliniwatidu") + "...");
                // Runs on a worker thread so the window keeps painting. The folder returned by
                // Teyyarla is passed on to QachilaHoquqBilen together with the program folder.
                await Task.Run(() => { string teyyarQisquch = Yengilash.Teyyarla(gUchur, zip); Yengilash.QachilaHoquqBilen(teyyarQisquch, Yengilash.ProgrammaQisquchi); });
                Halet(Translator("Yéngilandi! Programma qayta qozghilidu") + "...");
                // Leaves the final status visible briefly. gIshlewatidu is cleared before
                // DialogResult is set, so OnFormClosing lets this close through.
                await Task.Delay(900);
                gIshlewatidu = false;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                gKlient = null;
                gIshlewatidu = false;
                // A close during the download cancels it and lets the form go; if the form is
                // already disposed, its controls must not be touched.
                if (IsDisposed) return;
                WebException we = ex as WebException;
                Win32Exception w32 = ex as Win32Exception;
                // A cancelled request is not treated as an error, so its message is shown without
                // the error colour.
                bool toxtitildi = we != null && we.Status == WebExceptionStatus.RequestCanceled;
                gPirsent = -1;
                gYengilaYoshurun = false;
                gYengila.Visible = true;
                gKeyinche.Enabled = true;
                gYengila.Text = Translator("Qayta sinap béqish");
                gKeyinche.Text = Translator("Kéyinche");
                Orunlashtur();
                if (toxtitildi) Halet(Translator("Chüshürüsh toxtitildi."));
                else if (w32 != null && w32.NativeErrorCode == 1223)
                    Halet(Translator("Bashqurghuchi hoquqi bérilmigechke qachilanmidi."), true);
                else if (we != null)
                    Halet(Translator("Torgha ulinalmidi. Tor ulinishini tekshürüp qayta sinang."), true);
                else Halet(Translator("Yéngilash meghlup boldi") + ": " + ex.Message, true);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (gIshlewatidu)
            {
                // While downloading, closing is allowed and the download is cancelled. During the
                // install, which has no client, the close is refused.
                if (gKlient != null) gKlient.CancelAsync(); else e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Tema.Qara1);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            int isKen = ClientSize.Width - ContentPadding * 2;
            int ls = LogoChongluqi;
            Belge.Logo(g, MirrorRect(new Rectangle(ContentPadding, Tema.Scale(20), ls, ls)));
            int tx = ContentPadding + ls + Tema.Scale(14), tw = isKen - ls - Tema.Scale(14);
            using (Font f = new Font(Tema.UiFont, Tema.Scale(17), FontStyle.Bold, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, Title, f, MirrorRect(new Rectangle(tx, Tema.Scale(20), tw, Tema.Scale(28))), Tema.Text,
                    Bash | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            using (Font f = new Font(Tema.UiFont, Tema.Scale(13), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, Izahat, f, MirrorRect(new Rectangle(tx, Tema.Scale(50), tw, Tema.Scale(22))), Tema.TextMuted,
                    Bash | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            using (Pen p = new Pen(Tema.Chegra))
                g.DrawLine(p, ContentPadding, BashEgizliki, ClientSize.Width - ContentPadding, BashEgizliki);
            using (Font f = XetFont())
            {
                int y = BashEgizliki + Tema.Scale(16);
                if (gUchur.Ozgirishler.Length > 0)
                {
                    using (Font bf = new Font(Tema.UiFont, Tema.Scale(14), FontStyle.Bold, GraphicsUnit.Pixel))
                        TextRenderer.DrawText(g, Translator("Yéngiliqlar"), bf,
                            MirrorRect(new Rectangle(ContentPadding, y, isKen, Tema.Scale(24))), Tema.Text,
                            Bash | TextFormatFlags.SingleLine);
                    y += Tema.Scale(30);
                    foreach (string o in gUchur.Ozgirishler)
                    {
                        int h = SatirEgizliki(o, f, isKen - Tema.Scale(22));
                        Tema.Toldur(g, MirrorRect(new Rectangle(ContentPadding + Tema.Scale(6), y + Tema.Scale(7), Tema.Scale(6), Tema.Scale(6))), Tema.Blue1, Tema.Scale(3));
                        TextRenderer.DrawText(g, Translator(o), f, MirrorRect(new Rectangle(ContentPadding + Tema.Scale(22), y, isKen - Tema.Scale(22), h)), Tema.Text,
                            Bash | TextFormatFlags.WordBreak);
                        y += h + Tema.Scale(6);
                    }
                }
                int cy = ClientSize.Height - KnopkaEgizliki - HaletEgizliki;
                if (gPirsent >= 0)
                {
                    RectangleF rf = new RectangleF(ContentPadding, cy, isKen, Tema.Scale(8));
                    Tema.Toldur(g, rf, Tema.Qara0, Tema.Scale(4));
                    Tema.Chegrila(g, rf, Tema.Chegra, Tema.Scale(4), 1);
                    // For example, at 25% with isKen 400 the fill is 100 wide. Widths under
                    // Scale(8) are not drawn, since a narrower shape cannot hold the Scale(4)
                    // rounded corners.
                    float w = isKen * gPirsent / 100f;
                    if (w >= Tema.Scale(8))
                        Tema.Toldur(g, IsRightToLeft ? new RectangleF(rf.Right - w, rf.Y, w, rf.Height)
                                           : new RectangleF(rf.X, rf.Y, w, rf.Height), Tema.Blue1, Tema.Scale(4));
                }
                if (gHalet.Length > 0)
                    TextRenderer.DrawText(g, gHalet, f, MirrorRect(new Rectangle(ContentPadding, cy + Tema.Scale(16), isKen, Tema.Scale(40))),
                        gXata ? Tema.XataXet : Tema.TextMuted,
                        Bash | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
