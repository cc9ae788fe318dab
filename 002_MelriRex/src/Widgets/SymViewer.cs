/*
 * Declares the event handler signature that carries SymViewerEventArgs from a sender object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MelriRex.View;
using Microsoft.Win32;

namespace MelriRex.Widgets {
    public delegate void SymViewerEventHandler( object sender, SymViewerEventArgs a );
}
