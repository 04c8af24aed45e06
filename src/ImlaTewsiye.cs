/*
 * Shows a popup card under a word in a TextEditor, listing either completion candidates from
 * gBoya's SpellChecker or spelling correction candidates, depending on Halet. Ulash hooks editor
 * events: a recent text change is handled at Background dispatcher priority, and then either the
 * just-finished word is spell-checked or gTamamlashWaqti is restarted, whose tick runs
 * YeziwatqanSozniTekshur. Korset stores the mode, the word and a TextAnchor at the word start,
 * rebuilds the card with KartniYasa and places it with Orunlashtur, while Yosh clears that shared
 * state and closes the popup. While the popup is open, PreviewKeyDown routes keys to
 * KunupkaBesildi. Qobul swaps the word in the document under the gOzimiz flag so that its own edit
 * does not retrigger the handlers, then raises Tuzitildi. LughetkeQosh adds the word to the
 * dictionary and raises Qoshuldi.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using UyghurEditPP.Document;

namespace UyghurEditPP
{
    /// <summary>
    /// سۆز تولۇقلاش ۋە ئىملا تۈزىتىش تەۋسىيەسى —— يازغاندا چىقىدىغان خۇددى كود تولۇقلاش قۇتقۇسىدەك
    /// </summary>
    public class ImlaTewsiye
    {
        /// <summary>
        /// Tamamlash lists the results of SpellChecker.Tamamla. Tuzitish lists the results of
        /// TuzitishNamzatliri and also shows the struck-out word and the add-to-dictionary button.
        /// </summary>
        private enum Halet { Tamamlash, Tuzitish }

        /// <summary>
        /// Supplies WordFinder (the regex that splits a line into words), SpellChecker and IsXata.
        /// The checking entry points close the popup or return early when WordFinder or
        /// SpellChecker is null.
        /// </summary>
        private readonly ImlaBoya gBoya;

        /// <summary>
        /// StaysOpen is true and the popup cannot take focus, so outside clicks do not close it. It
        /// closes only through Yosh, or through Orunlashtur when the word scrolls out of view.
        /// </summary>
        private readonly Popup gPopup;
        private readonly Border gKart;
        private readonly StackPanel gTizim;
        private readonly TextBlock gSerlewhe;
        private readonly TextBlock gXataXet;
        private readonly TextBlock gIzahat;
        private readonly Border gQoshKnopka;
        private readonly TextBlock gQoshXet;

        /// <summary>
        /// These separators get their colour again on every KartniYasa call, so theme changes show
        /// up the next time the card is built.
        /// </summary>
        private readonly Border gAyrighuch1 = new Border { Height = 1, Margin = new Thickness(0, 0, 0, 4) };
        private readonly Border gAyrighuch2 = new Border { Height = 1, Margin = new Thickness(0, 4, 0, 6) };

        /// <summary>
        /// A one-shot debounce: MetinOzgerdi restarts it on each typed change and the Tick stops
        /// it, so YeziwatqanSozniTekshur runs only after typing pauses for Kechikish milliseconds.
        /// </summary>
        private readonly DispatcherTimer gTamamlashWaqti;
        private readonly DispatcherTimer gTekshurushWaqti;

        /// <summary>يازغاندىن كېيىن تولۇقلاش تەۋسىيەسى چىقىدىغان كېچىكىش ۋاقتى (مىللىسېكۇنت)</summary>
        public int Kechikish
        {
            get { return (int)gTamamlashWaqti.Interval.TotalMilliseconds; }
            // Clamped to at least 20 ms, so setting 5 gives 20. The new interval applies from the
            // next Start.
            set { gTamamlashWaqti.Interval = TimeSpan.FromMilliseconds(Math.Max(20, value)); }
        }

        public bool TamamlashAktip = true;
        public bool TuzitishAktip = true;
        /// <summary>
        /// Caps the candidates passed to Tamamla and the Lookup results that TuzitishNamzatliri
        /// adds. Only the first nine rows can be picked with Ctrl+digit.
        /// </summary>
        public int NamzatSani = 8;

        /// <summary>
        /// The editor the popup currently belongs to. Every handler that sees a different editor
        /// calls Yosh first, so an anchor from another document is never reused.
        /// </summary>
        private TextEditor gEditor;
        /// <summary>
        /// An anchor at the first character of the shown word. Its Offset and Line tell NurYotkeldi
        /// whether the caret is still on the word, and Qobul uses it as the replace start.
        /// </summary>
        private TextAnchor gLenger;
        /// <summary>
        /// The word exactly as it appeared in the document when shown. NishanSaqmu compares the
        /// text at the anchor against it.
        /// </summary>
        private string gSoz;
        private Halet gHalet;
        /// <summary>
        /// The candidates as displayed, after the capitalisation adjustment. A candidate's index
        /// here equals its row index in gQatarlar and the number on its badge minus one.
        /// </summary>
        private readonly List<string> gNamzatlar = new List<string>();
        private readonly List<Border> gQatarlar = new List<Border>();

        /// <summary>ھازىرقى تاللانغان قۇر (كۇنۇپكا بىلەن ئۆزگەرتىشكە بولىدۇ)</summary>
        private int gTallanghan;
        /// <summary>فارە/كۇنۇپكا بىلەن يۆتكەلگەنمۇ —— قاچان ENTER قوبۇل قىلىش كېرەكلىكى</summary>
        private bool gYonilishBesildi;

        /// <summary>
        /// Starts at MinValue, so a text change that comes before any key or mouse input is not
        /// treated as typing.
        /// </summary>
        private DateTime gAxirqiKirguzush = DateTime.MinValue;
        /// <summary>
        /// True only while Qobul replaces the word and moves the caret, so MetinOzgerdi and
        /// NurYotkeldi ignore the events caused by that edit.
        /// </summary>
        private bool gOzimiz;

        /// <summary>تۈزىتىش قوبۇل قىلىنغاندا / سۆز لۇغەتكە قوشۇلغاندا چاقىرىلىدۇ</summary>
        public event Action<string, string> Tuzitildi;
        public event Action<string> Qoshuldi;

        /// <summary>
        /// Builds the card's visual tree once: a header with the title and the struck word, the
        /// candidate list, and a footer with key hints and the add button. Later calls only change
        /// contents and colours.
        /// </summary>
        public ImlaTewsiye(ImlaBoya boya)
        {
            gBoya = boya;

            gTamamlashWaqti = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(110) };
            // The tick stops its own timer first, so each Start yields exactly one check.
            gTamamlashWaqti.Tick += delegate { gTamamlashWaqti.Stop(); YeziwatqanSozniTekshur(); };

            gTekshurushWaqti = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(420) };
            gTekshurushWaqti.Tick += delegate { gTekshurushWaqti.Stop(); if (gEditor != null) SozniTekshur(gEditor.CaretOffset, false); };

            // مەزمۇن
            gSerlewhe = new TextBlock { FontSize = 12.5, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center };
            // Shown only in Tuzitish mode, with the misspelled word struck through.
            gXataXet = new TextBlock
            {
                FontSize = 13,
                Foreground = Tema.WBrush(Tema.Xata),
                TextDecorations = TextDecorations.Strikethrough,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 0, 0, 0)
            };
            // LastChildFill is false, so the title stays docked at one side and the word at the
            // other, with free space between them.
            DockPanel bashQismi = new DockPanel { LastChildFill = false, Margin = new Thickness(10, 7, 10, 5) };
            DockPanel.SetDock(gSerlewhe, Dock.Left);
            DockPanel.SetDock(gXataXet, Dock.Right);
            bashQismi.Children.Add(gSerlewhe);
            bashQismi.Children.Add(gXataXet);

            gTizim = new StackPanel { Margin = new Thickness(5, 0, 5, 0) };

            // كۇنۇپكا چۈشەندۈرمىسى
            gIzahat = new TextBlock { FontSize = 11, Foreground = Tema.WBrush(Tema.TextMuted), VerticalAlignment = VerticalAlignment.Center };
            gQoshXet = new TextBlock { FontSize = 12, Foreground = Tema.WBrush(Tema.Blue1) };
            gQoshKnopka = new Border
            {
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(1),
                BorderBrush = Tema.WBrush(Tema.Chegra),
                Padding = new Thickness(8, 1, 8, 2),
                Margin = new Thickness(12, 0, 0, 0),
                Child = gQoshXet,
                Cursor = Cursors.Hand,
                VerticalAlignment = VerticalAlignment.Center
            };
            gQoshKnopka.MouseEnter += delegate { gQoshKnopka.Background = Tema.WBrush(Tema.Qara3); };
            gQoshKnopka.MouseLeave += delegate { gQoshKnopka.Background = null; };
            gQoshKnopka.MouseLeftButtonDown += delegate(object s, MouseButtonEventArgs e)
            {
                // Marking the click handled stops it from bubbling further before the word is
                // added.
                e.Handled = true;
                LughetkeQosh();
            };

            DockPanel ayaghQismi = new DockPanel { LastChildFill = false, Margin = new Thickness(10, 0, 10, 7) };
            DockPanel.SetDock(gIzahat, Dock.Left);
            DockPanel.SetDock(gQoshKnopka, Dock.Right);
            ayaghQismi.Children.Add(gIzahat);
            ayaghQismi.Children.Add(gQoshKnopka);

            StackPanel mezmun = new StackPanel();
            mezmun.Children.Add(bashQismi);
            mezmun.Children.Add(gAyrighuch1);
            mezmun.Children.Add(gTizim);
            mezmun.Children.Add(gAyrighuch2);
            mezmun.Children.Add(ayaghQismi);

            // MinWidth and MaxWidth bound the card between 230 and 460. The right and bottom
            // margins leave room inside the transparent popup for the drop shadow, whose opacity
            // KartniYasa later replaces according to the theme.
            gKart = new Border
            {
                Background = Tema.WBrush(Tema.Tewsiye1),
                BorderBrush = Tema.WBrush(Tema.Chegra),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Margin = new Thickness(4, 2, 16, 16),
                MinWidth = 230,
                MaxWidth = 460,
                Child = mezmun,
                Effect = new DropShadowEffect
                {
                    BlurRadius = 14,
                    ShadowDepth = 3,
                    Direction = 270,
                    Opacity = 0.30,
                    Color = Colors.Black
                }
            };

            // Relative placement is measured from PlacementTarget. Orunlashtur sets that target to
            // the TextView and computes both offsets.
            gPopup = new Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                Focusable = false,
                PopupAnimation = PopupAnimation.None,
                Placement = PlacementMode.Relative,
                Child = gKart
            };
        }

        /// <summary>تەۋسىيە كۆرۈنۈپ تۇرامدۇ</summary>
        public bool Ochuq { get { return gPopup.IsOpen; } }

        /// <summary>تەھرىرلىگۈچكە باغلايدۇ —— يازغاندا، نۇر يۆتكەلگەندە، كۇنۇپكا بېسىلغاندا</summary>
        public void Ulash(TextEditor ed)
        {
            // يېزىلغان-يېزىلمىغىنى بىلىپ تۇرۇش ئۈچۈن قاچان كۇنۇپكا بېسىلدى دەپ خاتىرەلەيمىز.
            ed.PreviewKeyDown += delegate(object s, KeyEventArgs e)
            {
                // Every key press stamps the input time before it is handled. When KunupkaBesildi
                // consumes the key, the editor no longer receives it, so arrows, Tab and Enter do
                // not also act on the text.
                gAxirqiKirguzush = DateTime.Now;
                if (KunupkaBesildi(e.Key))
                    e.Handled = true;
            };
            ed.TextArea.PreviewTextInput += delegate { gAxirqiKirguzush = DateTime.Now; };
            ed.PreviewMouseLeftButtonDown += delegate { gAxirqiKirguzush = DateTime.Now; };

            ed.PreviewMouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e)
            {
                // Double-clicks and clicks with Shift or Ctrl are left alone, since these make or
                // extend selections.
                if (e.ClickCount > 1 || Keyboard.Modifiers != ModifierKeys.None)
                    return;
                // Deferred to Background priority so that the check runs after the click has been
                // processed and reads the caret and selection it produced.
                ed.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate { ChekilgenSozniTekshur(ed); }));
            };

            ed.TextChanged += delegate(object s, EventArgs e) { MetinOzgerdi(ed); };
            ed.TextArea.Caret.PositionChanged += delegate(object s, EventArgs e) { NurYotkeldi(ed); };
            // Repositions even when the popup is closed but the anchor is kept. Orunlashtur closes
            // a popup whose word scrolled out of view without clearing gLenger, so scrolling back
            // reopens it.
            ed.TextArea.TextView.ScrollOffsetChanged += delegate(object s, EventArgs e)
            {
                if (ed == gEditor && (gPopup.IsOpen || gLenger != null)) Orunlashtur();
            };
            ed.SizeChanged += delegate(object s, SizeChangedEventArgs e)
            {
                if (ed == gEditor && gPopup.IsOpen) Orunlashtur();
            };
        }

        /// <summary>بېرىلگەن ئورۇندىكى سۆزنى تەكشۈرۈپ، ئىملاسى خاتا بولسا تەۋسىيە كۆرسىتىدۇ</summary>
        public void SozniKorset(TextEditor ed, int orun)
        {
            // Public entry point: takes over the popup for this editor and checks the word that
            // contains or touches orun.
            if (gEditor != ed)
            {
                Yosh();
                gEditor = ed;
            }
            SozniTekshur(orun, false);
        }

        /// <summary>چېكىلگەن سۆزنى تەكشۈرىدۇ</summary>
        private void ChekilgenSozniTekshur(TextEditor ed)
        {
            if (gEditor != ed)
            {
                Yosh();
                gEditor = ed;
            }

            // Does nothing when text is selected or correction is turned off. It also returns
            // without closing the popup when the checker parts are missing.
            if (ed.SelectionLength > 0 || !TuzitishAktip || gBoya.WordFinder == null || gBoya.SpellChecker == null)
                return;

            int qurBashi;
            // Mode false matches the word whose range includes the caret, ends included, so a
            // click just after the last letter still picks the word.
            Match m = SozniTap(ed.CaretOffset, false, out qurBashi);
            if (m == null)
            {
                Yosh();
                return;
            }

            int bash = qurBashi + m.Index;
            string soz = ed.Document.GetText(bash, m.Length);
            // One-letter words and words that IsXata accepts close the popup. IsXata is always
            // given the lowercased form.
            if (soz.Length < 2 || !gBoya.IsXata(soz.ToLower()))
            {
                Yosh();
                return;
            }

            // If the same word at the same place is already shown for correction, the card is left
            // as it is so the current row selection is not reset.
            if (gPopup.IsOpen && gHalet == Halet.Tuzitish && gLenger != null && gLenger.Offset == bash && soz == gSoz)
                return;

            Korset(Halet.Tuzitish, bash, soz, TuzitishNamzatliri(soz));
        }

        /// <summary>تەۋسىيەنى يوشۇرىدۇ</summary>
        public void Yosh()
        {
            // Both timers are stopped so that a pending tick cannot reopen the popup after it was
            // closed.
            gTamamlashWaqti.Stop();
            gTekshurushWaqti.Stop();
            gPopup.IsOpen = false;
            gLenger = null;
            gSoz = null;
            gYonilishBesildi = false;
        }

        private bool YeqindaKirguzdimu()
        {
            // A change more than 1500 ms after the last key press, text input or left mouse press
            // is not treated as typing.
            return (DateTime.Now - gAxirqiKirguzush).TotalMilliseconds < 1500;
        }

        #region ياساش

        /// <summary>سۆزنىڭ ھەرپىمۇ</summary>
        private static bool SozHerpimu(char c)
        {
            // Besides letters, a word may contain a hyphen, an apostrophe, the character with code
            // 8217 and U+0640, so WordFinder matches are not cut at these.
            return char.IsLetter(c) || c == '-' || c == '\'' || c == 8217 || c == '\u0640';
        }

        private void MetinOzgerdi(TextEditor ed)
        {
            if (gOzimiz) return;

            if (gEditor != ed)
            {
                Yosh();
                gEditor = ed;
            }

            // For a change that was not typed, the popup is kept unless the shown word was edited
            // or removed under the anchor.
            if (!YeqindaKirguzdimu())
            {
                if (gPopup.IsOpen && !NishanSaqmu())
                    Yosh();
                return;
            }

            // Runs after the change has been processed. gEditor is checked again because another
            // editor may have taken over in the meantime.
            ed.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
            {
                if (gEditor != ed) return;

                TextDocument doc = ed.Document;
                int orun = ed.CaretOffset;

                gTekshurushWaqti.Stop();
                gTamamlashWaqti.Stop();

                // A non-word character just before the caret means a word was just finished. For
                // example, in the line "kitab " with the caret at 6, the space sits at 5, and
                // SozniTekshur(5, true) finds the word that ends at 5. Any open completion list is
                // closed first.
                if (orun > 0 && orun <= doc.TextLength && !SozHerpimu(doc.GetCharAt(orun - 1)))
                {
                    if (gPopup.IsOpen && gHalet == Halet.Tamamlash)
                        Yosh();
                    SozniTekshur(orun - 1, true);
                    return;
                }

                // Otherwise the user is still inside a word. The timer is restarted, so each
                // keystroke postpones the completion check.
                gTamamlashWaqti.Start();
            }));
        }

        private void NurYotkeldi(TextEditor ed)
        {
            if (gOzimiz) return;

            if (gEditor != ed)
            {
                Yosh();
                gEditor = ed;
            }

            if (!gPopup.IsOpen) return;

            TextDocument doc = ed.Document;
            int orun = ed.CaretOffset;

            // The caret counts as still on the word when it is at or after the anchor and on the
            // same line. Moving left of the word start or to another line closes the popup.
            bool sozIchide = gLenger != null && !gLenger.IsDeleted
                && orun >= gLenger.Offset
                && doc.GetLineByOffset(orun).LineNumber == gLenger.Line;

            // In Tamamlash mode the caret may also go at most one character past the word end.
            // With gSoz "kit" at offset 10, caret 14 keeps the popup open and caret 15 closes it.
            if (!sozIchide || (gHalet == Halet.Tamamlash && orun > gLenger.Offset + gSoz.Length + 1))
            {
                Yosh();
            }
        }

        /// <summary>تەۋسىيە چىققان سۆز ئۆز ئورنىدا ئۆزگەرمەي تۇرامدۇ</summary>
        private bool NishanSaqmu()
        {
            if (gEditor == null || gLenger == null || gLenger.IsDeleted || gSoz == null)
                return false;
            TextDocument doc = gEditor.Document;
            int bash = gLenger.Offset;
            // The bounds check keeps GetText from reading past the end when text after the anchor
            // has been deleted.
            if (bash + gSoz.Length > doc.TextLength)
                return false;
            return doc.GetText(bash, gSoz.Length) == gSoz;
        }

        /// <summary>بېرىلگەن ئورۇندىكى قۇردىن شۇ ئورۇنغا توغرا كېلىدىغان سۆزنى تاپىدۇ</summary>
        private Match SozniTap(int orun, bool tamamlandi, out int qurBashi)
        {
            // qurBashi is 0 whenever null is returned for an out-of-range position.
            qurBashi = 0;
            TextDocument doc = gEditor.Document;
            if (orun < 0 || orun > doc.TextLength)
                return null;

            DocumentLine qur = doc.GetLineByOffset(orun);
            qurBashi = qur.Offset;
            // Matching runs on the lowercased line. Callers read the word back from the document
            // with the match Index and Length, so the original casing is what gets shown and
            // replaced.
            string qurMetni = doc.GetText(qur).ToLower();
            int qurIchkiOrun = orun - qur.Offset;

            foreach (Match m in gBoya.WordFinder.Matches(qurMetni))
            {
                // With tamamlandi, the match must end exactly at the position. Otherwise the
                // position may be anywhere from the word start to its end inclusive. In "men
                // kitab", position 3 gives "men" in both modes. Position 4 gives "kitab" only
                // without tamamlandi. The first match found wins.
                if (tamamlandi
                    ? m.Index + m.Length == qurIchkiOrun
                    : m.Index <= qurIchkiOrun && qurIchkiOrun <= m.Index + m.Length)
                    return m;
            }
            return null;
        }

        /// <summary>يېزىلىۋاتقان سۆز ئۈچۈن تولۇقلاش ياكى تۈزىتىش تەۋسىيەسى</summary>
        private void YeziwatqanSozniTekshur()
        {
            if (gEditor == null || gBoya.WordFinder == null || gBoya.SpellChecker == null)
            {
                Yosh();
                return;
            }

            TextDocument doc = gEditor.Document;
            int orun = gEditor.CaretOffset;

            // A word character right after the caret means the caret is inside a word rather than
            // at its end, so no suggestion is shown.
            if (orun < doc.TextLength && SozHerpimu(doc.GetCharAt(orun)))
            {
                Yosh();
                return;
            }

            int qurBashi;
            Match m = SozniTap(orun, true, out qurBashi);
            // Only a word ending exactly at the caret, at least two characters long, is
            // considered.
            if (m == null || m.Length < 2)
            {
                Yosh();
                return;
            }

            int bash = qurBashi + m.Index;
            string soz = doc.GetText(bash, m.Length);

            // Completions take priority: if Tamamla returns any candidates, the popup goes to
            // Tamamlash mode even if the word is also misspelled.
            List<string> namzatlar = TamamlashAktip ? gBoya.SpellChecker.Tamamla(soz, NamzatSani) : new List<string>();
            if (namzatlar.Count > 0)
            {
                Korset(Halet.Tamamlash, bash, soz, namzatlar);
                return;
            }

            // Without completions, a misspelled word of at least three letters goes to Tuzitish
            // mode. SozniTekshur accepts two-letter words.
            if (TuzitishAktip && m.Length >= 3 && gBoya.IsXata(soz.ToLower()))
            {
                Korset(Halet.Tuzitish, bash, soz, TuzitishNamzatliri(soz));
                return;
            }

            Yosh();
        }

        /// <summary>بېرىلگەن ئورۇندىكى سۆزنىڭ ئىملاسىنى تەكشۈرىدۇ</summary>
        private void SozniTekshur(int orun, bool tamamlandi)
        {
            if (gEditor == null || !TuzitishAktip || gBoya.WordFinder == null || gBoya.SpellChecker == null)
            {
                Yosh();
                return;
            }

            int qurBashi;
            Match m = SozniTap(orun, tamamlandi, out qurBashi);
            // With no word found, only a finished-word check (tamamlandi) closes the popup. A
            // caret or click check leaves it as it is.
            if (m == null)
            {
                if (tamamlandi && gPopup.IsOpen)
                    Yosh();
                return;
            }

            string soz = gEditor.Document.GetText(qurBashi + m.Index, m.Length);
            bool xata = soz.Length > 1 && gBoya.IsXata(soz.ToLower());
            if (!xata)
            {
                // A correct word closes the popup after a finished-word check, or when the popup
                // is showing this same word start.
                if (gPopup.IsOpen && (tamamlandi || (gLenger != null && gLenger.Offset == qurBashi + m.Index)))
                    Yosh();
                return;
            }

            // Skips rebuilding when this exact word at this place is already shown for correction,
            // so the selected row stays put.
            if (gPopup.IsOpen && gHalet == Halet.Tuzitish && gLenger != null && gLenger.Offset == qurBashi + m.Index && soz == gSoz)
                return;

            Korset(Halet.Tuzitish, qurBashi + m.Index, soz, TuzitishNamzatliri(soz));
        }

        private List<string> TuzitishNamzatliri(string soz)
        {
            UyghurSpell tekshurgich = gBoya.SpellChecker;
            List<string> tizim = new List<string>();

            // A non-empty result of Toghrisi becomes the first candidate and is added before the
            // NamzatSani check, so it appears even when NamzatSani is 0.
            string toghrisi = tekshurgich.Toghrisi(soz);
            if (!string.IsNullOrEmpty(toghrisi))
                tizim.Add(toghrisi);

            // Lookup results follow without duplicates until NamzatSani items are reached. An
            // exception from Lookup is swallowed, and whatever was collected so far is kept.
            try
            {
                foreach (string namzat in tekshurgich.Lookup(soz))
                {
                    if (tizim.Count >= NamzatSani)
                        break;
                    if (!tizim.Contains(namzat))
                        tizim.Add(namzat);
                }
            }
            catch (Exception)
            {
            }
            return tizim;
        }

        #endregion

        #region كۆرسىتىش

        private void Korset(Halet halet, int bash, string soz, List<string> namzatlar)
        {
            gNamzatlar.Clear();
            // If the word starts with a capital letter, every candidate's first letter is
            // capitalised. For example, for "Kitb" the candidate "kitab" is shown as "Kitab".
            // Empty candidates are dropped.
            bool bashHerip = soz.Length > 0 && char.IsUpper(soz[0]);
            foreach (string namzat in namzatlar)
            {
                if (string.IsNullOrEmpty(namzat))
                    continue;
                gNamzatlar.Add(bashHerip ? char.ToUpper(namzat[0]) + namzat.Substring(1) : namzat);
            }

            // An empty list closes the popup in Tamamlash mode. Tuzitish mode still opens, with a
            // "not found" line and the add button.
            if (halet == Halet.Tamamlash && gNamzatlar.Count == 0)
            {
                Yosh();
                return;
            }

            // The existing anchor is reused when the popup is open at the same word start.
            // Otherwise a new anchor is made, with AfterInsertion so that text inserted exactly at
            // its offset moves the anchor after that text.
            bool lengerQalidu = gPopup.IsOpen && gLenger != null && !gLenger.IsDeleted && gLenger.Offset == bash;

            gHalet = halet;
            gSoz = soz;
            if (!lengerQalidu)
            {
                gLenger = gEditor.Document.CreateAnchor(bash);
                gLenger.MovementType = AnchorMovementType.AfterInsertion;
            }
            // Each new list starts on the first row. Enter will not accept a row until the user
            // moves the selection by arrow key or hover.
            gTallanghan = 0;
            gYonilishBesildi = false;

            KartniYasa();
            Orunlashtur();
        }

        private string T(string uly)
        {
            return MainForm.gLang.GetText(uly);
        }

        private void KartniYasa()
        {
            // كۆرۈنمە يۈزى خېتى ئىشلىتىلىدۇ، چوڭلۇقى تەھرىرلىگۈچنىڭ خەت چوڭلۇقىغا ئاساسەن بېكىتىلىدۇ
            FontFamily uiKhet = new FontFamily(Tema.UiFont);
            // The row font is 85% of the editor font, clamped to 15 to 22. Editor size 14 gives
            // 11.9, which becomes 15. Size 20 gives 17. Size 30 gives 25.5, which becomes 22.
            double chong = Math.Max(15, Math.Min(22, gEditor.FontSize * 0.85));

            // The card takes the editor's flow direction, and all brushes are re-read from Tema on
            // every build so theme changes take effect.
            gKart.FlowDirection = gEditor.FlowDirection;
            TextElement.SetFontFamily(gKart, uiKhet);
            gKart.Background = Tema.WBrush(Tema.Tewsiye1);
            gKart.BorderBrush = Tema.WBrush(Tema.Chegra);
            ((DropShadowEffect)gKart.Effect).Opacity = Tema.Kechilik ? 0.45 : 0.16;
            gQoshKnopka.BorderBrush = Tema.WBrush(Tema.Chegra);
            gAyrighuch1.Background = Tema.WBrush(Tema.Chegra);
            gAyrighuch2.Background = Tema.WBrush(Tema.Chegra);
            gXataXet.Foreground = Tema.WBrush(Tema.XataXet);
            gIzahat.Foreground = Tema.WBrush(Tema.TextMuted);
            gQoshXet.Foreground = Tema.WBrush(Tema.Blue1);
            gQoshKnopka.Background = null;

            if (gHalet == Halet.Tamamlash)
            {
                gSerlewhe.Text = T("Söz tewsiyisi");
                gSerlewhe.Foreground = Tema.WBrush(Tema.TextMuted);
                gXataXet.Visibility = Visibility.Collapsed;
                gQoshKnopka.Visibility = Visibility.Collapsed;
            }
            else
            {
                gSerlewhe.Text = T("Imlasi xata");
                gSerlewhe.Foreground = Tema.WBrush(Tema.Xata);
                gXataXet.Text = gSoz;
                gXataXet.Visibility = Visibility.Visible;
                gQoshXet.Text = "+ " + T("Lughetke qoshush");
                gQoshKnopka.Visibility = Visibility.Visible;
            }

            // The key hint line is filled only when there are candidates to choose from.
            gIzahat.Inlines.Clear();
            if (gNamzatlar.Count > 0)
            {
                gIzahat.Inlines.Add(new Run("↑↓") { Foreground = Tema.WBrush(Tema.Blue1), FontFamily = new FontFamily("Segoe UI") });
                gIzahat.Inlines.Add(new Run(" " + T("tallash") + "   "));
                gIzahat.Inlines.Add(new Run("Tab") { Foreground = Tema.WBrush(Tema.Blue1), FontFamily = new FontFamily("Segoe UI") });
                gIzahat.Inlines.Add(new Run(" " + T("qobul qilish") + "   "));
                gIzahat.Inlines.Add(new Run("Esc") { Foreground = Tema.WBrush(Tema.Blue1), FontFamily = new FontFamily("Segoe UI") });
                gIzahat.Inlines.Add(new Run(" " + T("taqash")));
            }

            gTizim.Children.Clear();
            gQatarlar.Clear();
            // Only Tuzitish mode can reach an empty list here, since Korset closes an empty
            // Tamamlash popup.
            if (gNamzatlar.Count == 0)
            {
                gTizim.Children.Add(new TextBlock
                {
                    Text = T("Namzat tépilmidi"),
                    FontSize = 13.5,
                    Foreground = Tema.WBrush(Tema.TextMuted),
                    Margin = new Thickness(8, 6, 8, 6)
                });
            }
            for (int i = 0; i < gNamzatlar.Count; i++)
            {
                Border qatar = QatarYasa(gNamzatlar[i], i, chong);
                gQatarlar.Add(qatar);
                gTizim.Children.Add(qatar);
            }
            QatarlarniBoya();
        }

        private Border QatarYasa(string namzat, int index, double chong)
        {
            // The first nine rows get the numbers 1 to 9, matching the Ctrl+1 to Ctrl+9 shortcuts
            // in KunupkaBesildi. Later rows get an empty badge.
            TextBlock orun = new TextBlock
            {
                Text = index < 9 ? (index + 1).ToString() : "",
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 10.5,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Border nomurBelge = new Border
            {
                Width = 20, Height = 20,
                CornerRadius = new CornerRadius(6),
                Child = orun,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };

            TextBlock sozXeti = new TextBlock { FontSize = chong, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            // In Tamamlash mode, a candidate that extends the typed word (ignoring case) is split
            // into a bold prefix Run and a rest Run. With gSoz "kit" and candidate "kitab", this
            // gives "kit" plus "ab". QatarlarniBoya detects this split by the two inlines.
            if (gHalet == Halet.Tamamlash && namzat.Length > gSoz.Length && namzat.StartsWith(gSoz, StringComparison.OrdinalIgnoreCase))
            {
                sozXeti.Inlines.Add(new Run(namzat.Substring(0, gSoz.Length)) { FontWeight = FontWeights.Bold });
                sozXeti.Inlines.Add(new Run(namzat.Substring(gSoz.Length)));
            }
            else
            {
                sozXeti.Inlines.Add(new Run(namzat));
            }

            // The order of the children matters: the badge is child 0 and the text is child 1, and
            // QatarlarniBoya casts by these positions.
            DockPanel icheki = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(nomurBelge, Dock.Left);
            icheki.Children.Add(nomurBelge);
            icheki.Children.Add(sozXeti);

            Border qatar = new Border
            {
                CornerRadius = new CornerRadius(7),
                Padding = new Thickness(8, 3, 12, 4),
                Margin = new Thickness(0, 1, 0, 1),
                Child = icheki,
                Cursor = Cursors.Hand,
                Tag = index,
                MinHeight = 32
            };
            // Hovering selects the row and sets gYonilishBesildi, so Enter will then accept it.
            qatar.MouseEnter += delegate { gTallanghan = index; gYonilishBesildi = true; QatarlarniBoya(); };
            qatar.MouseLeftButtonDown += delegate(object s, MouseButtonEventArgs e)
            {
                e.Handled = true;
                Qobul(index);
            };
            return qatar;
        }

        /// <summary>
        /// Repaints every row from gTallanghan. It is called after each selection change instead of
        /// updating only the two affected rows.
        /// </summary>
        private void QatarlarniBoya()
        {
            for (int i = 0; i < gQatarlar.Count; i++)
            {
                Border qatar = gQatarlar[i];
                DockPanel icheki = (DockPanel)qatar.Child;
                Border nomurBelge = (Border)icheki.Children[0];
                TextBlock orun = (TextBlock)nomurBelge.Child;
                TextBlock sozXeti = (TextBlock)icheki.Children[1];

                bool tallanghan = i == gTallanghan;
                if (tallanghan)
                {
                    qatar.Background = Tema.WBrush(Tema.Qara3);
                    sozXeti.Foreground = Tema.WBrush(Tema.Text);
                    nomurBelge.Background = Tema.WBrush(Tema.Blue1);
                    orun.Foreground = Tema.WBrush(Tema.UrghuXet);
                }
                else
                {
                    qatar.Background = Brushes.Transparent;
                    sozXeti.Foreground = Tema.WBrush(Tema.Text);
                    nomurBelge.Background = Tema.WBrush(Tema.Qara3);
                    orun.Foreground = Tema.WBrush(Tema.TextMuted);
                }

                // Two inlines mean the row was split into a typed prefix and a rest, and the
                // prefix is coloured as an accent.
                if (sozXeti.Inlines.Count == 2)
                {
                    Run qoyuq = (Run)sozXeti.Inlines.FirstInline;
                    qoyuq.Foreground = Tema.WBrush(Tema.Blue1);
                }
            }
        }

        private void Orunlashtur()
        {
            // With no usable anchor, the popup is fully hidden and its state cleared.
            if (gEditor == null || gLenger == null || gLenger.IsDeleted)
            {
                Yosh();
                return;
            }

            var view = gEditor.TextArea.TextView;
            TextLocation lengerOrni = gEditor.Document.GetLocation(gLenger.Offset);

            // GetVisualPosition returns document-relative coordinates at the bottom of the
            // anchor's line. Subtracting ScrollOffset turns them into coordinates inside the
            // visible TextView.
            Point pos = view.GetVisualPosition(new TextViewPosition(lengerOrni), Rendering.VisualYPosition.LineBottom) - view.ScrollOffset;
            // When the word is scrolled out of view, the popup is only closed and the anchor is
            // kept, so the scroll handler can bring it back.
            if (pos.Y < 0 || pos.Y > view.ActualHeight)
            {
                gPopup.IsOpen = false;
                return;
            }

            gPopup.PlacementTarget = view;
            gPopup.FlowDirection = gEditor.FlowDirection;
            // The card is placed 10 units before the word start and 2 below its line.
            gPopup.HorizontalOffset = pos.X - 10;
            gPopup.VerticalOffset = pos.Y + 2;

            // Changing HorizontalOffset and changing it back makes an already open popup redo its
            // placement, even when the values set above equal the old ones.
            if (gPopup.IsOpen)
            {
                gPopup.HorizontalOffset += 0.01;
                gPopup.HorizontalOffset -= 0.01;
            }
            else
            {
                gPopup.IsOpen = true;
            }
        }
        #endregion

        #region كۇنۇپكا

        /// <summary>تەۋسىيە ئوچۇق تۇرغاندا كۇنۇپكىنى بىر تەرەپ قىلىدۇ —— بىر تەرەپ قىلىنسا true قايتۇرىدۇ</summary>
        private bool KunupkaBesildi(Key key)
        {
            // Returns false while the popup is closed, so the editor handles every key normally.
            if (!gPopup.IsOpen)
                return false;

            ModifierKeys mod = Keyboard.Modifiers;
            int sani = gNamzatlar.Count;

            // Escape closes the popup even when the list is empty.
            if (key == Key.Escape && mod == ModifierKeys.None)
            {
                Yosh();
                return true;
            }

            // With no candidates, every key other than Escape passes through to the editor.
            if (sani == 0)
                return false;

            if (mod == ModifierKeys.None)
            {
                switch (key)
                {
                    case Key.Down:
                        // Selection wraps around. With 5 rows, Down at row 4 goes to 0, and Up at
                        // row 0 gives (0 - 1 + 5) % 5 = 4.
                        gTallanghan = (gTallanghan + 1) % sani;
                        gYonilishBesildi = true;
                        QatarlarniBoya();
                        return true;
                    case Key.Up:
                        gTallanghan = (gTallanghan - 1 + sani) % sani;
                        gYonilishBesildi = true;
                        QatarlarniBoya();
                        return true;
                    // Tab accepts the selected row, which is the first row if the user has not
                    // navigated.
                    case Key.Tab:
                        Qobul(gTallanghan);
                        return true;
                    case Key.Enter:
                        // Enter accepts only after arrow or hover navigation. Otherwise it closes
                        // the popup and returns false so the editor still gets the Enter.
                        if (gYonilishBesildi)
                        {
                            Qobul(gTallanghan);
                            return true;
                        }
                        Yosh();
                        return false;
                }
            }

            if (mod == ModifierKeys.Control)
            {
                // Ctrl plus a digit on the main row or the keypad picks a row directly: Ctrl+3
                // gives index 2. A digit beyond the row count falls through to the editor.
                int tallanghanIndeks = -1;
                if (key >= Key.D1 && key <= Key.D9)
                    tallanghanIndeks = key - Key.D1;
                else if (key >= Key.NumPad1 && key <= Key.NumPad9)
                    tallanghanIndeks = key - Key.NumPad1;

                if (tallanghanIndeks >= 0 && tallanghanIndeks < sani)
                {
                    Qobul(tallanghanIndeks);
                    return true;
                }
            }

            return false;
        }

        /// <summary>تاللانغان نامزاتنى سۆزنىڭ ئورنىغا قويىدۇ</summary>
        private void Qobul(int index)
        {
            // Accepts only a valid index whose word is still unchanged at the anchor. Otherwise
            // the popup is simply closed.
            if (index < 0 || index >= gNamzatlar.Count || !NishanSaqmu())
            {
                Yosh();
                return;
            }

            // State is copied to locals first, because Yosh clears gSoz and gLenger before the
            // Tuzitildi event is raised.
            TextEditor ed = gEditor;
            TextDocument doc = ed.Document;
            string eskiSoz = gSoz;
            string yengiSoz = gNamzatlar[index];
            int bash = gLenger.Offset;
            int eskiOrun = ed.CaretOffset;
            Halet halet = gHalet;

            // The guard spans both the replace and the caret move so neither retriggers
            // suggestions. The finally block resets it even if Replace throws.
            gOzimiz = true;
            try
            {
                doc.Replace(bash, eskiSoz.Length, yengiSoz);
                // A caret at or after the word end shifts by the length difference. For "kitb" at
                // 10 (end 14), a caret at 15 becomes 16 after "kitab" replaces it. A caret inside
                // the word goes to the end of the new word.
                if (eskiOrun >= bash + eskiSoz.Length)
                    ed.CaretOffset = eskiOrun + yengiSoz.Length - eskiSoz.Length;
                else
                    ed.CaretOffset = bash + yengiSoz.Length;
            }
            finally
            {
                gOzimiz = false;
            }

            // Only corrections pass the wrong/right pair to SaveToXataToghra. Accepted completions
            // are not recorded.
            if (halet == Halet.Tuzitish)
                gBoya.SpellChecker.SaveToXataToghra(eskiSoz, yengiSoz);

            // After closing, the view is redrawn and the editor focused; the event fires last with
            // the old and new words.
            Yosh();
            ed.TextArea.TextView.Redraw();
            ed.Focus();

            if (halet == Halet.Tuzitish && Tuzitildi != null)
                Tuzitildi(eskiSoz, yengiSoz);
        }

        private void LughetkeQosh()
        {
            // Works only while a word is shown. The word is copied before Yosh clears gSoz.
            if (gSoz == null)
                return;

            string soz = gSoz;
            // The word goes into the checker with the value 1 and is saved with SaveToIshletkuchi.
            // The redraw that follows lets the view update its marks.
            gBoya.SpellChecker.Add(soz, 1);
            gBoya.SpellChecker.SaveToIshletkuchi(soz);
            Yosh();

            if (gEditor != null)
            {
                gEditor.TextArea.TextView.Redraw();
                gEditor.Focus();
            }

            if (Qoshuldi != null)
                Qoshuldi(soz);
        }
        #endregion
    }
}
