using System.Windows;
using Microsoft.VisualBasic;
using System.Windows.Threading;
using System.Media;
using Microsoft.Win32;
namespace MelriRex.Forms {
    /// <summary>
    /// This delegate represents the function that ends a dialog.
    /// </summary>
    /// <param name="dlg">window to pop</param>
    public delegate bool EndDlgFunc(Window dlg);
}
