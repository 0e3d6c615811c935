/*
 * Holds one mode's id, legend text and fill color. The color is built from three 0–255 RGB
 * components.
 */
using iText.Kernel.Colors;

namespace DrateZa.Chart
{
    class ModeParams
    {
        public ModeParams(int id, string text, int r, int g, int b)
        {
            Id = id;
            Text = text;
            Color = new DeviceRgb(r, g, b);
        }

        public int Id { get; set; }
        public Color Color { get; set; }
        public string Text { get; set; }
    }

}
