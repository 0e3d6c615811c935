// Stand-in for iText 7 (not served by NuGet here): geometry, colours, fonts, images and events,
// only the members that src/ calls, handing the work on to iTextSharp.LGPLv2.Core.
using System.Text;
using iTextSharp.text.pdf;

namespace iText.Kernel.Geom
{
    /// <summary>A rectangle given by its lower left corner, width and height.</summary>
    public class Rectangle
    {
        private readonly float x, y, width, height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float GetX() => x;
        public float GetY() => y;
        public float GetWidth() => width;
        public float GetHeight() => height;
        public float GetLeft() => x;
        public float GetRight() => x + width;
        public float GetTop() => y + height;
        public float GetBottom() => y;
    }

    public class PageSize : Rectangle
    {
        public static readonly PageSize A4 = new PageSize(595, 842);

        public PageSize(float width, float height) : base(0, 0, width, height)
        {
        }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal readonly iTextSharp.text.BaseColor BaseColor;

        protected Color(iTextSharp.text.BaseColor baseColor)
        {
            BaseColor = baseColor;
        }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(new iTextSharp.text.BaseColor(r, g, b))
        {
        }
    }

    public static class ColorConstants
    {
        public static readonly Color BLACK = new DeviceRgb(0, 0, 0);
    }
}

namespace iText.IO.Font
{
    public static class PdfEncodings
    {
        public const string CP1251 = "Cp1251";
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal readonly BaseFont BaseFont;

        internal PdfFont(BaseFont baseFont)
        {
            BaseFont = baseFont;
        }
    }

    public static class PdfFontFactory
    {
        public enum EmbeddingStrategy
        {
            FORCE_EMBEDDED,
            PREFER_EMBEDDED,
        }

        static PdfFontFactory()
        {
            // The code pages (Cp1251 among them) are not in .NET's encodings until registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>A built-in font by name, such as Helvetica; those are never embedded.</summary>
        public static PdfFont CreateFont(string fontProgram, string encoding, EmbeddingStrategy embeddingStrategy)
        {
            // This stub ignores the embedding strategy and always passes EMBEDDED on, unlike iText
            // 7, where the strategy decides whether the font is embedded.
            return new PdfFont(BaseFont.CreateFont(fontProgram, encoding, BaseFont.EMBEDDED));
        }

        /// <summary>A TrueType font from its file's bytes.</summary>
        public static PdfFont CreateFont(byte[] fontProgram, string encoding, EmbeddingStrategy embeddingStrategy)
        {
            // Here too the embedding strategy is ignored, unlike iText 7.
            return new PdfFont(BaseFont.CreateFont("font.ttf", encoding, BaseFont.EMBEDDED, BaseFont.NOT_CACHED, fontProgram, null));
        }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly iTextSharp.text.Image Image;

        internal ImageData(iTextSharp.text.Image image)
        {
            Image = image;
        }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes) => new ImageData(iTextSharp.text.Image.GetInstance(bytes));
    }
}

namespace iText.Kernel.Events
{
    public class Event
    {
    }

    public interface IEventHandler
    {
        void HandleEvent(Event currentEvent);
    }

    public class PdfDocumentEvent : Event
    {
        public const string START_PAGE = "StartPdfPage";

        private readonly Pdf.PdfDocument document;

        public PdfDocumentEvent(Pdf.PdfDocument document)
        {
            this.document = document;
        }

        public Pdf.PdfDocument GetDocument() => document;
    }
}
