/*
 * A minimal host fills a form with one CorvusImageControl. Once the form loads, it activates the
 * control with the first argument and adds each later argument as an image. Application.Run then
 * keeps the message loop going until the form closes.
 */
using System;
using System.Windows.Forms;

namespace DrataTix
{
    // a host's part: a form holding the control; arguments: the licence key, then the image paths
    static class Program
    {
        [STAThread]
        static void Main(string[] pArgs)
        {
            Form lForm = new Form();
            lForm.Text = "Corvus Measure";
            lForm.ClientSize = new System.Drawing.Size(1000, 700);
            CorvusImageControl lControl = new CorvusImageControl();
            lControl.Dock = DockStyle.Fill;
            lForm.Controls.Add(lControl);
            lForm.Load += (sender, e) =>
            {
                // With no arguments, the key passed is an empty string.
                lControl.ActivateCorvusImageControl(pArgs.Length > 0 ? pArgs[0] : string.Empty);
                for (int i = 1; i < pArgs.Length; i++)
                {
                    lControl.AddImage(new CorvusImageData { cImagePath = pArgs[i] });
                }
            };
            Application.Run(lForm);
        }
    }
}
