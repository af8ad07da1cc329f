/*
 * At construction, every property item of the image is copied into a dictionary keyed by tag id,
 * and single tags are decoded on request. If the file cannot be opened, the dictionary stays empty
 * and every getter throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

namespace DrataTix
{
    // the photo's EXIF tags, read once through System.Drawing; the file is not held afterwards
    public class ExifReader
    {
        Dictionary<int, byte[]> cTags = new Dictionary<int, byte[]>();

        public ExifReader(string pPath)
        {
            try
            {
                using (Image lImage = Image.FromFile(pPath))
                {
                    foreach (PropertyItem lItem in lImage.PropertyItems)
                    {
                        // A repeated tag id keeps the last value.
                        cTags[lItem.Id] = lItem.Value;
                    }
                }
            }
            catch
            {
            }
        }

        byte[] GetTag(int pId)
        {
            if (!cTags.ContainsKey(pId))
            {
                throw new Exception("No EXIF data available");
            }
            return cTags[pId];
        }

        public string GetMake()
        {
            // The value is ASCII text with its terminating nulls trimmed.
            return Encoding.ASCII.GetString(GetTag(0x010F)).TrimEnd('\0');
        }

        public string GetModel()
        {
            return Encoding.ASCII.GetString(GetTag(0x0110)).TrimEnd('\0');
        }

        public string GetDateTimeOriginal()
        {
            return Encoding.ASCII.GetString(GetTag(0x9003)).TrimEnd('\0');
        }

        // SubjectDistance is a rational in metres
        public double GetIkeDist()
        {
            byte[] lValue = GetTag(0x9206);
            // Numerator over denominator gives metres, and dividing by 0.0254 gives inches: 3/1
            // gives about 118.1.
            return (double)BitConverter.ToUInt32(lValue, 0) / BitConverter.ToUInt32(lValue, 4) / 0.0254;
        }

        // UserComment starts with 8 bytes naming its character code
        public string GetIkeNote()
        {
            byte[] lValue = GetTag(0x9286);
            // A value shorter than 8 bytes makes the count negative, so the call throws.
            return Encoding.ASCII.GetString(lValue, 8, lValue.Length - 8).TrimEnd('\0', ' ');
        }
    }
}
