/*
 * Converts a QCColor to a System.Drawing.Color, keeping alpha, red, green and blue unchanged.
 */
using System.Drawing;

namespace ChromatixCommon
{
    public static class WPFUtilities
    {
        public static Color QCColorToDrawingColor(QCColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
