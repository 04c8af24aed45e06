/*
 * Sends synthetic Ctrl-key chords and watches the clipboard so text can be copied out of other
 * windows and the clipboard put back afterwards, then shows a dialog listing misspelt words with
 * suggestion drop-downs and a preview of the corrected text. Basquch wraps the user32 calls: a
 * caller can save the clipboard, wait for modifier keys to be released, send Ctrl plus a key, wait
 * for the clipboard sequence number to change, read the text, and restore the saved contents.
 * HemmeYerdeKozniki rebuilds the corrected text from the original and the chosen suggestions
 * whenever a choice changes, and its Netije field tells the caller how it was closed. A
 * serialization binder resolves type names from this program's assembly against the running
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UyghurEditPP
{
    // ===================== Clipboard Taratqusi (P/Invoke + SendInput) ========
    public static class Basquch
    {
        private const uint KEYEVENTF_KEYUP = 0x0002;
        /// <summary>
        /// QoyupBerishniKut polls all five of these virtual-key codes: Shift, Ctrl, Alt and both
        /// Windows keys.
        /// </summary>
        private const int VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12, VK_LWIN = 0x5B, VK_RWIN = 0x5C;

        [StructLayout(LayoutKind.Sequential)]
        private struct INPUT { public uint type; public InputUnion Payload; }
        [StructLayout(LayoutKind.Sequential)]
        private struct KEYBDINPUT { public ushort VirtualKey; public ushort wScan; public uint dwFlags; public uint time; public IntPtr dwExtraInfo; }
        [StructLayout(LayoutKind.Sequential)]
        private struct MOUSEINPUT { public int DeltaX, DeltaY; public uint mouseData, dwFlags, time; public IntPtr dwExtraInfo; }
        /// <summary>
        /// The union holds MOUSEINPUT, its largest member, so Marshal.SizeOf(INPUT) matches the
        /// size SendInput expects; a keyboard-only union would give a smaller size and SendInput
        /// rejects a wrong size.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct InputUnion { [FieldOffset(0)] public MOUSEINPUT Mouse; [FieldOffset(0)] public KEYBDINPUT Keyboard; }
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint n, INPUT[] inputs, int size);
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vk);
        [DllImport("user32.dll")]
        public static extern uint GetClipboardSequenceNumber();
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr h);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr h, out uint pid);

        /// <summary>
        /// Builds one keyboard event for a virtual key: ustige true makes it a key release, false a
        /// key press; scan code, time and extra info stay zero.
        /// </summary>
        private static INPUT Kunupka(int vk, bool ustige)
        {
            return new INPUT
            {
                type = 1, // INPUT_KEYBOARD
                Payload = new InputUnion { Keyboard = new KEYBDINPUT { VirtualKey = (ushort)vk, dwFlags = ustige ? KEYEVENTF_KEYUP : 0 } }
            };
        }

        // Ctrl+herp birikmisini SendInput arqiliq berish
        public static void CtrlBilen(char herp)
        {
            // The order is Ctrl down, key down, key up, Ctrl up. herp is used directly as a
            // virtual-key code, which matches only uppercase letters and digits: 'C' is 0x43, the
            // code for C, while 'c' would be 0x63, the code for numpad 3.
            var inputs = new[]
            {
                Kunupka(VK_CONTROL, false),
                Kunupka(herp, false),
                Kunupka(herp, true),
                Kunupka(VK_CONTROL, true),
            };
            // All four events go in one call, so SendInput inserts them as one sequence without
            // other input in between.
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));
        }

        // Ctrl/Shift/Alt/Win qoyup bérilgiche kütüsh
        public static async Task QoyupBerishniKut(int engKop = 1500)
        {
            // Checks every 20 ms for up to engKop ms (1500 by default, 75 checks). It returns as
            // soon as no modifier is down, so a still-held key cannot combine with keys sent
            // afterwards. On timeout it returns quietly even if a key is still held.
            for (int t = 0; t < engKop; t += 20)
            {
                bool basiliq = false;
                foreach (int vk in new[] { VK_SHIFT, VK_CONTROL, VK_MENU, VK_LWIN, VK_RWIN })
                    if ((GetAsyncKeyState(vk) & 0x8000) != 0) basiliq = true;
                if (!basiliq) return;
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// True when the window's owning process id equals this process's id, i.e. the window
        /// belongs to this program.
        /// </summary>
        public static bool IsOwnedByCurrentProcess(IntPtr h)
        {
            GetWindowThreadProcessId(h, out uint pid);
            return pid == (uint)Process.GetCurrentProcess().Id;
        }

        // ---------- Clipboard mezmuni (tekist / resim) ----------
        public class Saqlanma { public string Tekist; public Image Resim; }       // null = turtum bosh

        /// <summary>
        /// Only the first available format is kept, with text taking priority over an image; other
        /// formats such as files or rich text are not saved, so restoring loses them. A clipboard
        /// that cannot be read gives null, and nothing is restored then.
        /// </summary>
        public static Saqlanma SaveClipboard()
        {
            // When the clipboard holds neither text nor an image, both fields stay null;
            // EsligeQayitur takes that as an empty clipboard and clears it.
            var s = new Saqlanma();
            try
            {
                if (Clipboard.ContainsText()) s.Tekist = Clipboard.GetText();
                else if (Clipboard.ContainsImage()) s.Resim = Clipboard.GetImage();
            }
            catch (Exception) { return null; }
            return s;
        }

        public static void EsligeQayitur(Saqlanma s)
        {
            // A null snapshot, meaning the clipboard could not be read when saved, leaves whatever
            // is on the clipboard now in place.
            if (s == null) return;
            try
            {
                // Text wins over an image, as in SaveClipboard; errors are swallowed, so a
                // clipboard held open by another process keeps its current contents.
                if (s.Tekist != null) Clipboard.SetText(s.Tekist);
                else if (s.Resim != null) Clipboard.SetImage(s.Resim);
                else Clipboard.Clear();   // bashtin bosh bolsa tazilash
            }
            catch (Exception) { }
        }

        // Clipboard özgergiche kütüsh, andin tékistni élish
        public static async Task<string> TekistniKut(uint kona, int engKop = 800)
        {
            // kona is the sequence number read before the copy was triggered, and any change
            // counts as the new copy. Polling is every 25 ms for up to engKop ms (800 by default,
            // 32 checks). A timeout, a change without text (for example an image) and a failed
            // read all return null alike.
            for (int t = 0; t < engKop; t += 25)
            {
                await Task.Delay(25);
                if (GetClipboardSequenceNumber() != kona)
                {
                    await Task.Delay(30);
                    try { return Clipboard.ContainsText() ? Clipboard.GetText() : null; }
                    catch (Exception) { return null; }
                }
            }
            return null;
        }
    }

    // ===================== Hemme Yerde Imla Tekshürüsh =======================
    public class HemmeYerdeXata      { public int Orun, Length; public string Word;
/// <summary>
/// Orun is the start index and Length the character count of Word's span in the checked text; the
/// dialog preselects the first suggestion.
/// </summary>
public List<string> Tewsiyeler = new List<string>(); }

    /// <summary>
    /// Runs in one of two modes. When uchur is given, or xatalar is an empty non-null list, it is a
    /// small notice that closes itself. Otherwise it shows one row per error, a read-only preview
    /// and the Almashturush and Köchürüsh buttons.
    /// </summary>
    public class HemmeYerdeKozniki : PremiumDialog
    {
        private readonly Func<string, string> T;
        private readonly bool gOng;
        private readonly string gTekist;                      // eslidiki tékist
        private readonly List<HemmeYerdeXata> gXatalar;
        private readonly List<ComboBox> gTallighuchlar = new List<ComboBox>();
        private readonly TextBox gNetijeQutisi;
        private readonly string gMawzu, gIzahat;
        private readonly bool gXatasiz;                       // xata tépilmidi
        /// <summary>
        /// Escape, the close button and the timer leave this default, so the caller sees Taqaldi
        /// unless an action button or Enter closed the dialog.
        /// </summary>
        public HemmeYerdeNetije Netije = HemmeYerdeNetije.Taqaldi;
        /// <summary>
        /// Starts as the original text; NetijiniYengila replaces it each time a choice changes.
        /// </summary>
        public string TuzitilgenTekist { get; private set; }  // netijidiki (tüzitilgen) tékist

        // uchur!=null — peqet uchur körsitidighan qisqa kozniki
        public HemmeYerdeKozniki(Func<string, string> t, bool ong, string tekist, List<HemmeYerdeXata> xatalar,
            string uchur = null)
        {
            T = t; gOng = ong;
            gTekist = tekist ?? ""; gXatalar = xatalar ?? new List<HemmeYerdeXata>();
            TuzitilgenTekist = gTekist;
            Text = T("Imla tekshürüsh"); TopMost = true; ShowInTaskbar = false; KeyPreview = true;
            RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No;
            int en = Tema.Scale(540), pad = Tema.Scale(22);
            // A null xatalar makes gXatasiz false. With no uchur, the full layout is then built
            // with zero rows and the title says 0 errors.
            gXatasiz = xatalar != null && gXatalar.Count == 0;
            // With 3 errors and no uchur, the title becomes the translated "{0} xata tépildi"
            // pattern with 3 filled in.
            gMawzu = uchur != null ? t("Imla tekshürüsh") : gXatasiz ? t("Xata tépilmidi")
                : string.Format(t("{0} xata tépildi"), gXatalar.Count);
            gIzahat = uchur ?? (gXatasiz ? t("Barliq sözler imla lughitide bar.")
                : t("Tewsiyeni tallang; «Almashturush» tüzitilgen tékistni eslidiki orun'gha qoyidu."));
            int egiz = Tema.Scale(92);
            var knYap = Knopka(KnopkaUslubi.Chegra, T("Taqash"));
            knYap.Click += (s, e) => Close();
            Controls.Add(knYap);
            if (uchur != null || gXatasiz)
            {
                ClientSize = new Size(en, egiz + Tema.Scale(66));
                OngTerepke(knYap, ClientSize.Height - Tema.Scale(52), pad);
                // Message notices stay 4 s and no-error notices 2.5 s. The timer starts on Shown
                // so the countdown runs only while visible. The early return leaves gNetijeQutisi
                // null, which NetijiniYengila checks for.
                var waqit = new Timer { Interval = uchur != null ? 4000 : 2500 };
                waqit.Tick += (s, e) => { waqit.Stop(); Close(); };
                Shown += (s, e) => waqit.Start();
                FormClosed += (s, e) => waqit.Dispose();
                return;
            }
            // ==================== Xata tizimi ====================
            var tizim = new Panel { AutoScroll = true, BackColor = Tema.Qara1 };
            int y = 0;
            foreach (var x in gXatalar)
            {
                var lbl = new Label { Text = x.Word, AutoSize = false, ForeColor = Tema.XataXet,
                    Font = new Font(Tema.UiFont, 12f, FontStyle.Strikeout),
                    TextAlign = ContentAlignment.MiddleLeft,
                    RightToLeft = Kart.OngdinSolgha(x.Word) ? RightToLeft.Yes : RightToLeft.No };
                var cb = PremiumDialog.TizimQutisi();
                foreach (var w in x.Tewsiyeler) cb.Items.Add(w);
                // The keep-as-is entry sits at index Tewsiyeler.Count, which NetijiniYengila
                // treats as no change; with no suggestions it is index 0 and so selected by
                // default.
                cb.Items.Add(T("Özgertmeslik"));
                cb.SelectedIndex = 0;
                cb.SelectedIndexChanged += (s, e) => NetijiniYengila();
                gTallighuchlar.Add(cb);
                // Each handler needs its own copy of the row top; capturing y itself would put
                // every row at the final y.
                int y2 = y;
                tizim.Controls.Add(lbl); tizim.Controls.Add(cb);
                tizim.Resize += (s, e) =>
                {
                    // Rows are laid out on Resize, so this runs when SetBounds sizes the panel. At
                    // 100% scale a 496 px width gives bN = (496-36)/2 = 230: label and combo each
                    // take 230 px with a 36 px gap, mirrored in right-to-left mode.
                    int w = tizim.ClientSize.Width, bN = (w - Tema.Scale(36)) / 2;
                    lbl.SetBounds(gOng ? w - bN : 0, y2, bN, Tema.Scale(36));
                    cb.Width = bN;
                    cb.Location = new Point(gOng ? 0 : w - bN, y2 + (Tema.Scale(36) - cb.Height) / 2);
                };
                y += Tema.Scale(42);
            }
            // Rows add 42 px each up to 260 px, after which the panel scrolls: 5 rows give 210 px,
            // 7 rows 294 px capped to 260.
            int tizimE = Math.Min(y, Tema.Scale(260));
            tizim.SetBounds(pad, egiz, en - 2 * pad, tizimE);
            Controls.Add(tizim);
            egiz += tizimE + Tema.Scale(14);

            // Tüzitilgen tékist
            var lblNetije = new Label { Text = T("Tüzitilgen tékist"), AutoSize = false,
                ForeColor = Tema.TextMuted, TextAlign = ContentAlignment.MiddleLeft };
            if (ong) lblNetije.RightToLeft = RightToLeft.Yes;
            lblNetije.SetBounds(pad, egiz, en - 2 * pad, Tema.Scale(24));
            Controls.Add(lblNetije);
            egiz += Tema.Scale(26);
            gNetijeQutisi = new TextBox { Multiline = true, ReadOnly = true, BorderStyle = BorderStyle.None,
                BackColor = Tema.Qara2, ForeColor = Tema.Text, Font = new Font(Tema.UiFont, 11.5f),
                ScrollBars = ScrollBars.None,
                RightToLeft = Kart.OngdinSolgha(gTekist) ? RightToLeft.Yes : RightToLeft.No };
            // The padded panel frames the borderless text box and paints a rounded 6 px border
            // around it.
            var ramka = new Panel { BackColor = Tema.Qara2, Padding = new Padding(Tema.Scale(10), Tema.Scale(8), Tema.Scale(10), Tema.Scale(8)) };
            ramka.Controls.Add(gNetijeQutisi);
            gNetijeQutisi.Dock = DockStyle.Fill;
            ramka.SetBounds(pad, egiz, en - 2 * pad, Tema.Scale(110));
            ramka.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Tema.Chegrila(e.Graphics, new RectangleF(0.5f, 0.5f, ramka.Width - 1.5f, ramka.Height - 1.5f),
                    Tema.Chegra, Tema.Scale(6), 1);
            };
            Controls.Add(ramka);
            egiz += Tema.Scale(110) + Tema.Scale(18);

            // Almashturush / Köchürüsh knopkiliri
            var kAl = Knopka(KnopkaUslubi.Kok, T("Almashturush"));
            var kKo = Knopka(KnopkaUslubi.Chegra, T("Köchürüsh"));
            kAl.Click += (s, e) => { Netije = HemmeYerdeNetije.Almashtur; Close(); };
            kKo.Click += (s, e) => { Netije = HemmeYerdeNetije.Kochur; Close(); };
            Controls.Add(kAl); Controls.Add(kKo);

            ClientSize = new Size(en, egiz + Tema.Scale(52));
            int yB = ClientSize.Height - Tema.Scale(52);
            int xTek = en - pad;
            // Buttons are placed leftward from the right margin with 10 px gaps and mirrored in
            // right-to-left mode. For en 540, pad 22 and a 120 px kAl: xTek = 518-120 = 398, so
            // left-to-right x is 398 and right-to-left x is 540-398-120 = 22.
            foreach (var kn in new[] { kAl, kKo })
            {
                xTek -= kn.Width;
                kn.Location = new Point(ong ? en - xTek - kn.Width : xTek, yB);
                xTek -= Tema.Scale(10);
            }
            // The close button goes on the side opposite the action buttons.
            knYap.Location = new Point(ong ? en - pad - knYap.Width : pad, yB);
            // Fills the preview with the first suggestion for each error before any choice is
            // made.
            NetijiniYengila();
        }

        private PremiumKnopka Knopka(KnopkaUslubi uslub, string xet)
        {
            return new PremiumKnopka { Uslub = uslub, Ong = gOng, Font = Font, Height = Tema.Scale(36), Text = xet };
        }

        private void OngTerepke(Control c, int y, int pad)
        {
            c.Location = new Point(gOng ? pad : ClientSize.Width - pad - c.Width, y);
        }

        /// <summary>
        /// Copies the original text between error spans and puts each row's choice in place of its
        /// span, matching rows to combos by index. Spans must be sorted by Orun, must not overlap
        /// and must fit in the text, or a negative Append count throws. For example, "abc xyz def"
        /// with Orun 4, Length 3 and choice "uvw" gives "abc uvw def".
        /// </summary>
        private void NetijiniYengila()
        {
            var sb = new StringBuilder();
            int n = 0;
            for (int i = 0; i < gXatalar.Count; i++)
            {
                var x = gXatalar[i];
                var cb = gTallighuchlar[i];
                sb.Append(gTekist, n, x.Orun - n);
                // No selection (-1) or the keep entry keeps the original substring.
                bool ozgermes = cb.SelectedIndex < 0 || cb.SelectedIndex >= x.Tewsiyeler.Count;
                sb.Append(ozgermes ? gTekist.Substring(x.Orun, x.Length) : x.Tewsiyeler[cb.SelectedIndex]);
                n = x.Orun + x.Length;
            }
            sb.Append(gTekist, n, gTekist.Length - n);
            TuzitilgenTekist = sb.ToString();
            if (gNetijeQutisi != null) gNetijeQutisi.Text = TuzitilgenTekist;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape) { Close(); return true; }
            // Enter acts like Almashturush only when there are errors, so in a notice it does
            // nothing.
            if (keyData == Keys.Return && gXatalar.Count > 0) { Netije = HemmeYerdeNetije.Almashtur; Close(); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // Koznikini chashqinek yénigha, ekranning ishlesh rayoni ichide qoyush
        public void ChashqinekYenigha()
        {
            // Manual start position keeps the form from overriding Location when shown. The form
            // is offset 12 and 16 px from the cursor and clamped to that screen's working area;
            // Max is applied last, so the left and top edges win when the form is larger than the
            // area. Width and Height must already be set.
            StartPosition = FormStartPosition.Manual;
            Point pos = Cursor.Position;
            Rectangle wa = Screen.FromPoint(pos).WorkingArea;
            int x = Math.Max(wa.Left, Math.Min(pos.X + Tema.Scale(12), wa.Right - Width));
            int y = Math.Max(wa.Top, Math.Min(pos.Y + Tema.Scale(16), wa.Bottom - Height));
            Location = new Point(x, y);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Activates the dialog and asks Windows to bring it to the foreground.
            Activate();
            Basquch.SetForegroundWindow(Handle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            int pad = Tema.Scale(22), olcham = Tema.Scale(46);
            // The logo goes in the top corner, on the right in right-to-left mode, with title and
            // explanation beside it.
            var quti = new Rectangle(gOng ? ClientSize.Width - pad - olcham : pad, Tema.Scale(20), olcham, olcham);
            Belge.Logo(g, quti);
            int sap = pad + olcham + Tema.Scale(14);
            int en = ClientSize.Width - sap - pad;
            var fmt = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine
                    | (gOng ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0);
            Color hg = gXatasiz ? Tema.Blue1 : Tema.Text;   // xatasiz bolsa kök
            using (var f = new Font(Tema.UiFont, Tema.Scale(17f), FontStyle.Bold, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, gMawzu, f,
                    new Rectangle(gOng ? pad : sap, Tema.Scale(18), en, Tema.Scale(28)), hg,
                    fmt | TextFormatFlags.VerticalCenter);
            using (var f = new Font(Tema.UiFont, Tema.Scale(12.5f), FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, gIzahat, f,
                    new Rectangle(gOng ? pad : sap, Tema.Scale(48), en, Tema.Scale(36)), Tema.TextMuted,
                    (fmt & ~TextFormatFlags.SingleLine) | TextFormatFlags.WordBreak);
        }
    }

    /// <summary>
    /// Names starting "UyghurEditPP," or the running assembly's own name are looked up in the
    /// running assembly whatever version they carry; all others go to Type.GetType with the
    /// assembly-qualified name.
    /// </summary>
    internal sealed class KonaTurBaghlighuch : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly asm = typeof(MainForm).Assembly;
            if (assemblyName.StartsWith("UyghurEditPP,", StringComparison.Ordinal)
                || assemblyName.StartsWith(asm.GetName().Name + ",", StringComparison.Ordinal))
                return asm.GetType(typeName);
            return Type.GetType(typeName + ", " + assemblyName);
        }
    }
}
