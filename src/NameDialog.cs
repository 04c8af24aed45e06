/*
 * Asks the user for one line of text, preset with an existing value, and returns the edited text
 * or null. Sora builds the dialog, centres it on the owner, shows it modally and reads the text
 * box only when the result is OK. The constructor lays out a label, the text box and two buttons,
 * mirroring the button row when ong is set, and uses T to get the button captions. Enter and the
 * save button both set OK before closing, while Escape and the cancel button close without a
 * result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace UyghurEditPP
{
    public class NameDialog : PremiumDialog
    {
        /// <summary>
        /// Sora reads this box after the dialog closes. It is assigned once, in the constructor.
        /// </summary>
        readonly YumilaqTextBox gQuti;

        /// <summary>
        /// This constructor is private, so the dialog can only be created through Sora.
        /// </summary>
        NameDialog(string mawzu, string izahat, string kona, bool ong,
                    Func<string, string> T)
        {
            Text = mawzu;
            KeyPreview = true;
            ClientSize = new Size(Tema.Scale(440), Tema.Scale(176));

            int bosh = Tema.Scale(22);
            Label etiket = new Label
            {
                Text = izahat, AutoSize = false, ForeColor = Tema.Text,
                TextAlign = ContentAlignment.MiddleLeft,
                RightToLeft = ong ? RightToLeft.Yes : RightToLeft.No
            };
            etiket.SetBounds(bosh, Tema.Scale(16),
                             ClientSize.Width - 2 * bosh, Tema.Scale(28));

            gQuti = new YumilaqTextBox
            {
                Font = new Font(Tema.UiFont, 11.5f)
            };
            gQuti.Text = kona;
            gQuti.SetBounds(bosh, Tema.Scale(50),
                            ClientSize.Width - 2 * bosh, Tema.Scale(36));

            PremiumKnopka saqla = new PremiumKnopka
            {
                Uslub = KnopkaUslubi.Kok,
                Ong = ong, Font = Font, Height = Tema.Scale(36)
            };
            saqla.Text = T("Saqlash");
            PremiumKnopka bikar = new PremiumKnopka
            {
                Uslub = KnopkaUslubi.Chegra,
                Ong = ong, Font = Font, Height = Tema.Scale(36)
            };
            bikar.Text = T("Bikar qilish");
            saqla.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            // Closing without setting DialogResult makes ShowDialog report Cancel, so Sora returns
            // null.
            bikar.Click += (s, e) => { Close(); };

            // Buttons sit on one row 56 scaled pixels above the bottom edge. Left-to-right puts
            // saqla against the right margin with bikar 10 pixels to its left. When ong is set,
            // the row is mirrored. Example at scale 1: width 440, bosh 22, and a 100-wide saqla
            // give saqlaRet 318.
            int astidan = ClientSize.Height - Tema.Scale(56);
            int saqlaRet = ClientSize.Width - bosh - saqla.Width;
            int bikarRet = saqlaRet - Tema.Scale(10) - bikar.Width;
            // In right-to-left mode saqla takes the left margin and bikar sits to its right. At
            // scale 1 with bosh 22 and a 100-wide saqla, bikar starts at 132.
            if (ong) { saqlaRet = bosh; bikarRet = bosh + saqla.Width + Tema.Scale(10); }
            saqla.Location = new Point(saqlaRet, astidan);
            bikar.Location = new Point(bikarRet, astidan);

            Controls.AddRange(new Control[] { etiket, gQuti, saqla, bikar });

            // Focus is set on Shown because the box cannot take focus until the form is visible.
            // Selecting all the text lets typing replace the old value.
            Shown += (s, e) =>
            {
                gQuti.Qutisi.Focus();
                gQuti.Qutisi.SelectAll();
            };
        }

        /// <summary>
        /// Return and Escape are caught here, before the focused text box sees them, so Enter
        /// accepts even while typing. Returning true stops any further handling of the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                DialogResult = DialogResult.OK;
                Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        public static string Sora(IWin32Window igisi, string mawzu, string izahat,
                                  string kona, bool ong, Func<string, string> T)
        {
            using (NameDialog f = new NameDialog(mawzu, izahat, kona, ong, T))
            {
                f.StartPosition = FormStartPosition.CenterParent;
                // The text is read before the using block disposes the form. An empty string still
                // means the user confirmed, as distinct from null.
                return f.ShowDialog(igisi) == DialogResult.OK ? f.gQuti.Text : null;
            }
        }
    }
}
