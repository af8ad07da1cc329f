/*
 * The panel keeps its own scaled copy of the image and paints it centred. The alleys are the blank
 * margins to the left of and above the image. They are computed from the panel size when SetImage
 * runs, so a later resize has no effect until SetImage is called again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrataTix
{
    // overview of the whole image, scaled to fit and centred
    public class CorvusThumbnail : Panel
    {
        Bitmap cImage;
        int cLeftAlley;
        int cTopAlley;

        public CorvusThumbnail()
        {
            this.DoubleBuffered = true;
        }

        public void SetImage(Bitmap pImage)
        {
            if (cImage != null)
            {
                cImage.Dispose();
                cImage = null;
            }
            if (pImage != null)
            {
                // Fit ratio: a 400x400 image in a 200x100 panel scales by 0.25 to 100x100, giving
                // alleys of 50 and 0.
                double lScale = Math.Min((double)ClientSize.Width / pImage.Width, (double)ClientSize.Height / pImage.Height);
                // Each side is at least 1 pixel, since a Bitmap cannot have a zero size.
                cImage = new Bitmap(pImage, Math.Max(1, (int)(pImage.Width * lScale)), Math.Max(1, (int)(pImage.Height * lScale)));
                cLeftAlley = (ClientSize.Width - cImage.Width) / 2;
                cTopAlley = (ClientSize.Height - cImage.Height) / 2;
            }
            Invalidate();
        }

        public int GetLeftAlley()
        {
            return cLeftAlley;
        }

        public int GetTopAlley()
        {
            return cTopAlley;
        }

        public int GetImageWidth()
        {
            // This reads the scaled copy, so SetImage must have been given an image first.
            return cImage.Width;
        }

        public int GetImageHeight()
        {
            return cImage.Height;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (cImage != null)
            {
                e.Graphics.DrawImage(cImage, cLeftAlley, cTopAlley, cImage.Width, cImage.Height);
            }
        }
    }
}
