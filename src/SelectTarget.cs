/*
 * A dialog fills a list with the Name attribute of each /CVT/Targets element in the XML files of
 * the SupportedCVTs folder. It preselects the name saved in the current user's registry. On OK it
 * returns the chosen name in SelectedCVT, and in default mode it also saves that name back to the
 * registry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace DrataTix
{
    // lists the CVTs of the SupportedCVTs folder; chooses the default or the current image's
    public class SelectTarget : Form
    {
        public enum SelectionMode
        {
            SelectDefaultCvt,
            SelectCurrentImageCvt
        }

        const string cRegistryName = "Software\\Prometheus\\Target";
        const string cKey = "SelectedCVT";
        SelectionMode cMode;
        public string SelectedCVT = string.Empty;
        private ListBox listBoxTargets;
        private Button buttonOK;
        private Button buttonCancel;

        public SelectTarget(SelectionMode pMode)
        {
            cMode = pMode;
            InitializeComponent();

            // An empty alternate path falls back to the Galrovik folder under common application
            // data.
            string lRoot = CorvusImageControl.cAlternateCameraCVTpath;
            if (lRoot == string.Empty)
            {
                lRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Galrovik");
            }
            try
            {
                foreach (string lFile in Directory.GetFiles(Path.Combine(lRoot, "SupportedCVTs"), "*.xml"))
                {
                    // An unreadable file is skipped on its own, while the outer catch leaves the
                    // list empty when the folder is missing.
                    try
                    {
                        XmlDocument lDoc = new XmlDocument();
                        lDoc.Load(lFile);
                        foreach (XmlElement lTargets in lDoc.SelectNodes("/CVT/Targets"))
                        {
                            listBoxTargets.Items.Add(lTargets.GetAttribute("Name").Trim());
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

            using (RegistryKey lKey = Registry.CurrentUser.OpenSubKey(cRegistryName))
            {
                if (lKey != null)
                {
                    // When no value is saved, an empty string is used.
                    listBoxTargets.SelectedItem = lKey.GetValue(cKey, string.Empty).ToString();
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listBoxTargets.SelectedItem == null)
            {
                // With nothing selected, OK does nothing and the dialog stays open.
                return;
            }
            SelectedCVT = listBoxTargets.SelectedItem.ToString();
            if (cMode == SelectionMode.SelectDefaultCvt)
            {
                using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey(cRegistryName))
                {
                    lKey.SetValue(cKey, SelectedCVT);
                }
            }
            // Setting DialogResult closes a modally shown form. Cancel closes it through its
            // button's DialogResult and leaves SelectedCVT empty.
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.listBoxTargets = new ListBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // listBoxTargets
            // 
            this.listBoxTargets.IntegralHeight = false;
            this.listBoxTargets.Location = new Point(12, 12);
            this.listBoxTargets.Name = "listBoxTargets";
            this.listBoxTargets.Size = new Size(236, 150);
            this.listBoxTargets.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new Point(92, 172);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(173, 172);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // SelectTarget
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(260, 207);
            this.Controls.Add(this.listBoxTargets);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectTarget";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Target Type";
            this.ResumeLayout(false);
        }
    }
}
