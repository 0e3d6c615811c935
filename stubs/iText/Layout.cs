// Stand-in for iText 7 (not served by NuGet here): the layout document and its elements, only the
// members that src/ calls, handing the layout on to iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.Linq;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace iText.Layout
{
    /// <summary>Properties that an element takes from itself, then its styles, then its document.</summary>
    public abstract class PropertyContainer
    {
        internal PdfFont Font;
        internal float? FontSize;
        internal Color FontColor;
        internal TextAlignment? TextAlignment;
        internal float? MarginTop;
        internal float? MarginBottom;
    }

    public abstract class ElementPropertyContainer<T> : PropertyContainer where T : ElementPropertyContainer<T>
    {
        public T SetFont(PdfFont font) => Set(() => Font = font);
        public T SetFontSize(float size) => Set(() => FontSize = size);
        public T SetFontColor(Color color) => Set(() => FontColor = color);
        public T SetTextAlignment(TextAlignment alignment) => Set(() => TextAlignment = alignment);
        public T SetMarginTop(float margin) => Set(() => MarginTop = margin);
        public T SetMarginBottom(float margin) => Set(() => MarginBottom = margin);

        private T Set(Action set)
        {
            set();
            return (T)this;
        }
    }

    public class Style : ElementPropertyContainer<Style>
    {
    }

    /// <summary>Lays elements out down the pages of a PDF document, 36pt from each edge.</summary>
    public class Document : ElementPropertyContainer<Document>
    {
        private readonly PdfDocument pdfDocument;

        public Document(PdfDocument pdfDocument)
        {
            this.pdfDocument = pdfDocument;
            pdfDocument.Document.Open();
        }

        public PdfDocument GetPdfDocument() => pdfDocument;

        public Document Add(IBlockElement element) => Add(element.ToPdf(this));

        public Document Add(Image image) => Add(image.ToPdf());

        public Document Add(AreaBreak areaBreak)
        {
            pdfDocument.Document.NewPage();
            return this;
        }

        private Document Add(iTextSharp.text.IElement element)
        {
            pdfDocument.Document.Add(element);
            return this;
        }

        public void Close() => pdfDocument.Close();
    }

    /// <summary>Lays a one-line paragraph out inside a rectangle of a page, such as a header strip.</summary>
    public class Canvas
    {
        private readonly PdfCanvas pdfCanvas;
        private readonly Kernel.Geom.Rectangle rectangle;

        public Canvas(PdfCanvas pdfCanvas, Kernel.Geom.Rectangle rectangle)
        {
            this.pdfCanvas = pdfCanvas;
            this.rectangle = rectangle;
        }

        public Canvas Add(Paragraph paragraph)
        {
            var phrase = paragraph.ToPdf(null);
            var x = phrase.Alignment == iTextSharp.text.Element.ALIGN_CENTER ? (rectangle.GetLeft() + rectangle.GetRight()) / 2
                : phrase.Alignment == iTextSharp.text.Element.ALIGN_RIGHT ? rectangle.GetRight() : rectangle.GetLeft();
            // In this stub the text is drawn as one unwrapped line, centred vertically in the
            // rectangle: a bottom of 800, a height of 30 and a 10pt font give a baseline at 810.
            // iText 7's Canvas instead flows the paragraph down from the rectangle's top and wraps
            // it.
            var y = rectangle.GetBottom() + (rectangle.GetHeight() - phrase.Font.Size) / 2;
            iTextSharp.text.pdf.ColumnText.ShowTextAligned(pdfCanvas.Content, phrase.Alignment, phrase, x, y, 0);
            return this;
        }
    }
}

namespace iText.Layout.Element
{
    public interface IBlockElement
    {
        internal iTextSharp.text.IElement ToPdf(PropertyContainer document);
    }

    public class Paragraph : ElementPropertyContainer<Paragraph>, IBlockElement
    {
        private readonly string text;
        private readonly List<Style> styles = new List<Style>();

        public Paragraph(string text)
        {
            this.text = text;
        }

        public Paragraph AddStyle(Style style)
        {
            styles.Add(style);
            return this;
        }

        iTextSharp.text.IElement IBlockElement.ToPdf(PropertyContainer document) => ToPdf(document);

