/*
 * Carries one release record: a Version, a hash string defaulting to empty, a Uri, a long and a
 * string array defaulting to empty.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class NesxeUchuri { public Version Nesxe; public string Sha256 = ""; public Uri HojjetAdresi; public long Chongluqi; public string[] Ozgirishler = new string[0]; }
}
