/*
 * Shows the active document's units and grid size in a pane and lets the user change the grid by
 * typing it, by picking from per-unit preset lists, or by cycling presets from a message. Messages
 * arrive through HandleMessage. "DocActivate" fills the pane from the board, loads the four preset
 * strings into the shared model, and then copies the current unit's list into CurrentPresets.
 * Edits go back through NewGrid, which parses the edit box, writes a square grid to the board and
 * redisplays the stored value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Models.UnitsAndGridPresetsModels;

namespace MelriRex.Panes
{
    public partial class PcbReadoutPane : IHandleMessages, IHandlePropChanges
    {

        /// <summary>
        /// Holds the grid text and the inch, centimetre, mil and millimetre preset lists. The same
        /// instance is handed to the presets dialog, and UpdateCurrentPresets later copies from it.
        /// </summary>
        private readonly UnitsAndGridPresetsModel _unitsAndGridsPresetsModel =
            new UnitsAndGridPresetsModel();


        /// <summary>
        /// Presets for the current units only. SetCurrentPresets refills this instance in place
        /// rather than replacing it.
        /// </summary>
        private ObservableCollection<string> _currentPresets =
            new ObservableCollection<string>();

        #region Public Properties
        public UnitsAndGridPresetsModel UnitsAndGridsPresetsModel
        {
            get { return _unitsAndGridsPresetsModel; }

        }

        public ObservableCollection<string> CurrentPresets
        {
            get { return _currentPresets; }
            set
            {
                _currentPresets = value;
            }
        }
        #endregion


        public PcbReadoutPane()
        {
            InitializeComponent();
            // Makes the pane the binding source for its own XAML, so bindings can reach the public
            // properties above.
            DataContext = this;
        }



        #region Private Functions
        /// <summary>
        /// Rebuilds the four per-unit preset lists from comma-separated strings stored on the
        /// board, and does nothing without a PcbController. Strings are split on commas with no
        /// trimming, so "25,50, 100" gives "25", "50" and " 100". UpdatePresets runs last, once all
        /// four lists are filled.
        /// </summary>
        private void SetGridPresets()
        {
            var controller = CadFramework.CurrentController as PcbController;
            if (controller == null)
            {
                return;
            }

            // presets is shared by all four units and emptied before each, so a unit whose string
            // is null or empty gets no presets.
            List<string> presets = new List<string>();
            _unitsAndGridsPresetsModel.ClearPresets();

            if (!string.IsNullOrEmpty(controller.PcbBoard[SysPropId.PcbInPresets] as string))
            {
                presets = (controller.PcbBoard[SysPropId.PcbInPresets] as string).Split(',').ToList<string>();

            }
            _unitsAndGridsPresetsModel.InGrids.Clear();
            foreach (string preset in presets)
            {
                _unitsAndGridsPresetsModel.InGrids.Add(preset);
            }


            presets.Clear();
            if (!string.IsNullOrEmpty(controller.PcbBoard[SysPropId.PcbCmPresets] as string))
            {
                presets = (controller.PcbBoard[SysPropId.PcbCmPresets] as string).Split(',').ToList<string>();

            }
            foreach (string preset in presets)
            {
                _unitsAndGridsPresetsModel.CmGrids.Add(preset);
            }


            presets.Clear();
            if (!string.IsNullOrEmpty(controller.PcbBoard[SysPropId.PcbMilPresets] as string))
            {
                presets = (controller.PcbBoard[SysPropId.PcbMilPresets] as string).Split(',').ToList<string>();

            }
            foreach (string preset in presets)
            {
                _unitsAndGridsPresetsModel.MilGrids.Add(preset);
            }

            presets.Clear();
            if (!string.IsNullOrEmpty(controller.PcbBoard[SysPropId.PcbMmPresets] as string))
            {
                presets = (controller.PcbBoard[SysPropId.PcbMmPresets] as string).Split(',').ToList<string>();

            }
            foreach (string preset in presets)
            {
                _unitsAndGridsPresetsModel.MmGrids.Add(preset);
            }

            _unitsAndGridsPresetsModel.UpdatePresets();

        }

        /// <summary>
        /// Copies grids into the existing CurrentPresets collection, so anything bound to it sees
        /// the change. NoDefinedPresets is set exactly when the copied list is empty.
        /// </summary>
        private void SetCurrentPresets(ObservableCollection<string> grids)
        {
            _currentPresets.Clear();
            foreach (string grid in grids)
            {
                _currentPresets.Add(grid);
            }
            if (grids.Count == 0)
            {
                _unitsAndGridsPresetsModel.NoDefinedPresets = true;
            }
            else
            {
                _unitsAndGridsPresetsModel.NoDefinedPresets = false;
            }

        }


        /// <summary>
        /// Syncs the units combo and the preset list to the controller's current units, then
        /// reselects the preset matching the grid text. Without a CommonController only the
        /// reselection runs.
        /// </summary>
        private void UpdateCurrentPresets()
        {
            CommonController controller = CadFramework.CurrentController as CommonController;

            if (controller == null)
            {
                UpdatePresetSelection();
                return;
            }


            var units = controller.CurrentUnits;
            // The combo index is the numeric value of the Units enum, so the combo's items must be
            // in enum order. If this changes the index, UnitsCombo_SelectionChanged calls this
            // method again; that inner call sets the same index, so the recursion stops there.
            UnitsCombo.SelectedIndex = (int)units;

            // A units value outside these four cases leaves CurrentPresets as it was.
            switch (units)
            {
                case Geom.Units.In:
                    SetCurrentPresets(_unitsAndGridsPresetsModel.InGrids);
                    break;
                case Geom.Units.Cm:
                    SetCurrentPresets(_unitsAndGridsPresetsModel.CmGrids);
                    break;
                case Geom.Units.Mil:
                    SetCurrentPresets(_unitsAndGridsPresetsModel.MilGrids);
                    break;

                case Geom.Units.Mm:
                    SetCurrentPresets(_unitsAndGridsPresetsModel.MmGrids);
                    break;
            }

            UpdatePresetSelection();
        }

        /// <summary>
        /// Marks each list item as selected when its text equals the grid edit text exactly, so
        /// "10" does not match "10.0". Items without a generated container, where
        /// ContainerFromIndex returns null, are skipped.
        /// </summary>
        private void UpdatePresetSelection()
        {
            for (int i = 0; i < PresetsListBox.Items.Count; i++)
            {
                ListBoxItem itm = (ListBoxItem)PresetsListBox.ItemContainerGenerator.ContainerFromIndex(i);

                if (itm != null)
                {
                    itm.IsSelected = ((string)itm.Content) == _GridEdit.Text;
                }
            }
        }

        /// <summary>
        /// Advances the preset selection and wraps to the first entry. With three presets, index -1
        /// goes to 0, 1 goes to 2, and 2 goes back to 0. With no presets nothing is selected.
        /// Setting SelectedIndex raises PresetsListBox_OnSelectionChanged, which applies the chosen
        /// grid.
        /// </summary>
        private void SelectNextGridPreset()
        {
            var index = PresetsListBox.SelectedIndex;

            if (index < 0 && _currentPresets.Count > 0 || index == _currentPresets.Count - 1)
            {
                index = 0;
            }
            else
            {
                index++;
            }

            if (_currentPresets.Count > 0)
            {
                PresetsListBox.SelectedIndex = index;
                PresetsListBox.Focus();
            }

        }

        /// <summary>
        /// Writes the current units to the board and shows the board grid in those units. Without
        /// a CommonController there is nothing to show.
        /// </summary>
        private void DisplayGrid()
        {
            var controller = CadFramework.CurrentController as CommonController;
            if (controller == null)
                return;

            Units units = controller.CurrentUnits;


            // A grid is shown only for a PcbController board whose grid size is square (X equal to
            // Y). Otherwise Grid keeps its previous text.
            Pnt grid = null;
            if (CadFramework.CurrentController is PcbController)
            {
                var pcbDoc = controller as PcbController;
                grid = pcbDoc.PcbBoard[SysPropId.PcbGridSize] as Pnt;
                CadFramework.CurrentController.PausedOperation(() =>
                {
                    pcbDoc.PcbBoard[SysPropId.PcbCurrentUnits] = units;
                });
            }

            if (!ReferenceEquals(grid, null)
                && grid.X == grid.Y)
            {
                _unitsAndGridsPresetsModel.Grid = UnitFuncs.ToString(grid.X, units);

            }

        }

        #endregion

        #region IHandleMessages Interface
        /// <summary>
        /// Returns true for the messages it acts on. KeyDown is the exception: it breaks out to the
        /// final false even after handling G.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Returns true even when no CommonController is active, leaving the pane as it
                // was.
                case "DocActivate":
                    {

                        var controller = CadFramework.CurrentController as CommonController;

                        if (controller != null)
                        {

                            Units units = controller.CurrentUnits;
                            UnitsCombo.SelectedIndex = (int)units;

                            Pnt grid = null;
                            if (CadFramework.CurrentController is PcbController)
                            {
                                var pcbDoc = controller as PcbController;
                                grid = pcbDoc.PcbBoard[SysPropId.PcbGridSize] as Pnt;
                            }

                            if (!ReferenceEquals(grid, null)
                                && grid.X == grid.Y)
                            {
                                _unitsAndGridsPresetsModel.Grid = UnitFuncs.ToString(grid.X, units);

                            }



                            // SetGridPresets must load the model before UpdateCurrentPresets
                            // copies the current unit's list out of it.
                            DisplayGrid();
                            SetGridPresets();
                            UpdateCurrentPresets();
                        }
                    }
                    return true;
                // This is the message UnitsCombo_SelectionChanged sends through the mapper. Here
                // it writes the units to the board and redisplays the grid.
                case "UnitsCombo":
                    DisplayGrid();
                    return true;
                case "CollapsePanes":
                    _Expander.IsExpanded = false;
                    return true;
                case "KeyDown":
                    // some key pressed
                    {

                        var args = msg.Extra as KeyEventArgs;
                        // G expands the pane first and forces a layout pass so the grid edit box
                        // can take focus. It then selects the box's text so typing replaces it.
                        // Setting Handled stops the key from routing further.
                        if (args.Key == Key.G)
                        {
                            args.Handled = true;

                            if (!_Expander.IsExpanded)
                            {
                                _Expander.IsExpanded = true;
                                _Expander.UpdateLayout();
                            }

                            _GridEdit.SelectAll();
                            _GridEdit.Focus();
                        }
                    }
                    break;
                case "Can_GridEdit":
                    // query if grid is allowed to change
                    return true;
                case "SelectNextGridPreset":
                    SelectNextGridPreset();
                    return true;
            }
            return false;
        }

        public void PropChanged(ICadObject obj, int propId, object oldVal)
        {

        }

        #endregion

        /// <summary>
        /// Forwards the combo change through the mapper when one exists, then refreshes the preset
        /// list for the units the controller now reports.
        /// </summary>
        private void UnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                if (CadFramework.Mapper != null)
                {
                    CadFramework.Mapper.SendMessage("UnitsCombo",
                        MsgFlags.ComboChanged, combo, "", null);
                }
            }

            UpdateCurrentPresets();
        }

        private void UnitsAndGridsPane_Expanded(object sender, RoutedEventArgs e)
        {

        }

        #region TextBox Events
        /// <summary>
        /// Commits the grid edit box to the board as a square grid size. Text that fails to parse
        /// only redisplays the stored grid. Parsed values below 0.01 mil are raised to that floor
        /// with a message, so an entry of 0 also becomes 0.01 mil.
        /// </summary>
        private void NewGrid()
        {
            //  we should get the grid value from the text box, because it could be updated via a message
            var controller = CadFramework.CurrentController as CommonController;
            // Without a CommonController there is no grid to store.
            if (controller == null)
                return;

            Units units = controller.CurrentUnits;

            int grid = UnitFuncs.Parse(_GridEdit.Text, units);
            if (grid == UnitFuncs.BadValue)
            {
                DisplayGrid();
                return;
            }
            // don't allow grid sizes below 0.01 mils
            if (grid < Geom.Geom.MilToUnit(0.01))
            {
                MessageBox.Show("Grid rounded up to 1/100th mil.");
                grid = Geom.Geom.MilToUnit(0.01);
            }
            // update grid in the PCB


            if (CadFramework.CurrentController is PcbController)
            {
                var pcbDoc = controller as PcbController;

                CadFramework.CurrentController.PausedOperation
                    (
                        () =>
                        {
                            pcbDoc.PcbBoard[SysPropId.PcbGridSize] = new Pnt(grid, grid);
                        }
                    );
            }

            //  update displayed value to most accurate value allowed
            DisplayGrid();

            // move focus to pcb when finish editing grid
            controller.App.MainPage.Focus();
        }

        /// <summary>
        /// Leaving the edit box commits its text, then reselects the matching preset.
        /// </summary>
        private void GridEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            NewGrid();
            UpdatePresetSelection();
        }


        /// <summary>
        /// Return moves focus to the next control, which fires LostFocus and so commits the grid.
        /// </summary>
        private void GridEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }


        private void GridEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            _GridEdit.SelectAll();
        }


        #endregion

        /// <summary>
        /// The dialog receives this pane's model. Only on OK is the current unit's list recopied
        /// from it; a cancelled dialog leaves CurrentPresets unchanged.
        /// </summary>
        private void PresetsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var unitsAgrsPresetsDlg = new UnitsAndGridPresetsDlg(_unitsAndGridsPresetsModel)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };

            unitsAgrsPresetsDlg.ShowDialog();



            if (unitsAgrsPresetsDlg.DialogResult == true)
            {

                UpdateCurrentPresets();
            }
        }

        /// <summary>
        /// Puts the chosen preset into the model's grid text, then NewGrid parses _GridEdit.Text
        /// rather than the item itself. NewGrid also runs when the selection is cleared,
        /// recommitting whatever the edit box holds.
        /// </summary>
        private void PresetsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            object item = (sender as ListBox).SelectedItem;

            if (item != null)
            {
                _unitsAndGridsPresetsModel.Grid = item.ToString();
            }

            NewGrid();
        }
    }
}
