/*
 * Show either calls MessageBox.Show or, when the static flag is set, picks the answer from a
 * table. The table is indexed by the MessageBoxButtons value and then by the default-button
 * position.
 */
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
            // the buttons of each MessageBoxButtons value, in order
            DialogResult[][] lButtons =
            {
                new[] { DialogResult.OK },
                new[] { DialogResult.OK, DialogResult.Cancel },
                new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore },
                new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                new[] { DialogResult.Yes, DialogResult.No },
                new[] { DialogResult.Retry, DialogResult.Cancel }
            };
            DialogResult[] lAnswers = lButtons[(int)pButtons];
            // Button1, Button2 and Button3 are 0, 256 and 512, so this yields 0, 1 or 2; for
            // example, YesNo with Button2 returns No.
            int lDefault = (int)pDefaultButton / (int)MessageBoxDefaultButton.Button2;
            // A default past the last button, such as Button3 with OKCancel, falls back to the
            // first answer.
            return lDefault < lAnswers.Length ? lAnswers[lDefault] : lAnswers[0];
        }
    }
}
