/*
 * Paints menus, toolbars, drop-downs and status strips for WinForms in a flat style. It takes its
 * colors from Tema and draws fills and outlines through Tema.Toldur and Tema.Chegrila.
 * PremiumRengler is passed to the base constructor, so the parts the base renderer still draws use
 * the same palette. Hover, press and checked states are each drawn as a filled box inset from the
 * item's bounds. Text, image, arrow and check overrides recolor or restyle what the base class
 * would draw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class PremiumRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// A label whose Tag equals this string is drawn as a thin vertical divider instead of a
        /// hover highlight.
        /// </summary>
        public const string AyrighuchBelgisi = "premium-ayrighuch";

        public PremiumRenderer()
            : base(new PremiumRengler())
        {
            // Turns off the base renderer's rounded toolstrip corners, leaving the squared edges
            // used by the flat drawing below.
            RoundedEdges = false;
        }

        protected override void OnRenderLabelBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderLabelBackground(e);
            // Calling Equals on the constant with the Tag means a null or non-string Tag simply
            // fails the test.
            if (AyrighuchBelgisi.Equals(e.Item.Tag))
            {
                // Right-to-left items get the divider on their right edge (Width - 1), and other
                // items get it at x 0.
                int x = e.Item.RightToLeft == RightToLeft.Yes ? e.Item.Width - 1 : 0;
                using (Pen pen = new Pen(Tema.Chegra))
                    e.Graphics.DrawLine(pen, x, Tema.Scale(6), x, e.Item.Height - Tema.Scale(6));
            }
            else if (e.Item.Selected && e.Item.Enabled && e.Item.Tag is Action)
            {
                // A label tagged with an Action is treated like a clickable item. It gets a hover
                // box inset 1 px at the sides and 2 px at the top and bottom.
                Tema.Toldur(e.Graphics, new RectangleF(1, 2, e.Item.Width - 2, e.Item.Height - 4), Tema.Qara3, Tema.Scale(4));
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Drop-downs use Panel and all other strips use Qara1, matching the gradient colors in
            // PremiumRengler.
            Color fon = e.ToolStrip is ToolStripDropDown ? Tema.Panel : Tema.Qara1;
            using (SolidBrush brush = new SolidBrush(fon)) e.Graphics.FillRectangle(brush, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Drop-downs get an outline, and status strips get a single line along their top.
            // Other strips get no border.
            if (e.ToolStrip is ToolStripDropDown)
                Tema.Chegrila(e.Graphics, new RectangleF(0.5f, 0.5f, e.ToolStrip.Width - 1.5f, e.ToolStrip.Height - 1.5f), Tema.Chegra, Tema.Scale(8), 1);
            else if (e.ToolStrip is StatusStrip)
                using (Pen pen = new Pen(Tema.Chegra)) e.Graphics.DrawLine(pen, 0, 0, e.ToolStrip.Width, 0);
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(Tema.Panel)) e.Graphics.FillRectangle(brush, e.AffectedBounds);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripItem item = e.Item;
            // Nothing is drawn unless the item is hovered or pressed and also enabled, so disabled
            // items never highlight.
            if ((!item.Selected && !item.Pressed) || !item.Enabled) return;
            Rectangle rect = new Rectangle(Point.Empty, item.Size);
            bool asasiy = item.Owner is MenuStrip;
            // Top-level menu items are inset vertically, while drop-down items are inset
            // horizontally. For example, a 60x24 item on a MenuStrip gets the box (1, 2, 58, 20).
            RectangleF qutu = asasiy
                ? new RectangleF(1, 2, rect.Width - 2, rect.Height - 4)
                : new RectangleF(2, 1, rect.Width - 4, rect.Height - 2);
            Tema.Toldur(e.Graphics, qutu, Tema.Qara3, Tema.Scale(asasiy ? 6 : 4));
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // This uses as rather than a cast because drop-down buttons are forwarded here too.
            // For those, button is null and the checked branch is skipped.
            ToolStripButton button = e.Item as ToolStripButton;
            Rectangle rect = new Rectangle(Point.Empty, e.Item.Size);
            RectangleF qutu = new RectangleF(1, 3, rect.Width - 2, rect.Height - 6);
            // The checked state wins over pressed and hover. It is a translucent Blue1 fill with
            // alpha 48 when Tema.Kechilik is true and 34 otherwise, plus an outline with alpha
            // 102.
            if (button != null && button.Checked)
            {
                Tema.Toldur(e.Graphics, qutu, Color.FromArgb(Tema.Kechilik ? 48 : 34, Tema.Blue1), Tema.Scale(6));
                Tema.Chegrila(e.Graphics, qutu, Color.FromArgb(102, Tema.Blue1), Tema.Scale(6), 1);
            }
            else if (e.Item.Pressed) Tema.Toldur(e.Graphics, qutu, Tema.Chegra, Tema.Scale(6));
            else if (e.Item.Selected && e.Item.Enabled) Tema.Toldur(e.Graphics, qutu, Tema.Qara3, Tema.Scale(6));
        }

        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripSplitButton split = (ToolStripSplitButton)e.Item;
            Rectangle rect = new Rectangle(Point.Empty, e.Item.Size);
            RectangleF qutu = new RectangleF(1, 3, rect.Width - 2, rect.Height - 6);
            if (split.Pressed || split.DropDownButtonPressed) Tema.Toldur(e.Graphics, qutu, Tema.Chegra, Tema.Scale(6));
            else if (split.Selected) Tema.Toldur(e.Graphics, qutu, Tema.Qara3, Tema.Scale(6));
            // The arrow is drawn in the drop-down part's bounds. DrawArrow passes through
            // OnRenderArrow, which recolors it to TextMuted.
            DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics, e.Item, split.DropDownButtonBounds, Tema.TextMuted, ArrowDirection.Down));
        }

        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            OnRenderButtonBackground(e);
        }

        protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
        {
            Rectangle rect = new Rectangle(Point.Empty, e.Item.Size);
            RectangleF qutu = new RectangleF(1, 3, rect.Width - 2, rect.Height - 6);
            if (e.Item.Pressed) Tema.Toldur(e.Graphics, qutu, Tema.Chegra, Tema.Scale(6));
            else if (e.Item.Selected) Tema.Toldur(e.Graphics, qutu, Tema.Qara3, Tema.Scale(6));
            // A glyph string is drawn by Belge.Siz over the whole item rectangle, on top of any
            // hover or press box.
            Belge.Siz(e.Graphics, "\uE712", Tema.Scale(14), Tema.TextMuted, rect);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            ToolStripMenuItem menu = e.Item as ToolStripMenuItem;
            // This is true when a pass draws text that differs from the menu item's own Text, such
            // as a shortcut string, so that secondary text is muted.
            bool qisqa = menu != null && e.Text != menu.Text;
            // The checks run in order: disabled first, then secondary text, then an item whose
            // ForeColor is Tema.Xata keeps that color, then status strip text is muted, and
            // everything else uses Text.
            if (!e.Item.Enabled) e.TextColor = Tema.TextBright;
            else if (qisqa) e.TextColor = Tema.TextMuted;
            else if (e.Item.ForeColor == Tema.Xata) e.TextColor = Tema.Xata;
            else if (e.ToolStrip is StatusStrip) e.TextColor = Tema.TextMuted;
            else e.TextColor = Tema.Text;
            base.OnRenderItemText(e);
        }

        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            if (e.Image == null) return;
            if (e.Item.Enabled)
            {
                e.Graphics.DrawImage(e.Image, e.ImageRectangle);
                return;
            }
            using (ImageAttributes attrs = new ImageAttributes())
            {
                ColorMatrix matrix = new ColorMatrix();
                // An identity matrix with Matrix33 set to 0.32 keeps the colors but scales alpha
                // to 32%, so disabled images are drawn faded.
                matrix.Matrix33 = 0.32f;
                attrs.SetColorMatrix(matrix);
                e.Graphics.DrawImage(e.Image, e.ImageRectangle, 0, 0, e.Image.Width, e.Image.Height, GraphicsUnit.Pixel, attrs);
            }
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Every arrow is forced to TextMuted, whatever color the caller passed.
            e.ArrowColor = Tema.TextMuted;
            base.OnRenderArrow(e);
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            Rectangle rect = e.ImageRectangle;
            // The previous smoothing mode is saved and restored after drawing, because the same
            // Graphics goes on to render other items.
            SmoothingMode eski = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The pen width is never below 1.6, whatever Tema.Scale returns.
            using (Pen pen = new Pen(Tema.Blue1, Math.Max(1.6f, Tema.Scale(1.8f))))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                float x = rect.X, y = rect.Y, w = rect.Width, h = rect.Height;
                // The three points are fractions of the image rectangle. For a 16x16 rectangle at
                // 0,0 they are (3.52, 8.32), (6.72, 11.52) and (12.8, 4.8).
                e.Graphics.DrawLines(pen, new[]
                {
                    new PointF(x + w * 0.22f, y + h * 0.52f),
                    new PointF(x + w * 0.42f, y + h * 0.72f),
                    new PointF(x + w * 0.80f, y + h * 0.30f)
                });
            }
            e.Graphics.SmoothingMode = eski;
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Rectangle rect = new Rectangle(Point.Empty, e.Item.Size);
            using (Pen pen = new Pen(Tema.Chegra))
            {
                if (e.Vertical)
                {
                    // A vertical separator is centered horizontally, so a width of 6 puts the line
                    // at x 3.
                    int x = rect.Width / 2;
                    e.Graphics.DrawLine(pen, x, Tema.Scale(10), x, rect.Height - Tema.Scale(10));
                }
                else
                {
                    int y = rect.Height / 2;
                    e.Graphics.DrawLine(pen, Tema.Scale(8), y, rect.Width - Tema.Scale(8), y);
                }
            }
        }

        /// <summary>
        /// Left empty so status strips show no sizing grip.
        /// </summary>
        protected override void OnRenderStatusStripSizingGrip(ToolStripRenderEventArgs e)
        {
        }
    }

    /// <summary>
    /// Supplies colors to the base renderer. Drop-down backgrounds and image margins return Panel,
    /// and strip gradients and the toolstrip border return Qara1, so base-drawn gradients come out
    /// flat. MenuItemBorder is transparent, so the base class shows no item outline.
    /// </summary>
    internal class PremiumRengler : ProfessionalColorTable
    {
        public override Color ToolStripDropDownBackground { get { return Tema.Panel; } }
        public override Color ImageMarginGradientBegin { get { return Tema.Panel; } }
        public override Color ImageMarginGradientMiddle { get { return Tema.Panel; } }
        public override Color ImageMarginGradientEnd { get { return Tema.Panel; } }
        public override Color MenuBorder { get { return Tema.Chegra; } }
        public override Color MenuItemBorder { get { return Color.Transparent; } }
        public override Color SeparatorDark { get { return Tema.Chegra; } }
        public override Color SeparatorLight { get { return Tema.Chegra; } }
        public override Color ToolStripBorder { get { return Tema.Qara1; } }
        public override Color ToolStripGradientBegin { get { return Tema.Qara1; } }
        public override Color ToolStripGradientMiddle { get { return Tema.Qara1; } }
        public override Color ToolStripGradientEnd { get { return Tema.Qara1; } }
        public override Color MenuStripGradientBegin { get { return Tema.Qara1; } }
        public override Color MenuStripGradientEnd { get { return Tema.Qara1; } }
        public override Color StatusStripGradientBegin { get { return Tema.Qara1; } }
        public override Color StatusStripGradientEnd { get { return Tema.Qara1; } }
    }
}
