using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public partial class MainForm
    {
        /// <summary>
        /// Adds the "check for updates" item to the help menu; the silent check runs once the
        /// window is shown (without an update address it does nothing).
        /// </summary>
        partial void YengilashQur()
        {
            menyuYardem.DropDownItems.Add(MenyuTur("Yéngi nusxini tekshürüsh", () => YengilashniTekshur(true)));
            Shown += (s, e) => YengilashniTekshur(false);
        }

        /// <summary>
        /// Checks the update address in the background; a newer version opens YengilashKozniki.
        /// From the menu it also reports "up to date" and failures, at start it stays silent.
        /// </summary>
        async void YengilashniTekshur(bool menyudin)
        {
            string adres = gTengshek.YengilashAdresi;
            if (string.IsNullOrEmpty(adres))
            {
                if (menyudin) MessageDialog.Show(this, T("Yéngilash adrési tengshelmigen."), T("Yéngilash"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            NesxeUchuri u;
            try { u = await Task.Run(() => Yengilash.Tekshur(adres)); }
            catch (Exception ex)
            {
                if (menyudin && !IsDisposed)
                    MessageDialog.Show(this, T("Yéngi nusxini tekshürüsh meghlup boldi") + ": " + ex.Message, T("Yéngilash"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (IsDisposed) return;
            if (u == null)
            {
                if (menyudin) MessageDialog.Show(this, T("Programma eng yéngi nusxida.") + " (" + Yengilash.Qisqa(Yengilash.HazirqiNesxe) + ")", T("Yéngilash"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (YengilashKozniki k = new YengilashKozniki(T, gLang.Ong, u))
            {
                k.OtturigaQoy(this);
                if (k.ShowDialog(this) != DialogResult.OK) return;
            }
            Yengilash.QaytaQozghitish = true;
            Close();
        }
    }
}
