using System;
using System.Drawing;

namespace Obnevio.UI.Printing
{
    /// <summary>Printing helpers: page units (hundredths of an inch) to device pixels and back.</summary>
    public class LfPrintManager
    {
        public static Size ConvertToPixels(Size size, float dpiX, float dpiY)
        {
            return new Size((int)Math.Ceiling(size.Width * (double)dpiX / 100), (int)Math.Ceiling(size.Height * (double)dpiY / 100));
        }

        public static Rectangle ConvertToPixels(Rectangle bounds, float dpiX, float dpiY)
        {
            return new Rectangle(new Point((int)(bounds.X * (double)dpiX / 100), (int)(bounds.Y * (double)dpiY / 100)), ConvertToPixels(bounds.Size, dpiX, dpiY));
        }

        public static Size ConvertToInches(Size pixels, float dpiX, float dpiY)
        {
            return new Size((int)Math.Ceiling(pixels.Width * 100 / (double)dpiX), (int)Math.Ceiling(pixels.Height * 100 / (double)dpiY));
        }
    }
}
