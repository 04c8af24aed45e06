// Stand-in for the editor control's rendering layer (TextView, IBackgroundRenderer, KnownLayer,
// VisualYPosition, VisualLine, BackgroundGeometryBuilder), written from the program's callers.
// The TextView lies under the transparent TextBox and shares its coordinates.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using UyghurEditPP.Document;

namespace UyghurEditPP.Rendering
{
    public enum KnownLayer { Background }

    public enum VisualYPosition { LineBottom }

    /// <summary>Tékistning astigha sizidighan qatlam</summary>
    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }
        void Draw(TextView textView, DrawingContext drawingContext);
    }

    /// <summary>Körünüp turghan bir hojjet quri (qatlap körsitilsimu bir qur)</summary>
    public class VisualLine
    {
        internal VisualLine(DocumentLine qur) { FirstDocumentLine = LastDocumentLine = qur; }
        public DocumentLine FirstDocumentLine { get; }
        public DocumentLine LastDocumentLine { get; }
    }

    /// <summary>Tékist qutisining astidiki sizish qatlimi; orunlar qutining orunliri</summary>
    public class TextView : FrameworkElement
    {
        private readonly TextArea gQutu;

        internal TextView(TextArea qutu)
        {
            gQutu = qutu;
            ClipToBounds = true;
            IsHitTestVisible = false;
            var sizghuchlar = new ObservableCollection<IBackgroundRenderer>();
            sizghuchlar.CollectionChanged += delegate { Redraw(); };
            BackgroundRenderers = sizghuchlar;
        }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; private set; }
        public TextDocument Document { get { return gQutu.Document; } }

        /// <summary>Quti siyrilghanda</summary>
        public event EventHandler ScrollOffsetChanged;

        public Vector ScrollOffset { get { return new Vector(gQutu.HorizontalOffset, gQutu.VerticalOffset); } }

        /// <summary>Qutining orunlashturushidin kéyin sizidu: özgirishtin kéyinki orunlashturushta quti téxi yéngilanmighan bolidu</summary>
        public void Redraw() { Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(InvalidateVisual)); }

        /// <summary>Yönilish yaki xet özgergende tékistning orunliri özgiridu</summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FlowDirectionProperty || e.Property == TextElement.FontFamilyProperty || e.Property == TextElement.FontSizeProperty)
                Redraw();
        }

        /// <summary>Qutining orunlashturushi tamam, orunlar hazirqi tékistke mas</summary>
        public bool VisualLinesValid { get { return gQutu.IsArrangeValid; } }

        /// <summary>Körünüp turghan qurlar, üstidin astigha</summary>
        public IList<VisualLine> VisualLines
        {
            get
            {
                var tizim = new List<VisualLine>();
                int bash = gQutu.GetCharacterIndexFromPoint(new Point(0, 0), true);
                int axir = gQutu.GetCharacterIndexFromPoint(new Point(0, gQutu.ActualHeight), true);
                if (bash < 0 || axir < bash)
                    return tizim;
                int son = Document.GetLineByOffset(axir).LineNumber;
                for (int n = Document.GetLineByOffset(bash).LineNumber; n <= son; n++)
                    tizim.Add(new VisualLine(Document.Qur(n)));
                return tizim;
            }
        }

        /// <summary>Qurning asti, hojjet boyiche (siyrilish qoshulghan); ekrandiki orni = bu - ScrollOffset</summary>
        public Point GetVisualPosition(TextViewPosition position, VisualYPosition yPosition)
        {
            Rect r = gQutu.GetRectFromCharacterIndex(Document.GetOffset(position.Location));
            return new Point(r.X, r.Bottom) + ScrollOffset;
        }

        internal void Siyrildi(object sender, ScrollChangedEventArgs e)
        {
            // Raised after the box's layout, so its positions are already right.
            InvalidateVisual();
            if ((e.VerticalChange != 0 || e.HorizontalChange != 0) && ScrollOffsetChanged != null)
                ScrollOffsetChanged(this, EventArgs.Empty);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (IBackgroundRenderer sizghuch in BackgroundRenderers)
                sizghuch.Draw(this, drawingContext);
        }

        /// <summary>[bash, axir) bölükining her körünüsh qurigha bir tik töt bulung (ekran orni)</summary>
        internal IEnumerable<Rect> Rectler(int bash, int axir)
        {
            Rect qur = Rect.Empty;
            for (int i = bash; i < axir; i++)
            {
                char c = Document.GetCharAt(i);
                if (c == '\r' || c == '\n')
                    continue;
                // Leading and trailing edge of the character; a wrapped line starts a new top.
                Rect r = gQutu.GetRectFromCharacterIndex(i);
                r.Union(gQutu.GetRectFromCharacterIndex(i, true));
                if (r.IsEmpty)
                    continue;
                if (!qur.IsEmpty && Math.Abs(r.Top - qur.Top) > 1)
                {
                    yield return qur;
                    qur = Rect.Empty;
                }
                qur.Union(r);
            }
            if (!qur.IsEmpty)
                yield return qur;
        }
    }

    public static class BackgroundGeometryBuilder
    {
        /// <summary>Bölük yapqan her körünüsh quri üchün bir tik töt bulung</summary>
        public static IEnumerable<Rect> GetRectsForSegment(TextView textView, TextSegment segment, bool extendToFullWidthAtLineEnd)
        {
            return textView.Rectler(segment.StartOffset, segment.StartOffset + segment.Length);
        }
    }
}
