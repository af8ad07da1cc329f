using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DrataTix;
using Xunit;

namespace CorvusImageControl.Tests
{
    public class MeasureTests
    {
        [Fact]
        public void CalibrateSortsTheClickedMarksStoresThemAndWritesTheImclFile()
        {
            using (TestHost lHost = new TestHost())
            {
                string lPath = lHost.Add("pole.jpg");
                lHost.cControl.cAutoSaveCalibration = true;
                lHost.Calibrate();

                CorvusImageData lData = lHost.cControl.GetImage(0);
                Assert.True(lData.cHasBeenCalibrated);
                Assert.Equal(TestHost.cThreeMarks, lData.cCVT_Used);
                Assert.Equal(100, lData.GetUpperCalibrationPoint().Y, 1.5);
                Assert.Equal(300, lData.GetMiddleCalibrationPoint().Y, 1.5);
                Assert.Equal(500, lData.GetLowerCalibrationPoint().Y, 1.5);
                Assert.Equal(DrataTix.CorvusImageControl.MEASURE_MODE.HEIGHT, lHost.cControl.cMode);
                Assert.True(File.Exists(Path.ChangeExtension(lPath, ".imcl")));
            }
        }

        [Fact]
        public void HeightsAtTheMarksAreTheTargetsOwnHeights()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                lHost.cControl.buttonMeasureHeight.PerformClick();

