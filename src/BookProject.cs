/*
 * Keeps a book's page settings and saves or loads them, together with the text, as a zip project.
 * BookSettings turns millimetre margins into 96-per-inch units and derives the content box on a
 * 210 × 297 mm page, keeping room for the frame and the footer. Validate runs before every save
 * and after every load. Save writes the text and the settings XML through AtomicWrite, and Load
 * accepts only that exact two-entry layout, with size caps and strict decoding.
 */
using System; using System.IO; using System.IO.Compression; using System.Text; using System.Xml; using System.Xml.Linq; using System.Reflection; using System.Globalization; using System.Linq;
namespace UyghurEditPP {
public sealed class BookSettings { public const double PageGap = 24.0;
public bool Enabled { get; set; } public bool FontBold { get; set; } public bool FontItalic { get; set; }
public int Frame { get; set; } public int NumberStyle { get; set; } public bool HideFirstNumber { get; set; }
public double MarginLeftMm { get; set; } = 20; public double MarginRightMm { get; set; } = 20;
public double MarginTopMm { get; set; } = 20; public double MarginBottomMm { get; set; } = 20;
public string FontFamily { get; set; } = "UKIJ Tuz"; public double FontSize { get; set; } = 20;
public double LineSpacing { get; set; } = 1.3; public int FrameColor { get; set; } = unchecked((int)0xFF8B6B31);
public bool PageNumbers { get; set; } = true; public int NumberAlignment { get; set; } = BookNumberAlignment.Center;
public int NumberStart { get; set; } = 1;
public double PageWidth => Mm(210); public double PageHeight => Mm(297);
public double PageStride => PageHeight + PageGap;
/// <summary>
/// No frame gives 0; frames 3 and 4 give 30 mm; any other frame gives 24 mm. Each content edge then
/// takes the larger of its margin and this inset.
/// </summary>
double FrameInset => Frame==0 ? 0 : Mm(Frame==3 || Frame==4 ? 30 : 24);
public double ContentLeft => Math.Max(Mm(MarginLeftMm), FrameInset);
public double ContentRight => Math.Max(Mm(MarginRightMm), FrameInset);
public double ContentTop => Math.Max(Mm(MarginTopMm), FrameInset);
public double FooterInset => Math.Max(Mm(14), FrameInset + Mm(5));
/// <summary>
/// With page numbers on and no frame, FooterInset is Mm(14), so the bottom reserve is at least
/// Mm(22) ≈ 83.1. That beats the default 20 mm margin of ≈ 75.6.
/// </summary>
public double ContentBottom => Math.Max(Mm(MarginBottomMm), PageNumbers ? FooterInset + Mm(8) : FrameInset);
public double ContentWidth => PageWidth - ContentLeft - ContentRight;
public double ContentHeight => PageHeight - ContentTop - ContentBottom;
/// <summary>
/// There are 25.4 mm to an inch, so 210 mm gives 210 × 96 / 25.4 ≈ 793.7 units.
/// </summary>
public static double Mm(double value) => value * 96.0 / 25.4;
/// <summary>
/// Every property is a value type or a string, so this shallow copy shares nothing that can change.
/// </summary>
public BookSettings Copy() => (BookSettings)MemberwiseClone();
public void Validate() {
  var values = new[] { MarginLeftMm, MarginRightMm, MarginTopMm, MarginBottomMm, FontSize, LineSpacing };
  // NaN fails every comparison, so it would slip past the range checks below; it is rejected here
  // first.
  foreach (var v in values) if (double.IsNaN(v) || double.IsInfinity(v)) throw new ArgumentException("Invalid book dimensions.");
  // The content box is checked as well as each margin, so margins that leave less than 50 mm of
  // width or height are rejected.
  if (MarginLeftMm < 5 || MarginRightMm < 5 || MarginTopMm < 5 || MarginBottomMm < 5 || ContentWidth < Mm(50) || ContentHeight < Mm(50) || FontSize < 8 || FontSize > 96 || LineSpacing < 1 || LineSpacing > 3 || Frame < 0 || Frame >= Kart.Chegralar.Length || NumberAlignment < BookNumberAlignment.Left || NumberAlignment > BookNumberAlignment.Right || NumberStart < 1 || NumberStart > 999999 || NumberStyle < 0 || NumberStyle >= BookPageRenderer.NumberStyles.Length || string.IsNullOrWhiteSpace(FontFamily) || FontFamily.Length > 200) throw new ArgumentException("Invalid book settings.");
}
public XElement ToXml() { Validate(); var x = new XElement("book", new XAttribute("version", 1));
  // Only writable properties are written, so computed sizes are skipped. Invariant culture keeps
  // decimal points the same whatever the machine's locale.
  foreach (var p in typeof(BookSettings).GetProperties()) if (p.CanWrite) x.Add(new XAttribute(p.Name, Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture))); return x; }
public static BookSettings FromXml(XElement root) { if (root == null || root.Name != "book" || (string)root.Attribute("version") != "1") throw new InvalidDataException("Unsupported book project version.");
  // Unknown attributes are ignored, and missing ones keep their defaults. Text that does not
  // convert makes ChangeType throw.
  var b = new BookSettings(); foreach (var p in typeof(BookSettings).GetProperties()) { var a = root.Attribute(p.Name); if (p.CanWrite && a != null) p.SetValue(b, Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture)); }
  b.Validate(); return b; }
}
public sealed class BookProjectData { public string Text { get; set; } public BookSettings Settings { get; set; } }
public static class BookProject { const long MaxText = 64L*1024*1024;
public static bool IsProject(string path) => string.Equals(Path.GetExtension(path), ".atkitap", StringComparison.OrdinalIgnoreCase);
/// <summary>
/// The data goes to a uniquely named temp file beside the target, and the target is swapped in only
/// after the write returns. The finally block removes the temp file if the write or the swap
/// failed.
/// </summary>
public static void AtomicWrite(string path, Action<string> write) { path=Path.GetFullPath(path); string temp=path+"."+Guid.NewGuid().ToString("N")+".tmp"; try { write(temp); if (File.Exists(path)) File.Replace(temp,path,null); else File.Move(temp,path);} finally { if (File.Exists(temp)) File.Delete(temp);} }
/// <summary>
/// The limit counts UTF-8 bytes, the same encoding that is written, with no byte-order mark.
/// </summary>
public static void Save(string path, string text, BookSettings settings) { if (text==null) throw new ArgumentNullException("text"); settings.Validate(); if (Encoding.UTF8.GetByteCount(text)>MaxText) throw new InvalidDataException("Book exceeds 64 MB."); AtomicWrite(path, temp => { using (var fs=File.Create(temp)) using (var zip=new ZipArchive(fs, ZipArchiveMode.Create)){ using (var sw=new StreamWriter(zip.CreateEntry("text.txt").Open(), new UTF8Encoding(false))) sw.Write(text); using (var s=zip.CreateEntry("settings.xml").Open()) settings.ToXml().Save(s);} }); }
public static BookProjectData Load(string path) { using (var fs=File.OpenRead(path)) using (var zip=new ZipArchive(fs, ZipArchiveMode.Read)) {
  // Extra, missing or duplicated entries all fail here.
  if (zip.Entries.Count!=2 || zip.Entries.Count(e=>e.FullName=="text.txt")!=1 || zip.Entries.Count(e=>e.FullName=="settings.xml")!=1) throw new InvalidDataException("Invalid book project entries.");
  var te=zip.GetEntry("text.txt"); var se=zip.GetEntry("settings.xml"); if (te.Length>MaxText || se.Length>64*1024) throw new InvalidDataException("Book project is too large.");
  // DTDs are prohibited and no resolver is set, so the XML cannot pull in outside content.
  var set=new XmlReaderSettings{DtdProcessing=DtdProcessing.Prohibit,XmlResolver=null,MaxCharactersInDocument=64*1024}; BookSettings s; using (var sr=se.Open()) using (var r=XmlReader.Create(sr,set)) s=BookSettings.FromXml(XElement.Load(r));
  // The cap is checked against the bytes actually read, in 16 KB chunks. The strict UTF8Encoding
  // throws on invalid byte sequences instead of replacing them.
  using (var tr=te.Open()) using (var ms=new MemoryStream()) { var b=new byte[16*1024]; int n; while((n=tr.Read(b,0,b.Length))>0){ if (ms.Length+n>MaxText) throw new InvalidDataException("Book project is too large."); ms.Write(b,0,n);} return new BookProjectData{Text=new UTF8Encoding(false,true).GetString(ms.ToArray()), Settings=s}; }
} }
}
}
