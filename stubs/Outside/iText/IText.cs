// Replacement for iText 7 (the members the app calls): opens a PDF, lays images over its pages and saves the
// result to another file, handing the PDF work on to PDFsharp.
using System;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        private readonly float width, height;

        public Rectangle(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        public float GetWidth() => width;

        public float GetHeight() => height;
    }

    public class PageSize : Rectangle
    {
        public PageSize(float width, float height) : base(width, height)
        {
        }
    }
}

namespace iText.Kernel.Pdf
{
    using iText.Kernel.Geom;

    public class PdfReader
    {
        internal readonly string Path;

        public PdfReader(string path) => Path = path;
    }

    public class PdfWriter
    {
        internal readonly string Path;

        public PdfWriter(string path) => Path = path;
    }

    public class PdfPage
    {
        internal readonly PdfSharp.Pdf.PdfPage Page;
        internal readonly PdfDocument Document;

        internal PdfPage(PdfSharp.Pdf.PdfPage page, PdfDocument document)
        {
            Page = page;
            Document = document;
        }

        public PageSize GetPageSize() => new PageSize((float)Page.Width.Point, (float)Page.Height.Point);
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Document;
        private readonly string destino;

        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            Document = PdfSharp.Pdf.IO.PdfReader.Open(reader.Path, PdfDocumentOpenMode.Modify);
            destino = writer.Path;
        }

        public PdfPage GetPage(int pageNumber) => new PdfPage(Document.Pages[pageNumber - 1], this);

        public int GetNumberOfPages() => Document.PageCount;

        /// <summary>
        /// Returns the first page's size, or A4 for an empty document; iText gives the document's
        /// default page size, which is A4 unless set.
        /// </summary>
        public PageSize GetDefaultPageSize() => Document.PageCount > 0 ? new PdfPage(Document.Pages[0], this).GetPageSize() : new PageSize(595, 842);

        public void Close()
        {
            // A document with no pages is silently not saved here; iText 7 throws when closing a
            // document without pages.
            if (Document.PageCount > 0)
                Document.Save(destino);
        }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        public PdfCanvas(iText.Kernel.Pdf.PdfPage page)
        {
            Page = page;
        }

        internal iText.Kernel.Pdf.PdfPage Page { get; }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly string Path;

        internal ImageData(string path) => Path = path;
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(string filename, bool recoverImage) => new ImageData(filename);
    }
}

namespace iText.Layout
{
    using iText.Kernel.Geom;
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Canvas;

    public class Document
    {
        internal const float Margen = 36;
        private readonly PdfDocument pdf;

        public Document(PdfDocument pdf) => this.pdf = pdf;

        public float GetLeftMargin() => Margen;

        public float GetRightMargin() => Margen;

        public float GetTopMargin() => Margen;

        public float GetBottomMargin() => Margen;

        public Rectangle GetPageEffectiveArea(PageSize pageSize) => new Rectangle(pageSize.GetWidth() - 2 * Margen, pageSize.GetHeight() - 2 * Margen);

        /// <summary>
        /// Does nothing, unlike iText, where closing the layout Document also closes its
        /// PdfDocument.
        /// </summary>
        public void Close()
        {
        }
    }

    public class Canvas
    {
        private readonly PdfPage page;

        /// <summary>
        /// rootArea is ignored. Add draws each image 36 points plus its left and top margins from
        /// the page's top-left corner, whereas iText lays it out inside rootArea.
        /// </summary>
        public Canvas(PdfCanvas pdfCanvas, Rectangle rootArea) => page = pdfCanvas.Page;

        /// <summary>Draws the image inside the document margins of the canvas's page, shifted by its own margins.</summary>
        public Canvas Add(Element.Image image)
        {
            using (var gfx = XGraphics.FromPdfPage(page.Page, XGraphicsPdfPageOptions.Append))
            using (var img = XImage.FromFile(image.Data.Path))
            {
                double w = image.Width ?? img.PointWidth, h = image.Height ?? img.PointHeight;
                gfx.DrawImage(img, Document.Margen + image.MarginLeft, Document.Margen + image.MarginTop, w, h);
            }
            return this;
        }

        public void Close()
        {
        }
    }
}

namespace iText.Layout.Element
{
    using iText.IO.Image;

    public class Image
    {
        internal readonly ImageData Data;
        internal float? Width, Height;
        internal float MarginLeft, MarginRight, MarginTop, MarginBottom;

        public Image(ImageData data) => Data = data;

        /// <summary>Scales the image, keeping its proportions, to fit the box.</summary>
        public Image ScaleToFit(float fitWidth, float fitHeight)
        {
            using (var img = PdfSharp.Drawing.XImage.FromFile(Data.Path))
            {
                double scale = Math.Min(fitWidth / img.PointWidth, fitHeight / img.PointHeight);
                Width = (float)(img.PointWidth * scale);
                Height = (float)(img.PointHeight * scale);
            }
            return this;
        }

        public Image SetMarginLeft(float value) { MarginLeft = value; return this; }

        public Image SetMarginRight(float value) { MarginRight = value; return this; }

        public Image SetMarginTop(float value) { MarginTop = value; return this; }

        public Image SetMarginBottom(float value) { MarginBottom = value; return this; }
    }
}
