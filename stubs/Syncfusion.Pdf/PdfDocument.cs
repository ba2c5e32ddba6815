// Stand-in for Syncfusion's PDF document model (Syncfusion.Pdf), which no package registry here
// serves. Only the members PelbeTia calls. Pages record what is drawn on them; Save writes a real
// PDF through iTextSharp.LGPLv2.Core, each page of the size its section's PageSettings has at
// Save time (PelbeTia sets the size after Pages.Add()).
using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using iText = iTextSharp.text;
using PdfContentByte = iTextSharp.text.pdf.PdfContentByte;
using PdfWriter = iTextSharp.text.pdf.PdfWriter;

namespace Syncfusion.Pdf
{
    public class PdfDocument : IDisposable
    {
        private readonly PdfSection section = new PdfSection();

        public PdfDocument() { Pages = new PdfDocumentPageCollection(section); }

        public PdfDocumentPageCollection Pages { get; }

        /// <summary>Writes the document as PDF to the stream; the stream is left open.</summary>
        public void Save(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            List<PdfPage> pages = Pages.Items;
            if (pages.Count == 0) pages = new List<PdfPage> { new PdfPage(section) };

            var document = new iText.Document();
            PdfWriter writer = PdfWriter.GetInstance(document, stream);
            writer.CloseStream = false;
            for (int i = 0; i < pages.Count; i++)
            {
                PdfPageSettings settings = pages[i].Section.PageSettings;
                document.SetPageSize(new iText.Rectangle(settings.Size.Width, settings.Size.Height));
                if (i == 0) document.Open(); else document.NewPage();
                writer.PageEmpty = false;
                // Syncfusion's origin is the top-left corner inside the margins; PDF's is bottom-left.
                var origin = new PdfPageOrigin(settings.Margins.Left, settings.Size.Height - settings.Margins.Top);
                foreach (Action<PdfContentByte, PdfPageOrigin> draw in pages[i].Graphics.Operations)
                    draw(writer.DirectContent, origin);
            }
            document.Close();
        }

        public void Dispose() { }
    }

    public class PdfDocumentPageCollection
    {
        private readonly PdfSection section;

        internal PdfDocumentPageCollection(PdfSection section) { this.section = section; }

        internal List<PdfPage> Items { get; } = new List<PdfPage>();

        /// <summary>Adds a page to the document's section and returns it.</summary>
        public PdfPage Add()
        {
            var page = new PdfPage(section);
            Items.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfSection section) { Section = section; }

        public PdfSection Section { get; }

        public PdfGraphics Graphics { get; } = new PdfGraphics();
    }

    /// <summary>The pages of a document share one section and so its page settings.</summary>
    public class PdfSection
    {
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
    }

    public class PdfPageSettings
    {
        /// <summary>Page size in points; A4 unless set.</summary>
        public SizeF Size { get; set; } = new SizeF(595f, 842f);

        /// <summary>Margins in points; 40 on each side unless set.</summary>
        public PdfMargins Margins { get; } = new PdfMargins();
    }
}
