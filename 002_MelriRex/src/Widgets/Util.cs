/*
 * Declares the event handler signature carrying PropGridEventArgs from a sender.
 */
using System.Windows;
using MelriRex.Forms;
using MelriRex.Models;
namespace MelriRex.Widgets {
    public delegate void PropGridEventHandler(object sender, PropGridEventArgs e);
}
