// Stand-in for the WPF text-editor control (TextEditor, TextArea, Caret, TextLocation,
// TextViewPosition), written from the program's callers. A WPF TextBox (TextArea) does input,
// caret, selection, undo and scrolling; the TextView under it draws the background renderers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using UyghurEditPP.Document;
using UyghurEditPP.Rendering;

namespace UyghurEditPP
{
    /// <summary>Tehrirlesh kontroli: astida TextView, üstide TextArea (TextBox)</summary>
    public class TextEditor : Control
    {
        private readonly Grid gQat = new Grid();

        public TextEditor()
        {
            TextArea = new TextArea(this);
            gQat.Children.Add(TextArea.TextView);
            gQat.Children.Add(TextArea);
            // The box is transparent, so the editor's Background is painted by the panel under the
            // view; caret and text take the editor's Foreground.
            gQat.SetBinding(Panel.BackgroundProperty, new Binding("Background") { Source = this });
            TextArea.SetBinding(ForegroundProperty, new Binding("Foreground") { Source = this });
            TextArea.SetBinding(TextBoxBase.CaretBrushProperty, new Binding("Foreground") { Source = this });
            AddVisualChild(gQat);
        }

        public TextArea TextArea { get; private set; }
        public TextDocument Document { get { return TextArea.Document; } }

        /// <summary>Tékist özgergende (Document bilen maslashqandin kéyin)</summary>
        public event EventHandler TextChanged;

        /// <summary>Tékist Text qoyulghandin yaki IsModified=false qilin'ghandin kéyin özgerdimu</summary>
        public bool IsModified { get; set; }

        /// <summary>Pütün tékist; qoyulsa qayturush tarixi tazilinidu, IsModified false bolidu</summary>
        public string Text
        {
            get { return TextArea.Text; }
            set
            {
                // Turning undo off and on again clears the box's undo stack.
                TextArea.IsUndoEnabled = false;
                TextArea.Text = value;
                TextArea.IsUndoEnabled = true;
                TextArea.Select(0, 0);
                IsModified = false;
            }
        }

        /// <summary>Nurning orni: tallashning axiri (tallash yoq bolsa nurning özi)</summary>
        public int CaretOffset
        {
            get { return TextArea.SelectionStart + TextArea.SelectionLength; }
            set { TextArea.Select(value, 0); }
        }

        public int SelectionStart { get { return TextArea.SelectionStart; } }
        public int SelectionLength { get { return TextArea.SelectionLength; } }
        public string SelectedText { get { return TextArea.SelectedText; } }

        public void Select(int start, int length) { TextArea.Select(start, length); }
        public void SelectAll() { TextArea.SelectAll(); }
        public void Undo() { TextArea.Undo(); }
        public void Redo() { TextArea.Redo(); }
        public void Cut() { TextArea.Cut(); }
        public void Copy() { TextArea.Copy(); }
        public void Paste() { TextArea.Paste(); }

        /// <summary>Bérilgen orun turghan qurni körünidighan qilidu</summary>
        public void ScrollTo(int offset)
        {
            TextArea.ScrollToLine(TextArea.GetLineIndexFromCharacterIndex(offset));
        }

        internal void Ozgerdi()
        {
            IsModified = true;
            TextArea.TextView.Redraw();
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }

        /// <summary>Kontrolgha kelgen kunupka diqqitini yézish rayonigha yötkeydu</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                TextArea.Focus();
        }

        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index) { return gQat; }

        protected override Size MeasureOverride(Size constraint)
        {
            gQat.Measure(constraint);
            return gQat.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            gQat.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    /// <summary>Yézish rayoni: kirguzush, nur, tallash, qayturush we siyrilishni TextBox qilidu</summary>
    public class TextArea : TextBox
    {
        private readonly TextEditor gEditor;

        internal TextArea(TextEditor editor)
        {
            gEditor = editor;
            Document = new TextDocument(this);
            Caret = new Caret(this);
            TextView = new TextView(this);
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.Wrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            // The search selects matches while its own box keeps the focus.
            IsInactiveSelectionHighlightEnabled = true;
            // The inner ScrollViewer's event bubbles up here; handled ones are wanted too.
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(TextView.Siyrildi), true);
        }

        public Caret Caret { get; private set; }
        public TextView TextView { get; private set; }
        internal TextDocument Document { get; private set; }

        /// <summary>WPF raises this before SelectionChanged, so the document is in step before the caret event</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            Document.Ozgerdi(e.Changes);
            base.OnTextChanged(e);
            gEditor.Ozgerdi();
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Caret.Tekshur();
        }
    }

    /// <summary>Nur: orni özgergende PositionChanged</summary>
    public class Caret
    {
        private readonly TextArea gQutu;
        private int gOrun;

        internal Caret(TextArea qutu) { gQutu = qutu; }

        public event EventHandler PositionChanged;

        internal void Tekshur()
        {
            int orun = gQutu.SelectionStart + gQutu.SelectionLength;
            if (orun == gOrun)
                return;
            gOrun = orun;
            if (PositionChanged != null)
                PositionChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>Qur we ustun (ikkilisi 1 din bashlinidu)</summary>
    public struct TextLocation
    {
        public TextLocation(int line, int column) { Line = line; Column = column; }
        public int Line { get; }
        public int Column { get; }
    }

    /// <summary>TextView ichidiki orun</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(TextLocation location) { Location = location; }
        public TextLocation Location { get; }
    }
}
