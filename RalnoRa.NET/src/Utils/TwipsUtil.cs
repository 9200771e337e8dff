/*
 * Converts between twips and screen pixels at 1440 twips per inch, using the pixels-per-inch that
 * the screen device context reports for each axis.
 */
using System;
using System.Runtime.InteropServices;

namespace RalnoRa.Utils
{
    public static class TwipsUtil
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int devCap);

        public static int ConvertTwipsToPixels(int twips, MeasureDirection direction)
        {
            // For example, 1440 twips at 96 PPI gives 96 pixels. The cast truncates, so 10 twips
            // at 96 PPI gives 0.
            return (int)((double)twips * GetPPI(direction) / 1440.0);
        }

        public static int ConvertPixelsToTwips(int pixels, MeasureDirection direction)
        {
            // For example, 720 pixels at 96 PPI gives 720 × 1440 / 96 = 10800 twips.
            return (int)((double)pixels * 1440.0 / GetPPI(direction));
        }

        public static int GetPPI(MeasureDirection direction) // 88 = X, 90 = Y
        {
            int ppi;
            // A zero window handle gives the whole-screen context. It is fetched again on every
            // conversion and must be released after the query.
            IntPtr dc = GetDC(IntPtr.Zero);
            if (direction == MeasureDirection.X)
                ppi = GetDeviceCaps(dc, 88);
            else
                ppi = GetDeviceCaps(dc, 90);
            ReleaseDC(IntPtr.Zero, dc);
            return ppi;
        }
    }
}
