using System;
using System.Drawing;

namespace DrataTix
{
    // draws a row's thumbnail in the thumbnail list
    public class ThumbnailRenderer
    {
        public void DrawThumbnail(Graphics pGraphics, Image pThumbnail, RectangleF pRect, bool pEmbeddedImage)
        {
            if (pThumbnail == null)
            {
                return;
            }
            float lScale = Math.Min(pRect.Width / pThumbnail.Width, pRect.Height / pThumbnail.Height);
            RectangleF lImageRect = new RectangleF(0, 0, pThumbnail.Width * lScale, pThumbnail.Height * lScale);
            lImageRect.X = pRect.X + (pRect.Width - lImageRect.Width) / 2;
            lImageRect.Y = pRect.Y + (pRect.Height - lImageRect.Height) / 2;
            pGraphics.DrawImage(pThumbnail, lImageRect);
            if (pEmbeddedImage)
            {
                // an image embedded in the project, not a file of its own
                pGraphics.DrawRectangle(Pens.Orange, lImageRect.X, lImageRect.Y, lImageRect.Width - 1, lImageRect.Height - 1);
            }
        }
    }
}
