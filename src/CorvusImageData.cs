/*
 * Holds one image's path, timestamp, thumbnail, measurements, decorations and up to five
 * calibration points, and reads and writes the points to a sidecar ".imcl" text file beside the
 * image. The image rotation is not stored on its own: EncodeRotation writes it into the signs of
 * the upper and lower point coordinates, and DecodeRotation reads it back. So the "Encoded"
 * getters and setters carry the sign, while GetUpperCalibrationPoint and GetLowerCalibrationPoint
 * strip it. LoadCalibrationPoints fills the points through the encoded setters, and
 * SaveCalibrationPoints writes them back through the encoded getters, so a saved file keeps its
 * rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Globalization;

namespace DrataTix
{
    //Store all data associated with a given image in one object for quick access
    public class CorvusImageData
    {
        /// <summary>
        /// Text and colour placed on the image at one or more points, with an external id carried
        /// alongside.
        /// </summary>
        public class Decoration
        {
            /// <summary>
            /// Starts as an empty array rather than null, so the copy constructor can read its
            /// Length without a check.
            /// </summary>
            public PointF[] cPoints = new PointF[0];
            public string cText = string.Empty;
            public Color cColor = Color.Black;
            public float cFontSize = 10;
            public string cExternalId = string.Empty;
            /// <summary>
            /// Copies every field from pOrig, rebuilding the point array element by element. A null
            /// pOrig leaves all the defaults in place.
            /// </summary>
            public Decoration(Decoration pOrig)
            {
                if (pOrig != null)
                {
                    cFontSize = pOrig.cFontSize;
                    cColor = pOrig.cColor;
                    cText = pOrig.cText;
                    cColor = pOrig.cColor;
                    cExternalId = pOrig.cExternalId;
                    // Sizes the new array from the source, so a source with no points yields an
                    // empty array.
                    cPoints = new PointF[pOrig.cPoints.Length];
                    for (int i = 0; i < pOrig.cPoints.Length; i++)
                    {

                        cPoints[i] = new PointF(pOrig.cPoints[i].X, pOrig.cPoints[i].Y);
                    }
                }
            }
        }
        /// <summary>
        /// Not set by the default constructor; the copy constructor builds a new list only when the
        /// source list is not null.
        /// </summary>
        public List<Decoration> cDecorations;
        /// <summary>
        /// A labelled pixel point with a colour; AddMeasurement treats the label as the key.
        /// </summary>
        public class Measurement
        {
            public PointF cPixelPoint;
            public string cLabel;
            public Color cColor;
            public Measurement()
            {
            }
        }

        public bool cEmbeddedImage;
        public DateTime cDateTime;
        /// <summary>
        /// Says whether cAuxCalibrationPoint holds real data; the save and copy paths act on the
        /// aux point only when this is true.
        /// </summary>
        public bool HasAuxCalibrationPoint;
        public bool HasAux2CalibrationPoint;
        public string cImagePath = string.Empty;
        public string cImageName = string.Empty;
        /// <summary>
        /// Holds the encoded upper point, whose X or Y may be negated to mark a rotation of 90 or
        /// 180; read it through GetUpperCalibrationPoint for plain values.
        /// </summary>
        private CorvusImageControl.CalibrationPoint cUpperCalibrationPoint =
            new CorvusImageControl.CalibrationPoint();
        private CorvusImageControl.CalibrationPoint cMiddleCalibrationPoint =
            new CorvusImageControl.CalibrationPoint();
        private CorvusImageControl.CalibrationPoint cLowerCalibrationPoint =
            new CorvusImageControl.CalibrationPoint();
        private CorvusImageControl.CalibrationPoint cAuxCalibrationPoint =
            new CorvusImageControl.CalibrationPoint();
        private CorvusImageControl.CalibrationPoint cAux2CalibrationPoint =
            new CorvusImageControl.CalibrationPoint();
        /// <summary>
        /// Set true by LoadCalibrationPoints once all six loaded coordinates pass its threshold;
        /// SaveCalibrationPoints writes the file only while this is true and deletes it otherwise.
        /// </summary>
        public bool cHasBeenCalibrated;
        /// <summary>
        /// Kept in step with the coordinate signs; GetRotation re-reads the signs before returning
        /// it.
        /// </summary>
        private int cRotation;
        public Image cThumbnailImage;

        /// <summary>
        /// Trimmed second line of the .imcl file; written back only when it is not blank.
        /// </summary>
        public string cCVT_Used = string.Empty;

        public List<Measurement> cMeasurements = new List<Measurement>();
        /// <summary>
        /// Starts with zeroed calibration, no rotation and no thumbnail, with the timestamp taken
        /// from the current clock.
        /// </summary>
        public CorvusImageData()
        {
            cDateTime = DateTime.Now;
            cImagePath = string.Empty;
            cImageName = string.Empty;
            cUpperCalibrationPoint =
                new CorvusImageControl.CalibrationPoint();
            cMiddleCalibrationPoint =
                new CorvusImageControl.CalibrationPoint();
            cLowerCalibrationPoint =
                new CorvusImageControl.CalibrationPoint();
            cHasBeenCalibrated = false;
            cRotation = 0;
            cThumbnailImage = null;

        }

        /// <summary>
        /// Builds a copy of pOrig, which must not be null. The thumbnail is left null rather than
        /// shared, and each measurement and decoration becomes a new object.
        /// </summary>
        public CorvusImageData(CorvusImageData pOrig)
        {
            cEmbeddedImage = pOrig.cEmbeddedImage;
            cCVT_Used = pOrig.cCVT_Used;
            cDateTime = pOrig.cDateTime;
            cImagePath = pOrig.cImagePath;
            cImageName = pOrig.cImageName;
            cUpperCalibrationPoint = pOrig.cUpperCalibrationPoint.Copy();
            cMiddleCalibrationPoint = pOrig.cMiddleCalibrationPoint.Copy();
            cLowerCalibrationPoint = pOrig.cLowerCalibrationPoint.Copy();
            // The aux points and their flags are copied only when set; otherwise the new object
            // keeps its own initial points and false flags.
            if (pOrig.HasAuxCalibrationPoint)
            {
                cAuxCalibrationPoint = pOrig.cAuxCalibrationPoint.Copy();
                HasAuxCalibrationPoint = pOrig.HasAuxCalibrationPoint;
            }
            if (pOrig.HasAux2CalibrationPoint)
            {
                cAux2CalibrationPoint = pOrig.cAux2CalibrationPoint.Copy();
                HasAux2CalibrationPoint = pOrig.HasAux2CalibrationPoint;
            }
            cHasBeenCalibrated = pOrig.cHasBeenCalibrated;
            cRotation = pOrig.cRotation;
            cThumbnailImage = null;
            // The list is empty at this point already, because of its field initializer; each
            // entry is then rebuilt from the source's three fields.
            cMeasurements.Clear();
            foreach (Measurement aMeasurement in pOrig.cMeasurements)
            {
                cMeasurements.Add(new Measurement { cPixelPoint = aMeasurement.cPixelPoint, cLabel = aMeasurement.cLabel, cColor = aMeasurement.cColor });
            }
            // Keeps cDecorations null when the source has none, matching an object built by the
            // default constructor.
            if (pOrig.cDecorations != null)
            {
                cDecorations = new List<Decoration>();
                foreach (Decoration aDec in pOrig.cDecorations)
                {
                    Decoration newDec = new Decoration(aDec);

                    cDecorations.Add(newDec);
                }
            }
        }

        /// <summary>
        /// Reads the .imcl sidecar if it exists. The first line holds comma-separated coordinates:
        /// upper, middle and lower X,Y pairs, then optional aux and aux2 pairs. The second line, if
        /// present, becomes cCVT_Used. Any exception, such as a missing first line or a token that
        /// will not parse, is swallowed, and the fields set before it keep their new values.
        /// </summary>
        public void LoadCalibrationPoints()
        {
            try
            {
                // Swaps the image extension for .imcl in the same folder, e.g. "scans\a.jpg"
                // becomes "scans\a.imcl".
                string path = Path.GetDirectoryName(cImagePath) + "\\" +
                    Path.GetFileNameWithoutExtension(cImagePath) + ".imcl";
                FileInfo f = new FileInfo(path);
                if (f.Exists)
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        // A file with no lines gives null here, so Split throws and the catch
                        // below ends the load.
                        string lineOne = sr.ReadLine();
                        string[] tokens = lineOne.Split(new char[] { ',' });
                        // Only 6, 8 or 10 tokens are accepted; any other count skips all point
                        // parsing but still reads the second line.
                        if (tokens.Length == 6 ||
                            tokens.Length == 8 ||
                            tokens.Length == 10)
                        {
                            CorvusImageControl.CalibrationPoint upper =
                                new CorvusImageControl.CalibrationPoint();
                            CorvusImageControl.CalibrationPoint middle =
                                new CorvusImageControl.CalibrationPoint();
                            CorvusImageControl.CalibrationPoint lower =
                                new CorvusImageControl.CalibrationPoint();
                            upper.X = (float)Convert.ToDouble(tokens[0], CultureInfo.InvariantCulture);
                            upper.Y = (float)Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
                            middle.X = (float)Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture);
                            middle.Y = (float)Convert.ToDouble(tokens[3], CultureInfo.InvariantCulture);
                            lower.X = (float)Convert.ToDouble(tokens[4], CultureInfo.InvariantCulture);
                            lower.Y = (float)Convert.ToDouble(tokens[5], CultureInfo.InvariantCulture);
                            upper.AorE = DecodeAorE(tokens[0]);
                            middle.AorE = DecodeAorE(tokens[2]);
                            lower.AorE = DecodeAorE(tokens[4]);

                            // Points are stored only when every coordinate has an absolute value
                            // above 10, so a line of zeros or small values leaves the object
                            // uncalibrated. Abs is used because negative signs encode rotation.
                            if ((Math.Abs(upper.X) > 10) &&
                                (Math.Abs(upper.Y) > 10) &&
                                    (Math.Abs(middle.X) > 10) &&
                                        (Math.Abs(middle.Y) > 10) &&
                                            (Math.Abs(lower.X) > 10) &&
                                                (Math.Abs(lower.Y) > 10))
                            {
                                // The encoded setters call DecodeRotation, so the rotation is
                                // recovered from whichever coordinate was saved negative.
                                SetEncodedUpperCalibrationPoint(upper);
                                SetMiddleCalibrationPoint(middle);
                                SetEncodedLowerCalibrationPoint(lower);
                                cHasBeenCalibrated = true;
                            }

                            // Aux flags are reset on each accepted line, so a 6-token file clears
                            // any aux points flagged before. They are set again, with no threshold
                            // check, when 8 or 10 tokens are present.
                            HasAuxCalibrationPoint = false;
                            if (tokens.Length == 8 ||
                                tokens.Length == 10)
                            {
                                CorvusImageControl.CalibrationPoint auxPt =
                                    new CorvusImageControl.CalibrationPoint();
                                auxPt.X = (float)Convert.ToDouble(tokens[6], CultureInfo.InvariantCulture);
                                auxPt.Y = (float)Convert.ToDouble(tokens[7], CultureInfo.InvariantCulture);
                                auxPt.AorE = DecodeAorE(tokens[6]);
                                HasAuxCalibrationPoint = true;
                                SetAuxCalibrationPoint(auxPt);
                            }

                            HasAux2CalibrationPoint = false;
                            if (tokens.Length == 10)
                            {
                                CorvusImageControl.CalibrationPoint aux2Pt =
                                    new CorvusImageControl.CalibrationPoint();
                                aux2Pt.X = (float)Convert.ToDouble(tokens[8], CultureInfo.InvariantCulture);
                                aux2Pt.Y = (float)Convert.ToDouble(tokens[9], CultureInfo.InvariantCulture);
                                aux2Pt.AorE = DecodeAorE(tokens[8]);
                                HasAux2CalibrationPoint = true;
                                SetAux2CalibrationPoint(aux2Pt);
                            }
                        }

                        // The second line is read even when the first line was rejected by its
                        // token count.
                        lineOne = sr.ReadLine();
                        if (lineOne == null)
                            cCVT_Used = string.Empty;
                        else
                            cCVT_Used = lineOne.Trim();

                        sr.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes the stored points, still in their signed encoded form, together with the path,
        /// cCVT_Used and the calibrated flag.
        /// </summary>
        public CalibrationData GetCalibrationData()
        {
            return new CalibrationData(
                cImagePath,
                cCVT_Used,
                cUpperCalibrationPoint,
                cMiddleCalibrationPoint,
                cLowerCalibrationPoint,
                cAuxCalibrationPoint,
                cAux2CalibrationPoint,
                cHasBeenCalibrated);
        }
        /// <summary>
        /// Gives the "e0" suffix added to an X value for an estimated point and nothing for an
        /// actual one; DecodeAorE reverses it.
        /// </summary>
        private string EncodeAorE(CorvusImageControl.CalibrationPoint pAorE)
        {
            if (pAorE.AorE == CorvusImageControl.CalibrationPoint.ActualOrEstimated.ESTIMATED)
                return "e0";
            return string.Empty;
        }
        /// <summary>
        /// Matches case-insensitively after trimming, so "12e0" and "12E0 " both give ESTIMATED;
        /// anything else gives ACTUAL.
        /// </summary>
        private CorvusImageControl.CalibrationPoint.ActualOrEstimated
            DecodeAorE(string pToken)
        {
            if (pToken.ToUpper().Trim().EndsWith("E0"))
                return CorvusImageControl.CalibrationPoint.ActualOrEstimated.ESTIMATED;
            return CorvusImageControl.CalibrationPoint.ActualOrEstimated.ACTUAL;
        }
        /// <summary>
        /// If calibrated, rewrites the .imcl file unless its current contents already match;
        /// pForceSave writes regardless. If not calibrated, deletes the file. Every file error is
        /// swallowed, so a failed save leaves no sign for the caller.
        /// </summary>
        public void SaveCalibrationPoints(bool pForceSave = false)
        {
            //Clean up lingering .Net objects to prevent possible corruption
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
                string path = Path.GetDirectoryName(cImagePath) + "\\" +
                    Path.GetFileNameWithoutExtension(cImagePath) + ".imcl";

                // The uncalibrated branch below deletes any existing sidecar rather than writing
                // zeros.
                if (cHasBeenCalibrated)
                {
                    bool needToWriteCalibration = true;

                    //Don't write calibration file if calibration has not changed from its current state.
                    //This will prevent attempts to write to files that are "write-protected" -
                    //For example, files residing on CD Rom, etc.
                    try
                    {
                        // Parses the existing file the same way LoadCalibrationPoints does, but
                        // only to compare. A parse failure is caught, and needToWriteCalibration
                        // stays true.
                        if (File.Exists(path))
                        {
                            using (StreamReader sr = new StreamReader(path))
                            {
                                string lineOne = sr.ReadLine();
                                string[] tokens = lineOne.Split(new char[] { ',' });
                                if (tokens.Length == 6 ||
                                    tokens.Length == 8 ||
                                    tokens.Length == 10)
                                {
                                    CorvusImageControl.CalibrationPoint upper =
                                        new CorvusImageControl.CalibrationPoint();
                                    CorvusImageControl.CalibrationPoint middle =
                                        new CorvusImageControl.CalibrationPoint();
                                    CorvusImageControl.CalibrationPoint lower =
                                        new CorvusImageControl.CalibrationPoint();
                                    upper.X = (float)Convert.ToDouble(tokens[0], CultureInfo.InvariantCulture);
                                    upper.Y = (float)Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
                                    middle.X = (float)Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture);
                                    middle.Y = (float)Convert.ToDouble(tokens[3], CultureInfo.InvariantCulture);
                                    lower.X = (float)Convert.ToDouble(tokens[4], CultureInfo.InvariantCulture);
                                    lower.Y = (float)Convert.ToDouble(tokens[5], CultureInfo.InvariantCulture);

                                    CorvusImageControl.CalibrationPoint eUpper = GetEncodedUpperCalibrationPoint();
                                    CorvusImageControl.CalibrationPoint eMiddle = GetMiddleCalibrationPoint();
                                    CorvusImageControl.CalibrationPoint eLower = GetEncodedLowerCalibrationPoint();
                                    CorvusImageControl.CalibrationPoint eAux = GetAuxCalibrationPoint();
                                    CorvusImageControl.CalibrationPoint eAux2 = GetAux2CalibrationPoint();
                                    int tokenCount = tokens.Length;

                                    // A write is skipped only when all six coordinates are within
                                    // 0.01 of the file, the token count fits the aux flags (6,
                                    // plus 2 for each flag set), any flagged aux pair matches, and
                                    // the second line equals cCVT_Used after trimming. Estimated
                                    // markers are not compared. Aux2 is read from the last two
                                    // tokens, which are 8 and 9 when there are 10.
                                    if ((Math.Abs(eUpper.X - upper.X) < .01) &&
                                        (Math.Abs(eUpper.Y - upper.Y) < .01) &&
                                        (Math.Abs(eMiddle.X - middle.X) < .01) &&
                                        (Math.Abs(eMiddle.Y - middle.Y) < .01) &&
                                        (Math.Abs(eLower.X - lower.X) < .01) &&
                                        (Math.Abs(eLower.Y - lower.Y) < .01) &&
                                        (tokenCount == 6 + (HasAuxCalibrationPoint ? 2 : 0) + (HasAux2CalibrationPoint ? 2 : 0)) &&
                                        (!HasAuxCalibrationPoint || (Math.Abs(eAux.X - Convert.ToDouble(tokens[6], CultureInfo.InvariantCulture)) < .01 &&
                                            Math.Abs(eAux.Y - Convert.ToDouble(tokens[7], CultureInfo.InvariantCulture)) < .01)) &&
                                        (!HasAux2CalibrationPoint || (Math.Abs(eAux2.X - Convert.ToDouble(tokens[tokenCount - 2], CultureInfo.InvariantCulture)) < .01 &&
                                            Math.Abs(eAux2.Y - Convert.ToDouble(tokens[tokenCount - 1], CultureInfo.InvariantCulture)) < .01)) &&
                                        ((sr.ReadLine() ?? string.Empty).Trim() == cCVT_Used.Trim()))
                                        needToWriteCalibration = false;
                                }
                                sr.Close();
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Reached with needToWriteCalibration true when the file is absent, unreadable
                    // or different.
                    if (needToWriteCalibration || pForceSave)
                    {
                        //Save the calibration points to the file
                        try
                        {
                            if (File.Exists(path))
                            {
                                // Clears attributes such as read-only first so that the Delete can
                                // succeed; a failed delete is ignored and the writer below then
                                // tries to overwrite.
                                File.SetAttributes(path, FileAttributes.Normal);
                                File.Delete(path);
                            }
                        }
                        catch
                        {
                        }
                        // Writes the encoded getters so that the negated coordinate, and with it
                        // the rotation, goes to the file.
                        using (StreamWriter aSW = new StreamWriter(path))
                        {
                            //Get the calibration points standardized in a Unencoded rotation.
                            CorvusImageControl.CalibrationPoint uPoint = GetEncodedUpperCalibrationPoint();
                            CorvusImageControl.CalibrationPoint mPoint = GetMiddleCalibrationPoint();
                            CorvusImageControl.CalibrationPoint lPoint = GetEncodedLowerCalibrationPoint();

                            // The format is "X[e0],Y" for each point, in upper, middle, lower
                            // order, using invariant culture so the decimal point is always '.'.
                            string lineOne = uPoint.X.ToString(CultureInfo.InvariantCulture) + EncodeAorE(uPoint) + "," +
                                uPoint.Y.ToString(CultureInfo.InvariantCulture) + "," +
                                mPoint.X.ToString(CultureInfo.InvariantCulture) + EncodeAorE(mPoint) + "," + mPoint.Y.ToString(CultureInfo.InvariantCulture) + "," +
                                lPoint.X.ToString(CultureInfo.InvariantCulture) + EncodeAorE(lPoint) + "," + lPoint.Y.ToString(CultureInfo.InvariantCulture);
                            if (HasAuxCalibrationPoint)
                            {
                                CorvusImageControl.CalibrationPoint auxPt = GetAuxCalibrationPoint();
                                lineOne += "," + auxPt.X.ToString(CultureInfo.InvariantCulture) + EncodeAorE(auxPt) + "," + auxPt.Y.ToString(CultureInfo.InvariantCulture);
                            }
                            if (HasAux2CalibrationPoint)
                            {
                                CorvusImageControl.CalibrationPoint aux2Pt = GetAux2CalibrationPoint();
                                lineOne += "," + aux2Pt.X.ToString(CultureInfo.InvariantCulture) + EncodeAorE(aux2Pt) + "," + aux2Pt.Y.ToString(CultureInfo.InvariantCulture);
                            }
                            aSW.WriteLine(lineOne);
                            // Omitting a blank value leaves a one-line file, which
                            // LoadCalibrationPoints reads back as an empty cCVT_Used.
                            if (cCVT_Used.Trim() != string.Empty)
                            {
                                aSW.WriteLine(cCVT_Used);
                            }
                            aSW.Close();
                        }
                    }
                }
                else
                {
                    // Deleting a path that does not exist does not throw; other failures are
                    // ignored.
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns a new point with the rotation sign stripped, e.g. an encoded (-350, 420) for a
        /// 90 rotation comes back as (350, 420).
        /// </summary>
        public CorvusImageControl.CalibrationPoint GetUpperCalibrationPoint()
        {
            return new CorvusImageControl.CalibrationPoint(
                Math.Abs(cUpperCalibrationPoint.X),
                Math.Abs(cUpperCalibrationPoint.Y),
                cUpperCalibrationPoint.AorE);
        }
        /// <summary>
        /// Like GetUpperCalibrationPoint, strips the sign that a 270 rotation puts on lower X.
        /// </summary>
        public CorvusImageControl.CalibrationPoint GetLowerCalibrationPoint()
        {
            return new CorvusImageControl.CalibrationPoint(
                Math.Abs(cLowerCalibrationPoint.X),
                Math.Abs(cLowerCalibrationPoint.Y),
                cLowerCalibrationPoint.AorE);
        }
        /// <summary>
        /// The middle point carries no rotation sign, so its getter and setter have no encoded
        /// variants.
        /// </summary>
        public CorvusImageControl.CalibrationPoint GetMiddleCalibrationPoint()
        {
            return cMiddleCalibrationPoint.Copy();
        }
        public void SetMiddleCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cMiddleCalibrationPoint = pPoint.Copy();
        }
        /// <summary>
        /// True only when SameAs reports the upper point matching the middle, aux and lower points,
        /// and the lower point's X and Y are both nonzero.
        /// </summary>
        public bool IsIkeCalibration
        {
            get
            {
                bool sameMiddle = cUpperCalibrationPoint.SameAs(cMiddleCalibrationPoint);
                bool sameAux = cUpperCalibrationPoint.SameAs(cAuxCalibrationPoint);
                bool sameLower = cUpperCalibrationPoint.SameAs(cLowerCalibrationPoint);
                bool realLower = (cLowerCalibrationPoint.X != 0) && (cLowerCalibrationPoint.Y != 0);
                if (sameMiddle &&
                    sameAux &&
                    sameLower)
                {
                    return realLower;
                }
                return false;
            }
        }

        /// <summary>
        /// Stores a copy of the point; the caller must also set HasAuxCalibrationPoint for it to be
        /// saved or copied.
        /// </summary>
        public void SetAuxCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cAuxCalibrationPoint = pPoint.Copy();
        }
        public CorvusImageControl.CalibrationPoint GetAuxCalibrationPoint()
        {
            return cAuxCalibrationPoint.Copy();
        }
        public void SetAux2CalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cAux2CalibrationPoint = pPoint.Copy();
        }
        public CorvusImageControl.CalibrationPoint GetAux2CalibrationPoint()
        {
            return cAux2CalibrationPoint.Copy();
        }

        /// <summary>
        /// Returns the raw stored values, sign included, as needed for saving or comparing with the
        /// file.
        /// </summary>
        public CorvusImageControl.CalibrationPoint GetEncodedUpperCalibrationPoint()
        {
            return new CorvusImageControl.CalibrationPoint(
                cUpperCalibrationPoint.X,
                cUpperCalibrationPoint.Y,
                cUpperCalibrationPoint.AorE);
        }
        public CorvusImageControl.CalibrationPoint GetEncodedLowerCalibrationPoint()
        {
            return new CorvusImageControl.CalibrationPoint(
                cLowerCalibrationPoint.X,
                cLowerCalibrationPoint.Y,
                cLowerCalibrationPoint.AorE);
        }
        /// <summary>
        /// Takes a point whose signs already encode a rotation and updates cRotation from it; used
        /// when loading.
        /// </summary>
        public void SetEncodedUpperCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cUpperCalibrationPoint = pPoint.Copy();
            DecodeRotation();
        }
        public void SetEncodedLowerCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cLowerCalibrationPoint = pPoint.Copy();
            DecodeRotation();
        }
        /// <summary>
        /// Takes plain coordinates and re-applies the current cRotation as a sign; used when a user
        /// sets a point.
        /// </summary>
        public void SetUpperCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cUpperCalibrationPoint = pPoint.Copy();
            EncodeRotation();
        }
        public void SetLowerCalibrationPoint(CorvusImageControl.CalibrationPoint pPoint)
        {
            cLowerCalibrationPoint = pPoint.Copy();
            EncodeRotation();
        }
        /// <summary>
        /// Rotates the thumbnail from its old orientation to the new one, then re-encodes the
        /// signs. E.g. going from 90 to 180 applies Rotate270, which undoes 90, then Rotate180.
        /// </summary>
        public void SetRotation(int pRotation)
        {
            // The first switch undoes the current rotation, so the thumbnail is back at 0 before
            // the new one is applied; values other than 90, 180 and 270 leave it unchanged.
            if (cThumbnailImage != null)
            {
                switch (cRotation)
                {
                    case 90:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        }
                    case 180:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        }
                    case 270:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        }
                }
            }
            // Stored before normalising; EncodeRotation below brings it into 0–359.
            cRotation = pRotation;
            if (cThumbnailImage != null)
            {
                switch (cRotation)
                {
                    case 90:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        }
                    case 180:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        }
                    case 270:
                        {
                            cThumbnailImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        }
                }
            }
            // Rewrites the coordinate signs so the new rotation survives a save and reload.
            EncodeRotation();
        }
        /// <summary>
        /// Decodes first, so the result follows the signs even after a SetEncoded call or a load.
        /// </summary>
        public int GetRotation()
        {
            DecodeRotation();
            return cRotation;
        }
        /// <summary>
        /// Writes cRotation into the signs: 90 negates upper X, 180 negates upper Y, 270 negates
        /// lower X. Any other value leaves all four positive and so decodes as 0.
        /// </summary>
        private void EncodeRotation()
        {
            // Zero cannot carry a sign, so an all-zero upper and lower pair is replaced by 4000s
            // first. A rotation set before calibration then survives, e.g. 90 stores upper X as
            // -4000.
            if (cUpperCalibrationPoint.X == 0 &&
                cUpperCalibrationPoint.Y == 0 &&
                    cLowerCalibrationPoint.X == 0 &&
                    cLowerCalibrationPoint.Y == 0)
            {
                cUpperCalibrationPoint.X = 4000;
                cUpperCalibrationPoint.Y = 4000;
                cLowerCalibrationPoint.X = 4000;
                cLowerCalibrationPoint.Y = 4000;
            }

            // Clears any old sign before the new one is set, so a change from 90 to 180 does not
            // leave upper X negative.
            cUpperCalibrationPoint.X = Math.Abs(cUpperCalibrationPoint.X);
            cUpperCalibrationPoint.Y = Math.Abs(cUpperCalibrationPoint.Y);
            cLowerCalibrationPoint.X = Math.Abs(cLowerCalibrationPoint.X);
            cLowerCalibrationPoint.Y = Math.Abs(cLowerCalibrationPoint.Y);
            // Normalises into 0–359, e.g. -90 becomes 270 and 450 becomes 90.
            while (cRotation >= 360)
                cRotation -= 360;
            while (cRotation < 0)
                cRotation += 360;

            // Only one coordinate is negated, which DecodeRotation depends on when it tests the
            // signs in the same order.
            if (cRotation == 90)
            {
                cUpperCalibrationPoint.X = -cUpperCalibrationPoint.X;
            }
            else if (cRotation == 180)
            {
                cUpperCalibrationPoint.Y = -cUpperCalibrationPoint.Y;
            }
            else if (cRotation == 270)
            {
                cLowerCalibrationPoint.X = -cLowerCalibrationPoint.X;
            }
        }
        /// <summary>
        /// Reads the rotation back from the signs in the order upper X, upper Y, lower X, taking
        /// the first negative one; with all positive it gives 0.
        /// </summary>
        private void DecodeRotation()
        {
            cRotation = 0;
            if (cUpperCalibrationPoint.X < 0)
            {
                cRotation = 90;
            }
            else if (cUpperCalibrationPoint.Y < 0)
            {
                cRotation = 180;
            }
            else if (cLowerCalibrationPoint.X < 0)
            {
                cRotation = 270;
            }
        }

        /// <summary>
        /// Updates the colour and point of the first measurement with the same label, or adds a new
        /// one. Labels compare with ordinal string equality, so a null label can match only another
        /// null.
        /// </summary>
        public void AddMeasurement(PointF pPoint, string pLabel, Color pColor)
        {
            foreach (Measurement aMeasurement in cMeasurements)
            {
                if (aMeasurement.cLabel == pLabel)
                {
                    aMeasurement.cPixelPoint = pPoint;
                    aMeasurement.cColor = pColor;
                    return;
                }
            }
            Measurement m = new Measurement();
            m.cPixelPoint = pPoint;
            m.cLabel = pLabel;
            m.cColor = pColor;
            cMeasurements.Add(m);
        }
        /// <summary>
        /// Removes every measurement carrying the label; a label not present leaves the list
        /// unchanged.
        /// </summary>
        public void RemoveMeasurement(string pLabel)
        {
            // Iterates a ToList snapshot so that removing from cMeasurements inside the loop does
            // not break the enumeration.
            foreach (Measurement aMeasurement in cMeasurements.ToList())
            {
                if (aMeasurement.cLabel == pLabel)
                {
                    cMeasurements.Remove(aMeasurement);
                }
            }
        }
    }
}
