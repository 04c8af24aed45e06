using System;
using System.Linq;
using System.Text;
using UyghurEditPP;
using Xunit;

public class IzdeshTests
{
    static string[] Tap(string izdesh, bool chongKichik, bool putunSoz, bool qelipmu, string tekist) =>
        MainForm.Uchrashmilar(MainForm.IzdeshQelipi(izdesh, chongKichik, putunSoz, qelipmu), tekist).Select(m => m.Value).ToArray();

    [Fact]
    public void QelipUchTallashtinYasilidu()
    {
        // Plain text is escaped: the dot and the bracket are literal.
        Assert.Equal(new[] { "a.b(" }, Tap("a.b(", false, false, false, "axb( a.b("));
        // Case is ignored unless asked for.
        Assert.Equal(new[] { "Kitab", "kitab" }, Tap("kitab", false, false, false, "Kitab kitab"));
        Assert.Equal(new[] { "kitab" }, Tap("kitab", true, false, false, "Kitab kitab"));
        // Whole word keeps Uyghur words inside longer words out.
        Assert.Single(Tap("كىتاب", false, true, false, "كىتاب كىتابلار"));
        Assert.Equal(2, Tap("كىتاب", false, false, false, "كىتاب كىتابلار").Length);
        // Regex mode takes the text as a pattern, also with whole word around the alternation.
        Assert.Equal(new[] { "12", "7" }, Tap(@"\d+", false, false, true, "a12 b7"));
        Assert.Equal(new[] { "ab", "cd" }, Tap("ab|cd", false, true, true, "ab abc cd"));
        Assert.Null(MainForm.IzdeshQelipi("", false, false, true));
        Assert.Throws<ArgumentException>(() => MainForm.IzdeshQelipi("(a", false, false, true));
    }

    static string HemminiAlmashtur(string tekist, string izdesh, string yengi, bool qelipmu, out int sani)
    {
        var sb = new StringBuilder(tekist);
        sani = MainForm.HemminiAlmashtur(tekist, MainForm.IzdeshQelipi(izdesh, false, false, qelipmu), yengi, qelipmu,
            (orun, uzunluq, xet) => sb.Remove(orun, uzunluq).Insert(orun, xet));
        return sb.ToString();
    }

    [Fact]
    public void HemminiAlmashturush()
    {
        Assert.Equal("bir=1; ikki=2; ", HemminiAlmashtur("1=bir; 2=ikki; ", @"(\d)=(\w+)", "$2=$1", true, out int sani));
        Assert.Equal(2, sani);
        // Outside regex mode "$1" is written as it is, and longer text shifts nothing wrongly.
        Assert.Equal("x$1xx$1x", HemminiAlmashtur("xaxxax", "a", "$1", false, out sani));
        Assert.Equal(2, sani);
        // Empty matches are neither replaced nor counted.
        Assert.Equal("a-b", HemminiAlmashtur("a-b", "z*", "Q", true, out sani));
        Assert.Equal(0, sani);
    }

    [Fact]
    public void KeyingisiUchlardaAylinidu()
    {
        var q = MainForm.IzdeshQelipi("ab", false, false, false);
        const string tekist = "ab ab ab";
        Assert.Equal(3, MainForm.KeyingiUchrashma(q, tekist, 0, 2, false).Index);
        Assert.Equal(0, MainForm.KeyingiUchrashma(q, tekist, 6, 8, false).Index);
        Assert.Equal(0, MainForm.KeyingiUchrashma(q, tekist, 3, 5, true).Index);
        Assert.Equal(6, MainForm.KeyingiUchrashma(q, tekist, 0, 2, true).Index);
        Assert.Null(MainForm.KeyingiUchrashma(q, "yoq", 0, 0, false));
    }
}
