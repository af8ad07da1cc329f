/*
 * Colours are adjusted in place: each public filter passes a per-pixel lambda to Apply. Apply
 * locks the bitmap as 32bpp ARGB and copies its bits into a managed array. It runs the lambda on
 * each pixel's red, green and blue, clamps the results to 0..255, and writes the array back before
 * unlocking. Alpha bytes are never touched.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OBRAVO_CorvusImage_Filters
{
    // image adjustments, done in place on the bitmap's locked bits
    public class BitmapFilter
    {
        delegate void PixelFilter(ref int pRed, ref int pGreen, ref int pBlue);

        /// <summary>
        /// The amount may push channels out of range, and Apply clamps them, so 200 plus 100 is
        /// stored as 255.
        /// </summary>
        public static void Brightness(Bitmap pBitmap, int pAmount)
        {
            Apply(pBitmap, (ref int pRed, ref int pGreen, ref int pBlue) =>
            {
                pRed += pAmount;
                pGreen += pAmount;
                pBlue += pAmount;
            });
        }

        public static void Invert(Bitmap pBitmap)
        {
            Apply(pBitmap, (ref int pRed, ref int pGreen, ref int pBlue) =>
            {
                pRed = 255 - pRed;
                pGreen = 255 - pGreen;
                pBlue = 255 - pBlue;
            });
        }

        public static void Grayscale(Bitmap pBitmap)
        {
            Apply(pBitmap, (ref int pRed, ref int pGreen, ref int pBlue) =>
            {
                // Luma weights: pure red 255 becomes 76 in all three channels.
                pRed = pGreen = pBlue = (int)Math.Round(0.299 * pRed + 0.587 * pGreen + 0.114 * pBlue);
            });
        }

        public static void Contrast(Bitmap pBitmap, float pFactor)
        {
            Apply(pBitmap, (ref int pRed, ref int pGreen, ref int pBlue) =>
            {
                // Values stretch about mid-grey: with factor 1.5, 200 becomes 236 and 50 becomes
                // 11.
                pRed = (int)Math.Round((pRed - 128) * pFactor + 128);
                pGreen = (int)Math.Round((pGreen - 128) * pFactor + 128);
                pBlue = (int)Math.Round((pBlue - 128) * pFactor + 128);
            });
        }

        static void Apply(Bitmap pBitmap, PixelFilter pFilter)
        {
            if (pBitmap == null)
            {
                return;
            }
            Rectangle lRect = new Rectangle(0, 0, pBitmap.Width, pBitmap.Height);
            BitmapData lData = pBitmap.LockBits(lRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                byte[] lBytes = new byte[lData.Stride * lData.Height];
                Marshal.Copy(lData.Scan0, lBytes, 0, lBytes.Length);
                for (int lY = 0; lY < lData.Height; lY++)
                {
                    // Rows are walked by Stride, which can exceed Width*4. Only the first Width*4
                    // bytes of each row are visited, so any row padding is left alone.
                    for (int lX = lY * lData.Stride; lX < lY * lData.Stride + lData.Width * 4; lX += 4)
                    {
                        // 32bpp ARGB is stored blue, green, red, alpha
                        int lBlue = lBytes[lX], lGreen = lBytes[lX + 1], lRed = lBytes[lX + 2];
                        pFilter(ref lRed, ref lGreen, ref lBlue);
                        lBytes[lX] = (byte)Math.Max(0, Math.Min(255, lBlue));
                        lBytes[lX + 1] = (byte)Math.Max(0, Math.Min(255, lGreen));
                        lBytes[lX + 2] = (byte)Math.Max(0, Math.Min(255, lRed));
                    }
                }
                Marshal.Copy(lBytes, 0, lData.Scan0, lBytes.Length);
            }
            finally
            {
                // Unlocking in finally releases the bitmap even when a filter throws.
                pBitmap.UnlockBits(lData);
            }
        }
    }
}