                lHost.Click(300, 500);
                Assert.Equal(100, lHost.cControl.cCurrentMeasurement, 1);
                Assert.Equal(136, lHost.cControl.GetHeight(lHost.View(300, 300)), 0);
                Assert.Equal(172, lHost.cControl.GetHeight(lHost.View(300, 100)), 1);
            }
        }

        [Fact]
        public void MarksOfAFourMarkTargetClickedInAnyOrderAreSortedTopToBottom()
        {
            using (TestHost lHost = new TestHost(TestHost.cFourMarks))
            {
                lHost.Add("pole.jpg");
                lHost.cControl.buttonCalibrate.PerformClick();
                lHost.Click(300, 500);
                lHost.Click(300, 100);
                lHost.Click(300, 700);
                lHost.Click(300, 300);

                CorvusImageData lData = lHost.cControl.GetImage(0);
                Assert.True(lData.HasAuxCalibrationPoint);
                Assert.Equal(100, lData.GetUpperCalibrationPoint().Y, 1.5);
                Assert.Equal(300, lData.GetAuxCalibrationPoint().Y, 1.5);
                Assert.Equal(500, lData.GetMiddleCalibrationPoint().Y, 1.5);
                Assert.Equal(700, lData.GetLowerCalibrationPoint().Y, 1.5);
                Assert.Equal(60, lHost.cControl.GetHeight(lHost.View(300, 700)), 1.0);
                Assert.Equal(132, lHost.cControl.GetHeight(lHost.View(300, 100)), 1.0);
            }
        }

        [Fact]
        public void PoleAsRuleMeasuresAlongThePoleLength()
        {
            using (TestHost lHost = new TestHost(TestHost.cPoleAsRule))
            {
                lHost.Add("pole.jpg");
                lHost.cControl.buttonCalibrate.PerformClick();
                lHost.Click(300, 100);
                lHost.Click(300, 500);

                Assert.True(lHost.cControl.GetImage(0).cHasBeenCalibrated);
                Assert.Equal(225, lHost.cControl.GetHeight(lHost.View(300, 300)), 2.0);
                Assert.Equal(450, lHost.cControl.GetHeight(lHost.View(300, 100)), 2.0);
            }
        }

        [Fact]
        public void ImclFileKeepsEstimatedPointsAndRotation()
        {
            using (TestHost lHost = new TestHost())
            {
                string lPath = lHost.Add("pole.jpg");
                lHost.cControl.cAutoSaveCalibration = true;
                lHost.Item("Clockwise 90 degrees").PerformClick();
                lHost.Calibrate();
                CorvusImageData lData = lHost.cControl.GetImage(0);
                lData.SetMiddleCalibrationPoint(new DrataTix.CorvusImageControl.CalibrationPoint(300, 310, DrataTix.CorvusImageControl.CalibrationPoint.ActualOrEstimated.ESTIMATED));
                lData.SaveCalibrationPoints(true);

                CorvusImageData lLoaded = new CorvusImageData { cImagePath = lPath };
                lLoaded.LoadCalibrationPoints();
                Assert.True(lLoaded.cHasBeenCalibrated);
                Assert.Equal(90, lLoaded.GetRotation());
                Assert.Equal(TestHost.cThreeMarks, lLoaded.cCVT_Used);
                Assert.Equal(100, lLoaded.GetUpperCalibrationPoint().Y, 1.5);
                Assert.Equal(DrataTix.CorvusImageControl.CalibrationPoint.ActualOrEstimated.ESTIMATED, lLoaded.GetMiddleCalibrationPoint().AorE);
                Assert.Equal(DrataTix.CorvusImageControl.CalibrationPoint.ActualOrEstimated.ACTUAL, lLoaded.GetLowerCalibrationPoint().AorE);

                using (TestHost lOther = new TestHost())
                {
                    lOther.cControl.AddImage(lLoaded);
                    Assert.Equal(800, lOther.cControl.cImage.Width);
                    Assert.Equal(100, lOther.cControl.GetHeight(lOther.View(300, 500)), 1.0);
                }

                // a new CVT alone, or a new aux point alone, is written too
                lData.cCVT_Used = TestHost.cFourMarks;
                lData.SaveCalibrationPoints();
                lLoaded.LoadCalibrationPoints();
                Assert.Equal(TestHost.cFourMarks, lLoaded.cCVT_Used);
                lData.HasAuxCalibrationPoint = true;
                lData.SetAuxCalibrationPoint(new DrataTix.CorvusImageControl.CalibrationPoint(300, 200, DrataTix.CorvusImageControl.CalibrationPoint.ActualOrEstimated.ACTUAL));
                lData.SaveCalibrationPoints();
                lLoaded.LoadCalibrationPoints();
                Assert.Equal(200, lLoaded.GetAuxCalibrationPoint().Y, 1.5);

                // a culture whose decimal separator is a comma writes a file that it reads back
                TestHost.InGermanCulture(() =>
                {
                    lData.SetMiddleCalibrationPoint(new DrataTix.CorvusImageControl.CalibrationPoint(300.5, 310.5, DrataTix.CorvusImageControl.CalibrationPoint.ActualOrEstimated.ACTUAL));
                    lData.SaveCalibrationPoints();
                    lLoaded.LoadCalibrationPoints();
                });
                Assert.Equal(310.5, lLoaded.GetMiddleCalibrationPoint().Y, 3);
            }
        }

        [Fact]
        public void CvtNamedInTheImclFileIsPreferredToTheDefault()
        {
            using (TestHost lHost = new TestHost(TestHost.cThreeMarks))
            {
                string lPath = lHost.Image("pole.jpg");
                File.WriteAllText(Path.ChangeExtension(lPath, ".imcl"), "300,100,300,300,300,700" + Environment.NewLine + TestHost.cFourMarks + Environment.NewLine);
                CorvusImageData lData = new CorvusImageData { cImagePath = lPath };
                lData.LoadCalibrationPoints();
                lHost.cControl.AddImage(lData);

                Assert.Equal(60, lHost.cControl.GetHeight(lHost.View(300, 700)), 1.0);
                Assert.Equal(132, lHost.cControl.GetHeight(lHost.View(300, 100)), 1.0);

                // all points estimated: no perspective to solve, heights still come from the marks
                File.WriteAllText(Path.ChangeExtension(lPath, ".imcl"), "300e0,100,300e0,300,300e0,700" + Environment.NewLine + TestHost.cFourMarks + Environment.NewLine);
                CorvusImageData lEstimated = new CorvusImageData { cImagePath = lPath };
                lEstimated.LoadCalibrationPoints();
                lHost.cControl.AddImage(lEstimated);
                lHost.cControl.thumbnailsListBox.SelectedIndex = 1;
                Assert.Equal(60, lHost.cControl.GetHeight(lHost.View(300, 700)), 1.0);
            }
        }

        [Fact]
        public void ArbitraryDragMeasuresTheDistanceBetweenTwoPoints()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                lHost.cControl.buttonMeasureArbitrary.PerformClick();
                lHost.Drag(lHost.View(300, 500), lHost.View(300, 100));

                Assert.Equal(72, lHost.cControl.cCurrentMeasurement, 1.0);
            }
        }

        [Fact]
        public void ConductorDiameterFollowsTheDragLength()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                lHost.cControl.buttonConductorDiam.PerformClick();
                Point lStart = lHost.View(300, 300);
                lHost.Down(lStart);
                lHost.Move(new Point(lStart.X + 32 + 4 * 15, lStart.Y));

                Assert.Equal(1.0, lHost.cControl.cCurrentMeasurement, 3);
                lHost.Up(new Point(lStart.X + 32 + 4 * 15, lStart.Y));
            }
        }

        [Fact]
        public void AngleTakesThreeClicks()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.Calibrate();
                lHost.cControl.buttonMeasureAngle.PerformClick();
                foreach (Point lAt in new[] { new Point(100, 100), new Point(200, 200), new Point(300, 100) })
                {
                    Assert.False(lHost.cControl.cAngleComplete);
                    lHost.Down(lAt);
                    lHost.Up(lAt);
                    lHost.Move(new Point(lAt.X + 5, lAt.Y + 5));
                }

                DrataTix.CorvusImageControl lControl = lHost.cControl;
                Assert.True(lControl.cAngleComplete);
                Assert.Equal(new Point(200, 200), lControl.cAngleCenter);
                Assert.Equal(315, lControl.GenAngle(lControl.cAngleStart, lControl.cAngleCenter) * 180 / Math.PI, 1.0);
                Assert.Equal(45, lControl.GenAngle(lControl.cAngleEnd, lControl.cAngleCenter) * 180 / Math.PI, 1.0);
            }
        }

        [Fact]
        public void LensCalibrationClicksAreCollected()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                lHost.cControl.cMode = DrataTix.CorvusImageControl.MEASURE_MODE.LENS_CALIBRATE;
                lHost.Click(100, 200);
                lHost.Click(400, 600);

                Assert.Equal(2, lHost.cControl.cLensCalibrationPoints.Count);
                Assert.Equal(400, lHost.cControl.cLensCalibrationPoints[1].X, 1.5);
                Assert.Equal(600, lHost.cControl.cLensCalibrationPoints[1].Y, 1.5);
            }
        }

        [Fact]
        public void CameraIsFoundByMakeAndModel()
        {
            using (TestHost lHost = new TestHost())
            {
                lHost.Add("pole.jpg");
                Assert.Equal(5, lHost.cControl.cSensorWidth);
                lHost.Add("camera.jpg");
                lHost.cControl.thumbnailsListBox.SelectedIndex = 1;

                Assert.Equal(6.2, lHost.cControl.cSensorWidth);
                Assert.Equal(4.6, lHost.cControl.cSensorHeight);
                Assert.Equal(0.0001, lHost.cControl.cLensCorrect);
                Assert.Equal(new DateTime(2024, 5, 17), lHost.cControl.GetImage(1).cDateTime);
                lHost.Item("Display EXIF Information").PerformClick();
                Assert.Equal("TestMake" + Environment.NewLine + "TestModel X1", lHost.Private<string>("cExifData"));

                // the camera file's numbers read the same where the decimal separator is a comma
                TestHost.InGermanCulture(() =>
                {
                    lHost.cControl.thumbnailsListBox.SelectedIndex = 0;
                    lHost.cControl.thumbnailsListBox.SelectedIndex = 1;
                });
                Assert.Equal(6.2, lHost.cControl.cSensorWidth);
                Assert.Equal(0.0001, lHost.cControl.cLensCorrect);
            }
        }

        static double IkeHeight(string pPhoto, out TestHost pHost)
        {
            pHost = new TestHost();
            pHost.Add(pPhoto);
            Assert.True(pHost.cControl.cIsIke);
            Assert.Equal("Select GL", pHost.cControl.buttonCalibrate.Text);
            pHost.cControl.buttonCalibrate.PerformClick();
            pHost.Click(300, 700);
            // the ground line click leaves the Height button disabled: the host switches the mode
            pHost.cControl.SetMode(DrataTix.CorvusImageControl.MEASURE_MODE.HEIGHT, false);
            return pHost.cControl.GetHeight(pHost.View(300, 100));
        }

        [Fact]
        public void IkeHeightGrowsWithTheRangeAndTheGroundlineOffset()
        {
            TestHost lHost1, lHost2;
            double lHeight1 = IkeHeight("ike1.jpg", out lHost1);
            double lHeight2 = IkeHeight("ike2.jpg", out lHost2);
            using (lHost1)
            using (lHost2)
            {
                Assert.True(lHeight1 > 12);
                Assert.Equal(2 * lHeight1, lHeight2, 0.01);
                Assert.Contains("IkeNote : 1,2,0,0", lHost1.Private<string>("cExifData"));

                // a distance reads the same at any zoom
                lHost1.cControl.SetMode(DrataTix.CorvusImageControl.MEASURE_MODE.ARBITRARY, false);
                lHost1.Drag(lHost1.View(300, 500), lHost1.View(300, 100));
                double lFitted = lHost1.cControl.cCurrentMeasurement;
                lHost1.cControl.Zoom(true, 450, 350);
                lHost1.Drag(lHost1.View(300, 500), lHost1.View(300, 100));
                Assert.Equal(lFitted, lHost1.cControl.cCurrentMeasurement, 0.5);
                lHost1.cControl.ZoomToFit();
                lHost1.cControl.SetMode(DrataTix.CorvusImageControl.MEASURE_MODE.HEIGHT, false);

                TestHost.OnDialog<Groundline_Offset>(d =>
                {
                    d.numericUpDown1.Value = 2;
                    d.buttonOK.PerformClick();
                });
                lHost1.Item("Groundline Offset").PerformClick();
                Assert.Equal(lHeight1 + 24, lHost1.cControl.GetHeight(lHost1.View(300, 100)), 0.01);

                // a photo without EXIF, selected after the ikeGPS photo, is not an ikeGPS photo
                lHost1.Add("pole.jpg");
                lHost1.cControl.thumbnailsListBox.SelectedIndex = 1;
                Assert.False(lHost1.cControl.cIsIke);
                Assert.Equal("Calibrate", lHost1.cControl.buttonCalibrate.Text);
            }
        }
    }
}
