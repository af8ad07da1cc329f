/*
 * A Windows Forms control that keeps a list of photographs as thumbnails and shows the selected
 * one with zoom, pan, magnifier, brightness, contrast, invert, grayscale and rotation. The user
 * then clicks calibration targets on it and measures heights, distances, wire diameters and
 * angles. AddImage fills the thumbnail list, and SetCurrentImage loads the chosen bitmap, reads
 * EXIF make and model, looks up target (CVT) and camera constants in XML folders and the registry,
 * and restores any saved calibration from the CorvusImageData item. Mouse handlers move through
 * the calibration stages, store the points back into that item and leave results in
 * cCurrentMeasurement, using a cached CamScene or, for SurveyLab images, the nested Ike range
 * model. Every redraw follows the same order: CreateDBgraphics, then DrawImage, then
 * ShowDBgraphics. The zoom, offsets, mode and calibration fields are shared state for all of these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using OBRAVO_CorvusImage_Filters;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Imaging;
using System.Text;
using BaseClasses;

namespace DrataTix
{
    public class CorvusImageControl : UserControl
    {
        /// <summary>
        /// Raised by the PoleLengthByRule getter when the scene has no CVT and heights are worked
        /// out from a pole length instead.
        /// </summary>
        public event GetPoleLengthByRuleDelegate GetPoleLengthByRuleEvent;

        // expects pole length in inches
        public double PoleLengthByRule
        {
            // With several subscribers the multicast call leaves in the out variable the value
            // written by the last handler invoked.
            get
            {
                if (this.GetPoleLengthByRuleEvent != null)
                {
                    double pole_length_in_inches;
                    this.GetPoleLengthByRuleEvent(out pole_length_in_inches);
                    return pole_length_in_inches;
                }
                else
                {
                    // 7.5 * 60 gives 450 inches, used when nothing is subscribed.
                    return 7.5 * 60d;
                }
            }
        }

        /// <summary>
        /// Raised at the end of SetCurrentImage, even if loading or calibration restore failed
        /// partway.
        /// </summary>
        public event EventHandler SetCurrentImageEvent;

        public TARGET_MODE cTargetMode;

        /// <summary>
        /// The bitmap being measured and drawn. The filters and RotateFlip change it in place, and
        /// Reset, reload and image changes dispose and replace it.
        /// </summary>
        public Bitmap cImage;
        /// <summary>
        /// Caller-supplied bitmap kept untouched so the Reset (reload) button can rebuild cImage
        /// from it instead of from the file.
        /// </summary>
        public Bitmap cViewedImage;
        /// <summary>
        /// Viewport offset in image-pixel units. A screen x is (image x + cLeftOffset) / cZoom, and
        /// ViewToImage inverts this.
        /// </summary>
        float cLeftOffset;
        float cTopOffset;
        /// <summary>
        /// Image pixels per screen pixel. Larger values show more of the image, and Zoom(true)
        /// divides it by 1.2 to magnify.
        /// </summary>
        float cZoom;
        /// <summary>
        /// The zoom ZoomToFit last computed. The zoom ladder builds each of its rows from it.
        /// </summary>
        float cZoomFit;
        /// <summary>
        /// The left, right and middle flags record which button started the current drag. MouseUp
        /// clears all three.
        /// </summary>
        bool cLeftDown;
        bool cRightDown;
        bool cMiddleDown;
        /// <summary>
        /// Last mouse position in client coordinates. Zoom(bool) uses it as the fixed point, and
        /// DrawMagnify centers on it.
        /// </summary>
        public Point cCursor;
        /// <summary>
        /// Client point where a drag began; ARBITRARY and DIAMETER measure from it to cCursor.
        /// </summary>
        Point cAnchor;
        /// <summary>
        /// Calibration clicks in image coordinates. MouseDown re-sorts them by Y once the last
        /// click arrives, so that upper is the top-most point.
        /// </summary>
        CalibrationPoint cCalibrationUpper;
        CalibrationPoint cCalibrationMiddle;
        CalibrationPoint cCalibrationLower;
        /// <summary>
        /// The two aux points start as zero-valued ESTIMATED points, so code that reads
        /// cCalibrationAux2.X or Y before calibration sees zeros rather than null.
        /// </summary>
        CalibrationPoint cCalibrationAux = new CalibrationPoint();
        CalibrationPoint cCalibrationAux2 = new CalibrationPoint();
        /// <summary>
        /// Degrees applied to cImage since it was loaded. It is kept to 0, 90, 180 or 270 and
        /// written back to the image data.
        /// </summary>
        int cRotation;
        /// <summary>
        /// Screen points of the three ANGLE clicks. cAngleStep counts clicks 0 to 2, and
        /// cAngleComplete is set on the third click.
        /// </summary>
        public Point cAngleStart;
        public Point cAngleCenter;
        public Point cAngleEnd;
        public int cAngleStep;
        public bool cAngleComplete;
        bool cUseWireSizeMenu;
        /// <summary>
        /// Screen endpoints of the drag guide. DrawAlphaBlendedWireSelectionGuide reads these
        /// fields, so they must be set before it is called.
        /// </summary>
        Point cWireSelectGuideStart;
        Point cWireSelectGuideEnd;
        public Form cParentForm;
        /// <summary>
        /// Makes WarnReadOnlyCalibration show its message once per control instance.
        /// </summary>
        bool cHasIssuedCalibrationWarning;
        bool cReadOnly;
        bool cAllowReferenceMeasurements;
        bool cDrawTaskDecorations;
        bool cEnableTaskNotes;
        /// <summary>
        /// When set, recalibrating, rotating or changing the target type asks for confirmation and
        /// clears the image's measurements.
        /// </summary>
        bool cClearMeasurementsOnCalibrate;
        /// <summary>
        /// Only changes the wording of those confirmation prompts, from ALL to RELATED.
        /// </summary>
        bool cDmtDataExists;
        /// <summary>
        /// Solved camera model, built lazily by SetScene. Setting it to null forces a rebuild the
        /// next time it is needed.
        /// </summary>
        CamScene cCameraScene;
        /// <summary>
        /// Off-screen bitmap sized to the client area. It is created on first use and dropped on
        /// resize, so the next CreateDBgraphics call rebuilds it at the new size.
        /// </summary>
        Bitmap cDrawingBuffer;
 
        public bool ReadOnly { get { return cReadOnly; } set { cReadOnly = value; } }
        public bool AllowReferenceMeasurements { get { return cAllowReferenceMeasurements; } set { cAllowReferenceMeasurements = value; } }
        public bool DrawTaskDecorations { get { return cDrawTaskDecorations; } set { cDrawTaskDecorations = value; } }
        public bool EnableTaskNotes { get { return cEnableTaskNotes; } set { cEnableTaskNotes = value; } }
        internal bool ClearMeasurementsOnCalibrate { get { return cClearMeasurementsOnCalibrate; } set { cClearMeasurementsOnCalibrate = value; } }
        internal bool DmtDataExists { get { return cDmtDataExists; } set { cDmtDataExists = value; } }

        public string CurrentImagePath { get { return cImagePath; } }
       
        /// <summary>
        /// Converts the client point to PointF and forwards it to the PointF overload.
        /// </summary>
        public double GetHeight(Point pLocationInViweport)
        {
            return GetHeight(new PointF(pLocationInViweport.X, pLocationInViweport.Y));
        }
    
        /// <summary>
        /// Builds the CamScene once, from the target distances, the lens-corrected calibration
        /// points, the image corners and the sensor and focal data, then solves it. The result
        /// stays cached until cCameraScene is set back to null. This requires cImage to be
        /// non-null, because the image size is read directly.
        /// </summary>
        private void SetScene()
        {
            if (cCameraScene == null)
            {
                cCameraScene = new CamScene();
                cCameraScene.cTargetDistMiddleToUpper = cTargetDistMiddleToUpper;
                cCameraScene.cTargetDistMiddleToLower = cTargetDistMiddleToLower;
                cCameraScene.cTargetDistAuxToUpper = cTargetDistAuxToUpper;
                cCameraScene.cTargetDistAux2ToUpper = cTargetDistAux2ToUpper;
                cCameraScene.cTargetHeight = cTargetHeight;
                cCameraScene.cCalibrationUpperBC = LensCorrect(cCalibrationUpper);
                cCameraScene.cCalibrationMiddleBC = LensCorrect(cCalibrationMiddle);
                cCameraScene.cCalibrationLowerBC = LensCorrect(cCalibrationLower);
                cCameraScene.cCalibrationAuxBC = LensCorrect(cCalibrationAux);
                cCameraScene.cCalibrationAux2BC = LensCorrect(cCalibrationAux2);
                cCameraScene.cImageOriginBC = LensCorrect(new FPOINT(0, 0));
                cCameraScene.cImageExtentsBC = LensCorrect(new FPOINT(cImage.Width, cImage.Height));
                cCameraScene.cImage_Height = this.cImage.Height;
                cCameraScene.cImage_Width = this.cImage.Width;
                cCameraScene.cCCDwidthMM = cSensorWidth;
                cCameraScene.cCCDheightMM = cSensorHeight;
                cCameraScene.cFocalLengthMM = cFocalLength;
               
                cCameraScene.SolveScene();
            }
        }

        /// <summary>
        /// Uses the point's X and Y only; its ACTUAL or ESTIMATED flag is ignored.
        /// </summary>
        public double GetHeight(CalibrationPoint pLocationInViweport)
        {
            return GetHeight(pLocationInViweport.PointF);
        }

        /// <summary>
        /// Returns the height of a client point using one of three models: Ike range geometry, the
        /// pole-length rule when no CVT is set, or the solved CVT camera scene.
        /// </summary>
        public double GetHeight(PointF pLocationInViweport)
        {
            // Called first even on the Ike path, so that cCameraScene exists and NoCVT can read
            // it.
            SetScene();
            if (cIsIke)
            {
                // PixelToInches counts rows up from the bottom of the image, which is why both the
                // target and the ground line are measured as cImage.Height minus Y.
                PointF Targ = ViewToImage(pLocationInViweport);
                // For SurveyLab images the single calibration click is stored as the upper point
                // and acts as the ground line.
                PointF lGroundLine = cCalibrationUpper.PointF;

                double dInchesTarget = 0;
                Ike lClsIke = new Ike(this.IkeVerticalFOVradians, this.cIkeRangeInches, this.cIkePitchRadians, this.cIkeRollRadians, this.cImage.Height);
                dInchesTarget = lClsIke.PixelToInches(cImage.Height - Targ.Y);
                double dInchesGroundLine = lClsIke.PixelToInches(cImage.Height - lGroundLine.Y);
                // X equal to 0 with a non-zero Y is the marker the groundline offset dialog
                // writes. Y then holds an offset in inches, and subtracting it lowers the ground
                // line so every height grows by that amount.
                if (cCalibrationAux2.X == 0 && cCalibrationAux2.Y != 0)
                {
                    // wall mounted ike
                    dInchesGroundLine -= this.cCalibrationAux2.Y;
                }
                // The result is the distance between the two rows in the Ike model's inches. For
                // example, 300 at the target minus 40 at the ground line gives 260.
                dInchesTarget -= dInchesGroundLine;
                return dInchesTarget;
            }
            else if (NoCVT)
            {
                PointF Targ = ViewToImage(pLocationInViweport);
                FPOINT TargBC = LensCorrect(Targ);

                // The event is raised on every call, so the pole length can change between
                // measurements.
                double pole_length = PoleLengthByRule;

                return cCameraScene.GetHeightByRule(TargBC, pole_length);
            }
            else
            {
                PointF Targ = ViewToImage(pLocationInViweport);
                // Every point is lens-corrected before it reaches CamScene, the same way SetScene
                // corrects the calibration points.
                FPOINT TargBC = LensCorrect(Targ);
            
                return cCameraScene.GetHeight(TargBC);
            }
        }

        /// <summary>
        /// Returns screen pixels per inch near the given client point. DIAMETER uses this to size
        /// its guide band, and Ike ARBITRARY uses it to turn a drag into inches.
        /// </summary>
        private float PixelsPerInchAtCurrentZoom(Point pLocationInViweport)
        {
            if (cIsIke)
            {
                SetScene();

                // Special Case for SurveyLab
                PointF lLocationInImage = ViewToImage(pLocationInViweport);

                // The Ike model is non-linear, so the scale is taken locally: the inches between
                // this row and the next one down are the size of a single pixel.
                Ike lClsIke = new Ike( this.IkeVerticalFOVradians, this.cIkeRangeInches, this.cIkePitchRadians, this.cIkeRollRadians, this.cImage.Height);
                double lInchesBottomPixel = lClsIke.PixelToInches(cImage.Height - lLocationInImage.Y);
                lInchesBottomPixel -= lClsIke.PixelToInches(cImage.Height - lLocationInImage.Y - 1);
                // For example, if one row spans 0.25 inch, there are 4 image pixels per inch.
                double lPixelsPerInch = 1 / lInchesBottomPixel;
                
                // Dividing by cZoom turns image pixels into screen pixels: 4 per inch at zoom 2
                // gives 2 on screen.
                return (float)(lPixelsPerInch / cZoom);
            }
            SMGeoFunctions lSMGeoFunctions = new SMGeoFunctions();

            // The camera path uses one scale for the whole image: the lens-corrected pixel
            // distance between the upper and lower targets over their known separation in inches.
            FPOINT locU = LensCorrect( cCalibrationUpper);
            FPOINT locL = LensCorrect( cCalibrationLower);

            // With the 18 inch defaults this is 36 inches, so 360 image pixels between the targets
            // gives 10 pixels per inch, or 2 screen pixels per inch at zoom 5.
            double lCalibratedInches = cTargetDistMiddleToUpper + cTargetDistMiddleToLower;
            double TopToBottomPixelDist = lSMGeoFunctions.PtPtDist(locU, locL);

            double PixelsPerInch = TopToBottomPixelDist / lCalibratedInches;
            PixelsPerInch /= cZoom;

            return (float)PixelsPerInch;
        }

        /// <summary>
        /// Returns the origin for a null point. Otherwise it corrects X and Y and copies the ACTUAL
        /// or ESTIMATED flag across by casting.
        /// </summary>
        public FPOINT LensCorrect( CalibrationPoint pInput)
        {
            if (pInput == null)
            {
                return new FPOINT(0.0, 0.0);
            }

            FPOINT lPoint = LensCorrect(new PointF((float)pInput.X, (float)pInput.Y));
            lPoint.AorE = (Corvus.Core.Constants.AXIS.AOE)pInput.AorE;

            return lPoint;
        }
        /// <summary>
        /// Like the other overloads, a null input gives the origin rather than an exception.
        /// </summary>
        public FPOINT LensCorrect( FPOINT pInput )
        {
            if (pInput == null)
            {
                return new FPOINT(0.0, 0.0);
            }
            return LensCorrect(new PointF((float)pInput.X, (float)pInput.Y));
        }

        /// <summary>
        /// Applies the cLensCorrect distortion polynomial about the image center and returns image
        /// coordinates. When no image is loaded the point is returned unchanged.
        /// </summary>
        public FPOINT LensCorrect( PointF pInputf)
        {
            FPOINT pInput = new FPOINT(pInputf);
            if (cImage == null)
            {
                return pInput;
            }
            else
            {
                // Coordinates are first taken relative to the image center, so the correction
                // grows with distance from the middle.
                FPOINT imageCenter = new FPOINT(cImage.Width / 2d, cImage.Height / 2d);
                pInput.X -= imageCenter.X;
                pInput.Y -= imageCenter.Y;
                // Scales so that half of the larger image side becomes 1500 units, which keeps
                // cLensCorrect independent of resolution. A 4000 x 3000 image gives 1500 / 2000 =
                // 0.75.
                float normalizer = (float)(1500d / Math.Max((cImage.Width / 2), (cImage.Height / 2)));
                pInput.X *= normalizer;
                pInput.Y *= normalizer;
                // Each axis is multiplied by 1 + cLensCorrect * (|axis| / 150)^2. At 1500 units
                // with 0.000025 that is 1 + 0.0025, so 1500 becomes 1503.75, and back in the 4000
                // x 3000 image x = 4000 moves out to 4005.
                pInput.X *= (Math.Pow(Math.Abs(pInput.X) / 150, 2) * cLensCorrect + 1);
                pInput.Y *= (Math.Pow(Math.Abs(pInput.Y) / 150, 2) * cLensCorrect + 1);
                // Each axis is then scaled again by a factor from the other axis. This runs after
                // the two lines above, so the X step below uses the already-updated Y.
                pInput.Y *= (Math.Pow(Math.Abs(pInput.X) / 150, 2) * cLensCorrect + 1);
                pInput.X *= (Math.Pow(Math.Abs(pInput.Y) / 150, 2) * cLensCorrect + 1);
                // Undoes the normalizing scale and the centering so the result is again in image
                // pixels.
                pInput.X /= normalizer;
                pInput.Y /= normalizer;
                pInput.X += imageCenter.X;
                pInput.Y += imageCenter.Y;
                return pInput;
            }
        }

        double CameraAngle()
        {
            return 0.039269908169872414;
        }
    
        /// <summary>
        /// Target geometry in inches from the selected CVT XML. A value of -1 for an aux distance
        /// means that target has no aux point, and every aux step checks for a value above 0.
        /// </summary>
        double cTargetDistMiddleToUpper=18.0;
        double cTargetDistAuxToUpper=-1;
        double cTargetDistAux2ToUpper=-1;
        double cTargetDistMiddleToLower=18.0;
        /// <summary>
        /// The ground distance of the lower target. If all three of these distances are exactly 1.0
        /// and no scene exists yet, NoCVT reports true.
        /// </summary>
        double cTargetHeight=20.0 ;
        /// <summary>
        /// The ARBITRARY distance divides lens-corrected X by this before passing points to
        /// CamScene, so 1.0 leaves them unchanged.
        /// </summary>
        double cPixelAspectRatio=1.0 ;
        /// <summary>
        /// Path of the image SetCurrentImage last loaded. The Reset button reloads from it when
        /// there is no cViewedImage.
        /// </summary>
        string cImagePath = string.Empty;
        /// <summary>
        /// DIAMETER guide tuning in screen pixels: the first 32 pixels of drag count as 1/16 inch,
        /// and each further 4 pixels adds another 1/16.
        /// </summary>
        const double cMinGuideLength = 32;
        const double cGuideTick = 4;
        /// <summary>
        /// Thirty-two symbols. Each 5-bit value produced by ToBase32String indexes one character.
        /// </summary>
        const string ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";

        // The following fields are defined as public because they are set externally
        public double cCurrentMeasurement = 20.0;

        /// <summary>
        /// Copied into the control's Text by ParentForm_Shown.
        /// </summary>
        public string cProjectName = "Corvus Measure";

        // zoom related
        const float cZoomPickAmount = 1.75f;
        /// <summary>
        /// Screen gap between a marker and its label; DeCollide uses the same gap when it flips a
        /// label to the left side.
        /// </summary>
        const int cLabelOffset = 20;
        /// <summary>
        /// Factor applied to cZoom by each wheel step.
        /// </summary>
        public const float cZoomAmount = 1.2f;
        /// <summary>
        /// Magnifier enlargement. The panel shows an image region 1/scale of its own size, so 3
        /// shows 56 image pixels in a 168-pixel panel.
        /// </summary>
        int cMagnifierScale = 3;

        // thumbnail related
        int thumbnailWidth = 100;
        /// <summary>
        /// Thumbnail size for generated thumbnails. ActivateCorvusImageControl recalculates it from
        /// the list width at a 640:480 ratio.
        /// </summary>
        int thumbnailHeight = 70;
  
        string cCVTname=string.Empty;
        string cCameraMakeModel=string.Empty;
        /// <summary>
        /// Image points clicked in LENS_CALIBRATE mode. DrawLensCalibrationPoints draws them as red
        /// markers.
        /// </summary>
        public List<PointF> cLensCalibrationPoints = new List<PointF>();

        /// <summary>
        /// When not empty, this replaces the common application-data root used to find
        /// SupportedCVTs and SupportedCameras, for every instance.
        /// </summary>
        public static string cAlternateCameraCVTpath = String.Empty;
        /// <summary>
        /// Static, so a missing-camera warning for one make and model appears once per process
        /// across all controls.
        /// </summary>
        static StringCollection gAlreadyIssuedWarnings = new StringCollection();

        public CorvusImageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the key by hashing it with MD5 and encoding the 16 hash bytes as 26 base-32
        /// characters. On a mismatch it sets cLoaded false, shows a message and calls
        /// Application.Exit.
        /// </summary>
        public void ActivateCorvusImageControl(string pKey)
        {
            MD5CryptoServiceProvider lclsMD5 = new MD5CryptoServiceProvider();
            byte[] lBytes = Encoding.UTF8.GetBytes(pKey);
            string lKey = ToBase32String(lclsMD5.ComputeHash(lBytes)).Trim();
            if (lKey != "V9NZ6GRF62PMSCY7V5H6ASGGRX")
            {
                // With cLoaded false, the paint and mouse handlers return at once, so the control
                // stays inert.
                cLoaded = false;
                CorvusImage_MessageBox.Show("This copy of CorvusImageViewer is not licensed for development of new products.", "Not Licensed");
                Application.Exit();
                return;
            }
       
            // set up the zoom slider
            thumbnailWidth = thumbnailsListBox.ClientRectangle.Width - 4;
            // Keeps thumbnails at a 640:480 shape. For example, a 120-pixel width gives a height
            // of 90.
            thumbnailHeight = thumbnailWidth * 480 / 640;
            thumbnailsListBox.ItemHeight = thumbnailHeight;

            // The wheel and key handlers are only attached here, so each call adds another
            // subscription and another seven zoom rows.
            this.MouseWheel += new MouseEventHandler(on_MouseWheel);
            this.KeyDown += new KeyEventHandler(this.CorvusImageMeasureForm_KeyDown);

            const int lNumZoomerScales = 7;
            // Seven rows share the list height. Row content is drawn by listBoxZoom_DrawItem, and
            // the item strings are not shown.
            listBoxZoom.ItemHeight = listBoxZoom.ClientRectangle.Height / lNumZoomerScales;
            for (int scales = 0; scales < lNumZoomerScales; scales++)
            {
                this.listBoxZoom.Items.Add(scales.ToString());
            }

            panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
        }

        /// <summary>
        /// Packs the bytes into 5-bit groups starting from the least significant bit of each byte,
        /// and maps each group through ValidChars. Five input bytes yield eight characters.
        /// </summary>
        private string ToBase32String(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            // 8bits per byte = 0-256
            // 5 bits able to encode 0-32
            byte lNumberRead;
            int number;  // number from 0-31, the index into ValidChars 

            // bitsLeftOver minus 5 is the index of the next unread bit in bytes[i]. Starting at 5
            // means bit 0 of the first byte.
            int bitsLeftOver = 5;
            int i = 0;
            while (i < bytes.Length)
            {
                // More than 8 means fewer than five bits remain in this byte. The top bits of
                // bytes[i] are taken and the low bits of the next byte fill the rest of the group.
                if (bitsLeftOver > 8)
                {
                    lNumberRead = (byte)(bytes[i++] >> (bitsLeftOver - 5)); // this means right shift 
                    // At the last byte there is nothing to borrow, so the final character uses
                    // only the remaining high bits.
                    if (i != bytes.Length)
                    {
                        lNumberRead |= (byte)((byte)(bytes[i] << (16 - bitsLeftOver)) >> 3);
                    }
                    bitsLeftOver -= 3;

                }
                else if (bitsLeftOver == 8)
                {
                    lNumberRead = (byte)(bytes[i++] >> 3);
                    bitsLeftOver -= 3;
                }
                else
                {
                    // Fewer than 8: shifting left and then right by 3 keeps the five bits starting
                    // at the current bit. For example, at bit 2 this keeps bits 2 to 6.
                    lNumberRead = (byte)((byte)(bytes[i] << (8 - bitsLeftOver)) >> 3);
                    bitsLeftOver += 5;
                }
                number = lNumberRead;
                sb.Append(ValidChars[number]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turning buffering off frees the off-screen bitmap. CreateDBgraphics and ShowDBgraphics
        /// then draw straight to the control.
        /// </summary>
        public bool UseDoubleBuffering
        {
            get { return this.cUseDoubleBuffering; }
            set 
            {
                cUseDoubleBuffering = value;
                if (cUseDoubleBuffering == false)
                {
                    if (cDrawingBuffer != null)
                    {
                        cDrawingBuffer.Dispose();
                        cDrawingBuffer = null;
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                }
            }
        }

        // Use the following method to create a graphics pBuffer on the double buffer instead directly on the form
        public Graphics CreateDBgraphics()
        {
            // The caller owns the returned Graphics and must dispose of it. Without buffering it
            // draws directly on the window.
            if (!cUseDoubleBuffering)
            {
                return this.CreateGraphics();
            }
            else
            {
                if (this.cDrawingBuffer == null)
                {
                    // The buffer is created lazily at the current client size. SizeChanged
                    // disposes of it so that the next call matches the new size.
                    cDrawingBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
                }
            
                return Graphics.FromImage(cDrawingBuffer);
            }
        }

        // use this method to blit the cDrawingBuffer onto the display
        public void ShowDBgraphics()
        {
            // Does nothing when buffering is off, when no image is loaded or when no buffer has
            // been drawn yet.
            if (cUseDoubleBuffering)
            {
                if (cImage != null)
                {
                    if (cDrawingBuffer != null)
                    {
                        using (Graphics lGraphics = this.CreateGraphics())
                        {
                            // copy the pBuffer to the screen (no stretching or cropping)
                            lGraphics.DrawImageUnscaled(cDrawingBuffer, 0, 0);
                            lGraphics.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws when buffering is off or nothing has been drawn, and the menu handler turns
        /// either case into a message.
        /// </summary>
        public void CopyDBgraphicsToClipboard()
        {
            if (!cUseDoubleBuffering)
            {
                throw new Exception("Double buffering is disabled");
            }

            if ((cImage == null) || ( cDrawingBuffer == null ))
            {
                throw new Exception("No image loaded");
            }

            // resize the viewport if too big
            double scale = Math.Min(1.0, 800.0 / Math.Max(cDrawingBuffer.Width, cDrawingBuffer.Height));
            // Scales the longest side down to at most 800 pixels: 1600 x 1200 becomes 800 x 600,
            // while smaller buffers keep scale 1.
            int lWidth = (int)(cDrawingBuffer.Width * scale);
            int lHieght = (int)(cDrawingBuffer.Height * scale);
            using (Bitmap lDestBitmap = new Bitmap(lWidth, lHieght))
            {
                using (Graphics lDestGraphics = Graphics.FromImage(lDestBitmap))
                {
                    lDestGraphics.DrawImage(cDrawingBuffer, 0, 0, lWidth, lHieght);
                    Clipboard.SetImage(lDestBitmap);
                }
            }
        }

        /// <summary>
        /// Keeps the given bitmap as cViewedImage and measures on a copy, so filters and rotation
        /// never touch the caller's bitmap and Reset can restore from it.
        /// </summary>
        public void SetViewBitmap(Bitmap pViewOnlyBitmap)
        {
            this.cViewedImage = pViewOnlyBitmap;
            if (this.cImage != null)
            {
                this.cImage.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }

            this.cImage = new Bitmap(this.cViewedImage);
            this.cRotation = 0;
            // ZoomToFit runs before the thumbnail update because it reads the new cImage size.
            this.ZoomToFit();
            thumbnail.SetImage(cImage);
        }

        /// <summary>
        /// Reads the vertical field of view for the Ike model from the current user's registry,
        /// stored in degrees and returned in radians. It writes the built-in default when the key
        /// is missing and falls back to it if the value does not convert.
        /// </summary>
        private double IkeVerticalFOVradians
        {
            get
            {
                double lRadiansFOV = 0.4631751768227005;
                string lKeyName = "Software\\Prometheus\\IkeV1";
                string name = "DegreesFOV";
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(lKeyName);
                if (myKey == null)
                {
                    myKey = Registry.CurrentUser.CreateSubKey(lKeyName);
                    myKey.SetValue(name, lRadiansFOV * 180.0 / Math.PI);
                }
                try
                {
                    lRadiansFOV = Convert.ToDouble(myKey.GetValue(name, lRadiansFOV)) * Math.PI / 180.0;
                }
                catch
                {
                    lRadiansFOV = 0.4631751768227005;
                }
                myKey.Close();
                return lRadiansFOV;
            }
        }

        /// <summary>
        /// Besides storing the flag, this relabels the calibrate button: one click selecting the
        /// ground line replaces the multi-target calibration.
        /// </summary>
        public bool cIsIke { get { return this.cIsIkeStore; } set { cIsIkeStore = value; if (value) this.buttonCalibrate.Text = "Select GL"; else this.buttonCalibrate.Text = "Calibrate"; } }

        /// <summary>
        /// Reports the scene's own flag once a scene exists. Before that it infers the flag from
        /// all three target distances being exactly 1.0.
        /// </summary>
        public bool NoCVT
        {
            get
            {
                if (cCameraScene != null)
                {
                    return cCameraScene.NoCVT;
                }
                else
                {
                    return (cTargetHeight == 1.0 && cTargetDistMiddleToLower == 1.0 && cTargetDistMiddleToUpper == 1.0);
                }
            }
        }

        /// <summary>
        /// Distance reported by the rangefinder, in inches. SetCurrentImage reads it from EXIF for
        /// SurveyLab images, and 1200 is used otherwise.
        /// </summary>
        double cIkeRangeInches = 1200.0;
        string cIkeNote = string.Empty;

        /// <summary>
        /// Reads pitch and roll, in degrees, from the third and fourth comma-separated fields of
        /// the SurveyLab note and stores their absolute values as radians.
        /// </summary>
        void PopulateIkeData()
        {
            if (this.cIsIke)
            {
                // Parse Ike Note for more data
                try
                {
                    string[] lValues = cIkeNote.Split(new char[] { ',' });
                    double lPitchDegrees = Math.Abs(Convert.ToDouble(lValues[2], CultureInfo.InvariantCulture));
                    this.cIkePitchRadians = lPitchDegrees * Math.PI / 180.0;

                    double lRollDegrees = Math.Abs(Convert.ToDouble(lValues[3], CultureInfo.InvariantCulture));
                    this.cIkeRollRadians = lRollDegrees * Math.PI / 180.0;
                }
                catch
                {
                    // A short or unparsable note leaves pitch at 0 and leaves roll at whatever was
                    // set before.
                    this.cIkePitchRadians = 0;
                }
            }
            else
            {
                // For other images the range and pitch go back to neutral values so that nothing
                // from a previous Ike image is carried over.
                cIkeRangeInches = 1200.0;
                this.cIkePitchRadians = 0;
            }
        }

        /// <summary>
        /// Skips any list item that is not CorvusImageData, so the count can be lower than
        /// GetImageCount.
        /// </summary>
        public List<CorvusImageData> GetImagesList()
        {
            var lCorvusImageDataList = new List<CorvusImageData>();

            foreach (var lItem in this.thumbnailsListBox.Items)
            {
                if (lItem is CorvusImageData)
                {
                    lCorvusImageDataList.Add(lItem as CorvusImageData);
                }
            }

            return lCorvusImageDataList;
        }

        /// <summary>
        /// Makes the given list item the working image. It loads the bitmap and EXIF data, switches
        /// to Ike mode for SurveyLab images, loads the target and camera constants, restores saved
        /// calibration and rotation, picks the next mode, redraws and raises SetCurrentImageEvent.
        /// </summary>
        public void SetCurrentImage(int pImageIndex)
        {
            // The cached scene belongs to the previous image's points and constants, so it is
            // dropped before anything else.
            cCameraScene = null;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            cRotation = 0;
            string lMake = "unset";
            string lModel = "unset";
            cLensCorrect = 1.0;
            CorvusImageData lImageData = null;
            try
            {
                // With an empty list this returns here, inside the try, so neither the exception
                // below nor SetCurrentImageEvent happens.
                if (thumbnailsListBox.Items.Count < 1)
                {
                    return;
                }

                // Sets the selection only when it differs, because the SelectedIndexChanged
                // handler calls this method again.
                if (this.thumbnailsListBox.SelectedIndex != pImageIndex)
                {
                    this.thumbnailsListBox.SelectedIndex = pImageIndex;
                }

                lImageData = (CorvusImageData)thumbnailsListBox.Items[pImageIndex];
                cImagePath = lImageData.cImagePath;

                if (this.cImage != null)
                {
                    this.cImage.Dispose();
                    this.cImage = null;
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                }

                ExifReader r = new ExifReader(cImagePath);
                // cRotation is reset to 0 because this is a freshly loaded, unrotated bitmap; the
                // saved rotation is applied later.
                this.cImage = CorvusBitmap.FromFile(cImagePath);

                this.cRotation = 0;
                cIsIke = false;

                // ----------------------------
                // Get camera Lens Correction constant from EXIF data, if possible
                try
                {
                    // The placeholder text stays when reading the make or model throws.
                    this.cExifData = "No EXIF data available";
                    this.cExifData = r.GetMake() + Environment.NewLine + r.GetModel();
                }
                catch
                {
                    // use the global value
                }
                // These reads sit outside the inner try, so a failure jumps to the outer catch
                // with Ike mode off and lMake still set to unset.
                lMake = r.GetMake().Trim().ToUpper();
                lModel = r.GetModel().Trim().ToUpper();
                this.cLensCorrect = 0;
                // A SurveyLab make switches the control into Ike mode: one ground-line click
                // replaces target calibration, and heights come from range, pitch and field of
                // view.
                if (lMake.ToUpper().Contains("SURVEYLAB"))
                {
                    this.cIsIke = true;
                    cIkeRangeInches = r.GetIkeDist();
                    cIkeNote = r.GetIkeNote();
                    PopulateIkeData();
                }
                if (this.cIsIke)
                {
                    this.cExifData = this.cExifData + Environment.NewLine + "Range : " + cIkeRangeInches.ToString();
                    this.cExifData = this.cExifData + Environment.NewLine + "Pitch : " + (cIkePitchRadians * 180 / Math.PI).ToString("0.#");
                    this.cExifData = this.cExifData + Environment.NewLine + "Roll : " + (cIkeRollRadians * 180 / Math.PI).ToString("0.#");
                    this.cExifData = this.cExifData + Environment.NewLine + "IkeNote : " + this.cIkeNote.ToString();
                }
            }
            catch
            {
            }

            // Reached when the index was out of range or the item was not CorvusImageData. Any
            // other failure above is swallowed.
            if (lImageData == null)
            {
                throw new Exception("Unable to retrieve image data");
            }

            var lCameraConstantsList = new List<CameraConstants>();

            string rootdir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (!rootdir.EndsWith("\\"))
            {
                rootdir = rootdir + "\\";
            }
            // The default root is the common application-data folder plus Galrovik;
            // cAlternateCameraCVTpath replaces the whole root when it is set.
            rootdir = rootdir + "Galrovik\\";
            if (cAlternateCameraCVTpath != string.Empty)
            {
                rootdir = cAlternateCameraCVTpath;
            }
            if (!rootdir.EndsWith("\\"))
            {
                rootdir = rootdir + "\\";
            }
            string cvtdirectory = rootdir + "SupportedCVTs\\";
            string cameradirectory = rootdir + "SupportedCameras\\";

            // Either array stays null if its folder is missing. The foreach loops below then throw
            // inside their own try blocks and load nothing.
            string[] CVTFiles=null;
            try
            {
                CVTFiles = Directory.GetFiles(cvtdirectory, "*.xml");
            }
            catch { }

            string[] ModelFiles=null ;
            try
            {
                ModelFiles=Directory.GetFiles(cameradirectory,"*.xml");
            } 
            catch
            {
            }

            string lKeyName = "Software\\Prometheus\\Target";
            string lKey="SelectedCVT";
            // The registry holds the default CVT name and is seeded with a default when the key is
            // missing. A CVT name saved with the image takes priority over it.
            RegistryKey myKey = Registry.CurrentUser.OpenSubKey(lKeyName);
            if (myKey == null)
            {
                myKey = Registry.CurrentUser.CreateSubKey(lKeyName);
                try
                {
                    myKey.SetValue(lKey, "White 13 Foot");
                }
                catch
                {
                }
            }
            string lCVTtoSearch=myKey.GetValue(lKey,string.Empty).ToString();
            myKey.Close();
            // If no file matches, the main target distances keep their previous values, whether
            // from the last image or the field defaults.
            bool lFoundCVT = false;
            cCVTname = string.Empty;
            if (lImageData.cCVT_Used.Trim() != string.Empty)
            {
                lCVTtoSearch = lImageData.cCVT_Used.Trim();
            }

            // Extract User Selected CVT
            try
            {
                foreach (string fn in CVTFiles)
                {
                    if (lFoundCVT == true)
                    {   
                        break;
                    }
                    try
                    {
                        // The aux distances are reset before each file so that a matching target
                        // without aux attributes ends with no aux stages.
                        cTargetDistAuxToUpper = -1;
                        cTargetDistAux2ToUpper = -1;
                        XmlDocument doc = new XmlDocument();
                        doc.Load(fn);
                        foreach (XmlNode node in doc.ChildNodes)
                        {
                            if (lFoundCVT == true)
                            {
                                break;
                            }
                            // Expected layout: a CVT root whose TARGETS children carry a NAME
                            // attribute and the distances as attributes, compared
                            // case-insensitively after trimming.
                            if (node.Name.ToUpper().Trim() == "CVT")
                            {
                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    if (lFoundCVT == true)
                                    {
                                        break;
                                    }
                                    if (child.Name.Trim().ToUpper() == "TARGETS")
                                    {
                                        foreach (XmlAttribute atr in child.Attributes)
                                        {
                                            if (atr.Name.ToUpper().Trim() == "NAME"&&atr.Value.Trim()==lCVTtoSearch.Trim())
                                            {
                                                lFoundCVT = true;
                                                cCVTname= atr.Value.Trim();
                                                // Once the name matches, a second pass over the same
                                                // attributes reads each known distance. An
                                                // unparsable number throws and is swallowed, which
                                                // leaves the rest of that element unread.
                                                foreach (XmlAttribute catr in child.Attributes)
                                                {
                                                    if (catr.Name.ToUpper().Trim() == "MiddleTargetToUpperTarget".ToUpper())
                                                    {
                                                        cTargetDistMiddleToUpper = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                    else if (catr.Name.ToUpper().Trim() == "MiddleTargetToLowerTarget".ToUpper())
                                                    {
                                                        cTargetDistMiddleToLower = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                    else if (catr.Name.ToUpper().Trim() == "AuxTargetToUpperTarget".ToUpper())
                                                    {
                                                        cTargetDistAuxToUpper = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                    else if (catr.Name.ToUpper().Trim() == "AuxTarget2ToUpperTarget".ToUpper())
                                                    {
                                                        cTargetDistAux2ToUpper = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                    else if (catr.Name.ToUpper().Trim() == "LowerTargetToGround".ToUpper())
                                                    {
                                                        cTargetHeight = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                    else if (catr.Name.ToUpper().Trim() == "PixelAspectRatio".ToUpper())
                                                    {
                                                        cPixelAspectRatio = Convert.ToDouble(catr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            // Fallback constants used when no camera entry matches: small distortion and a 5 x 4
            // mm sensor.
            cLensCorrect=.000025;
            cSensorWidth=5;
            cSensorHeight=4;
            lCameraConstantsList.Clear();
            try
            {
                foreach (string fn in ModelFiles)
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(fn);
                        foreach (XmlNode node in doc.ChildNodes)
                        {
                            if (node.Name.ToUpper().Trim() == "CAMERA")
                            {
                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    // Each MODEL element under a CAMERA root becomes one
                                    // CameraConstants entry, with maker, name, optional sub-name,
                                    // distortion and sensor size.
                                    if (child.Name.ToUpper().Trim() == "MODEL")
                                    {
                                        CameraConstants lCam = new CameraConstants();
                                        foreach (XmlAttribute atr in child.Attributes)
                                        {
                                            if (atr.Name.ToUpper().Trim() == "MFG")
                                            {
                                                lCam.cMake = atr.Value.ToString().Trim();
                                            }
                                            else if (atr.Name.ToUpper().Trim() == "NAME")
                                            {
                                                lCam.cModel1 = atr.Value.ToString().Trim();
                                            }
                                            else if (atr.Name.ToUpper().Trim() == "SUBNAME")
                                            {
                                                lCam.cModel2 = atr.Value.ToString().Trim();
                                            }
                                            else if (atr.Name.ToUpper().Trim() == "DISTORTION")
                                            {
                                                lCam.cPinchshion = Convert.ToDouble(atr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                            }
                                            else if (atr.Name.ToUpper().Trim() == "SENSORWIDTH")
                                            {
                                                lCam.cSensorWidth = Convert.ToDouble(atr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                            }
                                            else if (atr.Name.ToUpper().Trim() == "SENSORHEIGHT")
                                            {
                                                lCam.cSensorHeight = Convert.ToDouble(atr.Value.ToString().Trim(), CultureInfo.InvariantCulture);
                                            }
                                        }
                                        lCameraConstantsList.Add(lCam);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (this.cIsIke)
                {
                    cCVTname="ikeGPS";
                }

                // Prompts for a target type only when no CVT matched, the image is not Ike and the
                // mode is one that measures. Unless message boxes are suppressed, the default-CVT
                // dialog opens next.
                if (!lFoundCVT&&!this.cIsIke && this.cMode != MEASURE_MODE.LENS_CALIBRATE && this.cMode != MEASURE_MODE.VIEW_ONLY)
                {
                    CorvusImage_MessageBox.Show("No Calibrated Visual Target (CVT) is selected.  Select the CVT type being used.", "No CVT");
                    if (!CorvusImage_MessageBox.cSuppressMessageBoxes)
                    {
                        setTargetTypeToolStripMenuItem_Click(this, new EventArgs());
                    }
                }
                bool foundlens = false;
                foreach (CameraConstants lCamera in lCameraConstantsList)
                {
                    // A camera matches when the EXIF make starts with its maker and the model
                    // contains its name. When a sub-name is given the model must contain it too.
                    // The first match in file order wins.
                    if (lMake.Trim().ToUpper().StartsWith(lCamera.cMake.Trim().ToUpper()) && lModel.Trim().ToUpper().Contains(lCamera.cModel1.Trim().ToUpper()))
                    {
                        if (lCamera.cModel2 != string.Empty)
                        {
                            if (!lModel.Trim().ToUpper().Contains(lCamera.cModel2.Trim().ToUpper()))
                            {
                                continue;
                            }
                        }
                        cSensorWidth = lCamera.cSensorWidth;
                        cSensorHeight = lCamera.cSensorHeight;
                        // The camera's distortion value becomes cLensCorrect for every LensCorrect
                        // call on this image.
                        cLensCorrect = lCamera.cPinchshion;
                        foundlens = true;
                        cCameraMakeModel = lCamera.cMake + " " + lCamera.cModel1 + " " + lCamera.cModel2;
                        break;
                    }
                }

                // Shown at most once per control through warnCamNotFound, and at most once per
                // make and model per process through the static list.
                if (!foundlens && warnCamNotFound && !CorvusImage_MessageBox.cSuppressMessageBoxes && !this.cIsIke)
                {
                    warnCamNotFound = false;

                    // EXIF strings can contain NUL padding, so NULs become spaces before trimming.
                    string lMakeModel = lMake.Replace('\0', ' ').Trim() + " - " + lModel.Replace('\0', ' ').Trim();
                    string lMsg = "Camera type " + lMakeModel +
                                  " is not among the cameras for which sensor size data and lens information are available.\n\n" +
                                  "A default pin-hole lens model will be used.  This will reduce accuracy.\n\n" +
                                  cameradirectory;
                    if (!gAlreadyIssuedWarnings.Contains(lMakeModel))
                    {
                        CorvusImage_MessageBox.Show(lMsg, "Camera Type", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        gAlreadyIssuedWarnings.Add(lMakeModel);
                    }
                }
            }
            catch
            {
            }

            // configure the view according to this image's calibration data
            try
            {
                // Saved points are restored first, because the rotation below is then applied to
                // the freshly loaded bitmap.
                if (lImageData.cHasBeenCalibrated)
                {
                    this.cCalibrationUpper = lImageData.GetUpperCalibrationPoint();
                    this.cCalibrationLower = lImageData.GetLowerCalibrationPoint();
                    this.cCalibrationMiddle = lImageData.GetMiddleCalibrationPoint();
                    this.cCalibrationAux = lImageData.GetAuxCalibrationPoint();
                    this.cCalibrationAux2 = lImageData.GetAux2CalibrationPoint();

                    // cRotation is 0 here, so any saved non-zero rotation is applied. An
                    // unsupported angle is stored back as 0.
                    if (lImageData.GetRotation() != cRotation)
                    {
                        cRotation = lImageData.GetRotation();
                        switch (cRotation)
                        {
                            case 90:
                                this.cImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                            case 180:
                                this.cImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                            case 270:
                                this.cImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                            default:
                                cRotation = 0;
                                lImageData.SetRotation(cRotation);
                                break;
                        }
                    }

                    ZoomToFit();
                    // draw the calibration markers
                    this.cCalibrationStage = 5;
                    // A zoom of 0 means ZoomToFit had no usable client size, so drawing is
                    // skipped.
                    if (this.cZoom > 0.0f)
                    {
                        try
                        {
                            using (Graphics lGraphics = this.CreateDBgraphics())
                            {
                                DrawImage(lGraphics, true);
                                lGraphics.Dispose();
                            }
                            this.ShowDBgraphics();
                        }
                        catch
                        {
                        }
                    }

                    // A calibrated image does not need calibration, so CALIBRATE mode changes to
                    // HEIGHT.
                    if (this.cMode == MEASURE_MODE.CALIBRATE)
                    {
                        SetMode(MEASURE_MODE.HEIGHT, true);
                        ZoomToFit();
                    }
                }
                else
                {
                    if (lImageData.GetRotation() != cRotation)
                    {
                        cRotation = lImageData.GetRotation();
                        switch (cRotation)
                        {
                            case 90:
                                this.cImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                            case 180:
                                this.cImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                            case 270:
                                this.cImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                            default:
                                cRotation = 0;
                                lImageData.SetRotation(cRotation);
                                break;
                        }
                    }

                    ZoomToFit();
                    // An uncalibrated image goes straight into CALIBRATE. That also marks it
                    // uncalibrated and clears its measurements in SetMode.
                    if (this.cMode != MEASURE_MODE.VIEW_ONLY && this.cMode != MEASURE_MODE.LENS_CALIBRATE)
                    {
                        this.SetMode(MEASURE_MODE.CALIBRATE, true);
                    }
                    else
                    {
                        using (Graphics lGraphics = this.CreateDBgraphics())
                        {
                            DrawImage(lGraphics, true);
                            lGraphics.Dispose();
                        }
                        this.ShowDBgraphics();
                    }
                }

                this.thumbnail.SetImage(this.cImage);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch
            {
            }
            // Raised after the outer try, so subscribers are told even when part of the load
            // failed.
            this.OnSetCurrentImage(new EventArgs());
        }

        protected virtual void OnSetCurrentImage(EventArgs e)
        {
            EventHandler lHandler = SetCurrentImageEvent;
            if (lHandler != null)
            {
                lHandler(this, e);
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected item is not CorvusImageData.
        /// </summary>
        public CorvusImageData GetCurrentImageData()
        {
            //returns null if no image selected
            try
            {
                if (this.thumbnailsListBox.SelectedIndex > -1)
                {
                    return (CorvusImageData)(this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex]);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Compares only the file-name part of each stored path, case-sensitively, and returns the
        /// first match or null.
        /// </summary>
        public CorvusImageData GetImageData(string pImageName)
        {
            try
            {
                for (int i = 0; i < this.thumbnailsListBox.Items.Count; i++)
                {
                    var lImageData = this.thumbnailsListBox.Items[i] as CorvusImageData;
                    if (lImageData != null
                        && !String.IsNullOrEmpty(lImageData.cImagePath)
                        && Path.GetFileName(lImageData.cImagePath) == pImageName)
                    {
                        return lImageData;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Removes the first measurement whose label matches exactly and repaints; otherwise
        /// nothing changes.
        /// </summary>
        public void RemoveMeasurement(string pImageName, string pLabel)
        {
            try
            {
                CorvusImageData lImageData = this.GetImageData(pImageName);
                if (lImageData != null)
                {
                    CorvusImageData.Measurement lMeasurement = null;

                    foreach (CorvusImageData.Measurement lMeasurementToSearch in lImageData.cMeasurements)
                    {
                        if (lMeasurementToSearch.cLabel == pLabel)
                        {
                            lMeasurement = lMeasurementToSearch;
                            break;
                        }
                    }
                
                    if (lMeasurement != null)
                    {
                        lImageData.cMeasurements.Remove(lMeasurement);
                        Repaint();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets decorations to null on every image; DrawImage and TestHitDecoration skip null
        /// lists.
        /// </summary>
        public void ClearDecorations()
        {
            try
            {
                for (int i = 0; i < this.thumbnailsListBox.Items.Count; i++)
                {
                    var lItem = this.thumbnailsListBox.Items[i];

                    if (lItem is CorvusImageData)
                    {
                        (lItem as CorvusImageData).cDecorations = null;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the image uncalibrated and clears its CVT name, so the next SetCurrentImage falls
        /// back to the registry default CVT. The change is on screen only after that reload or a
        /// repaint.
        /// </summary>
        public void ClearCalibration(int pImageIndex)
        {
            cCameraScene = null;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            CorvusImageData lImageData = null;
            try
            {
                if (thumbnailsListBox.Items.Count < 1)
                {
                    return;
                }

                lImageData = (CorvusImageData)thumbnailsListBox.Items[pImageIndex];
                lImageData.cHasBeenCalibrated = false;
                lImageData.cCVT_Used = string.Empty;
            }
            catch
            {
            }

            this.Invalidate();
        }
    
        /// <summary>
        /// Reads four bytes as a little-endian unsigned number, so {1,0,0,0} gives 1 and {0,1,0,0}
        /// gives 256. Any other length returns 0.
        /// </summary>
        uint convertToInt32U(byte[] myArray)
        {
            if (myArray.Length != 4)
            {
                return 0;
            }
            return Convert.ToUInt32(myArray[3] << 24 | myArray[2] << 16 | myArray[1] << 8 | myArray[0]);
        }
  
        /// <summary>
        /// Tab cycles HEIGHT, ARBITRARY and DIAMETER in that order. In any other mode it does
        /// nothing.
        /// </summary>
        void CorvusImageMeasureForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Tab)
            {
                switch (this.cMode)
                {
                    case MEASURE_MODE.HEIGHT:
                        this.SetMode(MEASURE_MODE.ARBITRARY, true);
                        break;
                    case MEASURE_MODE.ARBITRARY:
                        this.SetMode(MEASURE_MODE.DIAMETER, true);
                        break;
                    case MEASURE_MODE.DIAMETER:
                        this.SetMode(MEASURE_MODE.HEIGHT, true);
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// False only after a failed activation, and then every paint and mouse handler returns at
        /// once.
        /// </summary>
        bool cLoaded = true;
        bool cUseDoubleBuffering = true;
        /// <summary>
        /// Starts in CALIBRATE. ParentForm_Shown switches to VIEW_ONLY and SetCurrentImage chooses
        /// the working mode.
        /// </summary>
        public MEASURE_MODE cMode = MEASURE_MODE.CALIBRATE;

        public double cFocalLength = 5;
        public double cSensorWidth = 5.75;//mm

        public double cSensorHeight = 4.31;//mm
   
        /// <summary>
        /// Overwritten on every image load: camera files give the value, and otherwise 0.000025 is
        /// used.
        /// </summary>
        public double cLensCorrect = 0.0015;

        /// <summary>
        /// Cleared after the first missing-camera warning, which silences it for this control.
        /// </summary>
        public bool warnCamNotFound = true;

        /// <summary>
        /// Image coordinates of the last button press and release, exposed for outside code.
        /// </summary>
        public PointF cImageMouseDownPoint = new PointF(0.0f, 0.0f);
        public PointF cImageMouseUpPoint = new PointF(0.0f, 0.0f);

        // page production
        public bool cCreateThumbnails = true;

        // warnings
        public bool cReportImageMissing = true;

        /// <summary>
        /// Text shown by the EXIF menu item: make and model, plus range, pitch, roll and note for
        /// Ike images.
        /// </summary>
        string cExifData = string.Empty;

        /// <summary>
        /// Picks the zoom at which the whole image fits, using the larger of the width and height
        /// ratios, and centers it. For a 3000 x 3000 image in an 800 x 600 area the zoom is
        /// max(3.75, 5) = 5 and cLeftOffset = 2000 - 1500 = 500, a 100-pixel margin on each side.
        /// </summary>
        public void ZoomToFit()
        {
            float windowWidth, windowHeight, imageWidth, imageHeight;
            // A zero client width or height divides by zero and produces an infinite zoom.
            // DrawImage then skips drawing the image.
            this.cZoom = Math.Max(1.0f / ((float)this.ClientRectangle.Width / cImage.Width), 1.0f / ((float)this.ClientRectangle.Height / cImage.Height));
            windowWidth = (this.ClientRectangle.Width / 2.0f) * cZoom;
            windowHeight = (this.ClientRectangle.Height / 2.0f) * cZoom;
            imageWidth = (cImage.Width / 2.0f);
            imageHeight = (cImage.Height / 2.0f);
            cLeftOffset = windowWidth - imageWidth;
            cTopOffset = windowHeight - imageHeight;
            cZoomFit = cZoom;
        }

        /// <summary>
        /// Draws the frame into the paint surface, then ShowDBgraphics copies the off-screen buffer
        /// over it when buffering is on. Exceptions are swallowed.
        /// </summary>
        public void CorvusImageMeasureForm_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (cLoaded == false)
                {
                    return;
                }
                this.DrawImage(e.Graphics, true);
                ShowDBgraphics();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills a strip only when it has positive width and height, so a side where the image
        /// already reaches the edge is left alone.
        /// </summary>
        public void EraseRect(float l, float t, float r, float b, Graphics g)
        {
            if ((r > l) && (b > t))
            {
                g.FillRectangle(Brushes.Black, l, t, (r - l), (b - t));
            }
        }

        /// <summary>
        /// Red cross for ACTUAL points and light blue for ESTIMATED ones, 20 pixels across, with
        /// the label 10 pixels to the right.
        /// </summary>
        public void DrawCalibrationMarkerAndLabel(Graphics g, CalibrationPoint p, string pLabel)
        {
            try
            {
                Color lColor = Color.Red;
                if (p.AorE == CalibrationPoint.ActualOrEstimated.ESTIMATED)
                {
                    lColor = Color.LightBlue;
                }
                using (Pen lPen = new Pen(lColor, 2.0f))
                {
                    g.DrawLine(lPen, (float)(p.X - 10.0), (float)p.Y, (float)(p.X + 10.0), (float)p.Y);
                    g.DrawLine(lPen, (float)p.X, (float)(p.Y - 10.0), (float)p.X, (float)(p.Y + 10.0));
                }

                if (pLabel.Length > 0)
                {
                    g.DrawString(pLabel, this.Font, Brushes.Red, (float)(p.X + 10.0), (float)(p.Y - 7.0));
                }
            }
            catch
            {
            }
        }

        public void DrawCalibrationMarker(Graphics g, CalibrationPoint p)
        {
            try
            {
                Color lColor = Color.Red;
                if (p.AorE == CalibrationPoint.ActualOrEstimated.ESTIMATED)
                {
                    lColor = Color.LightBlue;
                }

                using (Pen lPen = new Pen(lColor, 2.0f))
                {
                    g.DrawLine(lPen, (float)(p.X - 10.0), (float)p.Y, (float)(p.X + 10.0), (float)p.Y);
                    g.DrawLine(lPen, (float)p.X, (float)(p.Y - 10.0), (float)p.X, (float)(p.Y + 10.0));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Skips points far outside the range a client area can show, such as corners of a deeply
        /// zoomed image.
        /// </summary>
        public void DrawCornerMarker(Graphics g, Point p)
        {
            try
            {
                if ((p.X > -1000) && (p.Y > -1000) && (p.X < 20000) && (p.Y < 20000))
                {
                    using (Pen lPen = new Pen(Color.White, 2.0f))
                    {
                        g.DrawLine(lPen, p.X - 8, p.Y, p.X + 8, p.Y);
                        g.DrawLine(lPen, p.X, p.Y - 8, p.X, p.Y + 8);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Renders one frame in a fixed order: the image, then black margins, calibration markers
        /// by stage, measurements and decorations with non-overlapping labels, corner crosses, lens
        /// points, the CVT label and the magnifier. With pIncludeDecorations false it stops after
        /// the margins.
        /// </summary>
        public void DrawImage(Graphics pGraphics, bool pIncludeDecorations = true)
        {
            if (cImage == null)
            {
                return;
            }

            // Unchecking Smooth switches to nearest-neighbour, which shows individual pixels when
            // zoomed in. Otherwise the Graphics keeps its own mode.
            if (this.toolStripButtonSmoothing.Checked == false)
            {
                pGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            }
            // Despite its name, this is the image's rectangle in client coordinates: its position
            // is offset / zoom and its size is image size / zoom.
            RectangleF viewportInImageCoords = new RectangleF(cLeftOffset / cZoom, cTopOffset / cZoom, cImage.Width / cZoom, cImage.Height / cZoom);
            // Skips drawing when the zoom leaves the rectangle NaN or infinite, as after ZoomToFit
            // with a zero-sized client.
            if (!Double.IsNaN(viewportInImageCoords.X) && !Double.IsInfinity(viewportInImageCoords.Width))
            {
                try
                {
                    pGraphics.DrawImage(this.cImage, viewportInImageCoords);
                }
                catch (Exception)
                {
                }
            }
            // The four strips cover whatever part of the client area lies left, right, above and
            // below the image, so older frames do not show through.
            EraseRect(this.ClientRectangle.Left, this.ClientRectangle.Top, viewportInImageCoords.Left, this.ClientRectangle.Bottom, pGraphics);
            EraseRect(viewportInImageCoords.Right, this.ClientRectangle.Top, this.ClientRectangle.Right, this.ClientRectangle.Bottom, pGraphics);
            EraseRect(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Right, viewportInImageCoords.Top, pGraphics);
            EraseRect(this.ClientRectangle.Left, viewportInImageCoords.Bottom, this.ClientRectangle.Right, this.ClientRectangle.Bottom, pGraphics);

            // Image exports call this with decorations off. When they are on, cCalibrationStage
            // decides which markers exist: above 0 the upper point, above 1 the middle point,
            // above 2 and 3 the two aux points when their distances are positive, and above 4 the
            // lower point together with the measurements and decorations.
            if (!pIncludeDecorations)
            {
                return;
            }

            // this is for calibration markers (that appear during calibration)
            if (this.cCalibrationStage > 0)
            {
                // In Ike mode a stored groundline offset is shown as a label on the ground-line
                // marker.
                if (this.cIsIke && this.cCalibrationAux2.X == 0 && this.cCalibrationAux2.Y != 0)
                {
                    string lUnits = string.Empty;
                    // The offset is stored in inches. For example, 120 inches is 10 feet, shown as
                    // 10, or as 3.048 when metric units are on.
                    double lOffsetFeet = cCalibrationAux2.Y / 12;
                    if (gOffsetUnitsMetric)
                    {
                        lOffsetFeet *= .3048;
                        lUnits = "Meters";
                        lUnits = "Offset " + lOffsetFeet.ToString("0.###") + " " + lUnits;
                    }
                    else
                    {
                        lUnits = "feet";
                        lUnits = "Offset " + lOffsetFeet.ToString("0.##") + " " + lUnits;
                    }
               
                    this.DrawCalibrationMarkerAndLabel(pGraphics, ImageToView(this.cCalibrationUpper ), lUnits);
                }
                else
                {
                    this.DrawCalibrationMarker(pGraphics, ImageToView(this.cCalibrationUpper ));
                }
            }
            // Ike and no-CVT calibrations have no middle or aux clicks, so those markers are
            // hidden.
            if (this.cCalibrationStage > 1 && !cIsIke && !NoCVT)
            {
                this.DrawCalibrationMarker(pGraphics, ImageToView(this.cCalibrationMiddle ));
            }
            if (this.cCalibrationStage > 2 && this.cTargetDistAuxToUpper > 0 && !cIsIke && !NoCVT)
            {
                this.DrawCalibrationMarker(pGraphics, ImageToView(this.cCalibrationAux ));
            }
            if (this.cCalibrationStage > 3 && this.cTargetDistAux2ToUpper > 0 && !cIsIke && !NoCVT)
            {
                this.DrawCalibrationMarker(pGraphics, ImageToView(this.cCalibrationAux2));
            }
            if (this.cCalibrationStage > 4 && this.thumbnailsListBox.SelectedIndex > -1)
            {
                this.DrawCalibrationMarker(pGraphics, ImageToView(this.cCalibrationLower ));

                // Measurements and decorations come from the selected thumbnail item, so this part
                // needs a selection even if cImage is set.
                CorvusImageData lCorvusImageData = (CorvusImageData)(thumbnailsListBox.Items[thumbnailsListBox.SelectedIndex]);

                // keep track of placed labels to prevent over collision between the decorations and the calibration labels
                List<RectangleF> lPlacedLabels = new List<RectangleF>();

                foreach (CorvusImageData.Measurement lMeasurement in lCorvusImageData.cMeasurements)
                {
                    try
                    {
                        using (Pen lPen = new Pen(lMeasurement.cColor, 2.0f))
                        {
                            using (Brush lBrush = new SolidBrush(lMeasurement.cColor))
                            {
                                // draw dot
                                Point lConnectPoint = ImageToView(lMeasurement.cPixelPoint);
                                pGraphics.DrawLine(lPen, lConnectPoint.X - 5, lConnectPoint.Y, lConnectPoint.X + 5, lConnectPoint.Y);
                                pGraphics.DrawLine(lPen, lConnectPoint.X, lConnectPoint.Y - 5, lConnectPoint.X, lConnectPoint.Y + 5);

                                // draw label
                                using (Font lFont = new Font("Arial", 10))
                                {
                                    SizeF lTextSize = pGraphics.MeasureString(lMeasurement.cLabel, lFont);
                                    // The label starts cLabelOffset to the right of the marker,
                                    // vertically centered on it.
                                    RectangleF lLabelRect = new RectangleF(lConnectPoint.X + cLabelOffset, lConnectPoint.Y - lTextSize.Height/2, lTextSize.Width, lTextSize.Height);
                                    // Measurement labels are enlarged by 6 pixels before
                                    // DeCollide, so the padding counts toward collisions.
                                    lLabelRect.Inflate(6, 6);
                                    RectangleF lDecollidedLabelRect = DeCollide(lConnectPoint,lLabelRect, lPlacedLabels);
                                    lPlacedLabels.Add(lDecollidedLabelRect);
                               
                                    DrawLabel(pGraphics, lMeasurement.cLabel, lFont, lBrush, lDecollidedLabelRect,130);

                                    // connect decoration with label
                                    ConnectLabel(pGraphics, lPen, lConnectPoint, lDecollidedLabelRect);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // now draw cDecorations
                if (lCorvusImageData.cDecorations != null)
                {
                    foreach (CorvusImageData.Decoration lDecoration in lCorvusImageData.cDecorations)
                    {
                        // draw lines + label
                        if (lDecoration.cPoints != null && lDecoration.cPoints.Length >= 1)
                        {
                            try
                            {
                                using (Pen lPen = new Pen(lDecoration.cColor, 2.0f))
                                {
                                    using (Brush lBrush = new SolidBrush(lDecoration.cColor))
                                    {
                                        // Each point gets a cross and a segment back to the
                                        // previous point, so the points form a polyline. Only the
                                        // last point carries the text label.
                                        for (int i = 0; i < lDecoration.cPoints.Length; i++)
                                        {
                                            // draw dot
                                            Point lPointLocation = ImageToView(lDecoration.cPoints[i]);
                                            pGraphics.DrawLine(lPen, lPointLocation.X - 5, lPointLocation.Y, lPointLocation.X + 5, lPointLocation.Y);
                                            pGraphics.DrawLine(lPen, lPointLocation.X, lPointLocation.Y - 5, lPointLocation.X, lPointLocation.Y + 5);
                                            if (i > 0)
                                            {
                                                pGraphics.DrawLine(lPen, lPointLocation, ImageToView(lDecoration.cPoints[i-1]));
                                            }
                                            //  end point
                                            if (i == lDecoration.cPoints.Length - 1)
                                            {
                                                using (Font lFont = new Font("Arial", lDecoration.cFontSize))
                                                {
                                                    SizeF lTextSize = pGraphics.MeasureString(lDecoration.cText, lFont);
                                                    RectangleF lLabelRect = new RectangleF(lPointLocation.X + cLabelOffset, lPointLocation.Y - lTextSize.Height / 2, lTextSize.Width, lTextSize.Height);
                                                    RectangleF lDecollidedLabelRect = DeCollide(lPointLocation, lLabelRect, lPlacedLabels);
                                                    // Decoration labels are enlarged after DeCollide, so
                                                    // the padding takes no part in that decoration's own
                                                    // placement test.
                                                    lDecollidedLabelRect.Inflate(6, 6);
                                                    lPlacedLabels.Add(lDecollidedLabelRect);

                                                    DrawLabel(pGraphics, lDecoration.cText, lFont, lBrush, lDecollidedLabelRect,130);

                                                    // connect decoration with label
                                                    ConnectLabel(pGraphics, lPen, lPointLocation, lDecollidedLabelRect);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {                            
                            }
                        }
                    }
                }
            }

            // Marks the four image corners in the order top-left, top-right, bottom-right,
            // bottom-left, reusing one point whose X and Y change in turn.
            PointF lImageCorner = new PointF(0.0f, 0.0f);
            DrawCornerMarker(pGraphics, ImageToView(lImageCorner));
            lImageCorner.X = cImage.Width;
            DrawCornerMarker(pGraphics, ImageToView(lImageCorner));
            lImageCorner.Y = cImage.Height;
            DrawCornerMarker(pGraphics, ImageToView(lImageCorner));
            lImageCorner.X = 0.0f;
            DrawCornerMarker(pGraphics, ImageToView(lImageCorner));

            DrawLensCalibrationPoints(pGraphics);

            // Names the active target, or ikeGPS, at the top left in measuring modes, drawn fully
            // opaque.
            if (this.cMode != MEASURE_MODE.LENS_CALIBRATE && this.cMode != MEASURE_MODE.VIEW_ONLY)
            {
                using (Font lFont = new Font("Tahoma", 8))
                {
                    string lCameraLabel = "CVT:" + this.cCVTname;
                    if (this.cIsIke)
                    {
                        lCameraLabel = "ikeGPS";
                    }
                    SizeF lSize = pGraphics.MeasureString(lCameraLabel, lFont);
                    RectangleF lRect = new RectangleF(5, 27, lSize.Width, lSize.Height);
                    lRect.Inflate(6, 6);
                    DrawLabel(pGraphics, lCameraLabel, lFont, Brushes.DarkGreen, lRect, 255);
                }
            }
   
            // The magnifier reads cImage directly, so it refreshes with every frame.
            DrawMagnify();
        }

        // Decoration Editor

        public delegate void DecorationEditEventHandler(CorvusImageData.Decoration pDecoration);

        public event DecorationEditEventHandler DecorationEdit;

        /// <summary>
        /// Works out the same decoration label rectangles DrawImage uses, DeCollide then Inflate,
        /// and calls DecorationEdit for the first label containing the point. Its placed list
        /// starts without measurement labels.
        /// </summary>
        void TestHitDecoration(Point pPoint)
        {
            // Without a subscriber there is nobody to edit, so no hit test runs.
            if (DecorationEdit == null)
            {
                return;
            }

            if (this.thumbnailsListBox.SelectedIndex > -1)
            {
                Graphics g=this.CreateGraphics();

                CorvusImageData lImageData = (CorvusImageData)(thumbnailsListBox.Items[thumbnailsListBox.SelectedIndex]);

                // keep track of placed labels to prevent page collision between the decorations and the calibration labels
                List<RectangleF> lPlacedLabels = new List<RectangleF>();

                if (lImageData.cDecorations != null)
                {
                    foreach (CorvusImageData.Decoration lDecoration in lImageData.cDecorations)
                    {
                        if (lDecoration.cPoints != null)
                        {
                            if (lDecoration.cPoints.Length >= 1)
                            {
                                try
                                {
                                    for (int i = 0; i < lDecoration.cPoints.Length; i++)
                                    {
                                        //  end point
                                        Point lPointLocation = ImageToView(lDecoration.cPoints[i]);
                                        if (i == lDecoration.cPoints.Length - 1)
                                        {
                                            using (Font lFont = new Font("Arial", lDecoration.cFontSize))
                                            {
                                                SizeF lTextSize = g.MeasureString(lDecoration.cText, lFont);
                                                RectangleF lLabelRect = new RectangleF(lPointLocation.X + cLabelOffset, lPointLocation.Y - lTextSize.Height / 2, lTextSize.Width, lTextSize.Height);
                                                RectangleF lDecollidedLabelRect = DeCollide(lPointLocation, lLabelRect, lPlacedLabels);
                                                lDecollidedLabelRect.Inflate(6, 6);
                                                lPlacedLabels.Add(lDecollidedLabelRect);
                                                if (lDecollidedLabelRect.Contains(pPoint))
                                                {
                                                    g.Dispose();
                                                    DecorationEdit(lDecoration);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                g.Dispose();
            }
        }

        /// <summary>
        /// Removes the given decoration from the selected image only. The caller redraws.
        /// </summary>
        public void RemoveDecoration(CorvusImageData.Decoration pDecoration)
        {
            if (this.thumbnailsListBox.SelectedIndex > -1)
            {
                CorvusImageData lImageData = (CorvusImageData)(thumbnailsListBox.Items[thumbnailsListBox.SelectedIndex]);

                if (lImageData.cDecorations != null)
                {
                    lImageData.cDecorations.Remove(pDecoration);
                }
            }
        }

        /// <summary>
        /// Joins the marker to the middle of the label edge that faces it: the left edge for labels
        /// on the right, the right edge otherwise.
        /// </summary>
        private void ConnectLabel(Graphics pGraphics, Pen pPen, Point pPoint, RectangleF pRect)
        {
            if (pRect.X > pPoint.X)
            {// then label is on the right side of connect point
                pGraphics.DrawLine(pPen, pPoint.X, pPoint.Y, pRect.Left, pRect.Top + pRect.Height / 2);
            }
            else
            {
                pGraphics.DrawLine(pPen, pPoint.X, pPoint.Y, pRect.Right, pRect.Top + pRect.Height / 2);
            }
        }

        /// <summary>
        /// Treats rectangles as overlapping unless a gap of more than 8 pixels separates them on
        /// some axis. Edges 5 pixels apart still count as colliding.
        /// </summary>
        bool IntersectsWith(RectangleF pRectangle1, RectangleF pRectangle2)
        {
            if (pRectangle1.Left > pRectangle2.Right + 8)
            {
                return false;
            }
            if (pRectangle1.Right < pRectangle2.Left - 8)
            {
                return false;
            }
            if (pRectangle1.Top > pRectangle2.Bottom + 8)
            {
                return false;
            }
            if (pRectangle1.Bottom < pRectangle2.Top - 8)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// While the rectangle collides with any placed one, it flips a right-side label to the
        /// left. A left-side label goes back to the right and moves 2 pixels down. Each right,
        /// left, right cycle therefore lowers it by 2 until it is clear.
        /// </summary>
        RectangleF DeCollide(Point pCenter, RectangleF pRectangle, List<RectangleF> pOtherRectangles)
        {
            bool lAgain = true;
            while (lAgain == true)
            {
                lAgain = false;
                foreach (RectangleF lRect in pOtherRectangles)
                {
                    if (this.IntersectsWith(lRect, pRectangle))
                    {
                        lAgain = true;
                        break;
                    }
                }

                if (lAgain == true)
                {
                    if (pRectangle.Left > pCenter.X )
                    {
                        pRectangle.X = pCenter.X - (pRectangle.Width + cLabelOffset);
                    }
                    else
                    {
                        pRectangle.X = pCenter.X + cLabelOffset;
                        pRectangle.Y += 2;
                    }
                }
            }

            return pRectangle;
        }

        /// <summary>
        /// Whether labels get a translucent rounded background. DrawLabel loads it from the
        /// registry on first use unless the menu toggle has already set cFillSet.
        /// </summary>
        public bool cFillLabels = true;

        /// <summary>
        /// Fills the rectangle and a rounded outline with radius 7 in white at pAlpha, edges the
        /// outline in navy, then centers the text. pAlpha 130 lets the photo show through and 255
        /// is opaque.
        /// </summary>
        public void DrawLabel(Graphics pGraphics, string pText, Font pFont, Brush pBrush, RectangleF pRect,int pAlpha=130)
        {
            // The registry is read once per control. If the key is missing it is created with the
            // current value.
            if (!this.cFillSet)
            {
                cFillSet = true;
                string lKeyName = "Software\\Prometheus";
                string lKey = "FillLabels";
                RegistryKey myKey = Registry.CurrentUser.OpenSubKey(lKeyName);
                if (myKey == null)
                {
                    myKey = Registry.CurrentUser.CreateSubKey(lKeyName);
                    myKey.SetValue(lKey, this.cFillLabels);
                }
                else
                {
                    this.cFillLabels = Convert.ToBoolean(myKey.GetValue(lKey,this.cFillLabels ));
                }
            }
            if (this.cFillLabels)
            {
                using (var lBrush = new SolidBrush(Color.FromArgb(pAlpha, Color.White)))
                {
                    pGraphics.FillRectangle(lBrush, pRect);

                    float cornerRadius = 7;
                    float x = pRect.X;
                    float y = pRect.Y;
                    float width = pRect.Width;
                    float height = pRect.Height;
                    using (var gp = new GraphicsPath())
                    {
                        // Traces the four sides and four 90-degree corner arcs clockwise from the
                        // top edge.
                        gp.AddLine(x + cornerRadius, y, x + width - (cornerRadius * 2), y);
                        gp.AddArc(x + width - (cornerRadius * 2), y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                        gp.AddLine(x + width, y + cornerRadius, x + width, y + height - (cornerRadius * 2));
                        gp.AddArc(x + width - (cornerRadius * 2), y + height - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 0, 90);
                        gp.AddLine(x + width - (cornerRadius * 2), y + height, x + cornerRadius, y + height);
                        gp.AddArc(x, y + height - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
                        gp.AddLine(x, y + height - (cornerRadius * 2), x, y + cornerRadius);
                        gp.AddArc(x, y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                        gp.CloseFigure();
                        pGraphics.FillPath(lBrush, gp);
                        pGraphics.DrawPath(Pens.Navy, gp);
                    }
                }
            }

            using (StringFormat lStringFormat = new StringFormat())
            {
                lStringFormat.Alignment = StringAlignment.Center;
                lStringFormat.LineAlignment = StringAlignment.Center;
                pGraphics.DrawString(pText, pFont, pBrush, pRect, lStringFormat);
            }
        }

        /// <summary>
        /// Set once the fill choice is known, from the registry or the menu, so the registry is not
        /// read again.
        /// </summary>
        public bool cFillSet=false;
        /// <summary>
        /// When set, finishing a calibration or setting a groundline offset saves the points at
        /// once, unless the control is read-only.
        /// </summary>
        public bool cAutoSaveCalibration;
    
        public void DrawLensCalibrationPoints(Graphics g)
        {
            foreach (PointF lPt in cLensCalibrationPoints)
            {
                DrawCalibrationMarker(g, ImageToView(new CalibrationPoint(lPt.X, lPt.Y, CalibrationPoint.ActualOrEstimated.ACTUAL)));
            }
        }

        /// <summary>
        /// Calibration progress from 0 to 5. The stage counts clicks taken and 5 means calibrated,
        /// and both DrawImage and MouseDown branch on it.
        /// </summary>
        public int cCalibrationStage=0;

        /// <summary>
        /// Pan steps since the last button press. MouseUp treats a right press with fewer than 2
        /// steps as a click and hit-tests decorations.
        /// </summary>
        uint cNumScrolls = 0;

        /// <summary>
        /// Moves the view by a screen delta. Multiplying by cZoom turns it into image units, so a
        /// 10-pixel drag at zoom 5 adds 50 and the picture follows the mouse by 10 pixels.
        /// </summary>
        public void ScrollViewport(float dx, float dy)
        {
            cNumScrolls++;
            cLeftOffset += dx * cZoom;
            cTopOffset += dy * cZoom;

            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        public bool silentClose = false;

        /// <summary>
        /// Sets cCursor as the fixed point before zooming.
        /// </summary>
        public void Zoom(bool pInOut, int pX, int pY)
        {
            cCursor.X = pX;
            cCursor.Y = pY;
            Zoom(pInOut);
        }

        /// <summary>
        /// Multiplies or divides cZoom by 1.2, then moves the offsets so the image point under
        /// cCursor stays put. For example, at x 100 with zoom 5 going to 4.1667, cLeftOffset falls
        /// by 100 * (5 - 4.1667) = 83.3 and image x 500 stays under the cursor.
        /// </summary>
        public void Zoom(bool pInOut)
        {
            float centerX = (cCursor.X * cZoom) + cLeftOffset;
            float centerY = (cCursor.Y * cZoom) + cTopOffset;
            // The intermediate values simplify to cCursor.X itself, in screen units.
            float lCursorXinImageCoords = (centerX - cLeftOffset) / cZoom;
            float lCursorYinImageCoords = (centerY - cTopOffset) / cZoom;

            if (pInOut == true)
            {
                cZoom /= cZoomAmount;
            }
            else
            {
                cZoom *= cZoomAmount;
            }

            float lCursorXinImageCoordsAfterzoom = (centerX - cLeftOffset) / cZoom;
            float lCursorYinImageCoordsAfterzoom = (centerY - cTopOffset) / cZoom;
            float lDeltaX = lCursorXinImageCoordsAfterzoom - lCursorXinImageCoords;
            float lDeltaY = lCursorYinImageCoordsAfterzoom - lCursorYinImageCoords;

            // The shift works out to cursor * (old zoom - new zoom) in image units, which keeps
            // the cursor's image point fixed.
            cLeftOffset -= lDeltaX * cZoom;
            cTopOffset -= lDeltaY * cZoom;

            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        public void Repaint()
        {
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }

            ShowDBgraphics();
        }

        /// <summary>
        /// Holding Shift while clicking marks the point ESTIMATED. It is drawn light blue and does
        /// not count toward the three ACTUAL points needed to finish calibration.
        /// </summary>
        public CalibrationPoint SelectCalibrationTarget(PointF pSeedLocation)
        {
            var lCalibrtionPoint = new CalibrationPoint();
            lCalibrtionPoint.X = pSeedLocation.X;
            lCalibrtionPoint.Y = pSeedLocation.Y;
            if (Control.ModifierKeys == Keys.Shift)
            {
                lCalibrtionPoint.AorE = CalibrationPoint.ActualOrEstimated.ESTIMATED;
            }
            else
            {
                lCalibrtionPoint.AorE = CalibrationPoint.ActualOrEstimated.ACTUAL;
            }

            return lCalibrtionPoint;
        }

        /// <summary>
        /// A calibration click in image coordinates with an ACTUAL or ESTIMATED flag. New points
        /// default to ESTIMATED.
        /// </summary>
        public class CalibrationPoint
        {
            public enum ActualOrEstimated
            {
                ACTUAL, ESTIMATED
            }
            public double X, Y;
            public PointF PointF { get { return new PointF((float)X, (float)Y); } }
            public ActualOrEstimated AorE = ActualOrEstimated.ESTIMATED;
            public CalibrationPoint()
            {
                X = 0;
                Y = 0;
                AorE = ActualOrEstimated.ESTIMATED;
            }
            public CalibrationPoint(double pX, double pY, ActualOrEstimated pAorE)
            {
                X = pX;
                Y = pY;
                AorE = pAorE;
            }
            public CalibrationPoint Copy()
            {
                return new CalibrationPoint(X, Y, AorE);
            }
            /// <summary>
            /// Compares coordinates only, not the ACTUAL or ESTIMATED flag.
            /// </summary>
            public bool SameAs(CalibrationPoint pOther)
            {
                return (this.X == pOther.X && this.Y == pOther.Y);
            }
        }

        /// <summary>
        /// Client to image: image = client * cZoom - offset. With zoom 5 and offset 500, client x
        /// 100 becomes image x 0.
        /// </summary>
        public PointF ViewToImage(PointF pPoint)
        {
            PointF lPointF = new PointF();
            lPointF.X = pPoint.X;
            lPointF.X *= cZoom;
            lPointF.X += -cLeftOffset;
            lPointF.Y = pPoint.Y;
            lPointF.Y *= cZoom;
            lPointF.Y += -cTopOffset;
            return lPointF;
        }

        public PointF ViewToImage(Point pPoint)
        {
            PointF lPointF = new PointF();
            lPointF.X = pPoint.X;
            lPointF.X *= cZoom;
            lPointF.X += -cLeftOffset;
            lPointF.Y = pPoint.Y;
            lPointF.Y *= cZoom;
            lPointF.Y += -cTopOffset;
            return lPointF;
        }

        /// <summary>
        /// Image to client: (image + offset) / cZoom, truncated to whole pixels. Image x 0 with
        /// offset 500 at zoom 5 gives client x 100.
        /// </summary>
        public Point ImageToView(PointF pPoint)
        {
            Point lPoint = new Point();
            pPoint.X -= -cLeftOffset;
            pPoint.X /= cZoom;
            lPoint.X = (int)pPoint.X;
            pPoint.Y -= -cTopOffset;
            pPoint.Y /= cZoom;
            lPoint.Y = (int)pPoint.Y;
            return lPoint;
        }

        /// <summary>
        /// Works on a copy, so the stored calibration point keeps its image coordinates. The
        /// fractional client position is kept.
        /// </summary>
        public CalibrationPoint ImageToView(CalibrationPoint pPoint)
        {
            CalibrationPoint lCalPoint = pPoint.Copy();
            lCalPoint.X -= -cLeftOffset;
            lCalPoint.X /= cZoom;
            lCalPoint.Y -= -cTopOffset;
            lCalPoint.Y /= cZoom;
            return lCalPoint;
        }

        /// <summary>
        /// Starts the action for the press: a calibration click, a height reading, a drag, an angle
        /// step, a lens point or a pan. Right and middle buttons always start panning.
        /// </summary>
        public void CorvusImageMeasureForm_MouseDown(object sender, MouseEventArgs e)
        {
            // A new press starts a fresh count of pan steps for the right-click test in MouseUp.
            cNumScrolls = 0;
            if (this.cLoaded == false)
            {
                return;
            }

            // The press point is recorded before the image check, so it is set even when no image
            // is loaded.
            this.cImageMouseDownPoint = ViewToImage(e.Location);
            this.cCursor = e.Location;

            if (this.cImage == null)
            {
                return;
            }

            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        switch (this.cMode)
                        {
                            case MEASURE_MODE.CALIBRATE:
                                // Any calibration click invalidates the solved scene.
                                cCameraScene = null;
                                // In CALIBRATE the next left click fills stage 0 upper, then 1
                                // middle, 2 aux and 3 aux2. Aux stages apply only when their
                                // target distance is positive, and any other click is the lower
                                // point that finishes calibration.
                                if (this.cCalibrationStage == 0)// upper/single
                                {
                                    cCalibrationUpper = this.SelectCalibrationTarget(ViewToImage(e.Location));
                                    this.cCalibrationStage++;

                                    // In Ike mode the single ground-line click becomes every point
                                    // and calibration finishes at once, without the Y sort or the
                                    // three-actual check.
                                    if (this.cIsIke)
                                    {
                                        cCalibrationMiddle = cCalibrationUpper;
                                        cCalibrationAux = cCalibrationUpper;
                                        cCalibrationLower = cCalibrationUpper;
                                        cCalibrationStage = 5;
                                        // Assumes a thumbnail is selected. An index of -1 would
                                        // throw from the list.
                                        CorvusImageData lData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                                        lData.cHasBeenCalibrated = true;
                                        lData.SetUpperCalibrationPoint(this.cCalibrationUpper);
                                        lData.SetMiddleCalibrationPoint(this.cCalibrationMiddle);
                                        lData.SetLowerCalibrationPoint(this.cCalibrationLower);
                                        lData.SetAuxCalibrationPoint(this.cCalibrationAux);
                                        lData.HasAuxCalibrationPoint = true;
                                        lData.cCVT_Used = this.cCVTname;
                                        lData.SetRotation(this.cRotation);
                                        if (this.cAutoSaveCalibration && !this.ReadOnly)
                                        {
                                            lData.SaveCalibrationPoints(false);
                                        }

                                        using (Graphics lDBgraphics = CreateDBgraphics())
                                        {
                                            DrawImage(lDBgraphics, true);
                                            lDBgraphics.Dispose();
                                        }
                                        ShowDBgraphics();
                                        cCalibrationStage = 5;
                                        return;
                                    }
                                    // Without a CVT the middle point is computed rather than
                                    // clicked, so the stage moves straight from 0 to 2 and the
                                    // next click is the lower point.
                                    if (this.NoCVT)
                                    {
                                        cCalibrationStage = cCalibrationStage + 1;
                                    }
                                    using (Graphics lDBgraphics = CreateDBgraphics())
                                    {
                                        DrawImage(lDBgraphics, true);
                                        lDBgraphics.Dispose();
                                    }
                                    ShowDBgraphics();
                                    break;
                                }
                                if (this.cCalibrationStage == 1)// middle
                                {
                                    cCalibrationMiddle = this.SelectCalibrationTarget(ViewToImage(e.Location));
                                    this.cCalibrationStage++;

                                    using (Graphics lDBgraphics = CreateDBgraphics())
                                    {
                                        DrawImage(lDBgraphics, true);
                                        lDBgraphics.Dispose();
                                    }

                                    ShowDBgraphics();
                                    break;
                                }
                                // When the target has no aux point this block is skipped, and the
                                // click at stage 2 falls through to be taken as the lower point.
                                if (this.cCalibrationStage == 2 && this.cTargetDistAuxToUpper > 0 && !this.NoCVT )// aux
                                {
                                    cCalibrationAux = this.SelectCalibrationTarget(ViewToImage(e.Location));
                                    this.cCalibrationStage++;
                                    using (Graphics lDBgraphics = CreateDBgraphics())
                                    {
                                        DrawImage(lDBgraphics, true);
                                        lDBgraphics.Dispose();
                                    }
                                    ShowDBgraphics();
                                    break;
                                }

                                if (this.cCalibrationStage == 3 && this.cTargetDistAux2ToUpper > 0 && !this.NoCVT)// aux2
                                {
                                    cCalibrationAux2 = this.SelectCalibrationTarget(ViewToImage(e.Location));
                                    this.cCalibrationStage++;
                                    using (Graphics lDBgraphics = CreateDBgraphics())
                                    {
                                        DrawImage(lDBgraphics, true);
                                        lDBgraphics.Dispose();
                                    }
                                    ShowDBgraphics();
                                    break;
                                }

                                // must be lower
                                {
                                    // Whatever the stage, this click completes calibration.
                                    cCalibrationLower = this.SelectCalibrationTarget(ViewToImage(e.Location));

                                    if (this.NoCVT)
                                    {
                                        cCalibrationMiddle = new CalibrationPoint();
                                        cCalibrationMiddle.X = (cCalibrationUpper.X + cCalibrationLower.X) / 2;
                                        // The computed middle takes the midpoint X and 1.1 times
                                        // the average Y. Upper 100 and lower 500 give 330.
                                        cCalibrationMiddle.Y = (cCalibrationUpper.Y + cCalibrationLower.Y) / 2 * 1.1;
                                        cCalibrationMiddle.AorE = CalibrationPoint.ActualOrEstimated.ACTUAL;
                                    }

                                    // order points after done to prevent confusion

                                    int lActuals = 0;

                                    // sort the calibration points so the upper-most is first
                                    if (cTargetDistAux2ToUpper > 0 && !this.NoCVT)
                                    {
                                        // Sorting by Y, top first, lets the user click targets in
                                        // any order. The sorted slots become upper, aux, aux2,
                                        // middle and lower, matching the target's layout from top
                                        // to bottom.
                                        CalibrationPoint[] lCalPoints = new CalibrationPoint[5];
                                        lCalPoints[0] = cCalibrationUpper; lCalPoints[1] = cCalibrationMiddle; lCalPoints[2] = cCalibrationLower;
                                        lCalPoints[3] = cCalibrationAux;
                                        lCalPoints[4] = cCalibrationAux2;
                                        // For example, clicks at Y 300, 900 and 600 for upper,
                                        // middle and lower become upper 300, middle 600 and lower
                                        // 900.
                                        Array.Sort(lCalPoints, delegate(CalibrationPoint p1, CalibrationPoint p2) { return p1.Y.CompareTo(p2.Y); });

                                        foreach (CalibrationPoint lPoint in lCalPoints)
                                        {
                                            if (lPoint.AorE==CalibrationPoint.ActualOrEstimated.ACTUAL)
                                            {
                                                lActuals++;
                                            }
                                        }
                                        cCalibrationUpper = lCalPoints[0];
                                        cCalibrationAux = lCalPoints[1];
                                        cCalibrationAux2 = lCalPoints[2];
                                        cCalibrationMiddle = lCalPoints[3];
                                        cCalibrationLower = lCalPoints[4];
                                    }
                                    else if (cTargetDistAuxToUpper > 0 && !this.NoCVT)
                                    {
                                        CalibrationPoint[] lCalPoints = new CalibrationPoint[4];
                                        lCalPoints[0] = cCalibrationUpper; lCalPoints[1] = cCalibrationMiddle; lCalPoints[2] = cCalibrationLower;
                                        lCalPoints[3] = cCalibrationAux;
                                        Array.Sort(lCalPoints, delegate(CalibrationPoint p1, CalibrationPoint p2) { return p1.Y.CompareTo(p2.Y); });

                                        foreach (CalibrationPoint lPoint in lCalPoints)
                                        {
                                            if (lPoint.AorE == CalibrationPoint.ActualOrEstimated.ACTUAL)
                                            {
                                                lActuals++;
                                            }
                                        }
                                        cCalibrationUpper = lCalPoints[0];
                                        cCalibrationAux = lCalPoints[1];
                                        cCalibrationMiddle = lCalPoints[2];
                                        cCalibrationLower = lCalPoints[3];
                                    }
                                    else
                                    {
                                        CalibrationPoint[] lCalPoints = new CalibrationPoint[3];
                                        lCalPoints[0] = cCalibrationUpper; lCalPoints[1] = cCalibrationMiddle; lCalPoints[2] = cCalibrationLower;
                                        Array.Sort(lCalPoints, delegate(CalibrationPoint p1, CalibrationPoint p2) { return p1.Y.CompareTo(p2.Y); });

                                        foreach (CalibrationPoint lPoint in lCalPoints)
                                        {
                                            if (lPoint.AorE == CalibrationPoint.ActualOrEstimated.ACTUAL)
                                            {
                                                lActuals++;
                                            }
                                        }
                                        cCalibrationUpper = lCalPoints[0];
                                        cCalibrationMiddle = lCalPoints[1];
                                        cCalibrationLower = lCalPoints[2];
                                    }
                                    // At least three clicks must be ACTUAL rather than
                                    // Shift-estimated. Otherwise calibration restarts through the
                                    // calibrate button logic.
                                    if( lActuals < 3 )
                                    {
                                        CorvusImage_MessageBox.Show("There must be at least three (3) good calibration points.",
                                                                     "Not enough calibration points");
                                        buttonCalibrate_Click(this, new EventArgs());
                                        return;
                                    }

                                    // Without a CVT the computed and clicked points are all forced
                                    // to ACTUAL, and a null aux gets a placeholder so it can still
                                    // be stored.
                                    if (this.NoCVT)
                                    {
                                        this.cCalibrationUpper.AorE = CalibrationPoint.ActualOrEstimated.ACTUAL;
                                        this.cCalibrationMiddle.AorE = CalibrationPoint.ActualOrEstimated.ACTUAL;
                                        this.cCalibrationLower.AorE = CalibrationPoint.ActualOrEstimated.ACTUAL;
                                        if (cCalibrationAux == null)
                                        {
                                            cCalibrationAux = new CalibrationPoint(0, 0, CalibrationPoint.ActualOrEstimated.ESTIMATED);
                                        }
                                    }

                                    // Calibration is done. The points go to the selected image
                                    // data, are saved if allowed, and the control moves to HEIGHT.
                                    this.cCalibrationStage = 5;
                                    {
                                        CorvusImageData lCorvusImageData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                                        lCorvusImageData.cHasBeenCalibrated = lActuals >= 3;
                                        lCorvusImageData.SetUpperCalibrationPoint(this.cCalibrationUpper);
                                        lCorvusImageData.SetMiddleCalibrationPoint(this.cCalibrationMiddle);
                                        lCorvusImageData.SetLowerCalibrationPoint(this.cCalibrationLower);
                                        lCorvusImageData.SetAuxCalibrationPoint(this.cCalibrationAux);
                                        lCorvusImageData.HasAuxCalibrationPoint = ((this.cTargetDistAuxToUpper > 0)&& !this.NoCVT);
                                        // A missing aux2 gets a copy of aux so the image data
                                        // always has one to store.
                                        if (cCalibrationAux2 == null)
                                        {
                                            cCalibrationAux2 = this.cCalibrationAux.Copy();
                                        }
                                        lCorvusImageData.SetAux2CalibrationPoint(this.cCalibrationAux2);
                                        lCorvusImageData.HasAux2CalibrationPoint = ((this.cTargetDistAux2ToUpper > 0)&& !this.NoCVT);
                                        lCorvusImageData.cCVT_Used = this.cCVTname;
                                        lCorvusImageData.SetRotation(this.cRotation);
                                        if (this.cAutoSaveCalibration && !this.ReadOnly)
                                        {
                                            lCorvusImageData.SaveCalibrationPoints(false);
                                        }

                                        using (Graphics lDBgraphics = CreateDBgraphics())
                                        {
                                            DrawImage(lDBgraphics, true);
                                            lDBgraphics.Dispose();
                                        }

                                        ShowDBgraphics();
                                        // Passing true does not skip the HEIGHT mode setup.
                                        this.SetMode(MEASURE_MODE.HEIGHT, true);
                                    }
                                }
                                break;
                            case MEASURE_MODE.HEIGHT:
                                // With the live height readout on, MouseMove is called so the
                                // readout box is redrawn at the clicked point.
                                if (this.cCalibrationModeEnabled == true)
                                {
                                    CorvusImageMeasureForm_MouseMove(sender, e);
                                }
                            
                                // A single click measures height at the click. GetHeight also
                                // builds the scene if needed.
                                cCurrentMeasurement = GetHeight(cCursor);
                                this.cLeftDown = false;
                                break;
                            case MEASURE_MODE.ARBITRARY:
                                this.cLeftDown = true;
                                // Capturing the mouse keeps move and up events coming to this
                                // control if the drag leaves it.
                                SetCapture(this.Handle);
                                this.cAnchor = this.cCursor;
                                break;
                            case MEASURE_MODE.DIAMETER:
                                this.cLeftDown = true;
                                SetCapture(this.Handle);
                                this.cAnchor = this.cCursor;
                                break;
                            case MEASURE_MODE.ANGLE:
                                // Three clicks: start, vertex and end. Capture is taken on the
                                // first click and released on the third, and MouseMove draws the
                                // lines in between.
                                switch (this.cAngleStep)
                                {
                                    case 0:
                                        this.cAngleStep = 1;
                                        this.cAngleComplete = false;
                                        SetCapture(this.Handle);
                                        this.cAngleStart = this.cCursor;
                                        break;
                                    case 1:
                                        this.cAngleStep = 2;
                                        this.cAngleComplete = false;
                                        this.cAngleCenter = this.cCursor;
                                        break;
                                    case 2:
                                        ReleaseCapture();
                                        this.cAngleStep = 0;
                                        this.cAngleEnd = this.cCursor;
                                        this.cAngleComplete = true;
                                        break;
                                    default:
                                        break;
                                }
                                break;

                            case MEASURE_MODE.LENS_CALIBRATE:
                                // Each click adds one image point, shown at once as a marker.
                                this.cLensCalibrationPoints.Add(this.ViewToImage(this.cCursor));
                                using (Graphics lDBgraphics = CreateDBgraphics())
                                {
                                    DrawImage(lDBgraphics, true);
                                    lDBgraphics.Dispose();
                                }
                                ShowDBgraphics();
                                break;

                            default:
                                this.cLeftDown = false;
                                break;
                        }
                    }
                    break;
                // Right and middle drags pan. MouseMove scrolls by the cursor movement while
                // either flag is set.
                case MouseButtons.Right:
                    this.cRightDown = true;
                    SetCapture(this.Handle);
                    this.cAnchor = this.cCursor;
                    break;
                case MouseButtons.Middle:
                    this.cMiddleDown = true;
                    SetCapture(this.Handle);
                    this.cAnchor = this.cCursor;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Redraws the current frame through the double buffer, as after a settings change.
        /// </summary>
        public void ReDraw()
        {
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        /// <summary>
        /// Finishes the current drag. In ARBITRARY it turns the drag into a distance in
        /// cCurrentMeasurement. A short right-click hit-tests decoration labels, and all button
        /// flags are cleared.
        /// </summary>
        public void CorvusImageMeasureForm_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.cLoaded == false)
            {
                return;
            }

            this.cImageMouseUpPoint = ViewToImage(e.Location);

            // Returns early in Ike calibration at stage 4. The Ike click itself jumps straight to
            // stage 5.
            if (this.cIsIke)
            {
                if (cMode == MEASURE_MODE.CALIBRATE)
                {
                    if (this.cCalibrationStage == 4)
                    {
                        ReleaseCapture();
                        return;
                    }
                }
            }
            // Mouse capture is kept between ANGLE clicks until the third one.
            if (cMode != MEASURE_MODE.ANGLE || cAngleStep == 0)
            {
                ReleaseCapture();
            }
            if (this.cLeftDown)
            {
                using (Graphics lDBgraphics = CreateDBgraphics())
                {
                    this.DrawImage(lDBgraphics, true);
                    lDBgraphics.Dispose();
                }
                this.ShowDBgraphics();
                if (this.cMode == MEASURE_MODE.ARBITRARY)
                {
                    // Ike distance is screen pixels dragged divided by the local screen pixels per
                    // inch at the anchor. A 100-pixel drag at 2 pixels per inch gives 50 inches.
                    if (cIsIke)
                    {
                        var fn = new SMGeoFunctions();
                        SetScene();
                        double pixelsDragged = fn.PtPtDist(new FPOINT(cAnchor.X, cAnchor.Y), new FPOINT(cCursor.X, cCursor.Y));
                        float pixelsPerInch = PixelsPerInchAtCurrentZoom(cAnchor);
                        this.cCurrentMeasurement = (float) (pixelsDragged / pixelsPerInch);
                    }
                    else
                    {
                        // On the camera path both ends are lens-corrected in image coordinates and
                        // X is divided by the pixel aspect ratio before CamScene measures them.
                        SetScene();
                        PointF lInitialMouseDownPoint = ViewToImage(this.cAnchor);
                        FPOINT lDown = LensCorrect(lInitialMouseDownPoint);
                        lDown.X /= cPixelAspectRatio;
                        PointF lInitialMouseUpPoint = ViewToImage(this.cCursor);
                        FPOINT lUp = LensCorrect(lInitialMouseUpPoint);
                        lUp.X /= cPixelAspectRatio;
                        this.cCurrentMeasurement = (float)(cCameraScene.GetDistanceStandardCamera(lDown, lUp));
                    }
                }
            }
            else if (this.cRightDown && (cNumScrolls < 2))
            {
                // A right click that barely panned counts as a click on a decoration label, which
                // may open the editor.
                this.cLeftDown = false;
                this.cRightDown = false;
                this.cMiddleDown = false;
                this.TestHitDecoration(e.Location);
            }
            this.cLeftDown = false;
            this.cRightDown = false;
            this.cMiddleDown = false;
        }

        /// <summary>
        /// Live feedback while the mouse moves: the height readout, ANGLE rubber-band lines,
        /// panning, and drag guides for DIAMETER, ARBITRARY and other drags. The magnifier is
        /// refreshed at the end.
        /// </summary>
        public void CorvusImageMeasureForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.cLoaded == false)
            {
                return;
            }
            // With the readout on and calibration complete, a 160 x 22 box just under the toolbar
            // shows GetHeight at the pointer divided by 12, in 00.0 format.
            if (this.cCalibrationModeEnabled && this.cCalibrationStage > 4)
            {
                Rectangle lRect = this.ClientRectangle;
                lRect.Y = toolStrip1.Bounds.Bottom + 2;
                lRect.X += 2;
                lRect.Width = 160;
                lRect.Height = 22;
                using (Graphics lG = CreateDBgraphics())
                {
                    lG.FillRectangle(Brushes.Blue, lRect);
                    using (Font lFont = new Font("Courier", 10))
                    {
                        double lH = this.GetHeight(e.Location)/12;
                        lG.DrawString("Height:" + lH.ToString("00.0"), lFont, Brushes.Yellow, lRect);
                        lG.Dispose();
                    }
                }
            }

            // ANGLE clicks take priority over the other branches. After one click the line runs
            // from the start to the pointer, after two it runs start, vertex, pointer.
            if (this.cAngleStep > 0)
            {
                this.cCursor = e.Location;
                using (Graphics lDBgraphics = CreateDBgraphics())
                {
                    DrawImage(lDBgraphics, true);

                    using (Pen lPen = new Pen(Color.Orange, 3.0f))
                    {
                        if (cAngleStep == 1)
                        {
                            lDBgraphics.DrawLine(lPen, cAngleStart, cCursor);
                        }
                        else
                        {
                            lDBgraphics.DrawLine(lPen, cAngleStart, cAngleCenter);
                            lDBgraphics.DrawLine(lPen, cAngleCenter, cCursor);
                        }
                        ShowDBgraphics();
                    }
                    lDBgraphics.Dispose();
                }
            }
            else if (this.cMiddleDown || this.cRightDown)
            {
                // Pans by the movement since the last event. cCursor is then updated so the next
                // event gives only the new delta.
                this.ScrollViewport(e.Location.X - this.cCursor.X, e.Location.Y - this.cCursor.Y);
                this.cCursor = e.Location;
            }
            else if (this.cLeftDown)
            {
                this.cCursor = e.Location;

                using (Graphics lDBgraphics = CreateDBgraphics())
                {
                    DrawImage(lDBgraphics, true);

                    if (cMode == MEASURE_MODE.DIAMETER)
                    {
                        if (this.cUseWireSizeMenu)
                        {
                            using (Pen lPen = new Pen(Color.Yellow, 3.0f))
                            {
                                this.cWireSelectGuideStart = this.cAnchor;
                                this.cWireSelectGuideEnd = this.cCursor;
                                lDBgraphics.DrawLine(lPen, this.cAnchor, this.cCursor);
                            }
                        }
                        else
                        {
                            // The guide width stands for a wire diameter in 1/16 inch steps, set
                            // by how far the pointer is dragged.
                            this.cWireSelectGuideStart = this.cAnchor;
                            this.cWireSelectGuideEnd = this.cCursor;

                            float PixelperInch = this.PixelsPerInchAtCurrentZoom(this.cWireSelectGuideStart);
                            // Guide length in screen pixels between the anchor and the pointer.
                            double GuideLength = Math.Sqrt(Math.Pow(this.cWireSelectGuideEnd.X - this.cWireSelectGuideStart.X, 2) + Math.Pow(this.cWireSelectGuideEnd.Y - this.cWireSelectGuideStart.Y, 2));

                            // Up to 32 pixels gives 1/16 inch, and every 4 pixels beyond that adds
                            // 1/16. A 64-pixel drag gives (1 + 8) / 16 = 0.5625 inch.
                            double InchWireDist = ((1 + (Math.Max(0, (GuideLength - cMinGuideLength)) / cGuideTick)) / 16.0);
                            // The band is drawn as wide on screen as the chosen diameter would
                            // look at the anchor's scale.
                            double pixWidth = InchWireDist * PixelperInch;

                            cCurrentMeasurement = (float)(InchWireDist);
                            // Draws a fresh frame plus a translucent yellow band between the guide
                            // fields.
                            DrawAlphaBlendedWireSelectionGuide(pixWidth);
                        }
                    }
                    else if (cMode == MEASURE_MODE.ARBITRARY)
                    {
                        using (Pen lPen = new Pen(Color.Red, 5.0f))
                        {
                            this.cWireSelectGuideStart = this.cAnchor;
                            this.cWireSelectGuideEnd = this.cCursor;
                            lDBgraphics.DrawLine(lPen, this.cAnchor, this.cCursor);
                        }
                    }
                    else
                    {
                        using(Pen lPen = new Pen( Color.LightBlue, 4.0f))
                        {
                            this.cWireSelectGuideStart = this.cAnchor; 
                            this.cWireSelectGuideEnd = this.cCursor;
                            lDBgraphics.DrawLine(lPen, this.cAnchor, this.cCursor);
                        }
                    }

                    ShowDBgraphics();
                    lDBgraphics.Dispose();
                }
            }
            // Always updated last so the next move event measures from here.
            this.cCursor = e.Location;

            this.DrawMagnify();
        }

        /// <summary>
        /// Fills the magnifier panel with the image region around the pointer, enlarged by
        /// cMagnifierScale, with a crosshair. Errors such as a missing image are swallowed.
        /// </summary>
        public void DrawMagnify()
        {
            if (!this.toolStripButtonMagnify.Checked)
            {
                return;
            }
            Rectangle mag = this.panelMagnify.ClientRectangle;
            int width = mag.Width;
            int height = mag.Height;
            // draw the magified snippet
            {
                PointF pt = this.ViewToImage(this.cCursor);
                // The source rectangle is centered on the pointer's image point and is the panel
                // size divided by the scale.
                Rectangle subjectarea = new Rectangle((int)(pt.X - width / cMagnifierScale / 2), (int)(pt.Y - height / cMagnifierScale / 2), (width / cMagnifierScale), (height / cMagnifierScale));
                Rectangle destarea = new Rectangle(0, 0, width, height);

                using (Graphics lGraphics = this.panelMagnify.CreateGraphics())
                {
                    try
                    {
                        lGraphics.DrawImage(this.cImage, destarea, subjectarea, GraphicsUnit.Pixel);
                        lGraphics.DrawLine(Pens.Bisque, destarea.Left, destarea.Top + destarea.Height / 2, destarea.Right, destarea.Top + destarea.Height / 2);
                        lGraphics.DrawLine(Pens.Bisque, destarea.Left + destarea.Width / 2, destarea.Top, destarea.Left + destarea.Width / 2, destarea.Bottom);
                    }
                    catch
                    {
                    }
                    lGraphics.Dispose();
                }
            }
        }

        /// <summary>
        /// Ignores wheel events when the pointer is outside the control. A wheel step during a
        /// middle-button pan ends the pan first.
        /// </summary>
        public void on_MouseWheel(object sender, MouseEventArgs e)
        {
            if ( !this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
            {
                return;
            }

            if (cMiddleDown )
            {
                cMiddleDown = false;
                ReleaseCapture();
            }
            // A negative delta divides cZoom, which enlarges the image; a positive delta shrinks
            // it.
            if (e.Delta < 0)
            {
                this.Zoom(true);
            }
            else
            {
                this.Zoom(false);
            }
            this.listBoxZoom.Invalidate();
        }

        /// <summary>
        /// Empties the thumbnail list, drops the scene and the bitmap, clears the navigator and
        /// paints the background color directly, bypassing the buffer.
        /// </summary>
        public void Reset()
        {
            this.thumbnailsListBox.Items.Clear();
            cCameraScene = null;
            if (this.cImage != null)
            {
                this.cImage.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            this.cImage = null;
            thumbnail.SetImage(this.cImage);
            using (Graphics lGraphics = CreateGraphics())
            {
                using (Brush lBrush = new SolidBrush(this.BackColor))
                {
                    lGraphics.FillRectangle(lBrush, this.ClientRectangle);
                    lBrush.Dispose();
                }
                lGraphics.Dispose();
            }
        }

        /// <summary>
        /// Switches mode. An unfinished ANGLE is cancelled, the cursor is refreshed, all buttons
        /// are re-enabled and greyed, and then the chosen mode adjusts buttons and state. Any
        /// exception is swallowed, so a failing step leaves the rest undone.
        /// </summary>
        public void SetMode(MEASURE_MODE pMode, bool pAutoSkipIfNoTasks)
        {
            try
            {
                Color lColorSelected = Color.Yellow;
                Color lColorDeselected = Color.LightGray;
                if (cMode == MEASURE_MODE.ANGLE && cAngleStep > 0)
                {
                    cAngleStep = 0;
                    this.Invalidate();
                }
                this.cMode = pMode;
                this.CorvusImageMeasureForm_MouseEnter(this, new EventArgs());

                buttonCalibrate.Enabled = true;
                buttonConductorDiam.Enabled = true;
                buttonMeasureArbitrary.Enabled = true;
                buttonMeasureHeight.Enabled = true;
                buttonMeasureAngle.Enabled = true;

                buttonCalibrate.BackColor = lColorDeselected;
                buttonConductorDiam.BackColor = lColorDeselected;
                buttonMeasureArbitrary.BackColor = lColorDeselected;
                buttonMeasureHeight.BackColor = lColorDeselected;
                buttonMeasureAngle.BackColor = lColorDeselected;

                switch (cMode)
                {
                    case MEASURE_MODE.LENS_CALIBRATE:
                    // Lens calibration and view-only modes hide the mode button panel completely.
                    case MEASURE_MODE.VIEW_ONLY:
                        buttonCalibrate.Enabled = false;
                        buttonConductorDiam.Enabled = false;
                        buttonMeasureArbitrary.Enabled = false;
                        buttonMeasureHeight.Enabled = false;
                        panelModeButtons.Visible = false;
                        panelModeButtons.Enabled = false;
                        break;
                    case MEASURE_MODE.CALIBRATE:
                        // Entering CALIBRATE always restarts at stage 0 and marks the selected
                        // image uncalibrated. RemoveMeasurementsCurrentImage also clears all of
                        // that image's measurements.
                        cCameraScene = null;
                        cCalibrationStage = 0;
                        buttonConductorDiam.Enabled = false;
                        buttonMeasureArbitrary.Enabled = false;
                        buttonMeasureHeight.Enabled = false;
                        using (Graphics lDBgraphics = CreateDBgraphics())
                        {
                            DrawImage(lDBgraphics, true);
                            lDBgraphics.Dispose();
                        }
                        ShowDBgraphics();
                        buttonCalibrate.BackColor = lColorSelected;

                        if (this.thumbnailsListBox.Items.Count > 0 && this.thumbnailsListBox.SelectedIndex >= 0 && this.thumbnailsListBox.SelectedIndex < this.thumbnailsListBox.Items.Count)
                        {
                            CorvusImageData lData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                            lData.cHasBeenCalibrated = false;

                            RemoveMeasurementsCurrentImage();
                        }
                        break;
                    case MEASURE_MODE.HEIGHT:
                        buttonMeasureHeight.BackColor = lColorSelected;
                        break;
                    case MEASURE_MODE.ARBITRARY:
                        buttonMeasureArbitrary.BackColor = lColorSelected;
                        break;
                    case MEASURE_MODE.DIAMETER:
                        buttonConductorDiam.BackColor = lColorSelected;
                        break;
                    case MEASURE_MODE.ANGLE:
                        {
                            // Reads the selected item. With no selection this throws and the catch
                            // ends the mode setup early, leaving cMode already changed.
                            CorvusImageData lCorvusImageData = (CorvusImageData)(thumbnailsListBox.Items[thumbnailsListBox.SelectedIndex]);
                            if (lCorvusImageData.cHasBeenCalibrated == false)
                            {
                                buttonConductorDiam.Enabled = false;
                                buttonMeasureArbitrary.Enabled = false;
                                buttonMeasureHeight.Enabled = false;
                            }
                            buttonMeasureAngle.BackColor = lColorSelected;
                        }
                        break;
                    default: break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts recalibration. Read-only controls get a one-time warning and no prompt, while
        /// others may ask before clearing measurements. CALIBRATE mode is entered in both cases.
        /// </summary>
        public void buttonCalibrate_Click(object sender, EventArgs e)
        {
            CorvusImageData lImageData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];

            if (this.ReadOnly)
            {
                this.WarnReadOnlyCalibration();
            }
            else if (!this.PromptToClearMeasurements(lImageData))
            {
                return;
            }

            this.SetMode(MEASURE_MODE.CALIBRATE, false);

            if (this.cClearMeasurementsOnCalibrate && !this.ReadOnly)
            {
                this.ClearMeasurements(lImageData, false);
            }
        }

        /// <summary>
        /// Asks only when the image is already calibrated and clearing is configured; any answer
        /// other than Yes cancels.
        /// </summary>
        private bool PromptToClearMeasurements(CorvusImageData pImageData)
        {
            if (pImageData.cHasBeenCalibrated && this.cClearMeasurementsOnCalibrate)
            {
                string lMsg = string.Format("Recalibrating the image will remove {0} measurements (except ANGLE). Continue?", this.cDmtDataExists ? "RELATED" : "ALL");
                if (CorvusImage_MessageBox.Show(lMsg, "Confirm Recalibrate Operation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        public void buttonMeasureHeight_Click(object sender, EventArgs e)
        {
            this.SetMode(MEASURE_MODE.HEIGHT, false);
        }

        public void buttonMeasureArbitrary_Click(object sender, EventArgs e)
        {
            this.SetMode(MEASURE_MODE.ARBITRARY, false);
        }

        public void buttonConductorDiam_Click(object sender, EventArgs e)
        {
            this.SetMode(MEASURE_MODE.DIAMETER, false);
        }

        public void buttonMeasureAngle_Click(object sender, EventArgs e)
        {
            this.SetMode(MEASURE_MODE.ANGLE, false);
        }
    
        public void SetProjectName(string pName)
        {
            cProjectName = pName;
        }

        /// <summary>
        /// Weighted brightness 0 to 255, (299R + 587G + 114B) / 1000: white gives 255 and pure red
        /// gives 76.
        /// </summary>
        public int W3Cbrightness(Color pColor)
        {
            return (((pColor.R * 299) + (pColor.G * 587) + (pColor.B * 114)) / 1000);
        }

        public int W3CbrightnessDelta(Color pColor1, Color pColor2)
        {
            int lbright1 = W3Cbrightness(pColor1);
            int lbright2 = W3Cbrightness(pColor2);

            return (Math.Max(lbright1, lbright2) - Math.Min(lbright1, lbright2));
        }

        /// <summary>
        /// Sum of the per-channel absolute differences, from 0 up to 765 for black against white.
        /// </summary>
        public int W3CcolorDelta(Color pColor1, Color pColor2)
        {
            return Math.Max(pColor1.R, pColor2.R) - Math.Min(pColor1.R, pColor2.R)
                 + (Math.Max(pColor1.G, pColor2.G) - Math.Min(pColor1.G, pColor2.G))
                 + (Math.Max(pColor1.B, pColor2.B) - Math.Min(pColor1.B, pColor2.B));
        }

        /// <summary>
        /// Chooses the color that stands out more from the background. A color that beats the other
        /// on both color and brightness difference wins. When both color differences exceed 500,
        /// brightness decides, and otherwise the larger sum of both differences wins. On black,
        /// yellow (510, 225) beats blue (255, 29).
        /// </summary>
        public Color BetterColor(Color pBackground, Color pColor1, Color pColor2)
        {
            int lColorDelta1 = W3CcolorDelta(pBackground, pColor1);
            int lColorDelta2 = W3CcolorDelta(pBackground, pColor2);
            int lBrightDelta1 = W3CbrightnessDelta(pBackground, pColor1);
            int lBrightDelta2 = W3CbrightnessDelta(pBackground, pColor2);

            if (lColorDelta1 > lColorDelta2 && lBrightDelta1 > lBrightDelta2)
            {
                return pColor1;
            }
            if (lColorDelta1 < lColorDelta2 && lBrightDelta1 < lBrightDelta2)
            {
                return pColor2;
            }
            if (lColorDelta1 > 500 && lColorDelta2 > 500)
            {
                if (lBrightDelta1 > lBrightDelta2)
                {
                    return pColor1;
                }
                return pColor2;
            }
            if (lBrightDelta1 + lColorDelta1 > lBrightDelta2 + lColorDelta2)
            {
                return pColor1;
            }
            return pColor2;
        }

        /// <summary>
        /// Returns yellow whatever the point.
        /// </summary>
        public Color GetContrastingColor(PointF pPointInImage)
        {
            return Color.Yellow;
        }

        /// <summary>
        /// Turns on the live height readout in MouseMove and the readout redraw when HEIGHT is
        /// clicked.
        /// </summary>
        bool cCalibrationModeEnabled = false;

        public void SetCalibrationMode(bool pEnabled)
        {
            cCalibrationModeEnabled = pEnabled;
        }

        /// <summary>
        /// Draws one zoom ladder row. The bar width falls from the full width for the bottom row to
        /// one seventh at the top. The row's zoom is cZoomFit divided by 1.75 once per row above
        /// the bottom. Rows whose zoom is at least the current zoom are orange and the rest dark
        /// red.
        /// </summary>
        public void listBoxZoom_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle lRectangle = listBoxZoom.GetItemRectangle(e.Index);
            float lFraction = listBoxZoom.Items.Count - e.Index;
            lFraction = lFraction / listBoxZoom.Items.Count;
            float lTickerWidth = lRectangle.Width;
            lTickerWidth *= lFraction;
            Rectangle lTicker = new Rectangle(lRectangle.X, lRectangle.Y + 1, (int)lTickerWidth, lRectangle.Height - 2);
            e.Graphics.FillRectangle(Brushes.LightGray, lRectangle);
            // With 7 rows, row 6 is the fit zoom, row 5 is fit / 1.75 and row 0 is fit / 1.75^6,
            // about fit / 28.7.
            float lRowZoom = this.cZoomFit;
            int lDivs = listBoxZoom.Items.Count - e.Index;
            lDivs--;
            while (lDivs > 0)
            {
                lRowZoom /= CorvusImageControl.cZoomPickAmount;
                lDivs--;
            }
            if (lRowZoom >= cZoom)
            {
                e.Graphics.FillRectangle(Brushes.DarkOrange, lTicker);
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.DarkRed, lTicker);
            }
        }

        /// <summary>
        /// The bottom row zooms to fit. Any other row sets cZoom from the fit zoom as in DrawItem
        /// and pans so the image point that was at the view center stays there.
        /// </summary>
        public void listBoxZoom_MouseClick(object sender, MouseEventArgs e)
        {
            if (listBoxZoom.SelectedIndex == listBoxZoom.Items.Count - 1)
            {
                this.ZoomToFit();
                this.Focus();
                SetFocus(this.thumbnail.Handle);

                using (Graphics lGraphics = this.CreateDBgraphics())
                {
                    this.DrawImage(lGraphics, true);
                    lGraphics.Dispose();
                }
                ShowDBgraphics();
            }
            else
            {
                PointF lPoint = ViewToImage(new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2));
                this.cZoom = cZoomFit;
                int lDivs = listBoxZoom.Items.Count - listBoxZoom.SelectedIndex;
                lDivs--;
                while (lDivs > 0)
                {
                    this.cZoom /= CorvusImageControl.cZoomPickAmount;
                    lDivs--;
                }
                this.PanToPoint(lPoint);
            }
            this.listBoxZoom.Invalidate();
            SetFocus(this.thumbnail.Handle);
        }

        /// <summary>
        /// Maps a click inside the navigator to full-image pixels, scaling past the navigator's
        /// margins, then centers the view there. Clicking 60 pixels into a 120-pixel-wide thumbnail
        /// of a 4000-wide image centers on x 2000.
        /// </summary>
        public void pictureBoxThumbnail_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                PointF lpoint = new PointF(
                    (e.X - thumbnail.GetLeftAlley()) * cImage.Width / (float)thumbnail.GetImageWidth(),
                    (e.Y - thumbnail.GetTopAlley()) * cImage.Height / (float)thumbnail.GetImageHeight());
                PanToPoint(lpoint);
                SetFocus(this.thumbnail.Handle);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the offsets so the given image point lands in the middle of the client area, since
        /// client center times cZoom minus offset gives pPoint.
        /// </summary>
        public void PanToPoint(PointF pPoint)
        {
            float windowWidth, windowHeight;
            windowWidth = this.ClientRectangle.Width * cZoom;
            windowHeight = this.ClientRectangle.Height * cZoom;
            cLeftOffset = (windowWidth / 2.0f) - pPoint.X;
            cTopOffset = (windowHeight / 2.0f) - pPoint.Y;
            SetFocus(this.thumbnail.Handle);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        public void toolStripButtonSmoothing_Click(object sender, EventArgs e)
        {
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
            }
            ShowDBgraphics();
        }

        /// <summary>
        /// Throws away all filter changes by rebuilding cImage from cViewedImage or from the file,
        /// then repeats the current rotation so calibration points still line up.
        /// </summary>
        public void toolStripButtonReload_Click(object sender, EventArgs e)
        {
            if (this.cImage != null)
            {
                this.cImage.Dispose();
                this.cImage = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            if (this.cViewedImage != null)
            {
                try
                {
                    this.cImage = new Bitmap(this.cViewedImage);
                }
                catch
                {
                    return;
                }
            }
            else
            {
                try
                {
                    cImage = CorvusBitmap.FromFile(cImagePath);
                }
                catch
                {
                    return;
                }
            }

            if (this.cRotation == 90)
            {
                this.cImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            else if (this.cRotation == 180)
            {
                this.cImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            else if (this.cRotation == 270)
            {
                this.cImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();

            this.thumbnail.SetImage(this.cImage);
        }

        public void toolStripButtonBright_Click(object sender, EventArgs e)
        {
            // Filters change cImage pixels in place and build on each other. Reset restores the
            // original.
            BitmapFilter.Brightness(cImage, 25);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        public void toolStripButtonDim_Click(object sender, EventArgs e)
        {
            BitmapFilter.Brightness(cImage, -10);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        private void invertButtom_Click(object sender, EventArgs e)
        {
            BitmapFilter.Invert(cImage);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        private void buttonGrayscale_Click(object sender, EventArgs e)
        {
            BitmapFilter.Grayscale(cImage);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        public void toolStripButtonContrast_Click(object sender, EventArgs e)
        {
            BitmapFilter.Contrast(cImage, 1.25f);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        /// <summary>
        /// Only this contrast handler checks for a missing image first.
        /// </summary>
        public void toolStripButtonContrastMinus_Click(object sender, EventArgs e)
        {
            if (this.cImage == null)
            {
                return;
            }
            BitmapFilter.Contrast(cImage, 0.75f);
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();
        }

        /// <summary>
        /// Chooses the pointer cursor by mode: the embedded target cursor in CALIBRATE (a cross if
        /// it fails to load), a cross in the other measuring modes and the default elsewhere.
        /// </summary>
        public void CorvusImageMeasureForm_MouseEnter(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                return;
            }
            try
            {
                if (this.cImage == null)
                {
                    this.Cursor = Cursors.Default;
                    return;
                }
                SetFocus(this.thumbnail.Handle);
                // check if a custom cursor is available
                if (this.cMode == MEASURE_MODE.DIAMETER || this.cMode == MEASURE_MODE.VIEW_ONLY || this.cMode == MEASURE_MODE.LENS_CALIBRATE)
                {
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    if (this.cMode == MEASURE_MODE.CALIBRATE)
                    {
                        try
                        {
                            Cursor lCursor = new Cursor(typeof(CorvusImageControl), "TargetSelect.cur");
                            this.Cursor = lCursor;
                        }
                        catch
                        {
                            this.Cursor = Cursors.Cross;
                        }
                    }
                    else
                    {
                        this.Cursor = Cursors.Cross;
                    }
                }
            }
            catch
            {
            }
        }

        public void CorvusImageMeasureForm_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        public void toolStripButtonMagnify_Click(object sender, EventArgs e)
        {
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        /// <summary>
        /// The 1X to 5X handlers set the magnifier scale, turn the magnifier on and redraw.
        /// </summary>
        public void mult1x_Click(object sender, EventArgs e)
        {
            this.cMagnifierScale = 1;
            this.toolStripButtonMagnify.Checked = true;
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        public void mult2x_Click(object sender, EventArgs e)
        {
            this.cMagnifierScale = 2;
            this.toolStripButtonMagnify.Checked = true;
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        public void mult3x_Click(object sender, EventArgs e)
        {
            this.cMagnifierScale = 3;
            this.toolStripButtonMagnify.Checked = true;
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        public void mult4x_Click(object sender, EventArgs e)
        {
            this.cMagnifierScale = 4;
            this.toolStripButtonMagnify.Checked = true;
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            ShowDBgraphics();
        }

        public void mult5x_Click(object sender, EventArgs e)
        {
            this.cMagnifierScale = 5;
            this.toolStripButtonMagnify.Checked = true;
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            using (Graphics lG = CreateDBgraphics())
            {
                DrawImage(lG, true);
                lG.Dispose();
            }
            this.ShowDBgraphics();
        }

        /// <summary>
        /// Static, so metric offset display and entry apply to every control instance.
        /// </summary>
        public static bool gOffsetUnitsMetric = false;

        /// <summary>
        /// Adds one image to the thumbnail list on the UI thread. It loads or generates a
        /// thumbnail, applies the saved rotation to it and, for the first image added, opens it. A
        /// missing file is reported once per control and is not added.
        /// </summary>
        public void AddImage(CorvusImageData pImage)
        {
            if (InvokeRequired)
            {
                // Calls from other threads are queued to the UI thread, and this call returns
                // before the image is added.
                BeginInvoke(new Action<CorvusImageData>(AddImage), pImage);
                return;
            }
            bool lFirstImage = (thumbnailsListBox.Items.Count == 0);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            if (File.Exists(pImage.cImagePath))
            {
                FileInfo lThumbnail = null;
                string lThumbnailPath = pImage.cImagePath;
                // The cached thumbnail sits next to the image: pics/IMG_1.JPG uses
                // pics/IMG_1_thumb.jpg.
                int lExtensionStart = lThumbnailPath.Length - Path.GetExtension(lThumbnailPath).Length;
                lThumbnailPath = lThumbnailPath.Substring(0, lExtensionStart) + "_thumb.jpg";
                CorvusImageData lData = new CorvusImageData(pImage);

                try
                {
                    lThumbnail = new FileInfo(lThumbnailPath);
                }
                catch
                {
                }

                if (lThumbnail != null)
                {
                    if (lThumbnail.Exists)
                    {
                        try
                        {
                            lData.cThumbnailImage = CorvusBitmap.FromFile(lThumbnailPath);
                        }
                        catch
                        {
                            lData.cThumbnailImage = null;
                        }
                    }
                }
                // The EXIF date is read only when no cached thumbnail was found and the path does
                // not contain .PNG.
                if (lData.cThumbnailImage == null && !pImage.cImagePath.ToUpper().Contains(".PNG"))
                {
                    // include the date portion of the datetime string only
                    try
                    {
                        var r = new ExifReader(pImage.cImagePath);
                        var lTimeParts = r.GetDateTimeOriginal().Split(new char[] { ' ' });
                        // Only the date part before the space is used, split into year, month and
                        // day on colons. If parsing fails cDateTime keeps its value.
                        var lDateParts = lTimeParts[0].Split(new char[] { ':' });
                        lData.cDateTime = new DateTime(Convert.ToInt16(lDateParts[0]), Convert.ToInt16(lDateParts[1]), Convert.ToInt16(lDateParts[2]));
                    }
                    catch
                    {
                    }

                    try
                    {
                        using (Bitmap lPhoto=CorvusBitmap.FromFile(lData.cImagePath))
                        {
                            lData.cThumbnailImage = lPhoto.GetThumbnailImage(thumbnailWidth, thumbnailHeight, null, IntPtr.Zero);
                            lPhoto.Dispose();
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (this.cCreateThumbnails)
                        {
                            // The thumbnail is saved before rotation is applied, so the cached
                            // file stays unrotated and rotation is reapplied on every add.
                            lData.cThumbnailImage.Save(lThumbnailPath, ImageFormat.Jpeg);
                        }
                    }
                    catch
                    {
                    }
                }

                try
                {
                    switch (lData.GetRotation())
                    {
                        case 90:
                            lData.cThumbnailImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 180:
                            lData.cThumbnailImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 270:
                            lData.cThumbnailImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                }

                this.thumbnailsListBox.Items.Add(lData);
            }
            else if (this.cReportImageMissing)
            {
                this.cReportImageMissing = false;
                CorvusImage_MessageBox.Show("Unable to locate or read image \"" + pImage.cImagePath + "\".  Please contact support and report this problem.  You will not see this warning again during this session.", "Missing Image");
            }
            // If the first image was missing the list is still empty and SetCurrentImage returns
            // without doing anything.
            if (lFirstImage)
            {
                this.SetCurrentImage(0);
            }
        }

        /// <summary>
        /// Draws one thumbnail row: blue behind the selected row and grey otherwise, the thumbnail
        /// inset by 4 and 2 pixels, and the capture date along the bottom 15 pixels.
        /// </summary>
        public void thumbnailsListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            if (e.Index >= this.thumbnailsListBox.Items.Count)
            {
                return;
            }
            try
            {
                Rectangle lRectangle = thumbnailsListBox.GetItemRectangle(e.Index);
                if (thumbnailsListBox.HorizontalScrollbar)
                {
                    // Leaves 15 pixels free when the horizontal scrollbar is shown.
                    lRectangle.Width -= 15;
                }

                if (thumbnailsListBox.SelectedIndex == e.Index)
                {
                    e.Graphics.FillRectangle(Brushes.Blue, lRectangle);
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.LightGray, lRectangle);
                }
                RectangleF lRect = new RectangleF(lRectangle.Left + 4, lRectangle.Top + 2, lRectangle.Width - 8, lRectangle.Height - 4);
                CorvusImageData lData = (CorvusImageData)thumbnailsListBox.Items[e.Index];
                ThumbnailRenderer lRenderer = new ThumbnailRenderer();
                lRenderer.DrawThumbnail(e.Graphics, lData.cThumbnailImage, lRect, lData.cEmbeddedImage);
       
                lRect.Y = lRect.Bottom - 15;
                lRect.Height = 15;
                using (Font lFont = new Font("Courier", 8))
                {
                    e.Graphics.DrawString( lData.cDateTime.ToShortDateString(), lFont, Brushes.Yellow, lRect);
                    lFont.Dispose();
                }
            }
            catch
            {
            }
        }

        public int GetImageCount()
        {
            return thumbnailsListBox.Items.Count;
        }

        public CorvusImageData GetImage(int pIndex)
        {
            return (CorvusImageData)thumbnailsListBox.Items[pIndex];
        }

        /// <summary>
        /// Every selection change, from the mouse or from code, reloads the image through
        /// SetCurrentImage.
        /// </summary>
        public void thumbnailsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (thumbnailsListBox.Items.Count > 0)
                {
                    this.SetCurrentImage(thumbnailsListBox.SelectedIndex);
                    this.thumbnailsListBox.Invalidate();
                    this.thumbnailsListBox.Update();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// First-show setup. It builds cImage from a view-only bitmap if needed, hides the
        /// thumbnail list for fewer than two images, syncs the magnifier, enters VIEW_ONLY and
        /// gives the read-only warning.
        /// </summary>
        public void ParentForm_Shown(object sender, EventArgs e)
        {
            this.Text = cProjectName;
            if (this.cImage == null && this.cViewedImage != null)
            {
                if (this.cImage != null)
                {
                    this.cImage.Dispose();
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                }

                this.cImage = new Bitmap(this.cViewedImage);
                this.cRotation = 0;
            }
            if (this.thumbnailsListBox.Items.Count < 2)
            {
                this.thumbnailsListBox.Visible = false;
            }
            this.panelMagnify.Visible = this.toolStripButtonMagnify.Checked;
            this.SetMode(MEASURE_MODE.VIEW_ONLY, false);// pretend we're calibrated so that we don't cause a large delay on opening a new project
            if ( this.ReadOnly )
            {
                this.WarnReadOnlyCalibration();
            }
        }

        /// <summary>
        /// Closes the host form with OK. silentClose is set first so the form's close handling can
        /// see it.
        /// </summary>
        public void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.cParentForm.DialogResult = DialogResult.OK;
            this.silentClose = true;
            this.cParentForm.Close();
        }

        /// <summary>
        /// Clears every measurement of the selected image, if there is a valid selection.
        /// </summary>
        public void RemoveMeasurementsCurrentImage()
        {
            if (this.thumbnailsListBox.Items.Count > 0 && this.thumbnailsListBox.SelectedIndex > -1 && this.thumbnailsListBox.SelectedIndex < this.thumbnailsListBox.Items.Count)
            {
                CorvusImageData lData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                lData.cMeasurements.Clear();
            }
        }

        /// <summary>
        /// clears all measurements from the given image while the control is visible
        /// </summary>
        private void ClearMeasurements(CorvusImageData pImageData, bool pClearAngle)
        {
            if (this.Visible)
            {
                pImageData.cMeasurements.Clear();
            }
        }

        /// <summary>
        /// Rotates cImage 90 degrees. Confirmation is asked when calibration has started or been
        /// saved, and in measuring modes calibration is reset. cRotation is kept in 0 to 359 and
        /// saved on the image data.
        /// </summary>
        public void RotateImage(RotateFlipType pType)
        {
            if (cImage == null)
            {
                return;
            }

            CorvusImageData lImageData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
            // The confirmation defaults to No, and any answer but Yes cancels before anything
            // changes.
            if (this.cCalibrationStage > 0 || lImageData.cHasBeenCalibrated)
            {
                string lMsg = string.Empty;
                if (cClearMeasurementsOnCalibrate)
                {
                    lMsg = string.Format("Rotating the image will remove {0} measurements (including ANGLE). Do you really want to rotate the image?", cDmtDataExists ? "RELATED" : "ALL");
                }
                else
                {
                    lMsg = "Rotating the image will erase all calibration and measured points.  Do you really want to rotate the image?";
                }
                if (CorvusImage_MessageBox.Show(lMsg,
                                                 "Rotate?",
                                                 MessageBoxButtons.YesNo,
                                                 MessageBoxIcon.Question,
                                                 MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
            }
       
            if (this.cMode != MEASURE_MODE.VIEW_ONLY && this.cMode != MEASURE_MODE.LENS_CALIBRATE )
            {
                if (ReadOnly)
                {
                    WarnReadOnlyCalibration();
                }
            
                // Calibration points would no longer match a rotated image, so measuring modes go
                // back to CALIBRATE, which also clears the image's measurements.
                this.SetMode(MEASURE_MODE.CALIBRATE, false);

                if (this.cClearMeasurementsOnCalibrate && !this.ReadOnly)
                {
                    this.ClearMeasurements(lImageData, true);
                }
            }
            cImage.RotateFlip(pType);
            // Rotate90FlipNone adds 90. Any other type is counted as a counter-clockwise turn and
            // adds 270.
            if (pType == RotateFlipType.Rotate90FlipNone)
            {
                this.cRotation += 90;
            }
            else
            {
                this.cRotation += 270;
            }
            // For example, 270 + 90 = 360 wraps to 0.
            while (this.cRotation >= 360)
            {
                this.cRotation -= 360;
            }
            while (cRotation < 0)
            {
                this.cRotation += 360;
            }
            // The width and height swap, so the fit zoom must be recalculated.
            ZoomToFit();
            SetFocus(this.thumbnail.Handle);

            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);
                lDBgraphics.Dispose();
            }
            ShowDBgraphics();

            this.thumbnail.SetImage(cImage);
            if (this.thumbnailsListBox.Items.Count > 0 && this.thumbnailsListBox.SelectedIndex > -1 && this.thumbnailsListBox.SelectedIndex < this.thumbnailsListBox.Items.Count)
            {
                CorvusImageData lData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                lData.SetRotation(cRotation);
                this.thumbnailsListBox.Invalidate();
                this.thumbnailsListBox.Update();
            }
        }

        public void clockwise90ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RotateImage(RotateFlipType.Rotate90FlipNone);
        }

        public void counterClockwise90ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RotateImage(RotateFlipType.Rotate270FlipNone);
        }

        public void toolStripButtonZoomToFit_Click(object sender, EventArgs e)
        {
            try
            {
                this.ZoomToFit();
                using (Graphics lDBgraphics = this.CreateDBgraphics())
                {
                    DrawImage(lDBgraphics, true);
                    lDBgraphics.Dispose();
                }
                ShowDBgraphics();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws a fresh frame plus a half-transparent yellow line of the given width between the
        /// guide fields, then shows it.
        /// </summary>
        public void DrawAlphaBlendedWireSelectionGuide(double pLineWidthInPixels)
        {
            using (Graphics lDBgraphics = CreateDBgraphics())
            {
                DrawImage(lDBgraphics, true);

                int lAlpha = 128;
                using (Pen lPen = new Pen(Color.FromArgb(lAlpha, Color.FromArgb(255, 255, 40)), (float)pLineWidthInPixels))
                {
                    lDBgraphics.DrawLine(lPen, this.cWireSelectGuideStart, this.cWireSelectGuideEnd);
                }

                lDBgraphics.Dispose();
            }
            this.ShowDBgraphics();
        }

        /// <summary>
        /// Replaces a zero divisor with a tiny value so GenAngle's Atan gets a huge ratio rather
        /// than a division by zero.
        /// </summary>
        public double legaldiv(double pValue)
        {
            if (pValue == 0)
            {
                return 1.0E-26;
            }
            else
            {
                return pValue;
            }
        }

        public const int TPM_RETURNCMD = 0x100;

        public const int MF_STRING = 0x0;
        public const int MF_SEPERATOR = 0x800;

        /// <summary>
        /// SetCapture and ReleaseCapture keep mouse events flowing to this window while a drag or
        /// an ANGLE sequence goes outside it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCapture")]
        static extern IntPtr SetCapture(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        static extern IntPtr ReleaseCapture();

        [DllImport("user32", EntryPoint = "TrackPopupMenu")]
        public static extern int TrackPopupMenu(IntPtr hMenu, int wFlags, int x, int y, int nReserved, IntPtr hwnd, IntPtr lprc);

        [DllImport("user32.dll", EntryPoint = "AppendMenu")]
        public static extern int AppendMenu(IntPtr MenuHandle, int Props, int FlagsW, string text);

        [DllImport("user32.dll", EntryPoint = "CreatePopupMenu")]
        static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll", EntryPoint = "GetMenuItemCount")]
        static extern int GetMenuItemCount(IntPtr hMenu);

        [DllImport("user32", EntryPoint = "DestroyMenu")]
        public static extern int DestroyMenu(IntPtr hMenu);

        [DllImport("user32.dll", EntryPoint = "ShowScrollBar")]
        public static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        public const uint SB_HORZ = 0;
        public const uint SB_VERT = 1;
        public const uint ESB_DISABLE_BOTH = 0x3u;
        public const uint ESB_ENABLE_BOTH = 0x0u;
        const int VK_LSHIFT = 0xA0;
        const int VK_RSHIFT = 0xA1;
        const int VK_LCONTROL = 0xA2;
        const int VK_RCONTROL = 0xA3;
        const int VK_LMENU = 0xA4;
        const int VK_RMENU = 0xA5;
        const int VK_CONTROL = 0x11;

        [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
        public static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// Used after zoom, pan and rotation to move keyboard focus to the navigator's window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern bool SetFocus(IntPtr hWnd);

        /// <summary>
        /// Angle of point around center, clockwise from straight up in screen coordinates, in
        /// radians from 0 to 2 pi: right is pi/2, down is pi and left is 3 pi/2. A point 10 right
        /// and 10 up gives pi/4.
        /// </summary>
        public double GenAngle(Point point, Point center)
        {
            double angle;

            if (point.X > center.X)
            {
                if (point.Y == center.Y)
                    angle = HalfPI;

                else if (point.Y < center.Y)
                    angle = HalfPI - Math.Atan((center.Y - point.Y) / (legaldiv(point.X - center.X)));

                else
                    angle = HalfPI + Math.Atan((point.Y - center.Y) / (legaldiv(point.X - center.X)));
            }
            else if (point.X < center.X)
            {
                if (point.Y == center.Y)
                    angle = PIandaHalf;

                else if (point.Y < center.Y)
                    angle = PIandaHalf + Math.Atan((center.Y - point.Y) / (legaldiv(center.X - point.X)));

                else
                    angle = PIandaHalf - Math.Atan((point.Y - center.Y) / (legaldiv(center.X - point.X)));
            }
            else
            {
                // A point directly above, or equal to, the center gives 0.
                if (point.Y > center.Y)
                    angle = PI;
                else if (point.Y < center.Y)
                    angle = 0.0;
                else
                    angle = 0.0;
            }
            return angle;
        }

        public const double HalfPI = 1.570796327;
        public const double PI = 3.141592654;
        public const double PIandaHalf = 4.71238898;
        public const double TwoPI = 6.283185307;

        /// <summary>
        /// The buffer size is fixed when it is created, so a resize discards it and
        /// CreateDBgraphics rebuilds it at the new size.
        /// </summary>
        public void CorvusImageControl_SizeChanged(object sender, EventArgs e)
        {
            if (cDrawingBuffer != null)
            {
                cDrawingBuffer.Dispose();
                cDrawingBuffer = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        private void panelModeButtons_Paint(object sender, PaintEventArgs e)
        {
            // just in case certain events don't draw the entire thing
            try
            {
                e.Graphics.FillRectangle(Brushes.Ivory, e.ClipRectangle);
            }
            catch { }
        }

        /// <summary>
        /// Saves a JPEG at half the image resolution, with or without markings, through
        /// GetDisplayedImage.
        /// </summary>
        public void SaveImageToFile(string pFileName, bool pDecorated)
        {
            using (Bitmap expbit = GetDisplayedImage(2.0f, pDecorated))
            {
                expbit.Save(pFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        private void saveImageAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog lSaveDialog = new SaveFileDialog();
                lSaveDialog.Filter = "JPeg Image|*.jpg|Bitmap Image|*.bmp|Gif Image|*.gif|Png Image|*.png";
                lSaveDialog.Title = "Save Image to File";
                lSaveDialog.ShowDialog();
                if (lSaveDialog.FileName != "")
                {
                    using (Bitmap expbit = GetDisplayedImage(2.0f, true))
                    {
                        // The filter index is 1-based and matches the order of the Filter string.
                        switch (lSaveDialog.FilterIndex)
                        {
                            case 1:
                                expbit.Save(lSaveDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                                break;
                            case 2:
                                expbit.Save(lSaveDialog.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                                break;
                            case 3:
                                expbit.Save(lSaveDialog.FileName, System.Drawing.Imaging.ImageFormat.Gif);
                                break;
                            case 4:
                                expbit.Save(lSaveDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CorvusImage_MessageBox.Show("Error saving to file\n\n" + ex.Message, "Image Save Error");
            }
        }

        /// <summary>
        /// Renders the whole image at 1/pZoom size, 4000 x 3000 becoming 2000 x 1500 at 2.0. It
        /// sets the offsets to 0 and cZoom to pZoom for one DrawImage pass, then restores the view
        /// settings, also when drawing throws.
        /// </summary>
        public Bitmap GetDisplayedImage(float pZoom, bool pDecorated = true)
        {
            Bitmap lBitmap = new Bitmap(cImage, new Size((int)(cImage.Width / pZoom), (int)(cImage.Height / pZoom)));
            {
                // record current display zoom settings
                // set the full image settings
                // draw the image
                using (Graphics lGraphics = Graphics.FromImage(lBitmap))
                {
                    float lTempLeftOffset = cLeftOffset;
                    float lTempTopOffset = cTopOffset;
                    float lTempZoom = cZoom;
                    // Zero offsets with cZoom equal to pZoom put the image exactly over the new
                    // bitmap, so markers line up with it.
                    cLeftOffset = 0;
                    cTopOffset = 0;
                    cZoom = pZoom;
                    try
                    {
                        this.DrawImage(lGraphics, pDecorated);
                    }
                    catch (Exception lEx)
                    {
                        // restore position
                        cLeftOffset = lTempLeftOffset;
                        cTopOffset = lTempTopOffset;
                        cZoom = lTempZoom;
                        throw lEx;
                    }
                    // restore position
                    cLeftOffset = lTempLeftOffset;
                    cTopOffset = lTempTopOffset;
                    cZoom = lTempZoom;
                }
            }

            return lBitmap;
        }

        private void copyImageToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (Bitmap lBitmap = GetDisplayedImage(2.0f, true))
                {
                    Clipboard.SetImage(lBitmap);
                }
            }
            catch (Exception ex)
            {
                CorvusImage_MessageBox.Show("Error copying to clipboard\n\n" + ex.Message, "Clipboard Error");
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            toolStripButtonContrastMinus_Click(sender, e);
        }

        private void setTargetTypeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectTarget lDlg = new SelectTarget(SelectTarget.SelectionMode.SelectDefaultCvt);
            lDlg.ShowDialog();
        }

        /// <summary>
        /// One entry per list item, in list order, from each image's own GetCalibrationData.
        /// </summary>
        public List<CalibrationData> GetCalibrationData()
        {
            List<CalibrationData> lCalibrationData = new List<CalibrationData>();

            for (int i = 0, lCount = this.GetImageCount(); i < lCount; i++)
            {
                lCalibrationData.Add(this.GetImage(i).GetCalibrationData());
            }

            return lCalibrationData;
        }

        private void WarnReadOnlyCalibration()
        {
            if (!this.cHasIssuedCalibrationWarning)
            {
                CorvusImage_MessageBox.Show("Calibration points will not be saved in Read-Only mode.", "Calibration Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.cHasIssuedCalibrationWarning = true;
            }
        }

        private void displayEXIFInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CorvusImage_MessageBox.Show(this.cExifData, "EXIF Data");
        }

        private void toolStripDropDownFile_DropDownOpened(object sender, EventArgs e)
        {
            // EXIF details are shown only with an image loaded. The groundline offset item appears
            // under the same rules as AllowGroundlineOffset.
            this.displayEXIFInformationToolStripMenuItem.Visible = this.displayEXIFInformationToolStripMenuItem.Enabled = (this.cImage != null);
            this.groundlineOffsetToolStripMenuItem.Visible = this.groundlineOffsetToolStripMenuItem.Enabled = this.AllowGroundlineOffset();
        }

        private void copyViewportToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.CopyDBgraphicsToClipboard();
            }
            catch (Exception lEx)
            {
                CorvusImage_MessageBox.Show(lEx.Message, "Error Copying to Clipboard");
            }
        }

        /// <summary>
        /// Same as GetDisplayedImage with decorations on.
        /// </summary>
        public Bitmap GetDecoratedImage(float pZoom)
        {
            Bitmap lBitmap = new Bitmap(cImage, new Size((int)(cImage.Width / pZoom), (int)(cImage.Height / pZoom)));
            {
                // record current display zoom settings
                // set the full image settings
                // draw the image
                using (Graphics lGraphics = Graphics.FromImage(lBitmap))
                {
                    float lTempLeftOffset = cLeftOffset;
                    float lTempTopOffset = cTopOffset;
                    float lTempZoom = cZoom;
                    cLeftOffset = 0;
                    cTopOffset = 0;
                    cZoom = pZoom;
                    try
                    {
                        this.DrawImage(lGraphics, true);
                    }
                    catch (Exception lEx)
                    {
                        // restore position
                        cLeftOffset = lTempLeftOffset;
                        cTopOffset = lTempTopOffset;
                        cZoom = lTempZoom;
                        throw lEx;
                    }
                    // restore position
                    cLeftOffset = lTempLeftOffset;
                    cTopOffset = lTempTopOffset;
                    cZoom = lTempZoom;
                }
            }

            return lBitmap;
        }

        /// <summary>
        /// Assigns a different CVT to the current image after any needed confirmation. The
        /// calibration is cleared, the new name is stored and SetCurrentImage reloads so the
        /// target's distances apply.
        /// </summary>
        private void changeCurrentImagesTargetTypeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CorvusImageData lImageData = this.GetCurrentImageData();
            if (lImageData == null)
            {
                return;
            }
            if (lImageData.cHasBeenCalibrated && this.cClearMeasurementsOnCalibrate)
            {
                string lMsg = string.Format("Setting the target type will remove {0} measurements (except ANGLE). Continue?", this.cDmtDataExists ? "RELATED" : "ALL");
                if (CorvusImage_MessageBox.Show(lMsg, "Confirm Operation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
            }

            SelectTarget lDlg = new SelectTarget(SelectTarget.SelectionMode.SelectCurrentImageCvt);
            if (lDlg.ShowDialog() == DialogResult.OK)
            {
                this.ClearCalibration(this.thumbnailsListBox.SelectedIndex);
                lImageData.cCVT_Used = lDlg.SelectedCVT;
                this.SetCurrentImage(this.thumbnailsListBox.SelectedIndex);

                if (this.cClearMeasurementsOnCalibrate && !this.ReadOnly)
                {
                    this.ClearMeasurements(lImageData, false);
                }
            }
        }

        /// <summary>
        /// Backing store for cIsIke; its setter also relabels the calibrate button.
        /// </summary>
        bool cIsIkeStore;
        double cIkePitchRadians = 0.0;
        double cIkeRollRadians = 0.0;

        /// <summary>
        /// Range model for SurveyLab images. It turns a pixel row, counted up from the bottom of
        /// the image, into a vertical offset in inches from the field of view, rangefinder
        /// distance, pitch and image height.
        /// </summary>
        public class Ike
        {
            double cCameraVerticalVieldOfViewRadians = double.NaN;
            double cRangefinderDistanceInches = double.NaN;
            double cCameraPitchRadians = double.NaN;
            double cCameraRollRadians = double.NaN;
            /// <summary>
            /// Holds the pitch passed in. Roll is stored but PixelToInches does not use it.
            /// </summary>
            double cIncinationRadians = double.NaN;
            double cCameraImageHeightPixels = double.NaN;

            public Ike(double pCameraVerticalVieldOfViewRadians,
                        double pRangefinderDistanceInches,
                        double pCameraPitchRadians,
                        double pCameraRollRadians,
                        double pCameraImageHeightPixels)
            {
                this.cCameraVerticalVieldOfViewRadians = pCameraVerticalVieldOfViewRadians;
                this.cRangefinderDistanceInches = pRangefinderDistanceInches;
                this.cCameraImageHeightPixels = pCameraImageHeightPixels;
                this.cCameraPitchRadians = pCameraPitchRadians;
                this.cCameraRollRadians = pCameraRollRadians;
                this.cIncinationRadians = this.cCameraPitchRadians;
            }

            /// <summary>
            /// Scales the row onto the focal plane at the rangefinder distance, turns it into an
            /// angle and adds the pitch. The result is the offset at the horizontal distance. With
            /// pitch 0, a range of 1200, a plane about 566 inches tall and 3000 rows, row 1500
            /// gives about 283 inches.
            /// </summary>
            public double PixelToInches(double pPixel)
            {
                double FocusPlaneHeight = 2 * (Math.Tan(this.cCameraVerticalVieldOfViewRadians / 2) * this.cRangefinderDistanceInches);
                double lHeight = pPixel * FocusPlaneHeight / this.cCameraImageHeightPixels;
                double lHorizontalDistance = Math.Cos(this.cIncinationRadians) * this.cRangefinderDistanceInches;
                double lPixelAngle = Math.Atan2(lHeight, this.cRangefinderDistanceInches);

                return Math.Tan(lPixelAngle + this.cIncinationRadians) * lHorizontalDistance;
            }
        }

        /// <summary>
        /// Offsets apply only to a loaded Ike image in HEIGHT or ARBITRARY mode.
        /// </summary>
        private bool AllowGroundlineOffset()
        {
            if (this.cImage != null && this.cIsIke)
            {
                if (this.cMode == MEASURE_MODE.HEIGHT || this.cMode == MEASURE_MODE.ARBITRARY)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the dialog's offset as inches in cCalibrationAux2.Y with X set to 0, the marker
        /// GetHeight and DrawImage look for. It marks the image calibrated, saves if allowed and
        /// redraws. For example, 2 meters gives 6.56 feet, or 78.7 inches.
        /// </summary>
        private void groundlineOffsetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.AllowGroundlineOffset())
            {
                using (Groundline_Offset lDlg = new Groundline_Offset())
                {
                    if (gOffsetUnitsMetric)
                    {
                        lDlg.label2.Text = "Meters";
                    }
                    if (lDlg.ShowDialog() == DialogResult.OK)
                    {
                        this.SetScene(); // ensure that the lens correction data has been calculated
                    
                        double lOffsetLenghDialogUnits = (double)lDlg.numericUpDown1.Value;
                        double lOffsetFeet = lOffsetLenghDialogUnits;

                        if (gOffsetUnitsMetric)
                        {
                            lOffsetFeet = lOffsetLenghDialogUnits * 3.28084;
                        }

                        this.cCalibrationAux2.X = 0;
                        this.cCalibrationAux2.Y = (float)( lOffsetFeet * 12.0 );

                        CorvusImageData lCorvusImageData = (CorvusImageData)this.thumbnailsListBox.Items[this.thumbnailsListBox.SelectedIndex];
                        lCorvusImageData.cHasBeenCalibrated = true;
                        lCorvusImageData.SetUpperCalibrationPoint(this.cCalibrationUpper);
                        lCorvusImageData.SetMiddleCalibrationPoint(this.cCalibrationMiddle);
                        lCorvusImageData.SetLowerCalibrationPoint(this.cCalibrationLower);
                        lCorvusImageData.SetAuxCalibrationPoint(this.cCalibrationAux);
                        lCorvusImageData.SetAux2CalibrationPoint(this.cCalibrationAux2);
                        lCorvusImageData.HasAuxCalibrationPoint = true;
                        lCorvusImageData.HasAux2CalibrationPoint = true;
                        lCorvusImageData.cCVT_Used = this.cCVTname;
                        lCorvusImageData.SetRotation(this.cRotation);
                        if (cAutoSaveCalibration && !this.ReadOnly)
                        {
                            lCorvusImageData.SaveCalibrationPoints(true);
                        }
                        ReDraw();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles label backgrounds for this control. cFillSet stops DrawLabel from reading the
        /// registry afterwards, and the choice is not written back.
        /// </summary>
        private void showLabelBackgroundToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.showLabelBackgroundToolStripMenuItem.Checked = !this.showLabelBackgroundToolStripMenuItem.Checked;

            this.cFillSet = true;
            this.cFillLabels = showLabelBackgroundToolStripMenuItem.Checked;
            ReDraw();
        }

        /// <summary>
        /// Disposes child components and the base control first, then both bitmaps, including the
        /// caller's view-only bitmap.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);

            if (this.cImage != null)
            {
                this.cImage.Dispose();
            }

            if (this.cViewedImage != null)
            {
                this.cViewedImage.Dispose();
            }
        }

        private IContainer components = null;
        public Panel panelModeButtons;
        public Button buttonCalibrate;
        public Button buttonMeasureHeight;
        public Button buttonMeasureArbitrary;
        public Button buttonConductorDiam;
        public CorvusThumbnail thumbnail;
        public ListBox listBoxZoom;
        public ToolStrip toolStrip1;
        public ToolStripButton toolStripButtonSmoothing;
        public ToolStripSeparator toolStripSeparator1;
        public ToolStripButton toolStripButtonReload;
        public ToolStripButton toolStripButtonZoomToFit;
        public ToolStripButton toolStripButtonBright;
        public ToolStripButton toolStripButtonDim;
        public ToolStripButton toolStripButtonContrast;
        public ToolStripButton toolStripButtonMagnify;
        public Panel panelMagnify;
        public ToolStripDropDownButton toolBarMagMult;
        public ToolStripMenuItem offToolStripMenuItem;
        public ToolStripMenuItem xToolStripMenuItem;
        public ToolStripMenuItem xToolStripMenuItem1;
        public ToolStripMenuItem xToolStripMenuItem2;
        public ToolStripSeparator toolStripSeparator2;
        public ToolStripMenuItem toolStripMenuItem2;
        public ListBox thumbnailsListBox;
        public ToolStripSeparator toolStripSeparator3;
        public ToolStripDropDownButton toolStripDropDownFile;
        public ToolStripButton toolStripButton2;
        public ToolStripDropDownButton toolStripDropDownButtonRotate;
        public ToolStripMenuItem clockwise90ToolStripMenuItem;
        public ToolStripMenuItem counterClockwise90ToolStripMenuItem;
        public Button buttonMeasureAngle;
        private ToolStripMenuItem saveImageAsToolStripMenuItem;
        private ToolStripMenuItem copyImageToClipboardToolStripMenuItem;
        private ToolStripMenuItem setTargetTypeToolStripMenuItem;
        private ToolStripMenuItem displayEXIFInformationToolStripMenuItem;
        private ToolStripMenuItem copyViewportToClipboardToolStripMenuItem;
        private ToolStripMenuItem changeCurrentImagesTargetTypeToolStripMenuItem;
        private ToolStripButton invertButtom;
        private ToolStripButton buttonGrayscale;
        private ToolStripMenuItem groundlineOffsetToolStripMenuItem;
        private ToolStripDropDownButton viewDropdown;
        private ToolStripMenuItem showLabelBackgroundToolStripMenuItem;

        /// <summary>
        /// Creates and lays out the mode buttons, zoom ladder, tool strip with its Image and View
        /// menus and filter buttons, magnifier panel, thumbnail list and navigator, and wires their
        /// handlers. The mouse wheel and Tab key handlers are attached in
        /// ActivateCorvusImageControl instead.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CorvusImageControl));
            this.panelModeButtons = new Panel();
            this.buttonMeasureAngle = new Button();
            this.buttonConductorDiam = new Button();
            this.buttonMeasureArbitrary = new Button();
            this.buttonMeasureHeight = new Button();
            this.buttonCalibrate = new Button();
            this.listBoxZoom = new ListBox();
            this.toolStrip1 = new ToolStrip();
            this.toolStripDropDownFile = new ToolStripDropDownButton();
            this.saveImageAsToolStripMenuItem = new ToolStripMenuItem();
            this.copyImageToClipboardToolStripMenuItem = new ToolStripMenuItem();
            this.copyViewportToClipboardToolStripMenuItem = new ToolStripMenuItem();
            this.setTargetTypeToolStripMenuItem = new ToolStripMenuItem();
            this.changeCurrentImagesTargetTypeToolStripMenuItem = new ToolStripMenuItem();
            this.displayEXIFInformationToolStripMenuItem = new ToolStripMenuItem();
            this.groundlineOffsetToolStripMenuItem = new ToolStripMenuItem();
            this.viewDropdown = new ToolStripDropDownButton();
            this.toolStripButtonMagnify = new ToolStripButton();
            this.toolBarMagMult = new ToolStripDropDownButton();
            this.offToolStripMenuItem = new ToolStripMenuItem();
            this.xToolStripMenuItem = new ToolStripMenuItem();
            this.xToolStripMenuItem1 = new ToolStripMenuItem();
            this.xToolStripMenuItem2 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripButtonSmoothing = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButtonReload = new ToolStripButton();
            this.showLabelBackgroundToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripButtonZoomToFit = new ToolStripButton();
            this.toolStripButtonBright = new ToolStripButton();
            this.toolStripButtonDim = new ToolStripButton();
            this.invertButtom = new ToolStripButton();
            this.buttonGrayscale = new ToolStripButton();
            this.toolStripButtonContrast = new ToolStripButton();
            this.toolStripButton2 = new ToolStripButton();
            this.toolStripDropDownButtonRotate = new ToolStripDropDownButton();
            this.clockwise90ToolStripMenuItem = new ToolStripMenuItem();
            this.counterClockwise90ToolStripMenuItem = new ToolStripMenuItem();
            this.panelMagnify = new Panel();
            this.thumbnailsListBox = new ListBox();
            this.thumbnail = new CorvusThumbnail();
            this.panelModeButtons.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelModeButtons
            // 
            this.panelModeButtons.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.panelModeButtons.BorderStyle = BorderStyle.FixedSingle;
            this.panelModeButtons.Controls.Add(this.buttonMeasureAngle);
            this.panelModeButtons.Controls.Add(this.buttonConductorDiam);
            this.panelModeButtons.Controls.Add(this.buttonMeasureArbitrary);
            this.panelModeButtons.Controls.Add(this.buttonMeasureHeight);
            this.panelModeButtons.Controls.Add(this.buttonCalibrate);
            this.panelModeButtons.Location = new Point(644, 452);
            this.panelModeButtons.Name = "panelModeButtons";
            this.panelModeButtons.Size = new Size(78, 122);
            this.panelModeButtons.TabIndex = 0;
            this.panelModeButtons.Paint += new PaintEventHandler(this.panelModeButtons_Paint);
            // 
            // buttonMeasureAngle
            // 
            this.buttonMeasureAngle.Location = new Point(4, 93);
            this.buttonMeasureAngle.Name = "buttonMeasureAngle";
            this.buttonMeasureAngle.Size = new Size(67, 20);
            this.buttonMeasureAngle.TabIndex = 4;
            this.buttonMeasureAngle.TabStop = false;
            this.buttonMeasureAngle.Text = "Angle";
            this.buttonMeasureAngle.UseVisualStyleBackColor = true;
            this.buttonMeasureAngle.Click += new EventHandler(this.buttonMeasureAngle_Click);
            // 
            // buttonConductorDiam
            // 
            this.buttonConductorDiam.Location = new Point(3, 71);
            this.buttonConductorDiam.Name = "buttonConductorDiam";
            this.buttonConductorDiam.Size = new Size(67, 20);
            this.buttonConductorDiam.TabIndex = 3;
            this.buttonConductorDiam.TabStop = false;
            this.buttonConductorDiam.Text = "Cond Diam";
            this.buttonConductorDiam.UseVisualStyleBackColor = true;
            this.buttonConductorDiam.Click += new EventHandler(this.buttonConductorDiam_Click);
            // 
            // buttonMeasureArbitrary
            // 
            this.buttonMeasureArbitrary.Location = new Point(3, 49);
            this.buttonMeasureArbitrary.Name = "buttonMeasureArbitrary";
            this.buttonMeasureArbitrary.Size = new Size(67, 20);
            this.buttonMeasureArbitrary.TabIndex = 2;
            this.buttonMeasureArbitrary.TabStop = false;
            this.buttonMeasureArbitrary.Text = "Arbitrary";
            this.buttonMeasureArbitrary.UseVisualStyleBackColor = true;
            this.buttonMeasureArbitrary.Click += new EventHandler(this.buttonMeasureArbitrary_Click);
            // 
            // buttonMeasureHeight
            // 
            this.buttonMeasureHeight.Location = new Point(3, 27);
            this.buttonMeasureHeight.Name = "buttonMeasureHeight";
            this.buttonMeasureHeight.Size = new Size(67, 20);
            this.buttonMeasureHeight.TabIndex = 1;
            this.buttonMeasureHeight.TabStop = false;
            this.buttonMeasureHeight.Text = "Height";
            this.buttonMeasureHeight.UseVisualStyleBackColor = true;
            this.buttonMeasureHeight.Click += new EventHandler(this.buttonMeasureHeight_Click);
            // 
            // buttonCalibrate
            // 
            this.buttonCalibrate.Location = new Point(3, 5);
            this.buttonCalibrate.Name = "buttonCalibrate";
            this.buttonCalibrate.Size = new Size(67, 20);
            this.buttonCalibrate.TabIndex = 0;
            this.buttonCalibrate.TabStop = false;
            this.buttonCalibrate.Text = "Calibrate";
            this.buttonCalibrate.UseVisualStyleBackColor = true;
            this.buttonCalibrate.Click += new EventHandler(this.buttonCalibrate_Click);
            // 
            // listBoxZoom
            // 
            this.listBoxZoom.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.listBoxZoom.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBoxZoom.FormattingEnabled = true;
            this.listBoxZoom.IntegralHeight = false;
            this.listBoxZoom.ItemHeight = 12;
            this.listBoxZoom.Location = new Point(727, 452);
            this.listBoxZoom.Name = "listBoxZoom";
            this.listBoxZoom.Size = new Size(44, 122);
            this.listBoxZoom.TabIndex = 4;
            this.listBoxZoom.TabStop = false;
            this.listBoxZoom.MouseClick += new MouseEventHandler(this.listBoxZoom_MouseClick);
            this.listBoxZoom.DrawItem += new DrawItemEventHandler(this.listBoxZoom_DrawItem);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = SystemColors.Control;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripDropDownFile,
                this.viewDropdown,
                this.toolStripSeparator3,
                this.toolStripButtonZoomToFit,
                this.toolStripButtonBright,
                this.toolStripButtonDim,
                this.invertButtom,
                this.buttonGrayscale,
                this.toolStripButtonContrast,
                this.toolStripButton2,
                this.toolStripDropDownButtonRotate});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(778, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripDropDownFile
            // 
            this.toolStripDropDownFile.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownFile.DropDownItems.AddRange(new ToolStripItem[] {
                this.saveImageAsToolStripMenuItem,
                this.copyImageToClipboardToolStripMenuItem,
                this.copyViewportToClipboardToolStripMenuItem,
                this.setTargetTypeToolStripMenuItem,
                this.changeCurrentImagesTargetTypeToolStripMenuItem,
                this.displayEXIFInformationToolStripMenuItem,
                this.groundlineOffsetToolStripMenuItem});
            this.toolStripDropDownFile.Image = (Image)resources.GetObject("toolStripDropDownFile.Image");
            this.toolStripDropDownFile.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownFile.Name = "toolStripDropDownFile";
            this.toolStripDropDownFile.Size = new Size(53, 22);
            this.toolStripDropDownFile.Text = "&Image";
            this.toolStripDropDownFile.DropDownOpened += new EventHandler(this.toolStripDropDownFile_DropDownOpened);
            // 
            // saveImageAsToolStripMenuItem
            // 
            this.saveImageAsToolStripMenuItem.Name = "saveImageAsToolStripMenuItem";
            this.saveImageAsToolStripMenuItem.Size = new Size(268, 22);
            this.saveImageAsToolStripMenuItem.Text = "Save Image As...";
            this.saveImageAsToolStripMenuItem.Click += new EventHandler(this.saveImageAsToolStripMenuItem_Click);
            // 
            // copyImageToClipboardToolStripMenuItem
            // 
            this.copyImageToClipboardToolStripMenuItem.Name = "copyImageToClipboardToolStripMenuItem";
            this.copyImageToClipboardToolStripMenuItem.Size = new Size(268, 22);
            this.copyImageToClipboardToolStripMenuItem.Text = "Copy Image to Clipboard";
            this.copyImageToClipboardToolStripMenuItem.Click += new EventHandler(this.copyImageToClipboardToolStripMenuItem_Click);
            // 
            // copyViewportToClipboardToolStripMenuItem
            // 
            this.copyViewportToClipboardToolStripMenuItem.Name = "copyViewportToClipboardToolStripMenuItem";
            this.copyViewportToClipboardToolStripMenuItem.Size = new Size(268, 22);
            this.copyViewportToClipboardToolStripMenuItem.Text = "Copy &Viewport to Clipboard";
            this.copyViewportToClipboardToolStripMenuItem.Click += new EventHandler(this.copyViewportToClipboardToolStripMenuItem_Click);
            // 
            // setTargetTypeToolStripMenuItem
            // 
            this.setTargetTypeToolStripMenuItem.Name = "setTargetTypeToolStripMenuItem";
            this.setTargetTypeToolStripMenuItem.Size = new Size(268, 22);
            this.setTargetTypeToolStripMenuItem.Text = "Set Default &Target Type";
            this.setTargetTypeToolStripMenuItem.Click += new EventHandler(this.setTargetTypeToolStripMenuItem_Click);
            // 
            // changeCurrentImagesTargetTypeToolStripMenuItem
            // 
            this.changeCurrentImagesTargetTypeToolStripMenuItem.Name = "changeCurrentImagesTargetTypeToolStripMenuItem";
            this.changeCurrentImagesTargetTypeToolStripMenuItem.Size = new Size(268, 22);
            this.changeCurrentImagesTargetTypeToolStripMenuItem.Text = "Change Current Image's Tar&get Type";
            this.changeCurrentImagesTargetTypeToolStripMenuItem.Click += new EventHandler(this.changeCurrentImagesTargetTypeToolStripMenuItem_Click);
            // 
            // displayEXIFInformationToolStripMenuItem
            // 
            this.displayEXIFInformationToolStripMenuItem.Name = "displayEXIFInformationToolStripMenuItem";
            this.displayEXIFInformationToolStripMenuItem.Size = new Size(268, 22);
            this.displayEXIFInformationToolStripMenuItem.Text = "Display E&XIF Information";
            this.displayEXIFInformationToolStripMenuItem.Click += new EventHandler(this.displayEXIFInformationToolStripMenuItem_Click);
            // 
            // groundlineOffsetToolStripMenuItem
            // 
            this.groundlineOffsetToolStripMenuItem.Name = "groundlineOffsetToolStripMenuItem";
            this.groundlineOffsetToolStripMenuItem.Size = new Size(268, 22);
            this.groundlineOffsetToolStripMenuItem.Text = "Groundline &Offset";
            this.groundlineOffsetToolStripMenuItem.Click += new EventHandler(this.groundlineOffsetToolStripMenuItem_Click);
            // 
            // viewDropdown
            // 
            this.viewDropdown.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.viewDropdown.DropDownItems.AddRange(new ToolStripItem[] {
                this.toolStripButtonMagnify,
                this.toolBarMagMult,
                this.toolStripSeparator2,
                this.toolStripButtonSmoothing,
                this.toolStripSeparator1,
                this.toolStripButtonReload,
                this.showLabelBackgroundToolStripMenuItem});
            this.viewDropdown.Image = (Image)resources.GetObject("viewDropdown.Image");
            this.viewDropdown.ImageTransparentColor = Color.Magenta;
            this.viewDropdown.Name = "viewDropdown";
            this.viewDropdown.Size = new Size(45, 22);
            this.viewDropdown.Text = "&View";
            // 
            // toolStripButtonMagnify
            // 
            this.toolStripButtonMagnify.CheckOnClick = true;
            this.toolStripButtonMagnify.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButtonMagnify.Image = (Image)resources.GetObject("toolStripButtonMagnify.Image");
            this.toolStripButtonMagnify.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonMagnify.Name = "toolStripButtonMagnify";
            this.toolStripButtonMagnify.Size = new Size(62, 19);
            this.toolStripButtonMagnify.Text = "&Magnifier";
            this.toolStripButtonMagnify.Click += new EventHandler(this.toolStripButtonMagnify_Click);
            // 
            // toolBarMagMult
            // 
            this.toolBarMagMult.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolBarMagMult.DropDownItems.AddRange(new ToolStripItem[] {
                this.offToolStripMenuItem,
                this.xToolStripMenuItem,
                this.xToolStripMenuItem1,
                this.xToolStripMenuItem2,
                this.toolStripMenuItem2});
            this.toolBarMagMult.Image = (Image)resources.GetObject("toolBarMagMult.Image");
            this.toolBarMagMult.ImageTransparentColor = Color.Magenta;
            this.toolBarMagMult.Name = "toolBarMagMult";
            this.toolBarMagMult.Size = new Size(104, 19);
            this.toolBarMagMult.Text = "&X Magnification";
            // 
            // offToolStripMenuItem
            // 
            this.offToolStripMenuItem.Name = "offToolStripMenuItem";
            this.offToolStripMenuItem.Size = new Size(87, 22);
            this.offToolStripMenuItem.Text = "&1X";
            this.offToolStripMenuItem.Click += new EventHandler(this.mult1x_Click);
            // 
            // xToolStripMenuItem
            // 
            this.xToolStripMenuItem.Name = "xToolStripMenuItem";
            this.xToolStripMenuItem.Size = new Size(87, 22);
            this.xToolStripMenuItem.Text = "&2X";
            this.xToolStripMenuItem.Click += new EventHandler(this.mult2x_Click);
            // 
            // xToolStripMenuItem1
            // 
            this.xToolStripMenuItem1.Name = "xToolStripMenuItem1";
            this.xToolStripMenuItem1.Size = new Size(87, 22);
            this.xToolStripMenuItem1.Text = "&3X";
            this.xToolStripMenuItem1.Click += new EventHandler(this.mult3x_Click);
            // 
            // xToolStripMenuItem2
            // 
            this.xToolStripMenuItem2.Name = "xToolStripMenuItem2";
            this.xToolStripMenuItem2.Size = new Size(87, 22);
            this.xToolStripMenuItem2.Text = "&4X";
            this.xToolStripMenuItem2.Click += new EventHandler(this.mult4x_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(87, 22);
            this.toolStripMenuItem2.Text = "&5X";
            this.toolStripMenuItem2.Click += new EventHandler(this.mult5x_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(198, 6);
            // 
            // toolStripButtonSmoothing
            // 
            this.toolStripButtonSmoothing.Checked = true;
            this.toolStripButtonSmoothing.CheckOnClick = true;
            this.toolStripButtonSmoothing.CheckState = CheckState.Checked;
            this.toolStripButtonSmoothing.Image = (Image)resources.GetObject("toolStripButtonSmoothing.Image");
            this.toolStripButtonSmoothing.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSmoothing.Name = "toolStripButtonSmoothing";
            this.toolStripButtonSmoothing.Size = new Size(69, 20);
            this.toolStripButtonSmoothing.Text = "&Smooth";
            this.toolStripButtonSmoothing.Click += new EventHandler(this.toolStripButtonSmoothing_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(198, 6);
            // 
            // toolStripButtonReload
            // 
            this.toolStripButtonReload.Image = (Image)resources.GetObject("toolStripButtonReload.Image");
            this.toolStripButtonReload.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonReload.Name = "toolStripButtonReload";
            this.toolStripButtonReload.Size = new Size(55, 20);
            this.toolStripButtonReload.Text = "&Reset";
            this.toolStripButtonReload.Click += new EventHandler(this.toolStripButtonReload_Click);
            // 
            // showLabelBackgroundToolStripMenuItem
            // 
            this.showLabelBackgroundToolStripMenuItem.Checked = true;
            this.showLabelBackgroundToolStripMenuItem.CheckState = CheckState.Checked;
            this.showLabelBackgroundToolStripMenuItem.Name = "showLabelBackgroundToolStripMenuItem";
            this.showLabelBackgroundToolStripMenuItem.Size = new Size(201, 22);
            this.showLabelBackgroundToolStripMenuItem.Text = "Show Label Background";
            this.showLabelBackgroundToolStripMenuItem.Click += new EventHandler(this.showLabelBackgroundToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(6, 25);
            // 
            // toolStripButtonZoomToFit
            // 
            this.toolStripButtonZoomToFit.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButtonZoomToFit.Image = (Image)resources.GetObject("toolStripButtonZoomToFit.Image");
            this.toolStripButtonZoomToFit.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonZoomToFit.Name = "toolStripButtonZoomToFit";
            this.toolStripButtonZoomToFit.Size = new Size(76, 22);
            this.toolStripButtonZoomToFit.Text = "&Zoom To Fit";
            this.toolStripButtonZoomToFit.Click += new EventHandler(this.toolStripButtonZoomToFit_Click);
            // 
            // toolStripButtonBright
            // 
            this.toolStripButtonBright.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButtonBright.Image = (Image)resources.GetObject("toolStripButtonBright.Image");
            this.toolStripButtonBright.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonBright.Name = "toolStripButtonBright";
            this.toolStripButtonBright.Size = new Size(43, 22);
            this.toolStripButtonBright.Text = "&Bright";
            this.toolStripButtonBright.Click += new EventHandler(this.toolStripButtonBright_Click);
            // 
            // toolStripButtonDim
            // 
            this.toolStripButtonDim.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButtonDim.Image = (Image)resources.GetObject("toolStripButtonDim.Image");
            this.toolStripButtonDim.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonDim.Name = "toolStripButtonDim";
            this.toolStripButtonDim.Size = new Size(33, 22);
            this.toolStripButtonDim.Text = "&Dim";
            this.toolStripButtonDim.Click += new EventHandler(this.toolStripButtonDim_Click);
            // 
            // invertButtom
            // 
            this.invertButtom.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.invertButtom.Image = (Image)resources.GetObject("invertButtom.Image");
            this.invertButtom.ImageTransparentColor = Color.Magenta;
            this.invertButtom.Name = "invertButtom";
            this.invertButtom.Size = new Size(41, 22);
            this.invertButtom.Text = "In&vert";
            this.invertButtom.Click += new EventHandler(this.invertButtom_Click);
            // 
            // buttonGrayscale
            // 
            this.buttonGrayscale.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.buttonGrayscale.Image = (Image)resources.GetObject("buttonGrayscale.Image");
            this.buttonGrayscale.ImageTransparentColor = Color.Magenta;
            this.buttonGrayscale.Name = "buttonGrayscale";
            this.buttonGrayscale.Size = new Size(61, 22);
            this.buttonGrayscale.Text = "&Grayscale";
            this.buttonGrayscale.Click += new EventHandler(this.buttonGrayscale_Click);
            // 
            // toolStripButtonContrast
            // 
            this.toolStripButtonContrast.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButtonContrast.Image = (Image)resources.GetObject("toolStripButtonContrast.Image");
            this.toolStripButtonContrast.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonContrast.Name = "toolStripButtonContrast";
            this.toolStripButtonContrast.Size = new Size(49, 22);
            this.toolStripButtonContrast.Text = "Contr&+";
            this.toolStripButtonContrast.Click += new EventHandler(this.toolStripButtonContrast_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = (Image)resources.GetObject("toolStripButton2.Image");
            this.toolStripButton2.ImageTransparentColor = Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new Size(46, 22);
            this.toolStripButton2.Text = "Contr&-";
            this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripDropDownButtonRotate
            // 
            this.toolStripDropDownButtonRotate.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonRotate.DropDownItems.AddRange(new ToolStripItem[] {
                this.clockwise90ToolStripMenuItem,
                this.counterClockwise90ToolStripMenuItem});
            this.toolStripDropDownButtonRotate.Image = (Image)resources.GetObject("toolStripDropDownButtonRotate.Image");
            this.toolStripDropDownButtonRotate.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonRotate.Name = "toolStripDropDownButtonRotate";
            this.toolStripDropDownButtonRotate.Size = new Size(54, 22);
            this.toolStripDropDownButtonRotate.Text = "R&otate";
            // 
            // clockwise90ToolStripMenuItem
            // 
            this.clockwise90ToolStripMenuItem.Name = "clockwise90ToolStripMenuItem";
            this.clockwise90ToolStripMenuItem.Size = new Size(190, 22);
            this.clockwise90ToolStripMenuItem.Text = "Clockwise 90 degrees";
            this.clockwise90ToolStripMenuItem.Click += new EventHandler(this.clockwise90ToolStripMenuItem_Click);
            // 
            // counterClockwise90ToolStripMenuItem
            // 
            this.counterClockwise90ToolStripMenuItem.Name = "counterClockwise90ToolStripMenuItem";
            this.counterClockwise90ToolStripMenuItem.Size = new Size(190, 22);
            this.counterClockwise90ToolStripMenuItem.Text = "Counter-Clockwise 90";
            this.counterClockwise90ToolStripMenuItem.Click += new EventHandler(this.counterClockwise90ToolStripMenuItem_Click);
            // 
            // panelMagnify
            // 
            this.panelMagnify.BackColor = SystemColors.ControlText;
            this.panelMagnify.BorderStyle = BorderStyle.Fixed3D;
            this.panelMagnify.Location = new Point(7, 55);
            this.panelMagnify.Name = "panelMagnify";
            this.panelMagnify.Size = new Size(168, 159);
            this.panelMagnify.TabIndex = 6;
            // 
            // thumbnailsListBox
            // 
            this.thumbnailsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.thumbnailsListBox.BackColor = SystemColors.InactiveCaptionText;
            this.thumbnailsListBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.thumbnailsListBox.FormattingEnabled = true;
            this.thumbnailsListBox.IntegralHeight = false;
            this.thumbnailsListBox.ItemHeight = 12;
            this.thumbnailsListBox.Location = new Point(644, 32);
            this.thumbnailsListBox.Name = "thumbnailsListBox";
            this.thumbnailsListBox.Size = new Size(127, 314);
            this.thumbnailsListBox.TabIndex = 8;
            this.thumbnailsListBox.TabStop = false;
            this.thumbnailsListBox.DrawItem += new DrawItemEventHandler(this.thumbnailsListBox_DrawItem);
            this.thumbnailsListBox.SelectedIndexChanged += new EventHandler(this.thumbnailsListBox_SelectedIndexChanged);
            // 
            // thumbnail
            // 
            this.thumbnail.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.thumbnail.BackColor = SystemColors.ControlText;
            this.thumbnail.BorderStyle = BorderStyle.Fixed3D;
            this.thumbnail.Location = new Point(644, 352);
            this.thumbnail.Name = "thumbnail";
            this.thumbnail.Size = new Size(127, 96);
            this.thumbnail.TabIndex = 3;
            this.thumbnail.TabStop = false;
            this.thumbnail.MouseClick += new MouseEventHandler(this.pictureBoxThumbnail_MouseClick);
            // 
            // CorvusImageControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.thumbnailsListBox);
            this.Controls.Add(this.panelMagnify);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.listBoxZoom);
            this.Controls.Add(this.thumbnail);
            this.Controls.Add(this.panelModeButtons);
            this.Name = "CorvusImageControl";
            this.Size = new Size(778, 582);
            this.SizeChanged += new EventHandler(this.CorvusImageControl_SizeChanged);
            this.Paint += new PaintEventHandler(this.CorvusImageMeasureForm_Paint);
            this.MouseDown += new MouseEventHandler(this.CorvusImageMeasureForm_MouseDown);
            this.MouseEnter += new EventHandler(this.CorvusImageMeasureForm_MouseEnter);
            this.MouseLeave += new EventHandler(this.CorvusImageMeasureForm_MouseLeave);
            this.MouseMove += new MouseEventHandler(this.CorvusImageMeasureForm_MouseMove);
            this.MouseUp += new MouseEventHandler(this.CorvusImageMeasureForm_MouseUp);
            this.panelModeButtons.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Supplies the pole length, in inches, for heights measured without a CVT.
        /// </summary>
        public delegate void GetPoleLengthByRuleDelegate(out double pLengthInInches);

        /// <summary>
        /// Modes that decide what a left click does, which buttons are enabled and which cursor is
        /// shown. LENS_CALIBRATE and VIEW_ONLY hide the mode buttons.
        /// </summary>
        public enum MEASURE_MODE
        {
            LENS_CALIBRATE = 0,
            VIEW_ONLY = 1,
            CALIBRATE = 2,
            HEIGHT = 3,
            ARBITRARY = 4,
            DIAMETER = 5,
            ANGLE = 6,
        }

        public enum SCENE_TYPE
        {
            CLOSE_RANGE_ANGLE_DOWN = 0,
            CLOSE_RANGE_ANGLE_LEVEL = 1,
            CLOSE_RANGE_ANGLE_UP = 2,
            MEDIUM_RANGE_ANGLE_DOWN = 3,
            MEDIUM_RANGE_ANGLE_LEVEL = 4,
            MEDIUM_RANGE_ANGLE_UP = 5,
            LONG_RANGE_ANGLE_DOWN = 6,
            LONG_RANGE_ANGLE_LEVEL = 7,
            LONG_RANGE_ANGLE_UP = 8,
            LONG_RANGE_CAMERA_ON_HILL = 9,
            LONG_RANGE_CAMERA_IN_VALLEY = 10,
        }

        public enum TARGET_MODE
        {
            CALIBRATED_VISUAL_TARGET = 0,
            POLE_AS_TARGET = 1,
        }
    }
}
