// Stand-in for Syncfusion's Code 128 barcode (Syncfusion.Pdf.Barcode), which no package registry
// here serves. Only the members PelbeTia calls. The symbols come from iTextSharp's Barcode128
// (automatic choice of code sets A/B/C, check symbol added); the bars and the caption are drawn
// into the page content. One module (the narrowest bar) is 1 point wide.
using System;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Barcode128 = iTextSharp.text.pdf.Barcode128;

namespace Syncfusion.Pdf.Barcode
{
    public class PdfCode128Barcode
    {
        private const float ModuleWidth = 1f;
        private const float CaptionGap = 2f;

        public string Text { get; set; } = "";

        /// <summary>When false the start and stop symbols are left out of the bars.</summary>
        public bool EncodeStartStopSymbols { get; set; } = true;

        /// <summary>Height of the bars in points.</summary>
        public float BarHeight { get; set; } = 30f;

        /// <summary>Font of the caption (the text) printed under the bars.</summary>
        public PdfFont Font { get; set; } = new PdfStandardFont(PdfFontFamily.Helvetica, 8f);

        /// <summary>Draws the barcode with its top-left corner at <paramref name="location"/>.</summary>
        public void Draw(PdfPage page, PointF location)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            string text = Text ?? "";
            byte[] bars = Barcode128.GetBarsCode128Raw(Barcode128.GetRawText(text, false));
            if (!EncodeStartStopSymbols)
            {
                // Each symbol is 6 elements; the stop symbol is 7.
                var inner = new byte[Math.Max(0, bars.Length - 13)];
                Array.Copy(bars, 6, inner, 0, inner.Length);
                bars = inner;
            }
            float barHeight = BarHeight;
            PdfFont font = Font;
            page.Graphics.Operations.Add((cb, origin) =>
            {
                float x = location.X, width = 0;
                foreach (byte b in bars) width += b * ModuleWidth;
                cb.SaveState();
                cb.SetColorFill(new iTextSharp.text.BaseColor(0, 0, 0));
                bool bar = true;
                foreach (byte b in bars)
                {
                    float w = b * ModuleWidth;
                    if (bar)
                        cb.Rectangle(origin.X(x), origin.Y(location.Y + barHeight), w, barHeight);
                    x += w;
                    bar = !bar;
                }
                cb.Fill();
                cb.RestoreState();
                if (font != null && text.Length > 0)
                {
                    float textWidth = font.BaseFont.GetWidthPoint(text, font.Size);
                    float left = location.X + (width - textWidth) / 2;
                    PdfGraphics.DrawText(cb, origin, text, font, PdfBrushes.Black, left, location.Y + barHeight + CaptionGap);
                }
            });
        }
    }
}
