// Stand-in for the editor control's document model (TextDocument, DocumentLine, TextAnchor,
// AnchorMovementType, TextSegment), written from the program's callers. The text lives in the
// editor's TextBox; this reads it and keeps anchors in step with every change.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace UyghurEditPP.Document
{
    /// <summary>Tehrirligüchining tékisti: oqush, qurlar, lenger, almashturush</summary>
    public class TextDocument
    {
        private readonly TextBox gQutu;
        private string gMetin;
        private List<int> gQurBashliri;
        private readonly List<WeakReference> gLengerler = new List<WeakReference>();

        internal TextDocument(TextBox qutu) { gQutu = qutu; }

        /// <summary>Özgirishtin kéyin qutidin qayta oqulidu (BeginUpdate ichidimu toghra)</summary>
        private string Metin { get { return gMetin ?? (gMetin = gQutu.Text); } }

        public int TextLength { get { return Metin.Length; } }
        public char GetCharAt(int offset) { return Metin[offset]; }
        public string GetText(int offset, int length) { return Metin.Substring(offset, length); }
        public string GetText(DocumentLine line) { return GetText(line.Offset, line.EndOffset - line.Offset); }

        /// <summary>Quti arqiliq almashturidu, shunga qayturush bilen nur egishidu; tallash ornida qalidu</summary>
        public void Replace(int offset, int length, string text)
        {
            int bash = gQutu.SelectionStart, axir = bash + gQutu.SelectionLength;
            gQutu.Select(offset, length);
            gQutu.SelectedText = text;
            gMetin = null;
            gQurBashliri = null;
            bash = Yotkel(bash, offset, length, text.Length);
            axir = Yotkel(axir, offset, length, text.Length);
            gQutu.Select(bash, axir - bash);
        }

        /// <summary>Almashturushtin kéyin bir orunning yéngi orni (öchürülgen ichidikisi qoshulghanning axirigha)</summary>
        private static int Yotkel(int orun, int offset, int ochur, int qosh)
        {
            return orun <= offset ? orun : orun >= offset + ochur ? orun + qosh - ochur : offset + qosh;
        }

        /// <summary>BeginUpdate bilen EndUpdate arisidiki özgirishler bir qayturush qedimi bolidu</summary>
        public void BeginUpdate() { gQutu.BeginChange(); }
        public void EndUpdate() { gQutu.EndChange(); }

        /// <summary>Her qurning bashlinish orni; \r\n, \n we \r qur ayrighuchi</summary>
        private List<int> QurBashliri
        {
            get
            {
                if (gQurBashliri != null)
                    return gQurBashliri;
                string s = Metin;
                var tizim = new List<int> { 0 };
                for (int i = 0; i < s.Length; i++)
                    if (s[i] == '\n' || (s[i] == '\r' && (i + 1 == s.Length || s[i + 1] != '\n')))
                        tizim.Add(i + 1);
                return gQurBashliri = tizim;
            }
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            int n = QurBashliri.BinarySearch(offset);
            return Qur(n < 0 ? ~n : n + 1);
        }

        /// <summary>Nomuri (1 din bashlinidu) bérilgen qur, ayrighuchisiz</summary>
        internal DocumentLine Qur(int nomur)
        {
            List<int> bashlar = QurBashliri;
            int bash = bashlar[nomur - 1];
            int axir = Metin.Length;
            if (nomur < bashlar.Count)
            {
                axir = bashlar[nomur] - 1;
                if (axir > bash && Metin[axir] == '\n' && Metin[axir - 1] == '\r')
                    axir--;
            }
            return new DocumentLine(nomur, bash, axir);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine qur = GetLineByOffset(offset);
            return new TextLocation(qur.LineNumber, offset - qur.Offset + 1);
        }

        internal int GetOffset(TextLocation location)
        {
            return Qur(location.Line).Offset + location.Column - 1;
        }

        public TextAnchor CreateAnchor(int offset)
        {
            var lenger = new TextAnchor(this, offset);
            gLengerler.Add(new WeakReference(lenger));
            return lenger;
        }

        /// <summary>
        /// Called from the box's TextChanged. WPF gives the changes in rising offset order, each
        /// offset already counting the changes before it, so they are applied one after another.
        /// </summary>
        internal void Ozgerdi(ICollection<TextChange> ozgirishler)
        {
            gMetin = null;
            gQurBashliri = null;
            foreach (TextChange o in ozgirishler)
                foreach (WeakReference w in gLengerler)
                {
                    var lenger = w.Target as TextAnchor;
                    if (lenger != null)
                        lenger.Yotkel(o.Offset, o.RemovedLength, o.AddedLength);
                }
            gLengerler.RemoveAll(w => !(w.Target is TextAnchor lenger) || lenger.IsDeleted);
        }
    }

    /// <summary>Hojjetning bir quri</summary>
    public class DocumentLine
    {
        internal DocumentLine(int nomur, int bash, int axir) { LineNumber = nomur; Offset = bash; EndOffset = axir; }
        public int LineNumber { get; }
        public int Offset { get; }
        /// <summary>Qur ayrighuchisining aldidiki orun</summary>
        public int EndOffset { get; }
    }

    public enum AnchorMovementType { Default, AfterInsertion }

    /// <summary>Tékist özgergende öz yéride qalidighan orun</summary>
    public class TextAnchor
    {
        private readonly TextDocument gHujjet;

        internal TextAnchor(TextDocument hujjet, int offset) { gHujjet = hujjet; Offset = offset; }

        public int Offset { get; private set; }
        /// <summary>Lenger turghan yer öchürülgen tékistning ichide qaldi</summary>
        public bool IsDeleted { get; private set; }
        /// <summary>Qur nomuri</summary>
        public int Line { get { return gHujjet.GetLineByOffset(Offset).LineNumber; } }
        /// <summary>AfterInsertion: del öz ornigha qoshulghan tékistning keynige ötidu</summary>
        public AnchorMovementType MovementType { get; set; }

        /// <summary>offset din ochur herp öchürülüp, qosh herp qoshuldi</summary>
        internal void Yotkel(int offset, int ochur, int qosh)
        {
            if (IsDeleted || Offset < offset)
                return;
            if (Offset > offset + ochur)
                Offset += qosh - ochur;
            else if (Offset > offset && Offset < offset + ochur)
                IsDeleted = true;
            else if ((Offset == offset + ochur && ochur > 0) || MovementType == AnchorMovementType.AfterInsertion)
                Offset = offset + qosh;
        }
    }

    /// <summary>Tékist bölüki</summary>
    public class TextSegment
    {
        public int StartOffset { get; set; }
        public int Length { get; set; }
    }
}
