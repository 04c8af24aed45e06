using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UyghurEditPP;
using Xunit;

public class HemmeYerdeTests
{
    static UyghurSpell Imla(params string[] sozler)
    {
        var imla = new UyghurSpell(null, Path.Combine(Path.GetTempPath(), "h8-" + Guid.NewGuid().ToString("N")));
        foreach (var s in sozler) imla.Add(s, 5);
        return imla;
    }

    static IEnumerable<ComboBox> Tallighuchlar(Control c) =>
        c.Controls.Cast<Control>().SelectMany(k => k is ComboBox cb ? new[] { cb } : Tallighuchlar(k));

    [Fact]
    public void XatalarKoznikkeToghraOrundaBérilidu()
    {
        const string tekist = "Kitap oqush yaxshi, كىتاپ.";
        var xatalar = MainForm.HemmeYerdeXatalar(tekist, Imla("kitab", "oqush", "yaxshi"), 5);
        // Latin and Arabic-script words are both checked; suggestions keep the word's script and capital.
        Assert.Equal(new[] { 0, tekist.IndexOf("كىتاپ") }, xatalar.Select(x => x.Orun));
        Assert.Equal(new[] { "Kitap", "كىتاپ" }, xatalar.Select(x => x.Word));
        Assert.Equal("Kitab", xatalar[0].Tewsiyeler[0]);
        Assert.Equal("كىتاب", xatalar[1].Tewsiyeler[0]);

        using (var k = new HemmeYerdeKozniki(s => s, false, tekist, xatalar))
        {
            Assert.Equal("Kitab oqush yaxshi, كىتاب.", k.TuzitilgenTekist);
            var cb = Tallighuchlar(k).ToList();
            // The last item is "no change": the wrong word stays.
            cb[1].SelectedIndex = cb[1].Items.Count - 1;
            Assert.Equal("Kitab oqush yaxshi, كىتاپ.", k.TuzitilgenTekist);
        }
    }

    [Fact]
    public void ApostrofWeSozghuchSozniBolmeydu()
    {
        // "mes'ul" and the stretched "مەسـئۇل" are one word each; digits and signs are no words.
        Assert.Empty(MainForm.HemmeYerdeXatalar("mes'ul 123, مەسـئۇل!", Imla("mes'ul"), 5));
    }
}
