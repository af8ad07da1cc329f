using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrataTix;
using Xunit;

namespace CorvusImageControl.Tests
{
    /// <summary>
    /// These tests drive the control through TestHost. The image pole.jpg is 600 wide and 800 tall,
    /// with image points given in its pixels.
    /// </summary>
    public class ViewTests
    {
        [Fact]
        public void AddedImagesAreListedFittedAndCachedAsThumbnails()
        {
            using (TestHost lHost = new TestHost())
            {
                string lFirst = lHost.Add("pole.jpg");
                string lSecond = lHost.Add("camera.jpg");
                // Each thumbnail is cached next to its source as the name with "_thumb" added.
                Assert.True(File.Exists(Path.Combine(lHost.cFolder, "pole_thumb.jpg")));
                Assert.True(File.Exists(Path.Combine(lHost.cFolder, "camera_thumb.jpg")));
                // Adding a second image does not move the selection away from the first.
                Assert.Equal(lFirst, lHost.cControl.CurrentImagePath);

                lHost.cControl.thumbnailsListBox.SelectedIndex = 1;
                Assert.Equal(lSecond, lHost.cControl.CurrentImagePath);
                Rectangle lClient = lHost.cControl.ClientRectangle;
                Point lTopLeft = lHost.View(0, 0);
                Point lBottomRight = lHost.View(600, 800);
                // The far corner is pulled in by one pixel because Rectangle.Contains excludes the
                // right and bottom edges.
                Assert.True(lClient.Contains(lTopLeft) && lClient.Contains(new Point(lBottomRight.X - 1, lBottomRight.Y - 1)));
                // The fitted image fills the client height to within a pixel, so the fit here is
                // limited by height.
                Assert.Equal(lClient.Height, lBottomRight.Y - lTopLeft.Y, 1.0);
            }
        }

        [Fact]
        public void WrongKeyStopsTheControlTakingClicks()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.cControl.ActivateCorvusImageControl("not the key");
                lHost.Click(300, 100);

