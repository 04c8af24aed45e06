using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace UyghurEditPP
{
    /// <summary>
    /// Bir hojjet béti: WPF tehrirligüchni (ElementHost ichide), hojjet yolini we kitab
    /// tengshikini tutidu. WPF ning hemme halitide shu yerde turidu.
    /// </summary>
    public class TehrirBet : TabPage
    {
        public readonly TextEditor Editor;
        private readonly ElementHost gHost;
        /// <summary>Hojjetning yoli; héch saqlanmighan bet üchün null.</summary>
        public string HojjetYoli;
        /// <summary>null bolsa héch kitab rejimide bolmighan; Kitab.Enabled = kitab rejimi échiq.</summary>
        public BookSettings Kitab;
        /// <summary>Zapas hojjitining yoli (sanliq qisquchning zapas qisquchida); téxi yoq bolsa null.</summary>
        public string ZapasYoli;

        public TehrirBet(string tekist, string yol, BookSettings kitab)
        {
            HojjetYoli = yol;
            Kitab = kitab;
            Editor = new TextEditor { Text = tekist };
            gHost = new ElementHost { Dock = DockStyle.Fill };
            // ElementHost bularni WPF terepke köchüridu; xet we renglerni Korunush özi qoyidu.
            foreach (string p in new[] { "Font", "BackColor", "ForeColor" }) gHost.PropertyMap.Remove(p);
            gHost.Child = Editor;
            Controls.Add(gHost);
            MawzuniYengila();
        }

        public bool Ozgertildi
        {
            get { return Editor.IsModified; }
            set { Editor.IsModified = value; MawzuniYengila(); }
        }

        /// <summary>Hojjetning ismi, yaki saqlanmighan bet üchün "Namsiz".</summary>
        public string Isim { get { return HojjetYoli == null ? MainForm.gLang.GetText("Namsiz") : Path.GetFileName(HojjetYoli); } }

        public void MawzuniYengila()
        {
            string mawzu = Isim + (Ozgertildi ? " *" : "");
            if (Text != mawzu) Text = mawzu;
        }

        /// <summary>Xet, chongluq (pt), yönilish we hazirqi uslubning renglirini tehrirligüchke qoyidu.</summary>
        public void Korunush(string font, float chongluq, bool ong)
        {
            BackColor = Tema.Qara0;
            Editor.FontFamily = new System.Windows.Media.FontFamily(font);
            Editor.FontSize = chongluq * 96.0 / 72.0;
            Editor.FlowDirection = ong ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            Editor.Background = Tema.WBrush(Tema.Qara0);
            Editor.Foreground = Tema.WBrush(Tema.Text);
        }

        /// <summary>Tékistni yolgha saqlaydu: .atkitap BookProject arqiliq, bashqisi UTF-8 tékist.</summary>
        public void Saqla(string yol)
        {
            if (BookProject.IsProject(yol)) BookProject.Save(yol, Editor.Text, Kitab ?? (Kitab = new BookSettings()));
            else File.WriteAllText(yol, Editor.Text, Encoding.UTF8);
            HojjetYoli = yol;
            Ozgertildi = false;
        }

        public void Fokusla()
        {
            gHost.Focus();
            Editor.Focus();
        }
    }
}
