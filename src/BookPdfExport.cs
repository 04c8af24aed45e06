/*
 * Writes a book layout snapshot as a hand-assembled PDF file. The visible page content is the WPF
 * drawing of each row turned into filled vector paths, optionally over a JPEG frame image. An
 * invisible text layer on top uses a Type0 font with a ToUnicode map, so the text can be searched
 * and copied. Create collects object bodies in creation order, so an object's number is its index
 * plus one, and it builds references from the numbers that Add and Stream return. It then writes
 * those objects with a cross-reference table of byte offsets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UyghurEditPP
{
    internal sealed class BookPdfExport
    {
        /// <summary>
        /// Bodies of the PDF indirect objects in order; object number n sits at index n - 1, which
        /// Create relies on when it overwrites the reserved catalog and page-tree entries.
        /// </summary>
        private readonly List<byte[]> objects = new List<byte[]>();
        /// <summary>
        /// Formats with at most four decimals and the invariant culture, so a comma decimal
        /// separator never reaches the PDF; 2.0 becomes "2" and 0.123456 becomes "0.1235".
        /// </summary>
        private static string N(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// Appends an object body and returns the new count as its object number, so the first call
        /// yields 1.
        /// </summary>
        private int Add(string value)
        {
            objects.Add(Ascii(value));
            return objects.Count;
        }

        /// <summary>
        /// With compress set, the data is zlib-packed before the header is built, so /Length is the
        /// size of the bytes actually stored.
        /// </summary>
        private int Stream(byte[] data, string attributes = "", bool compress = true)
        {
            if (compress)
            {
                data = Zlib(data);
                attributes += " /Filter /FlateDecode";
            }
            using (var stream = new MemoryStream())
            {
                var header = Ascii("<< /Length " + data.Length + attributes + " >>\nstream\n");
                stream.Write(header, 0, header.Length);
                stream.Write(data, 0, data.Length);
                var footer = Ascii("\nendstream");
                stream.Write(footer, 0, footer.Length);
                objects.Add(stream.ToArray());
                return objects.Count;
            }
        }

        /// <summary>
        /// Produces the zlib format that FlateDecode expects: a two-byte header, a raw deflate body
        /// and a big-endian Adler-32 of the uncompressed input. The deflate stream is disposed
        /// before the checksum is appended so its final block reaches output, and leaveOpen keeps
        /// output usable afterwards.
        /// </summary>
        private static byte[] Zlib(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9c);
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                    deflate.Write(bytes, 0, bytes.Length);
                // Adler-32 over the original bytes; for the single byte 97, a and b both end at
                // 98, giving checksum 0x00620062.
                uint a = 1, b = 0;
                foreach (byte value in bytes)
                {
                    a = (a + value) % 65521;
                    b = (b + a) % 65521;
                }
                uint checksum = (b << 16) | a;
                for (int shift = 24; shift >= 0; shift -= 8)
                    output.WriteByte((byte)(checksum >> shift));
                return output.ToArray();
            }
        }

        /// <summary>
        /// Hex of the UTF-16BE bytes, as the ToUnicode map needs: "A" gives "0041", and a surrogate
        /// pair gives eight digits.
        /// </summary>
        private static string Unicode(string value)
        {
            return BitConverter.ToString(Encoding.BigEndianUnicode.GetBytes(value)).Replace("-", "");
        }

        /// <summary>
        /// Splits text into Unicode scalars so a surrogate pair counts as one character code; an
        /// unpaired surrogate is yielded on its own.
        /// </summary>
        private static IEnumerable<string> Scalars(string text)
        {
            for (int index = 0; index < text.Length; index++)
            {
                if (char.IsHighSurrogate(text[index]) && index + 1 < text.Length && char.IsLowSurrogate(text[index + 1]))
                {
                    yield return text.Substring(index, 2);
                    index++;
                }
                else
                    yield return text[index].ToString();
            }
        }

        /// <summary>
        /// Curves are flattened to straight segments within 0.12 units, and the geometry's own
        /// transform is applied to each point; only polyline and line segments add points. All
        /// figures share one fill operator at the end, so holes such as glyph counters follow the
        /// fill rule: f* for even-odd, f for nonzero.
        /// </summary>
        private static void Path(StringBuilder output, Geometry geometry)
        {
            var flattened = geometry.GetFlattenedPathGeometry(0.12, ToleranceType.Absolute);
            Matrix transform = flattened.Transform == null
                ? Matrix.Identity : flattened.Transform.Value;
            foreach (PathFigure figure in flattened.Figures)
            {
                Point point = transform.Transform(figure.StartPoint);
                output.Append(N(point.X)).Append(' ').Append(N(point.Y)).Append(" m\n");
                foreach (PathSegment segment in figure.Segments)
                {
                    var lines = segment as PolyLineSegment;
                    if (lines != null)
                        foreach (Point item in lines.Points)
                        {
                            point = transform.Transform(item);
                            output.Append(N(point.X)).Append(' ').Append(N(point.Y)).Append(" l\n");
                        }
                    var line = segment as LineSegment;
                    if (line != null)
                    {
                        point = transform.Transform(line.Point);
                        output.Append(N(point.X)).Append(' ').Append(N(point.Y)).Append(" l\n");
                    }
                }
                if (figure.IsClosed) output.Append("h\n");
            }
            output.Append(flattened.FillRule == FillRule.EvenOdd ? "f*\n" : "f\n");
        }

        /// <summary>
        /// Recursively turns a WPF drawing tree into fill operators. A group's transform is
        /// concatenated inside q/Q, so it and any colour its children set end with the group. Glyph
        /// runs are filled black from their outlines, which forms the visible text. Drawing kinds
        /// not matched here add nothing.
        /// </summary>
        private static void Draw(StringBuilder output, Drawing drawing)
        {
            var group = drawing as DrawingGroup;
            if (group != null)
            {
                output.Append("q\n");
                if (group.Transform != null)
                {
                    var m = group.Transform.Value;
                    output.Append(N(m.M11) + " " + N(m.M12) + " " + N(m.M21) + " " +
                                  N(m.M22) + " " + N(m.OffsetX) + " " +
                                  N(m.OffsetY) + " cm\n");
                }
                foreach (Drawing child in group.Children) Draw(output, child);
                output.Append("Q\n");
                return;
            }
            var text = drawing as GlyphRunDrawing;
            if (text != null) { output.Append("0 g\n"); Path(output, text.GlyphRun.BuildGeometry()); return; }
            var shape = drawing as GeometryDrawing;
            // Geometry without a brush is skipped, since only fills are drawn here and strokes
            // never are; a solid brush sets the fill colour first.
            if (shape != null && shape.Brush != null)
            {
                var fill = shape.Brush as SolidColorBrush;
                // Channels are scaled to 0..1, so R 128 gives 0.502. A non-solid brush sets no
                // colour, and the fill then uses whatever colour the enclosing state holds.
                if (fill != null) output.Append(N(fill.Color.R / 255.0) + " " + N(fill.Color.G / 255.0) + " " + N(fill.Color.B / 255.0) + " rg\n");
                Path(output, shape.Geometry);
            }
        }

        /// <summary>
        /// Uses a fresh instance per call, because the objects list accumulates and object numbers
        /// must start at 1 for each file.
        /// </summary>
        public static void Write(string path, BookLayoutSnapshot snapshot)
        {
            new BookPdfExport().Create(path, snapshot);
        }

        private void Create(string path, BookLayoutSnapshot snapshot)
        {
            var settings = snapshot.Settings;
            // Catalog and page tree are reserved as objects 1 and 2 with empty bodies, because
            // each page must point at the page tree before the tree can list the pages. Both are
            // filled in after the page loop.
            int catalog = Add(""), pages = Add("");
            // Every scalar that Text may encode needs a code, so digits, space and the number
            // prefix and suffix are added for page labels beside the book text.
            string[] scalars = Scalars(snapshot.Text + "0123456789 " +
                BookPageRenderer.NumberPrefix(settings) +
                BookPageRenderer.NumberSuffix(settings)).Distinct().ToArray();
            // Codes run from 1 to the count and are written as four hex digits, so the count is
            // capped at 0xFFFE; code 0 is never assigned.
            if (scalars.Length > 0xfffe) throw new InvalidOperationException("Too many distinct Unicode characters for one PDF font map.");
            var codes = new Dictionary<string, int>();
            for (int index = 0; index < scalars.Length; index++) codes[scalars[index]] = index + 1;
            var map = new StringBuilder("/CIDInit /ProcSet findresource begin 12 dict begin begincmap " +
                "/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def " +
                "/CMapName /NorvarioUnicode def /CMapType 2 def 1 begincodespacerange <0000> <FFFF> endcodespacerange\n");
            // Writes the ToUnicode entries in bfchar blocks of at most 100 entries. For example,
            // 250 scalars give blocks of 100, 100 and 50, and each line maps a code such as <0001>
            // to its UTF-16BE text.
            for (int start = 0; start < scalars.Length; start += 100)
            {
                int count = Math.Min(100, scalars.Length - start);
                map.Append(count).Append(" beginbfchar\n");
                for (int index = start; index < start + count; index++)
                    map.Append('<').Append((index + 1).ToString("X4")).Append("> <")
                        .Append(Unicode(scalars[index])).Append(">\n");
                map.Append("endbfchar\n");
            }
            map.Append("endcmap CMapName currentdict /CMap defineresource pop end end");
            int cmap = Stream(Ascii(map.ToString()), "", true);
            // No font program is embedded, and every glyph width defaults to 1000 units, one em;
            // Text relies on that fixed width when it stretches each run with Tz.
            int descriptor = Add("<< /Type /FontDescriptor /FontName /NorvarioUnicode /Flags 4 /FontBBox [0 -250 1000 1000] /ItalicAngle 0 /Ascent 1000 /Descent -250 /CapHeight 700 /StemV 80 >>");
            int font = Add("<< /Type /Font /Subtype /CIDFontType2 /BaseFont /NorvarioUnicode " +
                "/CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> " +
                "/FontDescriptor " + descriptor + " 0 R /DW 1000 /CIDToGIDMap /Identity >>");
            // Identity-H makes each two-byte code in a Tj string select the CID of the same value,
            // and the ToUnicode map turns it back into the original text.
            int fontObject = Add("<< /Type /Font /Subtype /Type0 /BaseFont /NorvarioUnicode /Encoding /Identity-H /DescendantFonts [" +
                font + " 0 R] /ToUnicode " + cmap + " 0 R >>");
            int frame = 0;
            // The frame is painted over white before encoding because JPEG keeps no alpha, so any
            // transparent pixels become white. It is stored with DCTDecode and no further
            // compression.
            var frameImage = BookPageRenderer.FrameImage(settings, 1600);
            if (frameImage != null)
            {
                var visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    context.DrawRectangle(Brushes.White, null, new Rect(0, 0,
                        frameImage.PixelWidth, frameImage.PixelHeight));
                    context.DrawImage(frameImage, new Rect(0, 0, frameImage.PixelWidth, frameImage.PixelHeight));
                }
                var rendered = new RenderTargetBitmap(frameImage.PixelWidth,
                    frameImage.PixelHeight, 96, 96, PixelFormats.Pbgra32);
                rendered.Render(visual);
                using (var stream = new MemoryStream())
                {
                    var encoder = new JpegBitmapEncoder { QualityLevel = 95 };
                    encoder.Frames.Add(BitmapFrame.Create(rendered));
                    encoder.Save(stream);
                    byte[] jpeg = stream.ToArray();
                    frame = Stream(jpeg, " /Type /XObject /Subtype /Image /Width " +
                        frameImage.PixelWidth + " /Height " + frameImage.PixelHeight +
                        " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode", false);
                }
            }
            var pageIds = new List<int>();
            for (int page = 0; page < snapshot.PageCount; page++)
            {
                // Maps WPF units to points and flips y: 0.75 turns 1/96-inch units into 1/72-inch
                // points, and with a page height of 1056 the top edge y = 0 lands at 792 points.
                // All later coordinates are in top-down WPF units.
                var content = new StringBuilder("q\n0.75 0 0 -0.75 0 " + N(settings.PageHeight * .75) + " cm\n");
                // An image XObject fills the unit square; scaling by width and -height and
                // shifting by the page height undoes the flip, so the frame appears upright across
                // the whole page.
                if (frame != 0)
                    content.Append("q ").Append(N(settings.PageWidth)).Append(" 0 0 ")
                        .Append(N(-settings.PageHeight)).Append(" 0 ")
                        .Append(N(settings.PageHeight)).Append(" cm /Frame Do Q\n");
                // Each row's drawing is placed at its offset, then an invisible text copy is laid
                // over the same span, starting at the drawing's left bound so that selection lines
                // up with the ink.
                foreach (BookRow row in snapshot.Rows.Where(r => r.Page == page))
                {
                    string rowText = snapshot.Text.Substring(row.Offset, row.Length);
                    content.Append("q 1 0 0 1 ").Append(N(settings.ContentLeft)).Append(' ')
                        .Append(N(row.Y)).Append(" cm\n");
                    Draw(content, row.Drawing);
                    content.Append("Q\n");
                    double desiredX = settings.ContentLeft +
                        (row.Drawing.Bounds.IsEmpty ? 0 : row.Drawing.Bounds.Left);
                    Text(content, rowText, codes, desiredX, row.Y + row.Baseline, row.Width,
                        settings.FontSize, snapshot.RightToLeft);
                }
                // Page labels use the same two layers as rows. The black outline from
                // FormattedText is filled in the outer state, where every earlier colour change
                // has already been undone by Q, and invisible text follows.
                string pageNumber = BookPageRenderer.NumberLabel(settings, page);
                if (pageNumber.Length > 0)
                {
                    var text = new FormattedText(pageNumber, CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, new Typeface(settings.FontFamily), 14,
                        Brushes.Black);
                    double x = settings.NumberAlignment == BookNumberAlignment.Left
                        ? settings.ContentLeft
                        : settings.NumberAlignment == BookNumberAlignment.Right
                            ? settings.PageWidth - settings.ContentRight - text.Width
                            : (settings.PageWidth - text.Width) / 2;
                    // Centres the label's height on the line FooterInset above the page bottom.
                    double y = settings.PageHeight - settings.FooterInset - text.Height / 2;
                    Path(content, text.BuildGeometry(new Point(x, y)));
                    Text(content, pageNumber, codes, x, y + text.Baseline, text.Width, 14, false);
                }
                content.Append("Q\n");
                int contentObject = Stream(Ascii(content.ToString()), "", true);
                pageIds.Add(Add("<< /Type /Page /Parent " + pages + " 0 R /MediaBox [0 0 " +
                    N(settings.PageWidth * .75) + " " + N(settings.PageHeight * .75) +
                    "] /Resources << /Font << /F0 " + fontObject + " 0 R >>" +
                    (frame == 0 ? "" : " /XObject << /Frame " + frame + " 0 R >>") +
                    " >> /Contents " + contentObject + " 0 R >>"));
            }
            // Overwrites the reserved entries now that all page object numbers are known.
            objects[catalog - 1] = Ascii("<< /Type /Catalog /Pages " + pages + " 0 R /Lang (ug-CN) >>");
            objects[pages - 1] = Ascii("<< /Type /Pages /Count " + pageIds.Count + " /Kids [" +
                string.Join(" ", pageIds.Select(p => p + " 0 R")) + "] >>");
            // The recorded offsets are byte positions of each "n 0 obj" line. Every byte written
            // is ASCII, so string length equals byte count.
            using (var file = File.Create(path))
            {
                Action<string> write = text => { byte[] data = Ascii(text); file.Write(data, 0, data.Length); };
                write("%PDF-1.7\n%Norvario\n");
                var offsets = new List<long>();
                for (int index = 0; index < objects.Count; index++)
                {
                    offsets.Add(file.Position);
                    write((index + 1) + " 0 obj\n");
                    file.Write(objects[index], 0, objects[index].Length);
                    write("\nendobj\n");
                }
                long xref = file.Position;
                // Each xref entry is exactly 20 bytes, hence the space before each newline. Entry
                // 0 is the free list head, and /Size counts it.
                write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                    write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
                write("trailer\n<< /Size " + (objects.Count + 1) + " /Root " + catalog +
                    " 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            }
        }

        /// <summary>
        /// Lays invisible text (render mode 3) over the drawn ink. Text is split into runs of
        /// Arabic-block characters with their trailing spaces and runs of everything else, so "abc
        /// سلام xyz" gives "abc ", "سلام " and "xyz". Every scalar must be a key in codes, or the
        /// lookup throws KeyNotFoundException.
        /// </summary>
        private static void Text(StringBuilder output, string text,
            Dictionary<string, int> codes, double x, double baseline, double width,
            double size, bool rtl)
        {
            if (text.Length == 0) return;
            foreach (Match part in Regex.Matches(text, @"[\u0600-\u06ff]+[ ]*|[^\u0600-\u06ff]+"))
            {
                string visual = part.Value;
                // Arabic runs are reversed into visual order because Tj places glyphs left to
                // right. Such a run holds only BMP characters and spaces, so reversing by char
                // splits no surrogate pair.
                if (visual[0] >= 0x600 && visual[0] <= 0x6ff)
                    visual = new string(visual.Reverse().ToArray());
                string[] scalars = Scalars(visual).ToArray();
                string hex = string.Concat(scalars.Select(c => codes[c].ToString("X4")));
                // A run gets the share of the row width that its chars have in the text, and Tz
                // scales its 1000-unit glyphs to fit. With width 300, 30 chars, a 10-char run and
                // size 20, Tz is 100 / (10 × 20) × 100 = 50. In right-to-left rows the offset is
                // mirrored, so that run at index 0 starts 200 units from x. The Tm matrix flips y
                // back so the glyphs stand upright.
                output.Append("BT /F0 ").Append(N(size)).Append(" Tf 3 Tr ")
                    .Append(N(Math.Max(.01, width * part.Length / (text.Length * scalars.Length * size) * 100)))
                    .Append(" Tz 1 0 0 -1 ")
                    .Append(N(x + width * (rtl ? text.Length - part.Index - part.Length : part.Index) / text.Length))
                    .Append(' ').Append(N(baseline)).Append(" Tm <").Append(hex).Append("> Tj ET\n");
            }
        }
    }
}
