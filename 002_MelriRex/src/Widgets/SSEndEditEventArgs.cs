/*
 * Event data for ending a cell edit, built from the begin-edit args' owner and cell. It exposes
 * the cell's content when that content is a Control, and it either restores the content saved at
 * edit start or puts a new value in its place.
 */
using System.Windows;
using System.Windows.Controls;
namespace MelriRex.Widgets
{
    public class SSEndEditEventArgs : SSBeginEditEventArgs
    {
        internal SSBeginEditEventArgs _beginArgs;

        internal SSEndEditEventArgs(SSBeginEditEventArgs beginArgs)
            : base(beginArgs.Ss, beginArgs.Cell)
        {
            _beginArgs = beginArgs;
        }
        public Control GetEditControl()
        {
            if (Cell.Content is Control)
            {
                return Cell.Content as Control;
            }
            return null;
        }

        public void CancelEdit()
        {
            Cell.Content = _beginArgs._oldContent;
        }

        public void AcceptEdit(object newVal)
        {
            Cell.Content = newVal;
        }
    }
}