        internal iTextSharp.text.Paragraph ToPdf(PropertyContainer document)
        {
            var containers = new List<PropertyContainer> { this };
            containers.AddRange(Enumerable.Reverse(styles));
            containers.Add(document);
            TValue Take<TValue>(Func<PropertyContainer, TValue> property) =>
                containers.Where(c => c != null).Select(property).FirstOrDefault(v => v != null);

            // Unset top and bottom margins become 0 below, whereas iText 7 gives a paragraph a 4pt
            // top and bottom margin by default.
            var size = Take(c => c.FontSize) ?? 12;
            var color = (Take(c => c.FontColor) ?? ColorConstants.BLACK).BaseColor;
            var font = Take(c => c.Font);
            return new iTextSharp.text.Paragraph(text, font == null
                ? new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, size, iTextSharp.text.Font.NORMAL, color)
                : new iTextSharp.text.Font(font.BaseFont, size, iTextSharp.text.Font.NORMAL, color))
            {
                Alignment = (int)(Take(c => c.TextAlignment) ?? Properties.TextAlignment.LEFT),
                SpacingBefore = Take(c => c.MarginTop) ?? 0,
                SpacingAfter = Take(c => c.MarginBottom) ?? 0,
            };
        }
    }

    /// <summary>A table whose columns share its width in proportion to the given widths.</summary>
    public class Table : IBlockElement
    {
        private readonly float[] columnWidths;
        private readonly List<Cell> cells = new List<Cell>();
        private bool useAllAvailableWidth;

        /// <summary>
        /// Each column gets a width of 1, so a table built from a column count is locked to as many
        /// points wide as it has columns, 3pt for three, unless UseAllAvailableWidth is called.
        /// iText 7 does not read a column count as point widths.
        /// </summary>
        public Table(int numColumns) : this(Enumerable.Repeat(1f, numColumns).ToArray())
        {
        }

        public Table(float[] columnWidths)
        {
            this.columnWidths = columnWidths;
        }

        public Table UseAllAvailableWidth()
        {
            useAllAvailableWidth = true;
            return this;
        }

        public Table AddCell(Cell cell)
        {
            cells.Add(cell);
            return this;
        }

        public Table AddCell(IBlockElement element) => AddCell(new Cell().Add(element));

        iTextSharp.text.IElement IBlockElement.ToPdf(PropertyContainer document)
        {
            var table = new iTextSharp.text.pdf.PdfPTable(columnWidths);
            if (useAllAvailableWidth) table.WidthPercentage = 100;
            else
            {
                table.TotalWidth = columnWidths.Sum();
                table.LockedWidth = true;
            }
            foreach (var cell in cells) table.AddCell(cell.ToPdf(document));
            return table;
        }
    }

    public class Cell
    {
        private readonly List<IBlockElement> elements = new List<IBlockElement>();
        private bool noBorder;

        public Cell SetBorder(Border border)
        {
            noBorder = border == Border.NO_BORDER;
            return this;
        }

        public Cell Add(IBlockElement element)
        {
            elements.Add(element);
            return this;
        }

        internal iTextSharp.text.pdf.PdfPCell ToPdf(PropertyContainer document)
        {
            var cell = new iTextSharp.text.pdf.PdfPCell();
            if (noBorder) cell.Border = iTextSharp.text.Rectangle.NO_BORDER;
            foreach (var element in elements) cell.AddElement(element.ToPdf(document));
            return cell;
        }
    }

    /// <summary>A picture; its height, when set, scales it with its proportions kept.</summary>
    public class Image : ElementPropertyContainer<Image>
    {
        private readonly ImageData data;
        private float horizontalScaling = 1, verticalScaling = 1;
        private float? height;
        private HorizontalAlignment alignment = HorizontalAlignment.LEFT;

        public Image(ImageData data)
        {
            this.data = data;
        }

        public Image Scale(float horizontalScaling, float verticalScaling)
        {
            this.horizontalScaling = horizontalScaling;
            this.verticalScaling = verticalScaling;
            return this;
        }

        public Image SetHeight(float height)
        {
            this.height = height;
            return this;
        }

        public Image SetHorizontalAlignment(HorizontalAlignment alignment)
        {
            this.alignment = alignment;
            return this;
        }

        internal iTextSharp.text.Image ToPdf()
        {
            var image = iTextSharp.text.Image.GetInstance(data.Image);
            var width = image.Width * horizontalScaling;
            var imageHeight = image.Height * verticalScaling;
            if (height != null)
            {
                width *= height.Value / imageHeight;
                imageHeight = height.Value;
            }
            image.ScaleAbsolute(width, imageHeight);
            image.Alignment = (int)alignment;
            image.SpacingBefore = MarginTop ?? 0;
            image.SpacingAfter = MarginBottom ?? 0;
            return image;
        }
    }

    public class AreaBreak
    {
        public AreaBreak(AreaBreakType areaBreakType)
        {
        }
    }
}

namespace iText.Layout.Borders
{
    public class Border
    {
        public static readonly Border NO_BORDER = new Border();
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        LEFT = iTextSharp.text.Element.ALIGN_LEFT,
        CENTER = iTextSharp.text.Element.ALIGN_CENTER,
        RIGHT = iTextSharp.text.Element.ALIGN_RIGHT,
    }

    public enum HorizontalAlignment
    {
        LEFT = iTextSharp.text.Image.LEFT_ALIGN,
        CENTER = iTextSharp.text.Image.MIDDLE_ALIGN,
        RIGHT = iTextSharp.text.Image.RIGHT_ALIGN,
    }

    public enum AreaBreakType
    {
        NEXT_PAGE,
    }
}
