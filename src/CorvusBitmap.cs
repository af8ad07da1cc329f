/*
 * Loads an image file into a new Bitmap, returning null when the file does not exist.
 */
using System.Drawing;
using System.IO;

namespace DrataTix
{
    public class CorvusBitmap
    {
        public static Bitmap FromFile(string pPath)
        {
            Bitmap vImage = null;
            if (File.Exists(pPath))
            {
                // FileShare.ReadWrite lets other handles keep the file open, and copying into a
                // new Bitmap lets the stream close once loading is done.
                using (var fs = File.Open(pPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (Image im = Image.FromStream(fs))
                        vImage= new Bitmap(im);
                }
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }

            return vImage;
        }

    }
}
