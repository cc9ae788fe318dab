using System;
using Framework;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace MelriRex.Widgets
{
    // Description: This is the argument set that is transfered when an edit event occurs. 
    // 
    // This includes the following:
    // 1. The Spreadsheet that is spawning the event
    // 2. The cell that is currently in edit mode
    // 
    // Note: Assumes a startup edit is taking place.


    public class SSBeginEditEventArgs : System.EventArgs
    {
        public SS Ss { get; set; }
        public SSCell Cell { get; set; }

        /// <summary>
        /// Cell content before the edit control replaced it, kept so an escape can put it back.
        /// </summary>
        internal object _oldContent;

        internal SSBeginEditEventArgs(SS ss, SSCell cellInfo)
        {
            Ss = ss;
            Cell = cellInfo;
        }

        // Description:  Brings up an IN-CELL edit control. Note: LostFocus Event destroys edit. 
        // 
        // This function does the following:
        // 1. Adjusts the cell content to an edit item. i.e brings up an inline editor
        // 2. Establishes keyboard event handling for keyboard entry
        // 3  Establishes the lost focus for processing updates to dependant cells
        // 
        // Note: Utilizes the BeginInvoke to get event to run after XAML completes
        // since startup of the SS must complete first.
        public void EditCell(Control ctrl)
        {
            // Handlers are detached before attaching so a control reused for several edits gets
            // only one of each.
            ctrl.KeyDown -= edit_KeyDown;
            ctrl.LostFocus -= edit_LostFocus;

            _oldContent = Cell.Content;
            Cell.Content = ctrl;

            ctrl.KeyDown += edit_KeyDown;
            ctrl.LostFocus += edit_LostFocus;
            // Focus is deferred until the dispatcher has finished placing the control in the cell;
            // focusing at once could fail because it is not yet in the tree.
            ctrl.Dispatcher.BeginInvoke(new Action(() => ctrl.Focus()));
        }

        private void edit_LostFocus(object sender, RoutedEventArgs e)
        {
            // End edit is deferred so any key handling already queued for this edit runs first.
            Ss.Dispatcher.BeginInvoke(new Action(() =>
            { 
                var endArgs = new SSEndEditEventArgs(this);
                Ss.OnRaiseEndEdit(endArgs);
            }));
        }
        

     
       


        // Description:This function determines what happens to an ESC after an edit in a cell. 

        // When an edit begins in a cell the following items occur:
        // 1. An edit control takes place of the control currently in the cell
        // 2. A KEY DN event is attached to the current cell to handle key press operations
        // 3. The cell keeps track of its old content (set in EditCell)

        // Key Presses Handled
        // Handles the following key presses and implement:
        // 1 ESC:  Revert to the original cell content
        // 2. UP: recalculate spreadsheet cell contents - move cursor up one cell. Special case: if on row zero - move cursor to last row
        // 3. DOWN: recalculate spreadsheet cell contents  - move cursor down one cell. Special case: if on last row - move cursor to first row
        // 4. TAB: recalculate spreadsheet cell contents - move cursor across as per above IU adjustment rule
        // 5. ENTER/LOST FOCUS: See EndEdit Function


        private void edit_KeyDown(object sender, KeyEventArgs e)
        {
            int col = Cell.Col;
            int row = Cell.Row;
            
            switch (e.Key)
            {
                case Key.Up:
                {
                    var endArgs = new SSEndEditEventArgs(this);
                    // The edit is closed before the move so the new value is committed while Cell
                    // still points at the old cell.
                    Ss.OnRaiseEndEdit(endArgs); // close out this edit.

                    --row;
                    if (row < 0)
                    {
                        // Up from row 0 wraps to the last row, e.g. with 5 rows row 0 goes to row
                        // 4.
                        row = Ss._rows - 1;
                    }
                    Ss.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SSCell newCell = Ss._cellArr[col, row];
                        Ss.BeginEdit(newCell);
                    }));
                    // Handled is set now, while the key event is routed, so no other handler moves
                    // focus away from the cell opened above.
                    e.Handled = true;
                }
                    break; // up 

                case System.Windows.Input.Key.Down:
                {
                    var endArgs = new SSEndEditEventArgs(this);     // close out this edit
                    Ss.OnRaiseEndEdit(endArgs);
                    ++row;

                        if (row >= Ss._rows)
                        {
                            row = 0; // wrap around
                        }

                        Ss.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SSCell newCell = Ss._cellArr[col, row];
                            Ss.BeginEdit(newCell);
                        }));
                        e.Handled = true;
                    }
                    break; // down


                case Key.Tab:
                {
                    var endArgs = new SSEndEditEventArgs(this);
                    Ss.OnRaiseEndEdit(endArgs);
                    // Tab moves right and wraps past the last column to column 0 of the next row,
                    // and past the last row back to row 0; e.g. with 3 columns and 2 rows, (2,1)
                    // goes to (0,0).
                    ++col;
                        if (col >= Ss._cols)
                        {
                            col = 0;
                            ++row;
                            if (row >= Ss._rows)
                            {
                                row = 0;
                            }
                        }
                        Ss.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SSCell newCell = Ss._cellArr[col, row];
                            Ss.BeginEdit(newCell);
                        }));
                        e.Handled = true;
                    }
                    break; // TAB

                case Key.Escape:
                {
                    Ss.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var endArgs = new SSEndEditEventArgs(this);
                        // Escape cancels rather than raising the end edit event, so the
                        // spreadsheet gets no end edit here.
                        endArgs.CancelEdit();
                    }));
                    e.Handled = true;
                }
                    break; // Escape

                // Leave Cursor Where It Is:Final update of the Spreadsheet occurs 
                case System.Windows.Input.Key.Enter:
                {
                    // Enter ends the edit but opens no other cell, so the cursor stays where it
                    // is.
                    Ss.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var endArgs = new SSEndEditEventArgs(this);
                        Ss.OnRaiseEndEdit(endArgs);
                    }));
                    e.Handled = true;
                }
                    break;

              
                default: break;         // Any other key - do nothing
            }
        }
    }
}
