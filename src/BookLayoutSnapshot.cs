/*
 * Holds the finished layout of a book: the snapshot keeps the text, settings, page count,
 * direction and its rows. Each row places one span of that text on a page, with its position,
 * metrics and a prepared drawing. Only code in the same assembly can set these values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace UyghurEditPP {
public sealed class BookRow {
 public int Offset { get; internal set; }
 public int Length { get; internal set; }
 public int Page { get; internal set; }
 public double Y { get; internal set; }
 public double Height { get; internal set; }
 public double Baseline { get; internal set; }
 public double Width { get; internal set; }
 public Drawing Drawing { get; internal set; }
}
public sealed class BookLayoutSnapshot {
 public string Text { get; internal set; }
 public BookSettings Settings { get; internal set; }
 public int PageCount { get; internal set; }
 public bool RightToLeft { get; internal set; }
 public ReadOnlyCollection<BookRow> Rows { get; internal set; }
}
sealed class BookLinePlacement { internal double[] Tops; internal double Height; }
/// <summary>
/// Rows starts as an empty list, so callers can add rows without checking for null.
/// </summary>
sealed class BookMeasuredLine { internal string Text; internal readonly List<BookRow> Rows = new List<BookRow>(); }
}
