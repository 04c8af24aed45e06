using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UyghurEditPP
{
    /// <summary>
    /// The values of the int BookSettings.NumberAlignment, in the order BookRibbon lists them.
    /// </summary>
    public static class BookNumberAlignment { public const int Left = 0, Center = 1, Right = 2; }

    /// <summary>
    /// Page numbers, the frame picture and the drawing of one page, shared by the page view and the
    /// PDF export.
    /// </summary>
    public static class BookPageRenderer
    {
        /// <summary>
        /// The number styles BookRibbon offers; "123" marks where the number goes.
        /// </summary>
        public static readonly string[] NumberStyles = { "123", "– 123 –", "— 123 —", "═ 123 ═", "··· 123 ···", "— ◆ 123 ◆ —" };

        public static string NumberPrefix(BookSettings s) => NumberStyles[s.NumberStyle].Substring(0, NumberStyles[s.NumberStyle].IndexOf("123", StringComparison.Ordinal));

        public static string NumberSuffix(BookSettings s) => NumberStyles[s.NumberStyle].Substring(NumberStyles[s.NumberStyle].IndexOf("123", StringComparison.Ordinal) + 3);

        /// <summary>
        /// page counts from 0; the number shown counts from NumberStart. Empty without page numbers
        /// and on the first page when its number is hidden.
        /// </summary>
        public static string NumberLabel(BookSettings s, int page)
        {
            if (!s.PageNumbers || (s.HideFirstNumber && page == 0)) return "";
            return NumberPrefix(s) + (s.NumberStart + page).ToString(CultureInfo.InvariantCulture) + NumberSuffix(s);
        }

        /// <summary>
        /// The whole-page frame px pixels wide in FrameColor, or null for frame 0.
        /// </summary>
        public static BitmapSource FrameImage(BookSettings s, int px)
        {
            if (s.Frame == 0) return null;
            int h = (int)Math.Round(px * s.PageHeight / s.PageWidth);
            using (var bmp = KartSizghuchi.FrameImage(s.Frame, px, h, System.Drawing.Color.FromArgb(s.FrameColor)))
            {
                // The card drawer hands back premultiplied ARGB, which is WPF's Pbgra32 byte for byte.
                var d = bmp.LockBits(new System.Drawing.Rectangle(0, 0, px, h), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                try
                {
                    var resim = BitmapSource.Create(px, h, 96, 96, PixelFormats.Pbgra32, null, d.Scan0, d.Stride * h, d.Stride);
                    resim.Freeze();
                    return resim;
                }
                finally { bmp.UnlockBits(d); }
            }
        }

        /// <summary>
        /// Draws page number page of the snapshot with its top edge at top: white paper, the frame,
        /// the rows and the number, placed as BookPdfExport places them.
        /// </summary>
        public static void DrawPage(DrawingContext dc, BookLayoutSnapshot snapshot, int page, double top, BitmapSource frame)
        {
            var s = snapshot.Settings;
            var qeghez = new Rect(0, top, s.PageWidth, s.PageHeight);
            dc.DrawRectangle(Brushes.White, null, qeghez);
            if (frame != null) dc.DrawImage(frame, qeghez);
            foreach (BookRow row in snapshot.Rows)
            {
                if (row.Page != page) continue;
                dc.PushTransform(new TranslateTransform(s.ContentLeft, top + row.Y));
                dc.DrawDrawing(row.Drawing);
                dc.Pop();
            }
            string nomur = NumberLabel(s, page);
            if (nomur.Length == 0) return;
            var text = new FormattedText(nomur, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(s.FontFamily), 14, Brushes.Black);
            double x = s.NumberAlignment == BookNumberAlignment.Left ? s.ContentLeft
                : s.NumberAlignment == BookNumberAlignment.Right ? s.PageWidth - s.ContentRight - text.Width
                : (s.PageWidth - text.Width) / 2;
            dc.DrawText(text, new Point(x, top + s.PageHeight - s.FooterInset - text.Height / 2));
        }
    }
}
