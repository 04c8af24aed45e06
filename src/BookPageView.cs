using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Control = System.Windows.Forms.Control;
using DockStyle = System.Windows.Forms.DockStyle;

namespace UyghurEditPP
{
    /// <summary>
    /// The pages of a snapshot, white and framed, stacked PageStride apart.
    /// </summary>
    sealed class BookPageView : FrameworkElement
    {
        BookLayoutSnapshot gSnapshot;
        BitmapSource gRamka;
        int gRamkaTuri = -1, gRamkaRengi;

        /// <summary>The frame picture is made again only when the frame or its colour changed.</summary>
        public void Korset(BookLayoutSnapshot snapshot)
        {
            var s = snapshot.Settings;
            if (s.Frame != gRamkaTuri || s.FrameColor != gRamkaRengi)
            {
                gRamka = BookPageRenderer.FrameImage(s, 1200);
                gRamkaTuri = s.Frame;
                gRamkaRengi = s.FrameColor;
            }
            gSnapshot = snapshot;
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize) =>
            gSnapshot == null ? new Size() : new Size(gSnapshot.Settings.PageWidth, gSnapshot.PageCount * gSnapshot.Settings.PageStride - BookSettings.PageGap);

        protected override void OnRender(DrawingContext dc)
        {
            if (gSnapshot == null) return;
            for (int page = 0; page < gSnapshot.PageCount; page++)
                BookPageRenderer.DrawPage(dc, gSnapshot, page, page * gSnapshot.Settings.PageStride, gRamka);
        }
    }

    /// <summary>
    /// A tab's book mode: the ribbon docked above, this host of the page view docked right with a
    /// splitter, laid out again a moment after the text changes. Found through the tab's controls.
    /// </summary>
    sealed class BookTabView : ElementHost
    {
        readonly TehrirBet gBet;
        readonly BookRibbon gRibbon = new BookRibbon { Dock = DockStyle.Top };
        readonly System.Windows.Forms.Splitter gAyrighuch = new System.Windows.Forms.Splitter { Dock = DockStyle.Right };
        // Left to right even when the host maps an RTL window to FlowDirection, which would mirror the drawn pages.
        readonly BookPageView gBetler = new BookPageView { Margin = new Thickness(BookSettings.PageGap), FlowDirection = FlowDirection.LeftToRight };
        readonly ScrollViewer gSurgu;
        readonly System.Windows.Forms.Timer gWaqit = new System.Windows.Forms.Timer { Interval = 300 };

        BookTabView(TehrirBet bet, Action<TehrirBet, string> chiqar, Action<TehrirBet, BookSettings> saqla)
        {
            gBet = bet;
            Dock = DockStyle.Right;
            Width = Math.Max(Tema.Scale(400), bet.ClientSize.Width * 2 / 5);
            // With no horizontal scrolling the Viewbox gets the width alone and scales the pages to it.
            gSurgu = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = new Viewbox { Stretch = Stretch.Uniform, Child = gBetler } };
            Child = gSurgu;
            gWaqit.Tick += (s, e) => Tiz(true);
            gRibbon.ExportRequested += tur => chiqar(gBet, tur);
            gRibbon.SettingsChanged += (editor, yengi) => saqla(gBet, yengi);
        }

        static BookTabView Tap(TehrirBet bet) => bet.Controls.OfType<BookTabView>().FirstOrDefault();

        /// <summary>
        /// Shows the book view of the tab while bet.Kitab.Enabled (binding the ribbon in the interface
        /// language, recolouring; a new view is laid out), and removes it otherwise.
        /// </summary>
        public static void Korset(TehrirBet bet, Func<string, string> t, bool rtl, Action<TehrirBet, string> chiqar, Action<TehrirBet, BookSettings> saqla)
        {
            var view = Tap(bet);
            if (bet.Kitab == null || !bet.Kitab.Enabled)
            {
                if (view != null) view.Chiqir();
                return;
            }
            if (view == null)
            {
                view = new BookTabView(bet, chiqar, saqla);
                bet.Controls.Add(view.gRibbon);
                bet.Controls.Add(view);
                bet.Controls.Add(view.gAyrighuch);
                // Docking starts from the back of the z-order: the ribbon across the top, the pages on
                // the right, the splitter beside them, and the editor fills what is left.
                view.gRibbon.BringToFront();
                view.BringToFront();
                view.gAyrighuch.BringToFront();
                foreach (Control c in bet.Controls)
                    if (c.Dock == DockStyle.Fill) { c.BringToFront(); break; }
                view.Tiz(true);
            }
            view.gRibbon.Bind(bet.Editor, bet.Kitab, t, rtl);
            view.gRibbon.RefreshTheme();
            view.gSurgu.Background = Tema.WBrush(Tema.Qara2);
        }

        /// <summary>Lays the tab's pages out again: at once, or after a pause in typing.</summary>
        public static void Tiz(TehrirBet bet, bool derhal)
        {
            var view = Tap(bet);
            if (view != null) view.Tiz(derhal);
        }

        void Tiz(bool derhal)
        {
            gWaqit.Stop();
            if (derhal) gBetler.Korset(BookLayout.Build(gBet.Editor.Text, gBet.Kitab));
            else gWaqit.Start();
        }

        void Chiqir()
        {
            gWaqit.Stop();
            gBet.Controls.Remove(gRibbon);
            gBet.Controls.Remove(gAyrighuch);
            gBet.Controls.Remove(this);
            gRibbon.Dispose();
            gAyrighuch.Dispose();
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) gWaqit.Dispose();
            base.Dispose(disposing);
        }
    }
}
