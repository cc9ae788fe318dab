using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A popup-menu row holding a check box, edit box or combo. Clicking the row leaves the menu
    /// open, so the control inside it can be used.
    /// </summary>
    public class UnclickableMenuItem : MenuItem
    {
        public UnclickableMenuItem()
        {
            StaysOpenOnClick = true;
        }
    }
}
