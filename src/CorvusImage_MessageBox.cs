using System.Windows.Forms;

namespace DrataTix
{
    // every message of the control; a host that suppresses them gets the default button's answer
    public class CorvusImage_MessageBox
    {
        public static bool cSuppressMessageBoxes = false;

        public static DialogResult Show(string pText, string pCaption, MessageBoxButtons pButtons = MessageBoxButtons.OK, MessageBoxIcon pIcon = MessageBoxIcon.None, MessageBoxDefaultButton pDefaultButton = MessageBoxDefaultButton.Button1)
        {
            if (!cSuppressMessageBoxes)
            {
                return MessageBox.Show(pText, pCaption, pButtons, pIcon, pDefaultButton);
            }
            if (pButtons == MessageBoxButtons.YesNo)
            {
                return pDefaultButton == MessageBoxDefaultButton.Button2 ? DialogResult.No : DialogResult.Yes;
            }
            return DialogResult.OK;
        }
    }
}
