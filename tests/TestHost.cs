using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrataTix;
using Microsoft.Win32;

namespace CorvusImageControl.Tests
{
    // a host form with the control docked in it, and a folder of CVT and camera files of the tests' own
    public class TestHost : IDisposable
    {
        public const string cThreeMarks = "Test Three";
        public const string cFourMarks = "Test Four";
        public const string cPoleAsRule = "Pole As Rule";
        public Form cForm;
        public DrataTix.CorvusImageControl cControl;
        public string cFolder;

        public TestHost(string pDefaultCvt = cThreeMarks)
        {
            CorvusImage_MessageBox.cSuppressMessageBoxes = true;
            cFolder = Path.Combine(Path.GetTempPath(), "corvus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(cFolder, "SupportedCVTs"));
            Directory.CreateDirectory(Path.Combine(cFolder, "SupportedCameras"));
            File.WriteAllText(Path.Combine(cFolder, "SupportedCVTs", "test.xml"),
                "<CVT><Targets Name=\"" + cThreeMarks + "\" MiddleTargetToUpperTarget=\"36\" MiddleTargetToLowerTarget=\"36\" LowerTargetToGround=\"100\"/></CVT>");
            File.WriteAllText(Path.Combine(cFolder, "SupportedCVTs", "test2.xml"),
                "<CVT><Targets Name=\"" + cFourMarks + "\" MiddleTargetToUpperTarget=\"48\" MiddleTargetToLowerTarget=\"24\" AuxTargetToUpperTarget=\"24\" LowerTargetToGround=\"60\"/></CVT>");
            File.WriteAllText(Path.Combine(cFolder, "SupportedCVTs", "rule.xml"),
                "<CVT><Targets Name=\"" + cPoleAsRule + "\" MiddleTargetToUpperTarget=\"1\" MiddleTargetToLowerTarget=\"1\" LowerTargetToGround=\"1\"/></CVT>");
            File.WriteAllText(Path.Combine(cFolder, "SupportedCameras", "test.xml"),
                "<Camera><Model Mfg=\"TestMake\" Name=\"TestModel\" SubName=\"X1\" Distortion=\"0.0001\" SensorWidth=\"6.2\" SensorHeight=\"4.6\"/></Camera>");
            DrataTix.CorvusImageControl.cAlternateCameraCVTpath = cFolder;
            SetDefaultCvt(pDefaultCvt);

            cForm = new Form();
            cForm.ClientSize = new Size(900, 700);
            cControl = new DrataTix.CorvusImageControl();
            cControl.Dock = DockStyle.Fill;
            cForm.Controls.Add(cControl);
            cForm.Show();
            Application.DoEvents();
        }

        public static void SetDefaultCvt(string pName)
        {
            using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey("Software\\Prometheus\\Target"))
            {
                lKey.SetValue("SelectedCVT", pName);
            }
        }

        // a grey 600 x 800 JPEG, or a copy of one of the test data photos
        public string Image(string pName)
        {
            string lPath = Path.Combine(cFolder, pName);
            string lData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", pName);
            if (File.Exists(lData))
            {
                File.Copy(lData, lPath);
                return lPath;
            }
            using (Bitmap lBitmap = new Bitmap(600, 800))
            {
                using (Graphics lGraphics = Graphics.FromImage(lBitmap))
                {
                    lGraphics.Clear(Color.FromArgb(100, 150, 200));
                }
                lBitmap.Save(lPath, ImageFormat.Jpeg);
            }
            return lPath;
        }

        public string Add(string pName)
        {
            string lPath = Image(pName);
            cControl.AddImage(new CorvusImageData { cImagePath = lPath });
            Application.DoEvents();
            return lPath;
        }

        public Point View(float pX, float pY)
        {
            return cControl.ImageToView(new PointF(pX, pY));
        }

        public void Down(Point pAt, MouseButtons pButton = MouseButtons.Left)
        {
            cControl.CorvusImageMeasureForm_MouseDown(cControl, new MouseEventArgs(pButton, 1, pAt.X, pAt.Y, 0));
        }

        public void Move(Point pAt, MouseButtons pButton = MouseButtons.Left)
        {
            cControl.CorvusImageMeasureForm_MouseMove(cControl, new MouseEventArgs(pButton, 0, pAt.X, pAt.Y, 0));
        }

        public void Up(Point pAt, MouseButtons pButton = MouseButtons.Left)
        {
            cControl.CorvusImageMeasureForm_MouseUp(cControl, new MouseEventArgs(pButton, 1, pAt.X, pAt.Y, 0));
        }

        public void Click(float pX, float pY)
        {
            Point lAt = View(pX, pY);
            Down(lAt);
            Up(lAt);
        }

        public void Drag(Point pFrom, Point pTo, MouseButtons pButton = MouseButtons.Left)
        {
            Down(pFrom, pButton);
            Move(pTo, pButton);
            Up(pTo, pButton);
        }

        // Calibrate button, then the marks of the test photos at image points (300,100), (300,300), (300,500)
        public void Calibrate()
        {
            cControl.buttonCalibrate.PerformClick();
            Click(300, 500);
            Click(300, 100);
            Click(300, 300);
        }

        public ToolStripItem Item(string pText)
        {
            return Find(cControl.toolStrip1.Items, pText);
        }

        static ToolStripItem Find(ToolStripItemCollection pItems, string pText)
        {
            foreach (ToolStripItem lItem in pItems)
            {
                if (lItem.Text.Replace("&", "") == pText)
                {
                    return lItem;
                }
                ToolStripDropDownItem lDropDown = lItem as ToolStripDropDownItem;
                ToolStripItem lFound = lDropDown == null ? null : Find(lDropDown.DropDownItems, pText);
                if (lFound != null)
                {
                    return lFound;
                }
            }
            return null;
        }

        // answers the next dialog of type T once it is shown
        public static void OnDialog<T>(Action<T> pAnswer) where T : Form
        {
            Timer lTimer = new Timer();
            lTimer.Interval = 50;
            lTimer.Tick += (sender, e) =>
            {
                T lDialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (lDialog != null)
                {
                    lTimer.Stop();
                    pAnswer(lDialog);
                }
            };
            lTimer.Start();
        }

        // runs pAction where the decimal separator is a comma
        public static void InGermanCulture(Action pAction)
        {
            System.Globalization.CultureInfo lCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                pAction();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = lCulture;
            }
        }

        public T Private<T>(string pField)
        {
            return (T)typeof(DrataTix.CorvusImageControl).GetField(pField, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cControl);
        }

        public void Dispose()
        {
            cForm.Close();
            cForm.Dispose();
            DrataTix.CorvusImageControl.cAlternateCameraCVTpath = string.Empty;
            try
            {
                Directory.Delete(cFolder, true);
            }
            catch
            {
            }
        }
    }
}
