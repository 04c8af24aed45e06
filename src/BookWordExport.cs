using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace UyghurEditPP
{
    /// <summary>
    /// A plain Word document of the book's text: one paragraph per line in the book's font, size,
    /// weight and slant, line spacing, on A4 with the book's margins, right to left when rtl.
    /// </summary>
    public static class BookWordExport
    {
        static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        public static void Write(string path, string text, BookSettings s, bool rtl)
        {
            string f = s.FontFamily;
            // Word counts sizes in half points (px * 0.75 * 2) and lengths in twips (1/1440 inch).
            string yerim = N(s.FontSize * 1.5);
            Func<double, string> twip = mm => N(mm * 1440 / 25.4);
            var run = new XElement(w + "rPr",
                new XElement(w + "rFonts", new XAttribute(w + "ascii", f), new XAttribute(w + "hAnsi", f), new XAttribute(w + "cs", f)),
                s.FontBold ? new[] { new XElement(w + "b"), new XElement(w + "bCs") } : null,
                s.FontItalic ? new[] { new XElement(w + "i"), new XElement(w + "iCs") } : null,
                new XElement(w + "sz", new XAttribute(w + "val", yerim)), new XElement(w + "szCs", new XAttribute(w + "val", yerim)));
            var body = new XElement(w + "body",
                text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(qur => new XElement(w + "p",
                    new XElement(w + "pPr", rtl ? new XElement(w + "bidi") : null, new XElement(w + "spacing", new XAttribute(w + "line", N(240 * s.LineSpacing)), new XAttribute(w + "lineRule", "auto")), new XElement(run)),
                    qur.Length == 0 ? null : new XElement(w + "r", new XElement(run), new XElement(w + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), qur)))),
                new XElement(w + "sectPr",
                    new XElement(w + "pgSz", new XAttribute(w + "w", "11906"), new XAttribute(w + "h", "16838")),
                    new XElement(w + "pgMar", new XAttribute(w + "top", twip(s.MarginTopMm)), new XAttribute(w + "right", twip(s.MarginRightMm)), new XAttribute(w + "bottom", twip(s.MarginBottomMm)), new XAttribute(w + "left", twip(s.MarginLeftMm)), new XAttribute(w + "header", "708"), new XAttribute(w + "footer", "708"), new XAttribute(w + "gutter", "0"))));
            XNamespace ct = "http://schemas.openxmlformats.org/package/2006/content-types", rel = "http://schemas.openxmlformats.org/package/2006/relationships";
            var turler = new XElement(ct + "Types",
                new XElement(ct + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                new XElement(ct + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                new XElement(ct + "Override", new XAttribute("PartName", "/word/document.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml")));
            var munasiwet = new XElement(rel + "Relationships",
                new XElement(rel + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"), new XAttribute("Target", "word/document.xml")));
            BookProject.AtomicWrite(path, temp =>
            {
                using (var fs = File.Create(temp))
                using (var zip = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    Qisim(zip, "[Content_Types].xml", turler);
                    Qisim(zip, "_rels/.rels", munasiwet);
                    Qisim(zip, "word/document.xml", new XElement(w + "document", new XAttribute(XNamespace.Xmlns + "w", w.NamespaceName), body));
                }
            });
        }

        static string N(double value) => Math.Round(value).ToString(CultureInfo.InvariantCulture);

        static void Qisim(ZipArchive zip, string name, XElement root)
        {
            using (var s = zip.CreateEntry(name).Open()) new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(s);
        }
    }
}
