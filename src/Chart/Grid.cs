/*
 * Draws HCount + 1 vertical and VCount + 1 horizontal hairlines that split the rectangle into
 * equal cells. Vertical lines are placed from the left edge and horizontal lines from the top
 * edge.
 */
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
    class Grid
    {
        public int VCount { get; set; }
        public int HCount { get; set; }
        public Color Color { get; set; }

        public void Draw(PdfCanvas canvas, Rectangle rectangle)
        {
            float l = rectangle.GetX();
            float r = rectangle.GetX() + rectangle.GetWidth();
            float b = rectangle.GetY();
            float t = rectangle.GetY() + rectangle.GetHeight();
            float w = rectangle.GetWidth() / HCount;
            float h = rectangle.GetHeight() / VCount;

            canvas.SetStrokeColor(Color).SetLineWidth(.1f);

            var x = 0.0f;
            for (int i = 0; i <= HCount; i++)
            {
                canvas.MoveTo(l + x, b).LineTo(l + x, t);
                // The offset is advanced after each line, so the first line sits on the edge and
                // the last at the full width. For HCount 4 and width 200, lines fall at 0, 50,
                // 100, 150 and 200.
                x = (i+1) * w;
            }
            canvas.Stroke().EndPath();

            x = 0.0f;
            for (int i = 0; i <= VCount; i++)
            {
                canvas.MoveTo(l, t - x).LineTo(r, t - x);
                x = (i + 1) * h;
            }
            canvas.Stroke().EndPath();

        }
    }
}
