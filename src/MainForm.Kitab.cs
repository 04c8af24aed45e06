/*
 * Handles per-tab book mode. A Tools menu item toggles the current tab's BookSettings.Enabled.
 * Tabs in book mode go to BookTabView.Korset along with two callbacks: KitabChiqar for export and
 * KitabSaqla for storing edited settings. The menu check follows the selected tab, and language,
 * color and text changes refresh the view or its layout only for tabs in book mode.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public partial class MainForm
    {
        ToolStripMenuItem gKitabMenyu;

        /// <summary>Qorallar menyusigha hazirqi betning kitab halitini achidighan-yapidighan tür.</summary>
        partial void KitabQur()
        {
            gKitabMenyu = MenyuTur("Kitab hali", KitabAlmashtur);
            menyuQorallar.DropDownItems.Add(gKitabMenyu);
        }

        /// <summary>Kitab halida échilghan betke ribbon bilen betlerni qoshidu.</summary>
        partial void KitabUlash(TehrirBet bet)
        {
            if (bet.Kitab != null && bet.Kitab.Enabled) KitabKorset(bet);
        }

        partial void KitabBetAlmashti()
        {
            TehrirBet bet = HazirqiBet;
            // The check mark mirrors the selected tab. It is false when there is no tab or the tab
            // has no settings.
            gKitabMenyu.Checked = bet != null && bet.Kitab != null && bet.Kitab.Enabled;
        }

        /// <summary>Ribbon yéngi tilda (yaki yéngi renglerde) qayta baghlinidu.</summary>
        partial void KitabTilYengila()
        {
            foreach (TehrirBet bet in Betler)
                if (bet.Kitab != null && bet.Kitab.Enabled) KitabKorset(bet);
        }

        partial void KitabRengYengila()
        {
            // A color change rebinds the view the same way a language change does.
            KitabTilYengila();
        }

        /// <summary>Tékist özgergende betler azraq kéyin qayta tizilidu.</summary>
        partial void KitabTextOzgerdi(TehrirBet bet)
        {
            if (bet.Kitab != null && bet.Kitab.Enabled) BookTabView.Tiz(bet, false);
        }

        /// <summary>Hazirqi betning kitab halitini almashturidu; tunji qétim yéngi tengshek bilen.</summary>
        void KitabAlmashtur()
        {
            TehrirBet bet = HazirqiBet;
            if (bet == null) return;
            // The first toggle on a tab without settings creates a fresh BookSettings.
            if (bet.Kitab == null) bet.Kitab = new BookSettings();
            bet.Kitab.Enabled = !bet.Kitab.Enabled;
            gKitabMenyu.Checked = bet.Kitab.Enabled;
            // Korset is called whether the toggle turned book mode on or off.
            KitabKorset(bet);
        }

        void KitabKorset(TehrirBet bet)
        {
            BookTabView.Korset(bet, T, gLang.Ong, KitabChiqar, KitabSaqla);
        }

        /// <summary>Ribbondiki yéngi tengshek betke saqlinip (hojjet özgergen bolidu), betler qayta tizilidu.</summary>
        void KitabSaqla(TehrirBet bet, BookSettings tengshek)
        {
            bet.Kitab = tengshek;
            // Marking the tab as changed makes closing ask to save, and it lets the backup timer
            // write the tab out.
            bet.Ozgertildi = true;
            BookTabView.Tiz(bet, true);
        }

        /// <summary>Kitabni PDF, Word yaki UTF-8 TXT qilip, soralghan yerge saqlaydu.</summary>
        void KitabChiqar(TehrirBet bet, string tur)
        {
            // For pdf the filter is PDF (*.pdf)|*.pdf and for docx it is Word (*.docx)|*.docx. Any
            // other tur is labelled TXT with its own extension. The suggested name is the tab's
            // file name without its extension.
            using (var d = new SaveFileDialog { Filter = (tur == "pdf" ? "PDF" : tur == "docx" ? "Word" : "TXT") + " (*." + tur + ")|*." + tur, DefaultExt = tur, FileName = Path.GetFileNameWithoutExtension(bet.HojjetYoli ?? "") })
            {
                if (d.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    string tekist = bet.Editor.Text;
                    // Export uses the editor's current text and the tab's settings. PDF is first
                    // laid out by BookLayout.Build, while TXT is written as UTF-8 with a
                    // byte-order mark.
                    if (tur == "pdf") BookPdfExport.Write(d.FileName, BookLayout.Build(tekist, bet.Kitab));
                    else if (tur == "docx") BookWordExport.Write(d.FileName, tekist, bet.Kitab, Kart.OngdinSolgha(tekist));
                    else File.WriteAllText(d.FileName, tekist, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    // Any failure is reported in a dialog, and the tab itself is left unchanged.
                    MessageDialog.Show(this, T("Chiqirish meghlup boldi") + ": " + ex.Message, T("Kitab hali"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
