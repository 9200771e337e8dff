using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RalnoRa.Utils
{
    public static partial class Extensions
    {
        /// <summary>
        /// A width x height copy of the image: the picture is scaled to fit inside the margins
        /// (marginX left and right, marginY top and bottom), keeping its proportions, and centred;
        /// the rest stays transparent.
        /// </summary>
        public static Image ResizeImage(this Image image, int width, int height, int marginX, int marginY)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            int areaWidth = Math.Max(1, width - 2 * marginX);
            int areaHeight = Math.Max(1, height - 2 * marginY);
            double scale = Math.Min((double)areaWidth / image.Width, (double)areaHeight / image.Height);
            int drawWidth = Math.Max(1, (int)Math.Round(image.Width * scale));
            int drawHeight = Math.Max(1, (int)Math.Round(image.Height * scale));

            var result = new Bitmap(width, height);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);
            }
            return result;
        }
    }
}