                // After a rejected key, a click starts no calibration and the zoom rows are never
                // filled.
                Assert.Equal(0, lHost.cControl.cCalibrationStage);
                Assert.Empty(lHost.cControl.listBoxZoom.Items);
            }
        }

        [Fact]
        public void ViewZoomsPansAndMagnifies()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                Point lFitted = lHost.View(300, 400);
                int lFittedSpan = lHost.View(300, 500).Y - lFitted.Y;

                lHost.cControl.Zoom(true, lFitted.X, lFitted.Y);
                Assert.True(lHost.View(300, 500).Y - lHost.View(300, 400).Y > lFittedSpan);

                Point lBefore = lHost.View(300, 400);
                lHost.Drag(new Point(100, 100), new Point(140, 130), MouseButtons.Right);
                // A right-button drag pans the image by exactly the mouse offset, here (40, 30).
                Assert.Equal(new Point(lBefore.X + 40, lBefore.Y + 30), lHost.View(300, 400));

                lHost.Item("Zoom To Fit").PerformClick();
                Assert.Equal(lFitted, lHost.View(300, 400));

                // the zoom slider's seven rows, as activation fills them: the top row zooms in most, the last fits
                ListBox lSlider = lHost.cControl.listBoxZoom;
                for (int i = 0; i < 7; i++)
                {
                    lSlider.Items.Add(i.ToString());
                }
                lSlider.SelectedIndex = 0;
                lHost.cControl.listBoxZoom_MouseClick(lSlider, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // The top slider row zooms in to more than twenty times the fitted scale.
                Assert.True(lHost.View(300, 500).Y - lHost.View(300, 400).Y > 20 * lFittedSpan);
                lSlider.SelectedIndex = 6;
                lHost.cControl.listBoxZoom_MouseClick(lSlider, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // The last row returns exactly to the fitted mapping.
                Assert.Equal(lFitted, lHost.View(300, 400));

                lHost.Item("3X").PerformClick();
                Assert.True(lHost.cControl.panelMagnify.Visible);
                lHost.Item("Smooth").PerformClick();
                // Smoothing starts on, so one click turns it off.
                Assert.False(lHost.cControl.toolStripButtonSmoothing.Checked);
            }
        }

        [Fact]
        public void ClickOnTheOverviewCentresTheView()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.cControl.Zoom(true, 10, 10);
                lHost.cControl.Zoom(true, 10, 10);
                CorvusThumbnail lOverview = lHost.cControl.thumbnail;
                // The alley offsets place the click at the centre of the drawn overview image
                // rather than of the whole box. That click should bring the view centre to image
                // point (300, 400) within 8 pixels.
                lHost.cControl.pictureBoxThumbnail_MouseClick(lOverview, new MouseEventArgs(MouseButtons.Left, 1,
                    lOverview.GetLeftAlley() + lOverview.GetImageWidth() / 2, lOverview.GetTopAlley() + lOverview.GetImageHeight() / 2, 0));

                Rectangle lClient = lHost.cControl.ClientRectangle;
                PointF lCentre = lHost.cControl.ViewToImage(new Point(lClient.Width / 2, lClient.Height / 2));
                Assert.Equal(300, lCentre.X, 8.0);
                Assert.Equal(400, lCentre.Y, 8.0);
            }
        }

        [Fact]
        public void AdjustmentButtonsChangeThePixelsAndResetReloads()
        {
            using (TestHost lHost = new TestHost())
            {
                // with no image the buttons do nothing
                foreach (string lButton in new[] { "Bright", "Dim", "Invert", "Grayscale", "Contr+" })
                {
                    lHost.Item(lButton).PerformClick();
                }
                lHost.Add("pole.jpg");
                Color lOriginal = lHost.cControl.cImage.GetPixel(10, 10);
                Func<int, int> lBright = c => c + 25, lDim = c => c - 10, lInvert = c => 255 - c;
                // Contrast stretches or squeezes each channel about 128. For example, 200 becomes
                // 218 with Contr+ (72 × 1.25 + 128) and 182 with Contr- (72 × 0.75 + 128).
                Func<int, int> lMore = c => (int)Math.Round((c - 128) * 1.25 + 128), lLess = c => (int)Math.Round((c - 128) * 0.75 + 128);
                foreach (Tuple<string, Func<int, int>> lStep in new[] {
                    Tuple.Create("Bright", lBright), Tuple.Create("Dim", lDim), Tuple.Create("Invert", lInvert),
                    Tuple.Create("Contr+", lMore), Tuple.Create("Contr-", lLess) })
                {
                    Color lBefore = lHost.cControl.cImage.GetPixel(10, 10);
                    lHost.Item(lStep.Item1).PerformClick();
                    Color lAfter = lHost.cControl.cImage.GetPixel(10, 10);
                    // These expected values are not clamped, so pixel (10,10) must stay clear of 0
                    // and 255 through every step. A pixel near either end would fail here even if
                    // the control is right.
                    Assert.Equal(lStep.Item2(lBefore.R), lAfter.R, 1.0);
                    Assert.Equal(lStep.Item2(lBefore.B), lAfter.B, 1.0);
                }
                Color lColour = lHost.cControl.cImage.GetPixel(10, 10);
                lHost.Item("Grayscale").PerformClick();
                Color lGray = lHost.cControl.cImage.GetPixel(10, 10);
                // Grayscale uses luma weights. For example, (100, 150, 200) gives 29.9 + 88.05 +
                // 22.8 ≈ 141 in every channel.
                Assert.Equal(0.299 * lColour.R + 0.587 * lColour.G + 0.114 * lColour.B, lGray.R, 1.0);
                Assert.True(lGray.R == lGray.G && lGray.G == lGray.B);

                lHost.Item("Reset").PerformClick();
                Assert.Equal(lOriginal, lHost.cControl.cImage.GetPixel(10, 10));
            }
        }

        [Fact]
        public void RotateTurnsTheImageAndKeepsTheRotation()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Item("Clockwise 90 degrees").PerformClick();
                // A quarter turn swaps the sides, so the 600-wide image becomes 800 wide. The
                // rotation is stored on the image data as well.
                Assert.Equal(800, lHost.cControl.cImage.Width);
                Assert.Equal(90, lHost.cControl.GetImage(0).GetRotation());

                lHost.Item("Counter-Clockwise 90").PerformClick();
                Assert.Equal(600, lHost.cControl.cImage.Width);
                Assert.Equal(0, lHost.cControl.GetImage(0).GetRotation());
            }
        }

        [Fact]
        public void RotatingACalibratedImageIsRefusedByDefault()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                lHost.Item("Clockwise 90 degrees").PerformClick();

                // While calibrated, the turn is refused by default. Size, rotation and calibration
                // all stay as they were.
                Assert.Equal(600, lHost.cControl.cImage.Width);
                Assert.Equal(0, lHost.cControl.GetImage(0).GetRotation());
                Assert.True(lHost.cControl.GetImage(0).cHasBeenCalibrated);
            }
        }

        [Fact]
        public void ExportedImagesCarryTheOverlays()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                string lFile = Path.Combine(lHost.cFolder, "export.jpg");
                lHost.cControl.SaveImageToFile(lFile, true);
                using (Image lSaved = Image.FromFile(lFile))
                {
                    // The export comes out at half of each side of the 600 by 800 image.
                    Assert.Equal(new Size(300, 400), lSaved.Size);
                }

                using (Bitmap lDecorated = lHost.cControl.GetDecoratedImage(1.0f))
                using (Bitmap lPlain = lHost.cControl.GetDisplayedImage(1.0f, false))
                {
                    Point lMark = Point.Round(lHost.cControl.GetImage(0).GetLowerCalibrationPoint().PointF);
                    // Six pixels right of the lower calibration point is red only when the
                    // overlays are drawn.
                    Assert.Equal(Color.Red.ToArgb(), lDecorated.GetPixel(lMark.X + 6, lMark.Y).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), lPlain.GetPixel(lMark.X + 6, lMark.Y).ToArgb());
                }
            }
        }

        static void Choose(string pCvt)
        {
            TestHost.OnDialog<SelectTarget>(d =>
            {
                d.Controls.OfType<ListBox>().First().SelectedItem = pCvt;
                d.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            });
        }

        [Fact]
        public void ChosenTargetTypeIsUsedAsDefaultAndForTheCurrentImage()
        {
            using (TestHost lHost = new TestHost(TestHost.cThreeMarks))
            {
                // with no image, the current image's target type is left alone
                lHost.Item("Change Current Image's Target Type").PerformClick();
                // Choose sets the answer for the next SelectTarget dialog, so it must come before
                // the menu click that opens one. The click before it has no image, so its outcome
                // does not depend on a chosen answer.
                Choose(TestHost.cFourMarks);
                lHost.Item("Set Default Target Type").PerformClick();
                lHost.Add("pole.jpg");
                lHost.cControl.buttonCalibrate.PerformClick();
                foreach (int lY in new[] { 100, 300, 500, 700 })
                {
                    lHost.Click(300, lY);
                }
                // With four marks at 100, 300, 500 and 700, the point at 700 reads 60. With three
                // marks after Calibrate, the point at 500 reads 100.
                Assert.Equal(60, lHost.cControl.GetHeight(lHost.View(300, 700)), 1.0);

                Choose(TestHost.cThreeMarks);
                lHost.Item("Change Current Image's Target Type").PerformClick();
                Assert.Equal(TestHost.cThreeMarks, lHost.cControl.GetImage(0).cCVT_Used);
                lHost.Calibrate();
                Assert.Equal(100, lHost.cControl.GetHeight(lHost.View(300, 500)), 1.0);
            }
        }

        [Fact]
        public void OverlaysAreDrawnEditedAndRemoved()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                CorvusImageData lData = lHost.cControl.GetImage(0);
                lData.AddMeasurement(new PointF(200, 300), "M1", Color.Lime);
                CorvusImageData.Decoration lDecoration = new CorvusImageData.Decoration(null);
                lDecoration.cPoints = new[] { new PointF(200, 600) };
                lDecoration.cText = "D1";
                lDecoration.cColor = Color.Magenta;
                lData.cDecorations = new List<CorvusImageData.Decoration> { lDecoration };
                using (Bitmap lDecorated = lHost.cControl.GetDecoratedImage(1.0f))
                {
                    Assert.Equal(Color.Lime.ToArgb(), lDecorated.GetPixel(203, 300).ToArgb());
                    Assert.Equal(Color.Magenta.ToArgb(), lDecorated.GetPixel(203, 600).ToArgb());
                }

                CorvusImageData.Decoration lEdited = null;
                lHost.cControl.DecorationEdit += d => lEdited = d;
                Point lLabel = lHost.View(200, 600);
                // A right click 30 view pixels right of the anchor lands on the label and raises
                // DecorationEdit with that same decoration.
                lHost.Down(new Point(lLabel.X + 30, lLabel.Y), MouseButtons.Right);
                lHost.Up(new Point(lLabel.X + 30, lLabel.Y), MouseButtons.Right);
                Assert.Same(lDecoration, lEdited);

                lHost.cControl.RemoveDecoration(lDecoration);
                Assert.Empty(lData.cDecorations);
                // RemoveDecoration leaves an empty list, but ClearDecorations sets the list to
                // null.
                lHost.cControl.ClearDecorations();
                Assert.Null(lData.cDecorations);
                lHost.cControl.RemoveMeasurement("pole.jpg", "M1");
                Assert.Empty(lData.cMeasurements);
            }
        }

        [Fact]
        public void CalibrationDataComesOutOnePerImage()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Add("camera.jpg");
                lHost.Calibrate();

                List<CalibrationData> lAll = lHost.cControl.GetCalibrationData();
                Assert.Equal(2, lAll.Count);
                Assert.True(lAll[0].Calibrated);
                Assert.Equal(TestHost.cThreeMarks, lAll[0].CvtUsed);
                Assert.Equal(100, lAll[0].CalibrationPointUpper.Y, 1.5);
                Assert.False(lAll[1].Calibrated);

                lHost.cControl.GetImage(0).AddMeasurement(new PointF(200, 300), "M1", Color.Lime);
                CorvusImageData lCopy = new CorvusImageData(lHost.cControl.GetImage(0));
                Assert.True(lCopy.cHasBeenCalibrated);
                Assert.Equal(lAll[0].CalibrationPointLower.Y, lCopy.GetLowerCalibrationPoint().Y);
                lCopy.AddMeasurement(new PointF(250, 350), "M1", Color.Red);
                // Adding to the copy leaves the original's measurement at its own point.
                Assert.Equal(new PointF(200, 300), lHost.cControl.GetImage(0).cMeasurements[0].cPixelPoint);
            }
        }

        [Fact]
        public void ViewOnlyBitmapIsShown()
        {
            using (TestHost lHost = new TestHost())
            {
                using (Bitmap lBitmap = new Bitmap(320, 240))
                {
                    lHost.cControl.SetViewBitmap(lBitmap);
                    // The view-only bitmap is checked once the parent form's Shown handler has
                    // run, so the test calls that handler itself.
                    lHost.cControl.ParentForm_Shown(lHost.cForm, EventArgs.Empty);

                    Assert.Equal(DrataTix.CorvusImageControl.MEASURE_MODE.VIEW_ONLY, lHost.cControl.cMode);
                    Assert.Equal(new Size(320, 240), lHost.cControl.cImage.Size);
                    Assert.False(lHost.cControl.panelModeButtons.Visible);
                }
            }
        }
    }
}
