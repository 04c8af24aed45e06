namespace UyghurEditPP
{
    public partial class MainForm
    {
        /// <summary>Qorallar menyusigha élipbe we resimlik kart köznekliri.</summary>
        partial void KozniklarQur()
        {
            menyuQorallar.DropDownItems.Add(MenyuTur("Uyghur Latin Yéziqi Élipbesi", ElipbeniAch));
            menyuQorallar.DropDownItems.Add(MenyuTur("Resimlik kart yasash", KartAch));
        }

        /// <summary>Élipbe közniki, köznekning otturisida.</summary>
        private void ElipbeniAch()
        {
            using (var f = new AlphabetForm(T, gLang.Ong))
            {
                f.OtturigaQoy(this);
                f.ShowDialog(this);
            }
        }

        /// <summary>
        /// Saqlanghan körünüsh we öz uslublar bilen kart közniki; tékisti hazirqi tallanghini.
        /// Taqalghanda körünüsh bilen uslublar saqlinidu.
        /// </summary>
        private void KartAch()
        {
            KartTengshiki k = KartTengshiki.Deserialize(gTengshek.KartKorunushi);
            if (HazirqiBet != null) k.Tekist = HazirqiBet.Editor.SelectedText;
            // The form adds and deletes own styles in this list itself.
            using (var f = new CardEditorForm(T, gLang.Ong, k, gTengshek.KartUslubliri))
            {
                f.ShowDialog(this);
                gTengshek.KartKorunushi = f.Tengshek.Serialize();
            }
            TengshekniSaqla();
        }
    }
}
