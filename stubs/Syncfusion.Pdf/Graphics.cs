// Stand-in for Syncfusion's PDF graphics (Syncfusion.Pdf.Graphics), which no package registry
// here serves. Only the members PelbeTia calls: standard fonts, the black brush, margins and
// DrawString. Drawing is recorded and replayed by PdfDocument.Save into iTextSharp page content.
using System;
using System.Collections.Generic;
using Syncfusion.Drawing;
using BaseFont = iTextSharp.text.pdf.BaseFont;
using PdfContentByte = iTextSharp.text.pdf.PdfContentByte;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily { Helvetica, Courier }

    public abstract class PdfFont
    {
        internal PdfFont(float size) { Size = size; }

        public float Size { get; }

        internal abstract BaseFont BaseFont { get; }

        /// <summary>Height from the top of a text line to its baseline, in points.</summary>
        internal float Ascent => BaseFont.GetFontDescriptor(BaseFont.ASCENT, Size);
    }

    /// <summary>One of the 14 standard PDF fonts (not embedded), Windows-1252 encoded.</summary>
    public class PdfStandardFont : PdfFont
    {
        private readonly BaseFont baseFont;

        public PdfStandardFont(PdfFontFamily fontFamily, float size) : base(size)
        {
            string name = fontFamily == PdfFontFamily.Courier ? BaseFont.COURIER : BaseFont.HELVETICA;
            baseFont = BaseFont.CreateFont(name, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
        }

        internal override BaseFont BaseFont => baseFont;
    }

    public class PdfBrush
    {
        internal PdfBrush(int red, int green, int blue) { Red = red; Green = green; Blue = blue; }

        internal int Red { get; }
        internal int Green { get; }
        internal int Blue { get; }
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black { get; } = new PdfBrush(0, 0, 0);
    }

    public class PdfMargins
    {
        internal float Left { get; private set; } = 40f;
        internal float Top { get; private set; } = 40f;
        internal float Right { get; private set; } = 40f;
        internal float Bottom { get; private set; } = 40f;

        /// <summary>Sets all four margins, in points.</summary>
        public float All { set { Left = Top = Right = Bottom = value; } }
    }

    /// <summary>Where a page's drawing origin (top-left inside the margins) is, in PDF coordinates.</summary>
    internal struct PdfPageOrigin
    {
        public PdfPageOrigin(float left, float top) { Left = left; Top = top; }
        public float Left { get; }
        public float Top { get; }

        /// <summary>PDF x of a Syncfusion x.</summary>
        public float X(float x) => Left + x;

        /// <summary>PDF y of a Syncfusion y (measured downwards from the top).</summary>
        public float Y(float y) => Top - y;
    }

    public class PdfGraphics
    {
        internal List<Action<PdfContentByte, PdfPageOrigin>> Operations { get; } =
            new List<Action<PdfContentByte, PdfPageOrigin>>();

        /// <summary>Draws one line of text whose top-left corner is at <paramref name="point"/>.</summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            if (font == null) throw new ArgumentNullException(nameof(font));
            if (brush == null) throw new ArgumentNullException(nameof(brush));
            string text = s ?? "";
            Operations.Add((cb, origin) => DrawText(cb, origin, text, font, brush, point.X, point.Y));
        }

        internal static void DrawText(PdfContentByte cb, PdfPageOrigin origin, string text,
            PdfFont font, PdfBrush brush, float x, float top)
        {
            if (text.Length == 0) return;
            cb.SaveState();
            cb.SetColorFill(new iTextSharp.text.BaseColor(brush.Red, brush.Green, brush.Blue));
            cb.BeginText();
            cb.SetFontAndSize(font.BaseFont, font.Size);
            cb.SetTextMatrix(origin.X(x), origin.Y(top + font.Ascent));
            cb.ShowText(text);
            cb.EndText();
            cb.RestoreState();
        }
    }
}
