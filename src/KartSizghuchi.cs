/*
 * Renders a card into a GDI+ bitmap by drawing with Direct2D and DirectWrite onto a WIC bitmap.
 * The card has a gradient or photo background, a decorative border, an optional logo, a bold
 * title, wrapped body text with an optional divider, and a footer with signature and page label.
 * RenderCard and the other public image methods all go through WicdaSiz, which owns the render
 * target and the pixel copy; KartniSiz then runs background, border, layout, logo and text steps
 * in that order, because the background's brightness picks the colors used later. Every size is
 * written for a 1080-pixel short side and multiplied by u. The three factories and the image cache
 * are static and shared, and Teyyarla must run before any factory is used; Betler reuses the same
 * measuring helpers to split long text into page cards that each fit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using SharpDX.WIC;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;

namespace UyghurEditPP
{
    public static class KartSizghuchi
    {
        /// <summary>
        /// Created together by Teyyarla on first use and then kept; every drawing and measuring
        /// helper reads these fields.
        /// </summary>
        static SharpDX.Direct2D1.Factory gD2;
        static SharpDX.DirectWrite.Factory gDW;
        static ImagingFactory gWic;

        // سىزماش ياردەمچىلىرى
        static RawColor4 R4(System.Drawing.Color c, float alfa = 1f) => new RawColor4(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f * alfa);
        /// <summary>
        /// Unpacks a 0xRRGGBB integer into a Direct2D color; bits above the low 24 are ignored and
        /// alpha comes only from alfa.
        /// </summary>
        static RawColor4 R4(int rgb, float alfa = 1f) => new RawColor4(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, alfa);
        static RawVector2 V(float x, float y) => new RawVector2(x, y);
        /// <summary>
        /// Converts a GDI+ rectangle (x, y, width, height) into Direct2D's left, top, right, bottom
        /// form.
        /// </summary>
        static RawRectangleF Tik(RectangleF r) => new RawRectangleF(r.Left, r.Top, r.Right, r.Bottom);
        /// <summary>
        /// Shrinks the rectangle by d on every side, so width and height each lose 2d; a negative d
        /// grows it.
        /// </summary>
        static RectangleF Ich(RectangleF r, float d) => RectangleF.Inflate(r, -d, -d);

        // ئىچىدىكى نىسبەتلەر يۇقىرى سۈپەتلىك مۆلچەرگە (1080پ) قارىتىلغان
        const float AyrighuchEgizliki = 30f;
        /// <summary>
        /// Title size is this multiple of the body size; measuring and drawing both go through
        /// MawzuLayout, so they stay in step.
        /// </summary>
        const float MawzuNisbiti = 1.32f;

        /// <summary>
        /// When auto-sized text would come out smaller than this (in 1080-based units), Betler
        /// splits the card into pages instead of shrinking it further.
        /// </summary>
        const float OqushluqChongluq = 46f;
        /// <summary>
        /// Body size given to every page when Betler splits an auto-sized card.
        /// </summary>
        const float BetChongluqi = 54f;

        /// <summary>
        /// Draws only the border style onto a transparent bitmap of the requested size, scaled like
        /// a card of that size. The light flag is fixed to true, which only changes style 5's plate
        /// and shadow. The caller owns the returned bitmap.
        /// </summary>
        public static Bitmap FrameImage(int style, int width, int height, System.Drawing.Color color) =>
            WicdaSiz(width, height, rt => ChegraniSiz(rt, style, width, height, Math.Min(width, height) / 1080f, true,
                R4(color)));

        /// <summary>
        /// Creates the three factories on the first call; later calls return at once because gD2 is
        /// already set.
        /// </summary>
        static void Teyyarla()
        {
            if (gD2 != null) return;
            gD2 = new SharpDX.Direct2D1.Factory();
            gDW = new SharpDX.DirectWrite.Factory();
            gWic = new ImagingFactory();
        }


        /// <summary>
        /// Renders the card at its own size times koeffitsiyent: the bitmap size is rounded and at
        /// least 1 pixel, and the scale transform lets all drawing code work in card units. A
        /// 1080×1350 card at 0.5 gives a 540×675 bitmap. sighmidi reports whether TekistniSiz found
        /// that the text did not fit.
        /// </summary>
        public static Bitmap RenderCard(KartTengshiki k, float koeffitsiyent, out bool sighmidi)
        {
            var o = k.Olchimi;
            int w = Math.Max(1, (int)Math.Round(o.Width * koeffitsiyent));
            int h = Math.Max(1, (int)Math.Round(o.Height * koeffitsiyent));
            bool s = false;
            // The flag goes through a local because a lambda cannot assign an out parameter.
            var bmp = WicdaSiz(w, h, rt => { rt.Transform = new RawMatrix3x2(koeffitsiyent, 0f, 0f, koeffitsiyent, 0f, 0f); s = KartniSiz(rt, k, o.Width, o.Height); });
            sighmidi = s;
            return bmp;
        }

        /// <summary>
        /// Renders one emoji centered in a px-square transparent bitmap at 72% of px. gDW is ready
        /// inside the callback because WicdaSiz calls Teyyarla first. Color glyphs keep their own
        /// colors; the black brush is used only for glyphs without color.
        /// </summary>
        public static Bitmap EmojiResimi(string emoji, int px)
        {
            return WicdaSiz(px, px, rt =>
                {
                    using (var f = new SharpDX.DirectWrite.TextFormat(gDW, "Segoe UI Emoji", px * 0.72f))
                    {
                        f.TextAlignment = SharpDX.DirectWrite.TextAlignment.Center;
                        f.ParagraphAlignment = ParagraphAlignment.Center;
                        using (var tl = new TextLayout(gDW, emoji, f, px, px))
                        using (var b = new SolidColorBrush(rt, new RawColor4(0, 0, 0, 1)))
                            rt.DrawTextLayout(new RawVector2(0, 0), tl, b, DrawTextOptions.EnableColorFont);
                    }
                });
        }
        /// <summary>
        /// Shared pipeline: makes a premultiplied BGRA WIC bitmap and wraps it in a Direct2D target
        /// at 96 DPI, so one unit is one pixel. It clears the target to transparent, runs the
        /// callback between BeginDraw and EndDraw, then copies the pixels into a new GDI+ bitmap.
        /// The callback must not begin or end drawing itself, and the caller owns the result.
        /// </summary>
        static Bitmap WicdaSiz(int w, int h, Action<RenderTarget> siz)
        {
            Teyyarla();
            using (var wic = new SharpDX.WIC.Bitmap(
                gWic, w, h, SharpDX.WIC.PixelFormat.Format32bppPBGRA, BitmapCreateCacheOption.CacheOnLoad))
            {
                var props = new RenderTargetProperties(
                    RenderTargetType.Default,
                    new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.Unknown, AlphaMode.Unknown),
                    96, 96, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT);
                using (var rt = new WicRenderTarget(gD2, wic, props))
                {
                    rt.AntialiasMode = AntialiasMode.PerPrimitive;
                    // Grayscale text antialiasing is used because the target starts transparent,
                    // and ClearType needs an opaque background.
                    rt.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Grayscale;
                    rt.BeginDraw();
                    rt.Clear(new RawColor4(0, 0, 0, 0));
                    siz(rt);
                    rt.EndDraw(); // خەتا بولسا ئىستىسنا كوتۈرۈلىدۇ — يەردە توختاپ قېلىش يوق
                }
                // Format32bppPArgb has the same premultiplied BGRA byte layout as the WIC bitmap,
                // so the pixels are copied without conversion.
                var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                var d = bmp.LockBits(new Rectangle(0, 0, w, h),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                try
                {
                    // Copies the whole image. The buffer is stride times height, and the GDI+
                    // stride is passed so that row padding lines up.
                    wic.CopyPixels(d.Stride, new SharpDX.DataPointer(d.Scan0, d.Stride * h));
                }
                finally { bmp.UnlockBits(d); }
                return bmp;
            }
        }

        // ---------------- سىزىش ----------------

        static bool KartniSiz(SharpDX.Direct2D1.RenderTarget rt, KartTengshiki k, int W, int H)
        {
            // Scale unit: 1 when the card's shorter side is 1080; a 540×675 card gives 0.5.
            float u = Math.Min(W, H) / 1080f;
            // The background is drawn first because its brightness decides the automatic text and
            // decoration colors.
            bool yoruq = TegniSiz(rt, k, W, H);
            // Automatic text is dark on light backgrounds and white otherwise; photo backgrounds
            // always count as dark.
            RawColor4 xet = k.XetRengiAvto ? (yoruq ? R4(0x1E2430) : R4(0xFFFFFF)) : R4(k.XetRengi);
            RawColor4 bezek;
            // BezekRengi 1 picks a grey pair, 2 reuses the text color, and any other value picks a
            // gold pair; each pair has a variant for light and dark backgrounds.
            switch (k.BezekRengi)
            {
                case 1: bezek = yoruq ? R4(0x5F6B7A) : R4(0xDCE3EA); break;
                case 2: bezek = xet; break;
                default: bezek = yoruq ? R4(0xA8781F) : R4(0xE8C26A); break;
            }
            // The rectangle the border returns is discarded, and TekistRayoni recomputes the same
            // insets, so both switch statements must be changed together.
            ChegraniSiz(rt, k.Chegra, W, H, u, yoruq, bezek);
            var C = TekistRayoni(k, W, H, u, out var logo);
            if (!logo.IsEmpty) LogoniSiz(rt, k, logo);
            // Text gets a shadow only on photo backgrounds; the return value is the overflow flag.
            return TekistniSiz(rt, k, C, u, xet, bezek, k.TegTuri == TegTuri.Resim);
        }

        /// <summary>
        /// Fills the whole card and returns whether it counts as light. A photo that loads is
        /// darkened by a black layer with alpha Qarangghuluq and returns false. If the photo is
        /// missing or fails to draw, the code falls through to the gradient.
        /// </summary>
        static bool TegniSiz(SharpDX.Direct2D1.RenderTarget rt, KartTengshiki k, int W, int H)
        {
            var tolliq = new RawRectangleF(0, 0, W, H);
            if (k.TegTuri == TegTuri.Resim && ResimniSiz(rt, k.Resim, W, H))
            {
                using (var qm = new SolidColorBrush(rt, new RawColor4(0, 0, 0, k.Qarangghuluq)))
                    rt.FillRectangle(tolliq, qm);
                return false;
            }
            Color reng1, reng2; float bulung;
            if (k.TegTuri == TegTuri.Custom) { reng1 = k.Reng1; reng2 = k.Reng2; bulung = k.Bulung; }
            else
            {
                // The preset index is clamped into the table, so out-of-range values pick the
                // first or last preset.
                var t = Kart.Tegler[Math.Max(0, Math.Min(Kart.Tegler.Length - 1, k.Teg))];
                reng1 = t.Reng1; reng2 = t.Reng2; bulung = t.Bulung;
            }
            // The angle is in degrees. uzunluq is half the card's extent along the gradient
            // direction, so the end points touch opposite edges. At 0° on a 1080-wide card it is
            // 540, so the gradient runs from x=0 to x=1080; at 90° it runs from top to bottom.
            double r = bulung * Math.PI / 180.0;
            float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            float uzunluq = (Math.Abs(W * cos) + Math.Abs(H * sin)) / 2f;
            using (var toxtashlar = new GradientStopCollection(rt, new[] {
                new GradientStop { Position = 0, Color = R4(reng1) }, new GradientStop { Position = 1, Color = R4(reng2) }}))
            using (var g = new SharpDX.Direct2D1.LinearGradientBrush(rt,
                    new LinearGradientBrushProperties
                    {
                        StartPoint = V(W / 2f - cos * uzunluq, H / 2f - sin * uzunluq),
                        EndPoint = V(W / 2f + cos * uzunluq, H / 2f + sin * uzunluq)
                    }, toxtashlar))
                rt.FillRectangle(tolliq, g);
            // Light test on both gradient colors; above 0.6 the card counts as light and gets no
            // vignette.
            bool yoruq = Kart.Brightness(reng1, reng2) > 0.6;
            if (!yoruq)
            {
                // Vignette: transparent out to 55% of the radius, then black rising to 0.32 alpha.
                // The radii are 78% of width and height, so the corners are darkest.
                using (var cheg = new GradientStopCollection(rt, new[] {
                    new GradientStop { Position = 0.55f, Color = new RawColor4(0, 0, 0, 0) },
                    new GradientStop { Position = 1f, Color = new RawColor4(0, 0, 0, 0.32f) }}))
                using (var ch = new SharpDX.Direct2D1.RadialGradientBrush(rt,
                        new RadialGradientBrushProperties { Center = V(W / 2f, H / 2f), RadiusX = W * 0.78f, RadiusY = H * 0.78f }, cheg))
                    rt.FillRectangle(tolliq, ch);
            }
            return yoruq;
        }

        /// <summary>
        /// Loads an image file as a premultiplied BGRA converter, cached by path in gResimler.
        /// Returns null for an empty or missing path and for any decoding error. A path is decoded
        /// only once; later calls return the cached converter, so changes to the file at that path
        /// are not seen.
        /// </summary>
        static SharpDX.WIC.FormatConverter WicYukle(string yol)
        {
            if (string.IsNullOrEmpty(yol) || !File.Exists(yol)) return null;
            FormatConverter conv;
            if (gResimler.TryGetValue(yol, out conv)) return conv;
            try
            {
                Teyyarla();
                // Only the first frame is used, so a multi-frame file shows its first image.
                using (var dec = new SharpDX.WIC.BitmapDecoder(gWic, yol, DecodeOptions.CacheOnLoad))
                using (var ramka = dec.GetFrame(0))
                {
                    conv = new FormatConverter(gWic);
                    conv.Initialize(ramka, SharpDX.WIC.PixelFormat.Format32bppPBGRA); // Direct2D يەرلىك شەكىلدە ەلا قوبۇل قىلىدۇ
                }
                // Only successful loads are stored, so a path that failed to decode is tried again
                // on every call.
                gResimler[yol] = conv;
                return conv;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Draws the photo so it covers the whole card without stretching, cropping the overflow
        /// equally from both sides. A 2000×1000 image on a 1080×1080 card gives g=1.08 and a
        /// 1000×1000 source crop from x=500 to 1500. Returns false when loading or drawing fails,
        /// so TegniSiz falls back to the gradient.
        /// </summary>
        static bool ResimniSiz(SharpDX.Direct2D1.RenderTarget rt, string yol, int W, int H)
        {
            var conv = WicYukle(yol);
            if (conv == null) return false;
            try
            {
                // A Direct2D bitmap is made on each draw from the cached converter because it
                // belongs to this render target.
                using (var bmp = SharpDX.Direct2D1.Bitmap.FromWicBitmap(rt, conv))
                {
                    float w = bmp.Size.Width, h = bmp.Size.Height;
                    float g = Math.Max(W / w, H / h); // pishshiq - كارتىچكە پۈتۈنلەي تولدۇرۇلسۇن
                    float kw = W / g, kh = H / g;
                    var kes = new RawRectangleF((w - kw) / 2, (h - kh) / 2, (w + kw) / 2, (h + kh) / 2);
                    rt.DrawBitmap(bmp,
                        new RawRectangleF(0, 0, W, H),
                        1f, SharpDX.Direct2D1.BitmapInterpolationMode.Linear, kes);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Draws border style uslub inside a 44u margin and returns the rectangle left for content.
        /// Styles 1–6 each have their own inset; 0 or any other value draws nothing and leaves a
        /// 50u inset. yoruq only affects style 5.
        /// </summary>
        static RectangleF ChegraniSiz(SharpDX.Direct2D1.RenderTarget rt, int uslub, int W, int H, float u,
            bool yoruq, RawColor4 bezek)
        {
            float bet = 44f * u;
            var R = new RectangleF(bet, bet, W - 2 * bet, H - 2 * bet);
            using (var br = new SolidColorBrush(rt, bezek))
            {
                switch (uslub)
                {
                    case 1:
                        // Only this style softens the decoration color.
                        br.Opacity = .9f;
                        rt.DrawRoundedRectangle(new RoundedRectangle
                            { Rect = Tik(R), RadiusX = 26 * u, RadiusY = 26 * u }, br, 2.4f * u);
                        return Ich(R, 64 * u);

                    case 2:
                        rt.DrawRectangle(Tik(R), br, 5 * u);
                        rt.DrawRectangle(Tik(Ich(R, 15 * u)), br, 1.6f * u);
                        // A small diamond sits just inside each corner: Math.Sign moves the corner
                        // point 7.5u toward the card center on both axes.
                        foreach (var pt in new[]
                        {
                            V(R.Left, R.Top), V(R.Right, R.Top), V(R.Left, R.Bottom), V(R.Right, R.Bottom)
                        })
                            Almas(rt, br, pt.X + Math.Sign(W / 2f - pt.X) * 7.5f * u,
                                pt.Y + Math.Sign(H / 2f - pt.Y) * 7.5f * u, 9 * u);
                        return Ich(R, 74 * u);

                    case 3:
                        BurjekNeqishi(rt, br, R, u);
                        return Ich(R, 92 * u);

                    case 4:
                        IslamiyChegra(rt, br, R, u);
                        // Matches IslamiyChegra's 40u band plus 60u of free space.
                        return Ich(R, 40 * u + 60 * u);

                    case 5:
                        {
                            // The plate ignores the 44u margin and sits 70u inside the card edges;
                            // text starts 58u inside the plate, 128u from the edge in total.
                            var plaka = Ich(new RectangleF(0, 0, W, H), 70 * u);
                            float tam = 36 * u;
                            using (var tom = new SolidColorBrush(rt,
                                       new RawColor4(0, 0, 0, yoruq ? .035f : .09f)))
                                for (int i = 4; i >= 1; i--)
                                {
                                    // Four soft shadow layers are drawn largest first, each 5u
                                    // bigger per step and moved 12u down; their low alpha adds up
                                    // where they overlap, so the shadow darkens toward the plate.
                                    var q = RectangleF.Inflate(plaka, i * 5 * u, i * 5 * u);
                                    q.Offset(0, 12 * u);
                                    rt.FillRoundedRectangle(new RoundedRectangle
                                    {
                                        Rect = Tik(q), RadiusX = tam + i * 5 * u, RadiusY = tam + i * 5 * u
                                    }, tom);
                                }

                            // The plate is translucent white: nearly opaque on light backgrounds
                            // and faint on dark ones, with a thin outline drawn next.
                            using (var p = new SolidColorBrush(rt, yoruq
                                       ? new RawColor4(1, 1, 1, .78f) : new RawColor4(1, 1, 1, .1f)))
                                rt.FillRoundedRectangle(new RoundedRectangle
                                    { Rect = Tik(plaka), RadiusX = tam, RadiusY = tam }, p);
                            using (var pe = new SolidColorBrush(rt, yoruq
                                       ? new RawColor4(0, 0, 0, .07f) : new RawColor4(1, 1, 1, .22f)))
                                rt.DrawRoundedRectangle(new RoundedRectangle
                                    { Rect = Tik(plaka), RadiusX = tam, RadiusY = tam }, pe, 1.5f * u);
                            return Ich(plaka, 58 * u);
                        }

                    case 6:
                        // A dotted dash with round caps draws the outline as a row of round dots.
                        var ss = new SharpDX.Direct2D1.StrokeStyleProperties
                        {
                            DashStyle = SharpDX.Direct2D1.DashStyle.Dot,
                            DashCap = SharpDX.Direct2D1.CapStyle.Round, StartCap = SharpDX.Direct2D1.CapStyle.Round,
                            EndCap = SharpDX.Direct2D1.CapStyle.Round
                        };
                        using (var strk = new StrokeStyle(gD2, ss))
                            rt.DrawRoundedRectangle(new RoundedRectangle
                                { Rect = Tik(R), RadiusX = 20 * u, RadiusY = 20 * u }, br, 4.5f * u, strk);
                        return Ich(R, 64 * u);
                }
                // Reached for style 0 and unknown styles: nothing is drawn and the inset is 50u.
                return Ich(R, 50 * u);
            }
        }

        /// <summary>
        /// Filled diamond centered on (x, y); r is half of each diagonal.
        /// </summary>
        static void Almas(SharpDX.Direct2D1.RenderTarget rt, SharpDX.Direct2D1.Brush br, float x, float y, float r)
        {
            Shekil(rt, br, new[] { V(x, y - r), V(x + r, y), V(x, y + r), V(x - r, y) });
        }
        /// <summary>
        /// Eight-pointed star: 16 vertices 22.5° apart, starting straight up, with even vertices at
        /// radius r and odd ones at r*ichki.
        /// </summary>
        static void Yultuz(SharpDX.Direct2D1.RenderTarget rt, SharpDX.Direct2D1.Brush br, float x, float y, float r, float ichki = .62f)
        {
            var ptlar = new RawVector2[16];
            for (int i = 0; i < 16; i++)
            {
                double ang = -Math.PI / 2 + i * Math.PI / 8;
                float rr = (i % 2 == 0) ? r : r * ichki;
                ptlar[i] = V(x + (float)Math.Cos(ang) * rr, y + (float)Math.Sin(ang) * rr);
            }
            Shekil(rt, br, ptlar);
        }
        /// <summary>
        /// Fills one closed polygon through pts in order; pts needs at least one point.
        /// </summary>
        static void Shekil(SharpDX.Direct2D1.RenderTarget rt, SharpDX.Direct2D1.Brush br, RawVector2[] pts)
        {
            using (var geom = new PathGeometry(gD2))
            {
                using (var s = geom.Open())
                {
                    s.BeginFigure(pts[0], FigureBegin.Filled);
                    for (int i = 1; i < pts.Length; i++) s.AddLine(pts[i]);
                    s.EndFigure(FigureEnd.Closed);
                    s.Close();
                }
                rt.FillGeometry(geom, br);
            }
        }

        /// <summary>
        /// Corner ornaments: each corner gets an outer L with arms of length d, an inner L 15u
        /// further in, a diamond, and dots at the arm ends. Thin lines then join the corners along
        /// each side. d is 160u but at most 30% of the shorter side, so the corners do not meet on
        /// small cards.
        /// </summary>
        static void BurjekNeqishi(SharpDX.Direct2D1.RenderTarget rt, SolidColorBrush br, RectangleF R, float u)
        {
            float d = Math.Min(160 * u, Math.Min(R.Width, R.Height) * .3f);
            var ss = new SharpDX.Direct2D1.StrokeStyleProperties
            { StartCap = SharpDX.Direct2D1.CapStyle.Round, EndCap = SharpDX.Direct2D1.CapStyle.Round, LineJoin = SharpDX.Direct2D1.LineJoin.Round };
            using (var strk = new StrokeStyle(gD2, ss))
            {
                // Each entry holds a corner point and x and y signs. p turns local coordinates,
                // measured inward from that corner, into card coordinates by mirroring with those
                // signs.
                foreach (var h in new[]
                {
                    new Quad<float, float, float, float>(R.Left, R.Top, 1f, 1f),
                    new Quad<float, float, float, float>(R.Right, R.Top, -1f, 1f),
                    new Quad<float, float, float, float>(R.Left, R.Bottom, 1f, -1f),
                    new Quad<float, float, float, float>(R.Right, R.Bottom, -1f, -1f)
                })
                {
                    Func<float, float, RawVector2> p = (x, y) => V(h.X + h.sx * x, h.Y + h.sy * y);
                    rt.DrawLine(p(0, d), p(0, 0), br, 3.2f * u, strk);
                    rt.DrawLine(p(0, 0), p(d, 0), br, 3.2f * u, strk);
                    float ic = 15 * u;
                    rt.DrawLine(p(ic, d * .68f), p(ic, ic), br, 1.4f * u, strk);
                    rt.DrawLine(p(ic, ic), p(d * .68f, ic), br, 1.4f * u, strk);
                    Almas(rt, br, p(30 * u, 30 * u).X, p(30 * u, 30 * u).Y, 9 * u);
                    rt.FillEllipse(new SharpDX.Direct2D1.Ellipse(p(0, d + 9 * u), 3.6f * u, 3.6f * u), br);
                    rt.FillEllipse(new SharpDX.Direct2D1.Ellipse(p(d + 9 * u, 0), 3.6f * u, 3.6f * u), br);
                    rt.FillEllipse(new SharpDX.Direct2D1.Ellipse(p(ic, d * .68f + 8 * u), 2.4f * u, 2.4f * u), br);
                    rt.FillEllipse(new SharpDX.Direct2D1.Ellipse(p(d * .68f + 8 * u, ic), 2.4f * u, 2.4f * u), br);
                }
                // Side lines use 38% of the current opacity, which is restored afterwards because
                // the same brush draws the center diamonds.
                float ochug = br.Opacity;
                br.Opacity = ochug * .38f;
                // Side lines stop 26u beyond the corner arms at each end.
                float kes = d + 26 * u;
                rt.DrawLine(V(R.Left + kes, R.Top), V(R.Right - kes, R.Top), br, 1.2f * u, strk);
                rt.DrawLine(V(R.Left + kes, R.Bottom), V(R.Right - kes, R.Bottom), br, 1.2f * u, strk);
                rt.DrawLine(V(R.Left, R.Top + kes), V(R.Left, R.Bottom - kes), br, 1.2f * u, strk);
                rt.DrawLine(V(R.Right, R.Top + kes), V(R.Right, R.Bottom - kes), br, 1.2f * u, strk);
                br.Opacity = ochug;
                // Top and bottom center diamonds are drawn only when 60u is left beyond both
                // cut-offs; at u=1 with d=160, kes is 186, so R must be wider than 432.
                if (R.Width > 2 * kes + 60 * u)
                {
                    Almas(rt, br, R.Left + R.Width / 2, R.Top, 7 * u);
                    Almas(rt, br, R.Left + R.Width / 2, R.Bottom, 7 * u);
                }
            }
        }

        /// <summary>
        /// Draws a band B=40u wide between two rectangles, a framed star in each corner square, and
        /// a chain of stars and diamonds along the middle of each side.
        /// </summary>
        static void IslamiyChegra(SharpDX.Direct2D1.RenderTarget rt, SolidColorBrush br, RectangleF R, float u)
        {
            float B = 40f * u;
            var ichki = Ich(R, B);
            rt.DrawRectangle(Tik(R), br, 2.2f * u);
            rt.DrawRectangle(Tik(ichki), br, 2.2f * u);
            float yr = B * .36f, cen = B / 2f;
            foreach (var pt in new[] { V(R.Left + cen, R.Top + cen), V(R.Right - cen, R.Top + cen), V(R.Left + cen, R.Bottom - cen), V(R.Right - cen, R.Bottom - cen) })
            {
                rt.DrawRectangle(new RawRectangleF(pt.X - cen, pt.Y - cen, pt.X + cen, pt.Y + cen), br, 1.4f * u);
                Yultuz(rt, br, pt.X, pt.Y, yr * 1.15f, .5f);
            }
            // bog splits a segment into n equal parts, putting a star in the middle of each part
            // and a diamond on each boundary between parts. n is the length divided by 1.7B, at
            // least 1; a 1000-unit side with B=40 gives 14 stars and 13 diamonds.
            Action<float, float, float, float> bog = (x1, y1, x2, y2) =>
            {
                float len = (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                int n = Math.Max(1, (int)(len / (B * 1.7f)));
                for (int k = 0; k < n; k++)
                {
                    float t = (k + .5f) / n;
                    float x = x1 + (x2 - x1) * t, y = y1 + (y2 - y1) * t;
                    Yultuz(rt, br, x, y, yr, .62f);
                    if (k < n - 1)
                    {
                        float t2 = (k + 1f) / n;
                        Almas(rt, br, x1 + (x2 - x1) * t2, y1 + (y2 - y1) * t2, B * .11f);
                    }
                }
            };
            // Side chains start and end B from the corners, so they stay clear of the corner
            // squares.
            bog(R.Left + B, R.Top + cen, R.Right - B, R.Top + cen);
            bog(R.Left + B, R.Bottom - cen, R.Right - B, R.Bottom - cen);
            bog(R.Left + cen, R.Top + B, R.Left + cen, R.Bottom - B);
            bog(R.Right - cen, R.Top + B, R.Right - cen, R.Bottom - B);
        }

        /// <summary>
        /// Draws divider style uslub centered at (cx, cy) and ken wide. A style of 0 or less draws
        /// nothing, and so does any style above 5. Ornament sizes follow u, while line length
        /// follows ken.
        /// </summary>
        static void AyrighuchniSiz(SharpDX.Direct2D1.RenderTarget rt, int uslub, float cx, float cy, float ken,
            float u, RawColor4 reng)
        {
            if (uslub <= 0) return;
            float yerimKen = ken / 2f;
            using (var br = new SolidColorBrush(rt, reng))
            {
                var ss = new SharpDX.Direct2D1.StrokeStyleProperties
                { StartCap = SharpDX.Direct2D1.CapStyle.Round, EndCap = SharpDX.Direct2D1.CapStyle.Round, LineJoin = SharpDX.Direct2D1.LineJoin.Round };
                using (var strk = new StrokeStyle(gD2, ss))
                {
                    switch (uslub)
                    {
                        case 1:
                            rt.DrawLine(V(cx - yerimKen, cy), V(cx + yerimKen, cy), br, 2.6f * u, strk);
                            break;
                        case 2:
                            // The line halves stop 34u from the center to leave room for a large
                            // diamond with a small one on each side.
                            rt.DrawLine(V(cx - yerimKen, cy), V(cx - 34 * u, cy), br, 2f * u, strk);
                            rt.DrawLine(V(cx + 34 * u, cy), V(cx + yerimKen, cy), br, 2f * u, strk);
                            Almas(rt, br, cx, cy, 12 * u);
                            Almas(rt, br, cx - 23 * u, cy, 5 * u);
                            Almas(rt, br, cx + 23 * u, cy, 5 * u);
                            break;
                        case 3:
                            rt.DrawLine(V(cx - yerimKen, cy), V(cx - 28 * u, cy), br, 2f * u, strk);
                            rt.DrawLine(V(cx + 28 * u, cy), V(cx + yerimKen, cy), br, 2f * u, strk);
                            Yultuz(rt, br, cx, cy, 15 * u, .55f);
                            break;
                        case 4:
                            // Three dots 28u apart; this style does not use ken.
                            for (int i = -1; i <= 1; i++)
                                rt.FillEllipse(new SharpDX.Direct2D1.Ellipse(V(cx + i * 28 * u, cy), 5.5f * u, 5.5f * u), br);
                            break;
                        case 5:
                            using (var dalba = new PathGeometry(gD2))
                            {
                                using (var s = dalba.Open())
                                {
                                    // Wave: 48 straight segments across ken, with sin(7πt) giving
                                    // three and a half periods at 6.5u amplitude.
                                    int n = 48;
                                    s.BeginFigure(V(cx - yerimKen, cy), FigureBegin.Hollow);
                                    for (int k = 1; k <= n; k++)
                                    {
                                        float t = (float)k / n;
                                        s.AddLine(V(cx - yerimKen + ken * t, cy + (float)Math.Sin(t * Math.PI * 7) * 6.5f * u));
                                    }
                                    s.EndFigure(FigureEnd.Open);
                                    s.Close();
                                }
                                rt.DrawGeometry(dalba, br, 2.6f * u, strk);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a wrapping layout ken wide and practically unbounded in height; the caller
        /// disposes it. Reading direction follows Kart.OngdinSolgha on the text. tekshilesh 1
        /// centers the text, 0 puts it on the right and any other value on the left in both
        /// directions, because Leading and Trailing swap sides in right-to-left text. Lines are
        /// spaced evenly at chongluq*ariliq, with the baseline at 80% of that.
        /// </summary>
        static TextLayout Layout(string tekist, string font, bool qelin, float chongluq, float ken, int tekshilesh, float ariliq)
        {
            bool ongdinSolgha = Kart.OngdinSolgha(tekist);
            using (var f = new SharpDX.DirectWrite.TextFormat(gDW, font, qelin ? FontWeight.Bold : FontWeight.Normal, FontStyle.Normal, chongluq))
            {
                f.ReadingDirection = ongdinSolgha ? ReadingDirection.RightToLeft : ReadingDirection.LeftToRight;
                f.WordWrapping = WordWrapping.Wrap;
                if (tekshilesh == 1) f.TextAlignment = SharpDX.DirectWrite.TextAlignment.Center;
                else f.TextAlignment = (tekshilesh == 0) == ongdinSolgha
                    ? SharpDX.DirectWrite.TextAlignment.Leading : SharpDX.DirectWrite.TextAlignment.Trailing;
                var l = new TextLayout(gDW, tekist, f, ken, 100000f);
                l.SetLineSpacing(LineSpacingMethod.Uniform, chongluq * ariliq, chongluq * ariliq * 0.8f);
                return l;
            }
        }

        /// <summary>
        /// A layout is too wide only when a word cannot be wrapped within ken; the extra half unit
        /// allows for rounding.
        /// </summary>
        static bool Sighdimu(TextLayout l, float ken) => l.Metrics.Width <= ken + 0.5f;

        /// <summary>
        /// Finds where the title and text go, using the same insets ChegraniSiz returns for each
        /// style (style 4 is 40u+60u; style 5 is 70u+58u from the card edge), and places the logo.
        /// Returns the text rectangle; logo is left empty when no logo can be loaded.
        /// </summary>
        static RectangleF TekistRayoni(KartTengshiki k, int W, int H, float u, out RectangleF logo)
        {
            float bet = 44f * u;
            var R = new RectangleF(bet, bet, W - 2 * bet, H - 2 * bet);
            RectangleF C;
            switch (k.Chegra)
            {
                case 1:
                case 6: C = Ich(R, 64 * u); break;
                case 2: C = Ich(R, 74 * u); break;
                case 3: C = Ich(R, 92 * u); break;
                case 4: C = Ich(R, 100 * u); break;
                case 5: C = Ich(new RectangleF(0, 0, W, H), 128 * u); break;
                default: C = Ich(R, 50 * u); break;
            }
            // Very tall cards, with height over 1.6 times width, give up 7% of the height at top
            // and bottom; on 1080×1920, q is 134.4.
            if (H > W * 1.6f)
            {
                float q = H * 0.07f;
                C = new RectangleF(C.X, C.Y + q, C.Width, C.Height - 2 * q);
            }
            logo = RectangleF.Empty;
            var conv = WicYukle(k.Logo);
            if (conv != null)
            {
                // The logo fits in a box chong tall and 2.2×chong wide and keeps its aspect. With
                // a short side of 1080, LogoChongluqi 0.1 and a 400×200 logo, n=min(0.594,
                // 0.54)=0.54, so the logo is 216×108.
                float chong = Math.Min(W, H) * k.LogoChongluqi;
                var olchem = conv.Size;
                float n = Math.Min(chong * 2.2f / olchem.Width, chong / olchem.Height);
                float lw = olchem.Width * n, lh = olchem.Height * n;
                float ara = 22 * u;
                // LogoOrni up to 2 places the logo at the top and higher values at the bottom;
                // modulo 3 gives 0 right, 1 center and 2 left, so 0 is top right and 5 is bottom
                // left.
                bool ustide = k.LogoOrni <= 2;
                float x;
                switch (k.LogoOrni % 3)
                {
                    case 0: x = C.Right - lw; break;
                    case 2: x = C.Left; break;
                    default: x = C.Left + (C.Width - lw) / 2; break;
                }
                logo = new RectangleF(x, ustide ? C.Top : C.Bottom - lh, lw, lh);
                // The text loses the logo height plus a 22u gap on the logo's side.
                C = ustide ? new RectangleF(C.X, C.Y + lh + ara, C.Width, C.Height - lh - ara)
                           : new RectangleF(C.X, C.Y, C.Width, C.Height - lh - ara);
            }
            return C;
        }

        /// <summary>
        /// Draws the logo into the rectangle from TekistRayoni, reloading it through the cache,
        /// with opacity clamped to 0.05–1.
        /// </summary>
        static void LogoniSiz(SharpDX.Direct2D1.RenderTarget rt, KartTengshiki k, RectangleF r)
        {
            var conv = WicYukle(k.Logo);
            if (conv == null) return;
            using (var bmp = SharpDX.Direct2D1.Bitmap.FromWicBitmap(rt, conv))
                rt.DrawBitmap(bmp, Tik(r), Math.Max(0.05f, Math.Min(1f, k.LogoSuzukluki)), SharpDX.Direct2D1.BitmapInterpolationMode.Linear);
        }

        /// <summary>
        /// Null becomes empty and outer whitespace is dropped, so text made only of spaces counts
        /// as absent.
        /// </summary>
        static string Tazila(string s) => (s ?? "").Trim();

        /// <summary>
        /// Title: bold, 1.32 times the body size, in MawzuFont or in the body font when MawzuFont
        /// is empty, with fixed 1.25 line spacing.
        /// </summary>
        static TextLayout MawzuLayout(KartTengshiki k, string mawzu, float s, float ken) =>
            Layout(mawzu, string.IsNullOrEmpty(k.MawzuFont) ? k.Font : k.MawzuFont, true,
                s * MawzuNisbiti, ken, k.Tekshilesh, 1.25f);

        static TextLayout TekistLayout(KartTengshiki k, string tekist, float s, float ken) =>
            Layout(tekist, k.Font, k.Qelin, s, ken, k.Tekshilesh, k.QurAriliqi);

        /// <summary>
        /// Height kept free at the bottom for the footer. A signature reserves its measured height
        /// (centered, 30u font) plus 26u. Without a signature, a page label reserves one 30u line
        /// at 1.25 spacing plus 26u, which is 63.5 at u=1. With neither, it is 0.
        /// </summary>
        static float AstiEgizliki(KartTengshiki k, float ken, float u)
        {
            var imza = Tazila(k.Signature);
            if (imza.Length > 0)
            {
                using (var l = Layout(imza, k.Font, false, AyrighuchEgizliki * u, ken, 1, 1.25f))
                    return l.Metrics.Height + 26 * u;
            }
            return string.IsNullOrEmpty(k.BetBelgisi) ? 0 : AyrighuchEgizliki * u * 1.25f + 26 * u;
        }

        /// <summary>
        /// Gap between title and text, used only when both exist: 86u with a divider (56u plus its
        /// 30u height) and 34u without one.
        /// </summary>
        static float Ara(KartTengshiki k, bool mawzu, bool tekist, float u) =>
            !mawzu || !tekist ? 0 : (k.Ayrighuch > 0 ? 56 * u + AyrighuchEgizliki * u : 34 * u);

        /// <summary>
        /// Total height of title, gap and text at size s, or -1 when either layout is too wide for
        /// ken. TekistniSiz and Betler compare it with the free height.
        /// </summary>
        static float Egizlik(KartTengshiki k, string mawzu, string tekist, float s, float ken, float u)
        {
            float t = Ara(k, mawzu.Length > 0, tekist.Length > 0, u);
            if (mawzu.Length > 0)
            {
                using (var m = MawzuLayout(k, mawzu, s, ken))
                    if (!Sighdimu(m, ken)) return -1;
                    else t += m.Metrics.Height;
            }
            if (tekist.Length > 0)
            {
                using (var g = TekistLayout(k, tekist, s, ken))
                    if (!Sighdimu(g, ken)) return -1;
                    else t += g.Metrics.Height;
            }
            return t;
        }

        /// <summary>
        /// Bisects for the largest size between 18u and 150u at which everything fits in boshluq,
        /// assuming height grows with size. Returns -1 if even 18u does not fit. Fourteen halvings
        /// narrow the 132u range to about 0.008u; the result is always a tested size that fits, so
        /// it stays below 150u.
        /// </summary>
        static float SighidighanChongluq(KartTengshiki k, string mawzu, string tekist, float ken, float boshluq, float u)
        {
            Func<float, bool> ts = s =>
            {
                float h = Egizlik(k, mawzu, tekist, s, ken, u);
                return h >= 0 && h <= boshluq;
            };
            float lo = 18 * u, hi = 150 * u;
            if (!ts(lo)) return -1;
            for (int i = 0; i < 14; i++)
            {
                float o = (lo + hi) / 2;
                if (ts(o)) lo = o; else hi = o;
            }
            return lo;
        }

        /// <summary>
        /// Draws the title, divider, body, signature and page label inside C, and returns true when
        /// the text overflowed. On overflow it still draws, at 18u when auto-sizing or at the fixed
        /// size otherwise, and the text may run past C.
        /// </summary>
        static bool TekistniSiz(SharpDX.Direct2D1.RenderTarget rt, KartTengshiki k, RectangleF C, float u,
            RawColor4 xet, RawColor4 bezek, bool kolengge)
        {
            var mawzu = Tazila(k.Title);
            var tekist = Tazila(k.Tekist);
            var astiKep = Tazila(k.Signature);
            float ken = C.Width;
            // Free height for title and text: C minus the footer reserve.
            float boshluqM = C.Height - AstiEgizliki(k, ken, u);

            bool sighmidi = false;
            float s;
            if (k.AptoChongluq)
            {
                s = SighidighanChongluq(k, mawzu, tekist, ken, boshluqM, u);
                if (s < 0) { sighmidi = true; s = 18 * u; }
            }
            else
            {
                s = k.Chongluq * u;
                float egiz = Egizlik(k, mawzu, tekist, s, ken, u);
                sighmidi = egiz < 0 || egiz > boshluqM;
            }

            var lm = mawzu.Length > 0 ? MawzuLayout(k, mawzu, s, ken) : null;
            var lt = tekist.Length > 0 ? TekistLayout(k, tekist, s, ken) : null;
            float ar = Ara(k, lm != null, lt != null, u);
            float jemi = (lm != null ? lm.Metrics.Height : 0) + ar + (lt != null ? lt.Metrics.Height : 0);
            // The block is centered vertically in the free height above the footer; if it is
            // taller than that space, it starts at C.Top.
            float y = C.Top + Math.Max(0, (boshluqM - jemi) / 2);

            using (var br = new SolidColorBrush(rt, xet))
            using (var kol = new SolidColorBrush(rt, new RawColor4(0, 0, 0, .45f)))
            {
                // Draws a layout at C.Left, so horizontal placement comes from the layout's own
                // alignment across ken. On photo backgrounds a 45% black copy, offset 3u down and
                // right, goes underneath as a shadow.
                Action<TextLayout, float> ciz = (l, yy) =>
                {
                    if (kolengge)
                        rt.DrawTextLayout(V(C.Left + 3 * u, yy + 3 * u), l, kol,
                            DrawTextOptions.EnableColorFont);
                    rt.DrawTextLayout(V(C.Left, yy), l, br, DrawTextOptions.EnableColorFont);
                };
                if (lm != null) { ciz(lm, y); y += lm.Metrics.Height; }
                if (lm != null && lt != null && k.Ayrighuch > 0)
                {
                    // The divider is 300u wide but at most 45% of the text width, and it follows
                    // the alignment: right for 0, left for 2, centered otherwise.
                    float ao = Math.Min(300 * u, ken * .45f);
                    float arcx = k.Tekshilesh == 0 ? C.Right - ao / 2
                               : k.Tekshilesh == 2 ? C.Left + ao / 2 : C.Left + ken / 2;
                    // Its center is 28u plus half of its 30u height below the title, which is the
                    // middle of the 86u gap from Ara.
                    AyrighuchniSiz(rt, k.Ayrighuch, arcx, y + 28 * u + AyrighuchEgizliki * u / 2, ao, u, bezek);
                }
                y += ar;
                if (lt != null) ciz(lt, y);

                // Footer text uses a lower opacity; the brush is shared, so this value stays in
                // force until the page label sets its own.
                br.Opacity = .78f;
                if (astiKep.Length > 0)
                {
                    // The signature uses the body font at 30u, always centered, with its bottom at
                    // the bottom of C.
                    using (var l = Layout(astiKep, k.Font, false, AyrighuchEgizliki * u, ken, 1, 1.25f))
                        ciz(l, C.Bottom - l.Metrics.Height);
                }
                if (!string.IsNullOrEmpty(k.BetBelgisi))
                {
                    // Page label in 26u Segoe UI SemiBold, aligned to the trailing side and placed
                    // 2u above the bottom of C.
                    using (var f = new SharpDX.DirectWrite.TextFormat(gDW, "Segoe UI", FontWeight.SemiBold, FontStyle.Normal, 26 * u))
                    {
                        f.TextAlignment = SharpDX.DirectWrite.TextAlignment.Trailing;
                        using (var l = new TextLayout(gDW, k.BetBelgisi, f, ken, 1000))
                        {
                            br.Opacity = .7f;
                            rt.DrawTextLayout(V(C.Left, C.Bottom - l.Metrics.Height - 2 * u), l, br, DrawTextOptions.None);
                        }
                    }
                }
            }
            // The title and body layouts are disposed only after all drawing is done.
            lm?.Dispose();
            lt?.Dispose();
            return sighmidi;
        }

        // ---------------- كۆپ بەت (ئاپتو كۆپ بەت) ----------------


        public static Bitmap AyrighuchResimi(int uslub, int w, int h, Color reng)
        {
            // Preview of a divider style: u is height/60, so a 60-pixel-tall image draws ornaments
            // at card scale 1, and the line spans 80% of the width.
            return WicdaSiz(w, h, rt =>
                {
                    float u = h / 60f;
                    AyrighuchniSiz(rt, uslub, w / 2f, h / 2f, w * .8f, u, R4(reng));
                });
        }
        /// <summary>
        /// Image cache for WicYukle, keyed by file path and shared by every render; nothing in this
        /// class removes entries.
        /// </summary>
        static readonly Dictionary<string, FormatConverter> gResimler = new Dictionary<string, FormatConverter>();

        /// <summary>
        /// Splits a card whose text is too long into page cards that each fit. Returns a one-item
        /// list holding k itself when paging is off, the text is empty, or the text already fits:
        /// at 46u or more when auto-sizing, or at the fixed size otherwise. In the other cases the
        /// pages use a fixed size, 54u when auto-sizing, and carry a page label.
        /// </summary>
        public static List<KartTengshiki> Betler(KartTengshiki k)
        {
            var tekist = Tazila(k.Tekist);
            var mawzu = Tazila(k.Title);
            var list = new List<KartTengshiki>();
            if (!k.KopBet || tekist.Length == 0) { list.Add(k); return list; }
            Teyyarla();
            var o = k.Olchimi;
            float u = Math.Min(o.Width, o.Height) / 1080f;
            float ken = TekistRayoni(k, o.Width, o.Height, u, out _).Width;
            float s;
            if (k.AptoChongluq)
            {
                // Auto-sized text that still fits at a readable size stays on one page; below that
                // size, paging at 54u is used instead of shrinking.
                if (SighidighanChongluq(k, mawzu, tekist, ken, TekistRayoni(k, o.Width, o.Height, u, out _).Height - AstiEgizliki(k, ken, u), u) >= OqushluqChongluq * u)
                { list.Add(k); return list; }
                s = BetChongluqi * u;
            }
            else
            {
                s = k.Chongluq * u;
                var egiz = Egizlik(k, mawzu, tekist, s, ken, u);
                var R = TekistRayoni(k, o.Width, o.Height, u, out _);
                if (egiz >= 0 && egiz <= (R.Height - AstiEgizliki(k, ken, u))) { list.Add(k); return list; }
            }
            // Measuring uses a clone with a sample page label, so AstiEgizliki keeps room for the
            // label the pages will have; when there is a signature, its height is reserved
            // instead.
            var c = k.Clone();
            c.BetBelgisi = "1 / 1";
            var R2 = TekistRayoni(c, o.Width, o.Height, u, out _);
            float boshluq = R2.Height - AstiEgizliki(c, ken, u);

            // Tokens are runs of non-space characters together with their trailing whitespace, so
            // joining a range and trimming gives back that stretch of the original text.
            var tokenlar = System.Text.RegularExpressions.Regex.Matches(tekist, @"\S+\s*")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList();
            var bet = new List<string>();
            int i = 0;
            // At most 30 pages are made; tokens still left after the 30th page are not placed on
            // any page.
            while (i < tokenlar.Count && bet.Count < 30)
            {
                // Only the first page includes the title when measuring, matching the pages built
                // below.
                string m = bet.Count == 0 ? mawzu : "";
                Func<int, bool> ts = n =>
                {
                    var eg = Egizlik(k, m, string.Concat(tokenlar.GetRange(i, n)).Trim(), s, ken, u);
                    return eg >= 0 && eg <= boshluq;
                };
                // Bisects for the largest token count from i that fits, trying all remaining
                // tokens first. lo starts at 1 and is never tested, so every page takes at least
                // one token, even one that is too long, and the loop keeps moving.
                int lo = 1, hi = tokenlar.Count - i;
                if (ts(hi)) lo = hi;
                else
                    while (hi - lo > 1)
                    {
                        int mid = (lo + hi) / 2;
                        if (ts(mid)) lo = mid;
                        else hi = mid;
                    }

                // Except on the last page, looks back from lo to 60% of it for a token ending in
                // sentence punctuation and breaks after it; with lo=20 it checks tokens 20 down to
                // 12. If none is found, the page keeps lo tokens.
                if (i + lo < tokenlar.Count)
                    for (int t = lo; t >= Math.Max(1, (int)(lo * .6)); t--)
                    {
                        var token = tokenlar[i + t - 1].TrimEnd();
                        if (token.Length > 0 && ".!?؟…:؛".IndexOf(token[token.Length - 1]) >= 0)
                        { lo = t; break; }
                    }
                bet.Add(string.Concat(tokenlar.GetRange(i, lo)).Trim());
                i += lo;
            }

            for (int b = 0; b < bet.Count; b++)
            {
                var x = k.Clone();
                x.Tekist = bet[b];
                // Only the first page keeps the title.
                x.Title = b == 0 ? k.Title : "";
                x.AptoChongluq = false;
                // The size is stored back in 1080-based units because TekistniSiz multiplies
                // Chongluq by u.
                x.Chongluq = s / u;
                x.KopBet = false;
                // A single page gets no label; otherwise the label reads like "2 / 5".
                x.BetBelgisi = bet.Count > 1 ? (b + 1) + " / " + bet.Count : "";
                list.Add(x);
            }
            return list;
        }
    }
}
