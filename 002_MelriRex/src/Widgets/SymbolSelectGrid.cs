/*
 * Declares begin-edit and end-edit handler types; both take SSBeginEditEventArgs.
 */
using System.Windows;
namespace MelriRex.Widgets {
    public delegate void SSBeginEditEventHandler( object sender, SSBeginEditEventArgs a );
    public delegate void SSEndEditEventHandler(object sender, SSBeginEditEventArgs a);
}
