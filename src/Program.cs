/*
 * Program entry point. Given "--yengila" and two more arguments, it runs Yengilash.Qachila with no
 * UI and exits with code 0, or with code 1 if Qachila throws. Otherwise it shows a small loading
 * window and then builds and runs MainForm, handing it the loader. If Yengilash.QaytaQozghitish is
 * set after the main window closes, the executable is started again. An exception anywhere in the
 * UI path shows its stack trace in a message box.
 */
using System;
    using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace UyghurEditPP
{
    /// <summary>Íchilish yüklinishini körsitidighan kichik köznek.</summary>
    internal sealed class StartupLoadingForm : Form
    {
        internal StartupLoadingForm()
        {
            Text = "ئاتلان تەھرىر";
            AutoScaleMode = AutoScaleMode.Dpi;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);
            BackColor = Color.FromArgb(237, 247, 255);
            var message = new Label
            {
                Dock = DockStyle.Fill,
                Text = "\u0633\u0649\u0633\u062a\u06d0\u0645\u0627 \u0626\u06d0\u0686\u0649\u0644\u0649\u06cb\u0627\u062a\u0649\u062f\u06c7…",
                RightToLeft = RightToLeft.Yes,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(30, 65, 95),
                Font = new Font(Tema.UiFont, 15F)
            };
            Controls.Add(message);
        }
    }

    internal sealed class Program
    {
        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        [STAThread]
        static void Main(string[] args)
        {
            // Any failure of the DPI call is ignored so that startup carries on.
            try { SetProcessDPIAware(); } catch (Exception) { }

            if (args.Length == 3 && args[0] == "--yengila")
            {
                try { Yengilash.Qachila(args[1], args[2]); }
                catch (Exception) { Environment.Exit(1); }
                Environment.Exit(0);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                using (StartupLoadingForm loader = new StartupLoadingForm())
                {
                    loader.Show();
                    // No message loop runs yet, so Refresh paints the loader immediately while
                    // MainForm is still being built.
                    loader.Refresh();
                    // Only exactly one argument is passed on. With zero or several arguments
                    // MainForm gets null.
                    using (MainForm main = new MainForm(args.Length == 1 ? args[0] : null, loader))
                    {
                        Application.Run(main);
                    }
                }
                // This check is reached only after Application.Run returns and both forms are
                // disposed.
                if (Yengilash.QaytaQozghitish)
                {
                    Process.Start(Application.ExecutablePath);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.StackTrace, "Norvario Tehrir", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    
    }
}
