/*
 * Carries the font and the two styles that the generator builds once and hands to the page
 * creators.
 */
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Properties;

namespace DrateZa
{
    public class PdfReprtStyle
    {
        public PdfFont FontBase {get; set;}
        public Style StyleBase {get; set;}
        public Style StyleH1 {get; set;}
    }
}
