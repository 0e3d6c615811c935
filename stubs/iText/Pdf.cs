// Stand-in for iText 7 (not served by NuGet here): the PDF document, its pages, outlines and
// canvas, only the members that src/ calls, handing the work on to iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.IO;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Navigation;

namespace iText.Kernel.Pdf
{
    public class PdfWriter
    {
        internal readonly Stream Stream;

        public PdfWriter(Stream stream)
        {
            Stream = stream;
        }
    }

    /// <summary>
    /// The PDF being written. Its last page is the page being written; the document is opened by
    /// the layout Document and closed by it.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        internal readonly iTextSharp.text.Document Document = new iTextSharp.text.Document();
        internal readonly iTextSharp.text.pdf.PdfWriter Writer;
        private readonly Dictionary<string, List<IEventHandler>> handlers = new Dictionary<string, List<IEventHandler>>();
        private PageSize defaultPageSize = PageSize.A4;
        private PdfOutline outlines;
        private bool closing;

        public PdfDocument(PdfWriter writer)
        {
            Writer = iTextSharp.text.pdf.PdfWriter.GetInstance(Document, writer.Stream);
            Writer.PageEvent = new PageEvents(this);
        }

        /// <summary>iTextSharp writes a font into the file when the font is first used.</summary>
        public void AddFont(PdfFont font)
        {
        }

        public void SetDefaultPageSize(PageSize pageSize)
        {
            defaultPageSize = pageSize;
            Document.SetPageSize(new iTextSharp.text.Rectangle(pageSize.GetWidth(), pageSize.GetHeight()));
        }

        public PageSize GetDefaultPageSize() => defaultPageSize;

        public void AddEventHandler(string type, IEventHandler handler)
        {
            if (!handlers.TryGetValue(type, out var list)) handlers[type] = list = new List<IEventHandler>();
            list.Add(handler);
        }

        public int GetNumberOfPages() => Writer.PageNumber;

        /// <summary>
        /// Each call makes a new PdfPage for the current page number, where iText 7 hands back the
        /// same page object.
        /// </summary>
        public PdfPage GetLastPage() => new PdfPage(this, Writer.PageNumber);

        public PdfOutline GetOutlines(bool updateOutlines) => outlines ??= new PdfOutline(this, Writer.RootOutline);

        internal void Close()
        {
            // iTextSharp starts one more page while closing, which is never written.
            closing = true;
            if (Document.IsOpen()) Document.Close();
        }

        public void Dispose() => Close();

        private class PageEvents : iTextSharp.text.pdf.PdfPageEventHelper
        {
            private readonly PdfDocument document;

            public PageEvents(PdfDocument document)
            {
                this.document = document;
            }

            public override void OnStartPage(iTextSharp.text.pdf.PdfWriter writer, iTextSharp.text.Document pdfDocument)
            {
                if (document.closing || !document.handlers.TryGetValue(PdfDocumentEvent.START_PAGE, out var list)) return;
                foreach (var handler in list) handler.HandleEvent(new PdfDocumentEvent(document));
            }
        }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly int Number;

        internal PdfPage(PdfDocument document, int number)
        {
            Document = document;
            Number = number;
        }

        public Rectangle GetPageSize()
        {
            var size = Document.Document.PageSize;
            // Every page reports the document's current page size, not the size it was made with,
            // whereas iText 7 gives each page its own size.
            return new Rectangle(size.Left, size.Bottom, size.Width, size.Height);
        }
    }

    /// <summary>A bookmark; its children nest under it in the order they are added.</summary>
    public class PdfOutline
    {
        private readonly PdfDocument document;
        private readonly iTextSharp.text.pdf.PdfOutline outline;

        internal PdfOutline(PdfDocument document, iTextSharp.text.pdf.PdfOutline outline)
        {
            this.document = document;
            this.outline = outline;
        }

        public PdfOutline AddOutline(string title)
        {
            return new PdfOutline(document, new iTextSharp.text.pdf.PdfOutline(outline, (iTextSharp.text.pdf.PdfAction)null, title));
        }

        public void AddAction(Action.PdfAction action)
        {
            outline.Put(iTextSharp.text.pdf.PdfName.A, action.ToPdf());
        }
    }
}

namespace iText.Kernel.Pdf.Navigation
{
    public class PdfExplicitDestination
    {
        internal readonly PdfPage Page;
        internal readonly float Top;

        private PdfExplicitDestination(PdfPage page, float top)
        {
            Page = page;
            Top = top;
        }

        /// <summary>Shows the page from the given height down, fitting its width.</summary>
        public static PdfExplicitDestination CreateFitH(PdfPage page, float top) => new PdfExplicitDestination(page, top);
    }
}

namespace iText.Kernel.Pdf.Action
{
    public class PdfAction
    {
        private readonly PdfExplicitDestination destination;

        private PdfAction(PdfExplicitDestination destination)
        {
            this.destination = destination;
        }

        public static PdfAction CreateGoTo(PdfExplicitDestination destination) => new PdfAction(destination);

        internal iTextSharp.text.pdf.PdfAction ToPdf()
        {
            // iTextSharp drops a page with nothing on it; the page that a bookmark points to stays.
            destination.Page.Document.Writer.PageEmpty = false;
            var target = new iTextSharp.text.pdf.PdfDestination(iTextSharp.text.pdf.PdfDestination.FITH, destination.Top);
            return iTextSharp.text.pdf.PdfAction.GotoLocalPage(destination.Page.Number, target, destination.Page.Document.Writer);
        }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    /// <summary>Draws on a page; every call returns the canvas so that calls chain.</summary>
    public class PdfCanvas
    {
        private readonly PdfPage page;
        internal readonly iTextSharp.text.pdf.PdfContentByte Content;

        public PdfCanvas(PdfPage page)
        {
            this.page = page;
            // DirectContent belongs to the page iTextSharp is writing now, so drawing lands there
            // whichever PdfPage is passed; iText 7's canvas draws on the given page.
            Content = page.Document.Writer.DirectContent;
        }

        public PdfDocument GetDocument() => page.Document;

        public PdfCanvas SetFontAndSize(PdfFont font, float size) => Do(() => Content.SetFontAndSize(font.BaseFont, size));
        public PdfCanvas SetFillColor(Color color) => Do(() => Content.SetColorFill(color.BaseColor));
        public PdfCanvas SetStrokeColor(Color color) => Do(() => Content.SetColorStroke(color.BaseColor));
        public PdfCanvas SetLineWidth(float width) => Do(() => Content.SetLineWidth(width));
        public PdfCanvas MoveTo(double x, double y) => Do(() => Content.MoveTo((float)x, (float)y));
        public PdfCanvas LineTo(double x, double y) => Do(() => Content.LineTo((float)x, (float)y));
        public PdfCanvas Rectangle(double x, double y, double width, double height) =>
            Do(() => Content.Rectangle((float)x, (float)y, (float)width, (float)height));
        public PdfCanvas Fill() => Do(Content.Fill);
        public PdfCanvas FillStroke() => Do(Content.FillStroke);
        public PdfCanvas Stroke() => Do(Content.Stroke);
        public PdfCanvas EndPath() => Do(Content.NewPath);
        public PdfCanvas BeginText() => Do(Content.BeginText);
        public PdfCanvas MoveText(double x, double y) => Do(() => Content.MoveText((float)x, (float)y));
        public PdfCanvas ShowText(string text) => Do(() => Content.ShowText(text));
        public PdfCanvas EndText() => Do(Content.EndText);

        private PdfCanvas Do(System.Action draw)
        {
            draw();
            return this;
        }
    }
}
