/*
 * Modal color picker that keeps three editors in step: a palette of swatch buttons, a hex text box
 * and R/G/B number boxes. All three funnel into SetColor, which writes the chosen color back into
 * every editor and redraws the preview. The syncing flag stops those write-backs from re-entering
 * SetColor through the editors' change events. Apply copies the color into Result and closes with
 * OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public sealed class BookColorPicker : PremiumDialog
    {
        private readonly YumilaqTextBox hex;
        private readonly NumericUpDown[] rgb = new NumericUpDown[3];
        private readonly Panel preview;
        private readonly PremiumKnopka accept;
        private readonly Color original;
        private Color selected;
        /// <summary>
        /// True only while SetColor is writing into the editors, so their change handlers ignore
        /// the updates it causes.
        /// </summary>
        private bool syncing;
        /// <summary>
        /// Starts as the incoming color, so a cancelled dialog leaves the caller's value unchanged.
        /// </summary>
        public Color Result { get; private set; }
        public BookColorPicker(Func<string, string> t, bool rtl, Color color)
        {
            Result = selected = color; original = color;
            var root = BookPickerUi.Body(this, t("Ramka rengi"), rtl, 450);
            var swatches = new FlowLayoutPanel { WrapContents = true, RightToLeft = RightToLeft.No, FlowDirection = rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight };
            foreach (int value in new[] { 0x111827, 0x374151, 0x6B7280, 0x9CA3AF, 0xD1D5DB, 0xF3F4F6, 0xFFFFFF, 0, 0x7F1D1D, 0xB91C1C, 0xEF4444, 0xFB7185, 0x9A3412, 0xEA580C, 0xF59E0B, 0xFDE68A, 0x713F12, 0x8B6B31, 0xA78B45, 0xD4AF37, 0x14532D, 0x15803D, 0x22C55E, 0x86EFAC, 0x134E4A, 0x0F766E, 0x14B8A6, 0x99F6E4, 0x1E3A8A, 0x2563EB, 0x60A5FA, 0xBFDBFE, 0x312E81, 0x4F46E5, 0x818CF8, 0xC7D2FE, 0x581C87, 0x9333EA, 0xC084FC, 0xE9D5FF })
            {
                // Palette entries are 24-bit RGB; OR-ing in 0xFF000000 makes them fully opaque.
                // The unchecked cast is needed because 0xFF000000 does not fit in a signed int.
                var swatch = new ColorSwatch { Color = Color.FromArgb(unchecked((int)0xFF000000) | value), Width = Tema.Scale(42), Height = Tema.Scale(28), Margin = new Padding(Tema.Scale(3)), TabStop = true, Cursor = Cursors.Hand };
                swatch.AccessibleName = "#" + value.ToString("X6");
                swatch.Click += (s, e) => SetColor(swatch.Color);
                swatches.Controls.Add(swatch);
            }
            BookPickerUi.Add(root, swatches, 178);
            hex = new YumilaqTextBox { Font = Font, RightToLeft = RightToLeft.No, AccessibleName = "HEX · #RRGGBB" };
            BookPickerUi.Add(root, hex, 38);
            var channels = new FlowLayoutPanel { RightToLeft = RightToLeft.No };
            for (int i = 0; i < 3; i++)
            {
                var label = new Label { Text = new[] { "R", "G", "B" }[i], ForeColor = Tema.TextMuted, AutoSize = true, Margin = new Padding(Tema.Scale(5), Tema.Scale(8), 0, 0) };
                rgb[i] = BookPickerUi.Number(0, 255, 0, 70);
                rgb[i].AccessibleName = label.Text;
                channels.Controls.Add(label); channels.Controls.Add(rgb[i]);
                // Numbers are read as 0–255 components, and Color.FromArgb with three arguments
                // gives an opaque color.
                rgb[i].ValueChanged += (s, e) => { if (!syncing) SetColor(Color.FromArgb((int)rgb[0].Value, (int)rgb[1].Value, (int)rgb[2].Value)); };
            }
            BookPickerUi.Add(root, channels, 38);
            // The left half shows the original color and the right half the current one, with the
            // hex code drawn on it. For example, a width of 201 gives half = 100, so the right
            // part is 101 pixels. The text is black when brightness is above 0.6 and white
            // otherwise.
            preview = new Panel(); preview.Paint += (s, e) => { int half = preview.Width / 2; using (var b = new SolidBrush(original)) e.Graphics.FillRectangle(b, 0, 0, half, preview.Height); using (var b = new SolidBrush(selected)) e.Graphics.FillRectangle(b, half, 0, preview.Width - half, preview.Height); TextRenderer.DrawText(e.Graphics, "#" + (selected.ToArgb() & 0xFFFFFF).ToString("X6"), Font, new Rectangle(half, 0, preview.Width - half, preview.Height), selected.GetBrightness() > .6f ? Color.Black : Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); };
            BookPickerUi.Add(root, preview, -1);
            // The hex handler below changes accept, so it is attached only after accept is
            // created.
            accept = BookPickerUi.Actions(root, this, t, rtl, Apply);
            // Whitespace and a leading '#' are stripped, and exactly six hex digits are required.
            // "#1a2B3c" passes, while "#FFF" fails on length, which flags the box and disables
            // accept until the input is valid again.
            hex.Qutisi.TextChanged += (s, e) => { if (syncing) return; string text = hex.Text.Trim().TrimStart('#'); bool valid = text.Length == 6 && int.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _); hex.Xata = !valid; accept.Enabled = valid; if (valid) SetColor(Color.FromArgb(unchecked((int)0xFF000000) | int.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture))); };
            // Runs last because SetColor uses hex, rgb, accept and preview, which must all exist
            // by then.
            SetColor(color);
        }
        private void SetColor(Color color)
        {
            syncing = true;
            // Masking with 0xFFFFFF drops the alpha byte, so the hex code always has six digits.
            try { selected = color; hex.Text = "#" + (color.ToArgb() & 0xFFFFFF).ToString("X6"); rgb[0].Value = color.R; rgb[1].Value = color.G; rgb[2].Value = color.B; hex.Xata = false; accept.Enabled = true; preview.Invalidate(); }
            finally { syncing = false; }
        }
        /// <summary>
        /// Refuses to close while the hex box is flagged as invalid.
        /// </summary>
        private void Apply() { if (hex.Xata) return; Result = selected; DialogResult = DialogResult.OK; Close(); }
        private sealed class ColorSwatch : Button
        {
            public Color Color;
            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(Tema.Qara1);
                // The rectangle is inset two pixels so the border stays inside the button bounds.
                // Its outline turns blue when the swatch has keyboard focus.
                var rect = new Rectangle(2, 2, Width - 5, Height - 5);
                Tema.Toldur(e.Graphics, rect, Color, Tema.Scale(5));
                Tema.Chegrila(e.Graphics, rect, Focused ? Tema.Blue1 : Tema.Chegra, Tema.Scale(5), 1f);
            }
        }
    }
}
