using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace UyghurEditPP
{
    /// <summary>
    /// Lays a text out into A4 pages: each paragraph is broken by WPF's TextFormatter into rows no
    /// wider than ContentWidth, and the rows are stacked from ContentTop down to the bottom content
    /// edge, then on the next page.
    /// </summary>
    public static class BookLayout
    {
        /// <summary>
        /// Right to left when the text's first letter is (Kart.OngdinSolgha).
        /// </summary>
        public static BookLayoutSnapshot Build(string text, BookSettings settings)
        {
            var s = settings.Copy();
            bool rtl = Kart.OngdinSolgha(text);
            var xususiyet = new BookRunProperties(new Typeface(new FontFamily(s.FontFamily), s.FontItalic ? FontStyles.Italic : FontStyles.Normal, s.FontBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal), s.FontSize);
            var abzas = new BookParagraphProperties(xususiyet, rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight);
            var rows = new List<BookRow>();
            int page = 0;
            double y = s.ContentTop, ast = s.PageHeight - s.ContentBottom;
            using (var formatter = TextFormatter.Create(TextFormattingMode.Ideal))
            {
                int bashi = 0;
                while (true)
                {
                    // A paragraph ends at \r\n, \n or \r; the break itself belongs to no row.
                    int ayrish = text.IndexOfAny(new[] { '\r', '\n' }, bashi);
                    int axiri = ayrish < 0 ? text.Length : ayrish;
                    foreach (BookRow row in Olche(formatter, text.Substring(bashi, axiri - bashi), bashi, abzas, s, rtl).Rows)
                    {
                        // A row that does not fit goes to the next page, unless it is alone there.
                        if (y + row.Height > ast && y > s.ContentTop) { page++; y = s.ContentTop; }
                        row.Page = page;
                        row.Y = y;
                        y += row.Height;
                        rows.Add(row);
                    }
                    if (ayrish < 0) break;
                    bashi = ayrish + (text[ayrish] == '\r' && ayrish + 1 < text.Length && text[ayrish + 1] == '\n' ? 2 : 1);
                }
            }
            return new BookLayoutSnapshot { Text = text, Settings = s, PageCount = page + 1, RightToLeft = rtl, Rows = rows.AsReadOnly() };
        }

        /// <summary>
        /// Breaks one paragraph into rows (not yet placed). Each row is LineSpacing times the line's
        /// height, with the extra space split above and below the glyphs; its Drawing starts at the
        /// left content edge, and right-to-left rows are moved to end at ContentWidth.
        /// </summary>
        static BookMeasuredLine Olche(TextFormatter formatter, string paragraph, int offset, BookParagraphProperties abzas, BookSettings s, bool rtl)
        {
            var olchem = new BookMeasuredLine { Text = paragraph };
            var menbe = new BookTextSource(paragraph, abzas.DefaultTextRunProperties);
            int orun = 0;
            TextLineBreak aldinqi = null;
            do
            {
                using (TextLine line = formatter.FormatLine(menbe, orun, s.ContentWidth, abzas, aldinqi))
                {
                    double egizlik = line.Height * s.LineSpacing, ustide = (egizlik - line.Height) / 2;
                    var sizma = new DrawingGroup();
                    using (DrawingContext dc = sizma.Open()) line.Draw(dc, new Point(0, ustide), InvertAxes.None);
                    Drawing drawing = sizma;
                    if (rtl && !sizma.Bounds.IsEmpty)
                        drawing = new DrawingGroup { Transform = new TranslateTransform(s.ContentWidth - sizma.Bounds.Right, 0), Children = { sizma } };
                    if (drawing.CanFreeze) drawing.Freeze();
                    // The line's length also counts the end-of-paragraph mark, which is not text.
                    olchem.Rows.Add(new BookRow { Offset = offset + orun, Length = Math.Min(line.Length, paragraph.Length - orun), Height = egizlik, Baseline = ustide + line.Baseline, Width = line.Width, Drawing = drawing });
                    orun += line.Length;
                    aldinqi = line.GetTextLineBreak();
                }
            }
            while (orun < paragraph.Length);
            return olchem;
        }
    }

    /// <summary>The book's one run style: its typeface and size, in black.</summary>
    sealed class BookRunProperties : TextRunProperties
    {
        readonly Typeface gTypeface;
        readonly double gChongluq;
        public BookRunProperties(Typeface typeface, double chongluq) { gTypeface = typeface; gChongluq = chongluq; }
        public override Typeface Typeface => gTypeface;
        public override double FontRenderingEmSize => gChongluq;
        public override double FontHintingEmSize => gChongluq;
        public override TextDecorationCollection TextDecorations => null;
        public override Brush ForegroundBrush => Brushes.Black;
        public override Brush BackgroundBrush => null;
        public override CultureInfo CultureInfo => CultureInfo.InvariantCulture;
        public override TextEffectCollection TextEffects => null;
    }

    /// <summary>Wrapped, start-aligned paragraphs in the text's direction.</summary>
    sealed class BookParagraphProperties : TextParagraphProperties
    {
        readonly TextRunProperties gXususiyet;
        readonly FlowDirection gYonilish;
        public BookParagraphProperties(TextRunProperties xususiyet, FlowDirection yonilish) { gXususiyet = xususiyet; gYonilish = yonilish; }
        public override FlowDirection FlowDirection => gYonilish;
        public override TextAlignment TextAlignment => TextAlignment.Left;
        public override double LineHeight => 0;
        public override bool FirstLineInParagraph => false;
        public override TextRunProperties DefaultTextRunProperties => gXususiyet;
        public override TextWrapping TextWrapping => TextWrapping.Wrap;
        public override TextMarkerProperties TextMarkerProperties => null;
        public override double Indent => 0;
    }

    /// <summary>One paragraph as TextFormatter reads it: its characters, then the paragraph end.</summary>
    sealed class BookTextSource : TextSource
    {
        readonly string gText;
        readonly TextRunProperties gXususiyet;
        public BookTextSource(string text, TextRunProperties xususiyet) { gText = text; gXususiyet = xususiyet; }
        public override TextRun GetTextRun(int index) =>
            index < gText.Length ? new TextCharacters(gText, index, gText.Length - index, gXususiyet) : (TextRun)new TextEndOfParagraph(1);
        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int limit) =>
            new TextSpan<CultureSpecificCharacterBufferRange>(Math.Min(limit, gText.Length), new CultureSpecificCharacterBufferRange(CultureInfo.InvariantCulture, new CharacterBufferRange(gText, 0, Math.Min(limit, gText.Length))));
        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int index) => index;
    }
}
