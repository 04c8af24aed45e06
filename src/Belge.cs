using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>Ikon xétidiki belgiler we programma belgisini sizish.</summary>
    public static class Belge
    {
        /// <summary>Windows 10 we 11 diki ikon xéti.</summary>
        private const string BelgeXeti = "Segoe MDL2 Assets";

        /// <summary>Belgini (mesilen "\uE711") chongluqi piksél bilen rect ning otturisigha sizidu.</summary>
        public static void Siz(Graphics g, string belge, float chongluq, Color reng, Rectangle rect)
        {
            if (string.IsNullOrEmpty(belge)) return;
            using (Font f = new Font(BelgeXeti, chongluq, FontStyle.Regular, GraphicsUnit.Pixel))
                TextRenderer.DrawText(g, belge, f, rect, reng, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Programma belgisi: resim yoq, shunga tema rengliride addiy belge (yumilaq kwadrat we halqa).
        /// </summary>
        public static void Logo(Graphics g, Rectangle rect)
        {
            SmoothingMode eslisi = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath yol = Tema.YumilaqTikTotbulung(rect, rect.Width * 0.22f))
            using (LinearGradientBrush fir = new LinearGradientBrush(rect, Tema.Blue1, Tema.Blue2, LinearGradientMode.ForwardDiagonal))
                g.FillPath(fir, yol);
            float d = rect.Width * 0.44f;
            using (Pen qelem = new Pen(Tema.UrghuXet, Math.Max(1f, rect.Width * 0.08f)))
                g.DrawEllipse(qelem, rect.X + (rect.Width - d) / 2, rect.Y + (rect.Height - d) / 2, d, d);
            g.SmoothingMode = eslisi;
        }
    }
}
