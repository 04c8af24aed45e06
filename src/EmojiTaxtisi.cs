/*
 * A drop-down emoji picker: a row of group tabs across the top and, below a separator line, an
 * eight-column grid of the selected group's emoji, each drawn as a cached bitmap rather than as
 * text. Mouse movement tracks one hover target in gUstide. Clicking a tab switches gBolek and
 * resizes the height to that group's rows, and clicking a cell passes the emoji string to the
 * Tallandi callback. CreateDropDown wraps a new picker in a ToolStripDropDown shown under a button
 * and ties its disposal to that popup and button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>ئەموجى تاختىسى</summary>
    public class EmojiTaxtisi : SizilghanKontrol
    {
        /// <summary>
        /// In each group the first string is the tab icon and Hazirqi skips it, so it appears in
        /// the grid only because every group repeats it as its second entry.
        /// </summary>
        private static readonly string[][] Bolekler = new[]
        {
            new[] { "😊", "😀", "😃", "😄", "😁", "😊", "🙂", "😉", "😍", "🥰", "😘", "😎", "🤩", "🥳", "😇", "🤗", "🤔", "😌", "🥹", "😢", "😭", "😡", "🙏", "👏", "👍", "👌", "✌\uFE0F", "💪", "🤝", "👋", "🫶" },
            new[] { "❤\uFE0F", "❤\uFE0F", "🧡", "💛", "💚", "💙", "💜", "🤍", "🖤", "💖", "💗", "💕", "💞", "💐", "🌹" },
            new[] { "🌙", "🌙", "⭐", "✨", "🌟", "☀\uFE0F", "🌸", "🌷", "🌺", "🌻", "🍀", "🌿", "🌳", "🍂", "❄\uFE0F", "🔥", "🌈", "💧", "🏔\uFE0F", "🌍", "🕌", "🏡" },
            new[] { "🎉", "🎉", "🎊", "🎁", "🎈", "🎂", "🏆", "🥇", "🎓", "📚", "📖", "✍\uFE0F", "🖋\uFE0F", "📝", "📌", "📣", "📢", "🔔", "💡", "⏰", "📅", "🍉", "🍇", "🍎", "☕", "🫖" },
            new[] { "✅", "✅", "✔\uFE0F", "❌", "❗", "❓", "⭕", "💯", "🎯", "💎", "⚡", "♻\uFE0F", "➡\uFE0F", "⬅\uFE0F", "⬆\uFE0F", "⬇\uFE0F", "🔝", "🆕", "📍", "🔗" }
        };
        /// <summary>
        /// Shared by every picker instance; keys combine the emoji and pixel size, so one emoji
        /// drawn at 26 and at 28 pixels gets two entries, and nothing here removes them.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> gResimler = new Dictionary<string, Bitmap>();
        private static Bitmap Resim(string e, int px)
        {
            Bitmap resim;
            string achquch = e + "|" + px;
            if (!gResimler.TryGetValue(achquch, out resim)) { resim = KartSizghuchi.EmojiResimi(e, px); gResimler[achquch] = resim; }
            return resim;
        }
        private int gBolek;
        private const int Ston = 8;
        /// <summary>
        /// Hover target: -1 for nothing, a grid index for a cell, or 1000 plus the group index for
        /// a tab, so the two ranges stay apart while a group has fewer than 1000 cells.
        /// </summary>
        private int gUstide = -1;
        public Action<string> Tallandi;

        public EmojiTaxtisi()
        {
            Cursor = Cursors.Hand;
            int k = Katek;
            // The first height assumes four grid rows; Egizlikni replaces it with the real row
            // count of the current group.
            Size = new Size(Ston * k + Tema.Scale(16), Tema.Scale(48) + 4 * k + Tema.Scale(14));
        }
        private int Katek { get { return Tema.Scale(40); } }
        /// <summary>
        /// Builds a new array on every read, so its indices match KatekOrni positions only for the
        /// group current at that moment.
        /// </summary>
        private string[] Hazirqi { get { return Bolekler[gBolek].Skip(1).ToArray(); } }
        private Rectangle BashOrni(int i)
        {
            int k = Tema.Scale(40);
            return new Rectangle(Tema.Scale(8) + i * (k + Tema.Scale(4)), Tema.Scale(4), k, k);
        }
        private Rectangle KatekOrni(int i)
        {
            int k = Katek;
            // Cells fill left to right, eight per row, below the tab strip; index 9 lands in row
            // 1, column 1.
            return new Rectangle(Tema.Scale(8) + (i % Ston) * k, Tema.Scale(52) + (i / Ston) * k, k, k);
        }
        private void Egizlikni()
        {
            // Rounds the row count up: the first group has 30 grid cells, giving (30 + 7) / 8 = 4
            // rows, while the second has 14, giving 2.
            int qetar = (Hazirqi.Length + Ston - 1) / Ston;
            Height = Tema.Scale(52) + qetar * Katek + Tema.Scale(10);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int h = -1;
            for (int i = 0; i < Hazirqi.Length; i++) if (KatekOrni(i).Contains(e.Location)) h = i;
            // Tabs are tested after cells, so a point inside a tab always wins.
            for (int i = 0; i < Bolekler.Length; i++) if (BashOrni(i).Contains(e.Location)) h = 1000 + i;
            // Repaints only when the hover target changes, not on every move.
            if (h != gUstide) { gUstide = h; Invalidate(); }
        }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); gUstide = -1; Invalidate(); }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int i = 0; i < Bolekler.Length; i++)
                if (BashOrni(i).Contains(e.Location)) { gBolek = i; Egizlikni(); Invalidate(); return; }
            string[] h = Hazirqi;
            for (int i = 0; i < h.Length; i++)
                if (KatekOrni(i).Contains(e.Location) && Tallandi != null) Tallandi(h[i]);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            for (int i = 0; i < Bolekler.Length; i++)
            {
                Rectangle o = BashOrni(i);
                // The selected tab keeps the darker fill even when hovered; other tabs get the
                // lighter fill only on hover.
                if (i == gBolek) Tema.Toldur(g, o, Tema.Qara3, Tema.Scale(8));
                else if (gUstide == 1000 + i) Tema.Toldur(g, o, Tema.Qara2, Tema.Scale(8));
                g.DrawImage(Resim(Bolekler[i][0], Tema.Scale(26)), o.X + (o.Width - Tema.Scale(26)) / 2, o.Y + (o.Height - Tema.Scale(26)) / 2);
            }
            // The separator at y 48 sits between the tab strip (4 to 44) and the grid, which
            // starts at 52.
            using (Pen pn = new Pen(Tema.Chegra)) g.DrawLine(pn, Tema.Scale(8), Tema.Scale(48), Width - Tema.Scale(8), Tema.Scale(48));
            string[] h = Hazirqi;
            int chong = Tema.Scale(28);
            for (int i = 0; i < h.Length; i++)
            {
                Rectangle o = KatekOrni(i);
                // The hover fill is inset two pixels, leaving a gap around the highlight inside
                // its cell.
                if (i == gUstide) Tema.Toldur(g, Rectangle.Inflate(o, -Tema.Scale(2), -Tema.Scale(2)), Tema.Qara3, Tema.Scale(8));
                g.DrawImage(Resim(h[i], chong), o.X + (o.Width - chong) / 2, o.Y + (o.Height - chong) / 2);
            }
        }
        /// <summary>قىستۇرما تاختا سۈپىتىدە تۆۋەنگە چىقىدۇ</summary>
        public static ToolStripDropDown CreateDropDown(Control knopka, Action<string> tallandi)
        {
            EmojiTaxtisi t = new EmojiTaxtisi { Tallandi = tallandi };
            // Height is set to the first group's rows before the host copies the size, since the
            // host has AutoSize off.
            t.Egizlikni();
            ToolStripControlHost host = new ToolStripControlHost(t) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = t.Size };
            ToolStripDropDown dd = new ToolStripDropDown { Padding = new Padding(Tema.Scale(2)), DropShadowEnabled = true, BackColor = Tema.Chegra };
            dd.Items.Add(host);
            // Keeps the host the same size as the picker when a tab switch changes its height.
            t.SizeChanged += (s, e) => host.Size = t.Size;
            EventHandler ownerDisposed = (s, e) => dd.Dispose();
            knopka.Disposed += ownerDisposed;
            // Removes the handler from the button once the popup is gone, so the button no longer
            // refers to it.
            dd.Disposed += (s, e) => knopka.Disposed -= ownerDisposed;
            // Disposal is posted rather than done inside Closed, so it runs after the close has
            // finished its own handling.
            dd.Closed += (s, e) => dd.BeginInvoke(new Action(() => dd.Dispose()));
            dd.Show(knopka, new Point(0, knopka.Height + Tema.Scale(2)));
            return dd;
        }
    }
}
