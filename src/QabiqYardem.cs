using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>Windows kontrollirining qéliqi: qoyuq siyrilma baldaq, körsetme tékist, yönilish.</summary>
    public static class QabiqYardem
    {
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(IntPtr hwnd, string appName, string idList);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, string lParam);

        private const int EM_SETCUEBANNER = 0x1501;

        /// <summary>Each box's cue text, sent again whenever the box gets a new handle.</summary>
        private static readonly Dictionary<TextBox, string> gKorsetmiler = new Dictionary<TextBox, string>();

        /// <summary>Uslub qoyuq bolsa kontrolning siyrilma baldaqlirini qoyuq qilidu, bolmisa adettikidek.</summary>
        public static void QoyuqSiyrilma(Control c)
        {
            try { SetWindowTheme(c.Handle, Tema.Kechilik ? "DarkMode_Explorer" : "Explorer", null); }
            catch (Exception) { }
        }

        /// <summary>Quruq tékist qutisida körünidighan süzük körsetme tékist.</summary>
        public static void Korsetme(TextBox quti, string izahat)
        {
            if (!gKorsetmiler.ContainsKey(quti))
            {
                quti.HandleCreated += delegate { Yolla(quti); };
                quti.Disposed += delegate { gKorsetmiler.Remove(quti); };
            }
            gKorsetmiler[quti] = izahat;
            if (quti.IsHandleCreated) Yolla(quti);
        }

        private static void Yolla(TextBox quti)
        {
            string izahat;
            if (!gKorsetmiler.TryGetValue(quti, out izahat)) return;
            // wParam 1 keeps the cue visible while the box has focus.
            try { SendMessage(quti.Handle, EM_SETCUEBANNER, (IntPtr)1, izahat); }
            catch (Exception) { }
        }

        /// <summary>Ongdin solgha bolsa TextRenderer ning RightToLeft belgisi.</summary>
        public static TextFormatFlags Yonilish(bool ong)
        {
            return ong ? TextFormatFlags.RightToLeft : TextFormatFlags.Default;
        }
    }
}
