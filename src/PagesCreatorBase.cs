/*
 * Base for the report sections: each section supplies its page count and adds its pages to a
 * shared Document. The helpers here stamp header and footer text and create bookmarks on the
 * document's current last page. The stamps are drawn on a fresh canvas at fixed positions, outside
 * the layout flow, and are styled with StyleBase.
 */
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;

namespace DrateZa
{
    internal abstract class PagesCreatorBase
    {
        public abstract void AddPages(Document document);
        public abstract int GetPagesCount();
        public Style StyleBase { get; set; }
        public string HeaderPrefix { get; set; }

        protected void AddFooter(Document document, string pageNumber, TextAlignment textAlignment = TextAlignment.RIGHT)
        {
            var pdfPage = document.GetPdfDocument().GetLastPage();
            var pdfCanvas = new iText.Kernel.Pdf.Canvas.PdfCanvas(pdfPage);
            var pageSize = pdfPage.GetPageSize();
            // The footer box sits 20 points in from the left and bottom edges and is 10 points
            // tall, leaving 20 points free on the right.
            var layoutRectangle = new Rectangle(20f, 20f, pageSize.GetWidth() - 40, 10);
            var layoutCanvas = new iText.Layout.Canvas(pdfCanvas, layoutRectangle);
            var pgNumText = new Paragraph(pageNumber).AddStyle(StyleBase).SetTextAlignment(textAlignment);
            layoutCanvas.Add(pgNumText);
        }

        protected void AddHeader(Document document, string headerBody)
        {
            var pdfPage = document.GetPdfDocument().GetLastPage();
            var pdfCanvas = new iText.Kernel.Pdf.Canvas.PdfCanvas(pdfPage);
            var pageSize = pdfPage.GetPageSize();
            // The header box sits 30 points below the top and runs from 40 points in to the right
            // edge; HeaderPrefix is placed before the text.
            var layoutRectangle = new Rectangle(40, pageSize.GetBottom() + pageSize.GetHeight() - 30, pageSize.GetWidth() - 40, 15);
            var layoutCanvas = new iText.Layout.Canvas(pdfCanvas, layoutRectangle);
            var headerText = new Paragraph(HeaderPrefix + " " + headerBody).AddStyle(StyleBase).SetTextAlignment(TextAlignment.LEFT);
            layoutCanvas.Add(headerText);
        }

        protected static iText.Kernel.Pdf.PdfOutline MakeBookmarkOnCurrentPage(string title, Document document, iText.Kernel.Pdf.PdfOutline pdfOutline = null)
        {
            // With no parent given, the bookmark goes at the outline root; the returned outline
            // lets callers nest day bookmarks under a section.
            var destOutline = (pdfOutline ?? document.GetPdfDocument().GetOutlines(false)).AddOutline(title);
            var pg = document.GetPdfDocument().GetLastPage();
            // The bookmark jumps to the top of the current last page, fitted to its width.
            destOutline.AddAction(iText.Kernel.Pdf.Action.PdfAction.CreateGoTo(iText.Kernel.Pdf.Navigation.PdfExplicitDestination.CreateFitH(pg, pg.GetPageSize().GetTop())));

            return destOutline;
        }
    }
}
