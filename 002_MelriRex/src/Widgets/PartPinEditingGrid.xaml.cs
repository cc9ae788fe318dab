/*
 * Code-behind for a control that lists pins in a data grid bound to PinList; the constructor makes
 * the control the grid's data context. DisplayPins refills the same observable collection, the two
 * undo handlers bracket a property edit in one frame, and the cell handler moves focus into the
 * cell's editor.
 */
using Framework;
using MelriRex.Controllers;
using Framework.CadObject.Sch;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace MelriRex.Widgets {
	public partial class PartPinEditingGrid : UserControl {
		///------------------------------------------------------------------------
		//  Start of PartPinEditingGrid class
		///------------------------------------------------------------------------
		private ObservableCollection<SchPin> _pinList; 
		public ObservableCollection<SchPin> PinList {
			get {
				return _pinList;
			}
			set {
				_pinList = value;
			}
		}

		public PartPinEditingGrid() {
			InitializeComponent(); 
			_pinList = new ObservableCollection<SchPin>();
			PartPinEditingDataGrid.DataContext = this;
		}
        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so the grid's
        /// binding stays on the same instance.
        /// </summary>
        public void DisplayPins(List<SchPin> pinList) {
            _pinList.Clear();
            foreach (SchPin pin in pinList) {
                _pinList.Add(pin);
            }
        }

		private void OpenUndoFrame( object sender, System.Windows.RoutedEventArgs e ) {
			CadFramework.CurrentController.OpenUndoFrame("Edit Pin Property");
		}

        /// <summary>
        /// Unlike OpenUndoFrame, this closes a frame only when the current controller is a
        /// PartEditorController.
        /// </summary>
        private void CloseUndoFrame(object sender, System.Windows.RoutedEventArgs e ) {
			if (CadFramework.CurrentController is PartEditorController) {
				CadFramework.CurrentController.CloseUndoFrame(true);
			}
		}

	    /// <summary>
	    /// ApplyTemplate builds the cell's template so FindName can reach the parts named tb and
	    /// cb. A found text box gets focus with all its text selected, so typing replaces the
	    /// value, and a found combo box just gets focus.
	    /// </summary>
	    private void EventSetter_OnHandler(object sender, System.Windows.RoutedEventArgs e) {
	        DataGridCell cell = e.OriginalSource as DataGridCell;
	        var presenter = cell.Content as ContentPresenter;
	        if (presenter != null) {
	            presenter.ApplyTemplate();
	            var textBox = presenter.ContentTemplate.FindName("tb", presenter) as TextBox;
                var combo = presenter.ContentTemplate.FindName("cb", presenter) as ComboBox;
	            if (textBox != null) {
	                textBox.Focus();
	                textBox.SelectAll();
	            }
                if (combo != null) {
                    combo.Focus();
                }
	        }
	    }
	}
	///------------------------------------------------------------------------
	//  End of PartPinEditingGrid class
	///------------------------------------------------------------------------
}
