/*
 * Declares an empty Dlg class, a two-value CtlJust enum, a DlgMessage enum of dialog events, and a
 * callback delegate that receives a dialog, a WPF control and one of those messages.
 */
using System.Windows;
using System.Windows.Controls;

namespace Framework
{
    public class Dlg { }

    public enum CtlJust
    {
        Right,
        Down
    }

    public delegate void DlgCallback(Dlg dlg, Control ctl, DlgMessage msg);

    public enum DlgMessage
    {
        BadMessage,
        InitDialog,
        DialogClosed,
        ButtonPressed,
        EditChanged,
        EditLostFocus,
        Uncheck,
        Check
    }
}
