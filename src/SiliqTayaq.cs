/*
 * A horizontal slider with a value label at one end, drawn entirely in OnPaint. Mouse drags and
 * arrow keys both go through the Qimmet setter, which snaps to Qedem, clamps to Min and Max,
 * repaints and raises ValueChanged only when the stored value actually moves. Its own RightToLeft
 * flag mirrors the layout, putting the label on the left and larger values toward the left.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace UyghurEditPP
{
    /// <summary>سىيرىلما تاياق</summary>
    public class SiliqTayaq : SizilghanKontrol
    {
        /// <summary>
        /// Changing Min, Max or Qedem does not re-clamp or re-snap the current value; only the next
        /// assignment does.
        /// </summary>
        public float Min, Max = 1f, Qedem = 0.01f;
        private float gQimmet;
        public float Qimmet
        {
            get { return gQimmet; }
            set
            {
                // Snaps first, then clamps: with Qedem 0.01, 0.456 becomes 0.46; with Max 1, 1.3
                // becomes 1.
                float q = Math.Max(Min, Math.Min(Max, (float)Math.Round(value / Qedem) * Qedem));
                // Ignoring changes under one millionth keeps a drag that stays on the same step
                // from raising ValueChanged repeatedly.
                if (Math.Abs(q - gQimmet) < 0.000001) return;
                gQimmet = q; Invalidate();
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Hides the Control property, so setting it here does not change the base control's
        /// right-to-left setting.
        /// </summary>
        public new bool RightToLeft;
        public Func<float, string> Format = v => v.ToString("0.##");
        public event EventHandler ValueChanged;
        private bool gSore;

        public SiliqTayaq() { Height = Tema.Scale(30); Cursor = Cursors.Hand; TabStop = true; }
        private int XetKen { get { return Tema.Scale(54); } }
        private Rectangle Yol
        {
            get
            {
                int bash = RightToLeft ? XetKen + Tema.Scale(8) : Tema.Scale(8);
                // The track is the width minus the label and 8-pixel margins; in right-to-left
                // mode it starts after the label.
                return new Rectangle(bash, Height / 2 - Tema.Scale(2), Width - XetKen - Tema.Scale(16), Tema.Scale(4));
            }
        }
        private void Bekit(int x)
        {
            Rectangle yl = Yol;
            // Turns a pointer x into a 0 to 1 fraction of the track, clamped for points outside
            // it; with the track at x 8 and 200 wide, x 108 gives 0.5. The Max with 1 avoids a
            // zero divisor on a very narrow control.
            float t = Math.Max(0f, Math.Min(1f, (float)(x - yl.X) / Math.Max(1, yl.Width)));
            if (RightToLeft) t = 1 - t;
            Qimmet = Min + t * (Max - Min);
        }
        /// <summary>
        /// Takes focus so the arrow keys work after a click, and applies the press position at
        /// once.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (!Enabled) return; Focus(); gSore = true; Bekit(e.X); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); if (gSore) Bekit(e.X); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); gSore = false; }
        /// <summary>
        /// Without this the arrow keys would go to focus navigation and never reach OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys k)
        {
            switch (k)
            {
                case Keys.Left: case Keys.Right:
                    return true;
            }
            return base.IsInputKey(k);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // One key press moves a fiftieth of the range, 0.02 for 0 to 1, which the setter then
            // snaps to Qedem.
            float qedem = (Max - Min) / 50f;
            // In right-to-left mode the Right key lowers the value, matching the mirrored track.
            if (e.KeyCode == Keys.Right) Qimmet = Qimmet + (RightToLeft ? -qedem : qedem);
            else if (e.KeyCode == Keys.Left) Qimmet = Qimmet - (RightToLeft ? -qedem : qedem);
        }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : Tema.Qara1);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle yl = Yol;
            // Falls back to 0 when the range is empty or inverted, avoiding a division by zero.
            float nisbet = Max > Min ? (gQimmet - Min) / (Max - Min) : 0;
            Tema.Toldur(g, yl, Tema.Qara3, yl.Height / 2f);
            float tutqa = RightToLeft ? yl.Right - nisbet * yl.Width : yl.X + nisbet * yl.Width;
            Color rs = Enabled ? Tema.Blue1 : Tema.TextBright;
            // The filled part runs from the low end of the track to the handle, which is the right
            // end in mirrored mode.
            RectangleF toldur = RightToLeft
                ? new RectangleF(tutqa, yl.Y, yl.Right - tutqa, yl.Height)
                : new RectangleF(yl.X, yl.Y, tutqa - yl.X, yl.Height);
            if (toldur.Width > 0) Tema.Toldur(g, toldur, rs, yl.Height / 2f);
            float dp = Tema.Scale(16);
            using (SolidBrush br = new SolidBrush(Tema.Qara2))
                g.FillEllipse(br, tutqa - dp / 2, Height / 2f - dp / 2, dp, dp);
            using (Pen pn = new Pen(rs, Tema.Scale(2)))
                g.DrawEllipse(pn, tutqa - dp / 2, Height / 2f - dp / 2, dp, dp);
            Rectangle qm = RightToLeft
                ? new Rectangle(0, 0, XetKen, Height)
                : new Rectangle(Width - XetKen, 0, XetKen, Height);
            TextRenderer.DrawText(g, Format(gQimmet), Font, qm, Enabled ? Tema.Text : Tema.TextBright,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }
    }
}
