/*
 * A button that never draws the dotted focus rectangle, because ShowFocusCues always returns
 * false.
 */
using System.Windows.Forms;

namespace ixvatro.synclient.winform.component
{
    class FrmBtnNoFocus : Button
    {
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }
    }
}
