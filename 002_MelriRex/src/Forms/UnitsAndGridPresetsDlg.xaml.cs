/*
 * Edits four lists of grid-step presets, one per unit, held in a shared model that the window
 * exposes to its XAML bindings by being its own data context. A text box holds a grid value in the
 * unit picked in a combo box. Its text is saved on focus, then on losing focus or on Return it is
 * reparsed and either reformatted or restored. Changing the unit converts the text into the new
 * unit. The add and remove handlers change the matching list, OK writes all four lists to board
 * properties as comma-joined strings, and Cancel reloads the lists from those properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MelriRex.Controllers;
using Framework;
using MelriRex.Models.UnitsAndGridPresetsModels;

namespace MelriRex.Forms
{
    public partial class UnitsAndGridPresetsDlg : Window
    {
        private UnitsAndGridPresetsModel _unitsAndGridsPresetsModel;

        /// <summary>
        /// Unit the text in _GridEdit is currently written in; it stays on the old unit until the
        /// end of UnitsCombo_SelectionChanged so that handler can parse before converting.
        /// </summary>
        private Geom.Units _selectedUnit;
        /// <summary>
        /// Text captured when the box gains focus, put back if the edited text cannot be parsed.
        /// </summary>
        private string _currentGrid;

        public UnitsAndGridPresetsModel UnitsAndGridsPresetsModel
        {
            get { return _unitsAndGridsPresetsModel; }
            set { _unitsAndGridsPresetsModel = value; }
        }

        public UnitsAndGridPresetsDlg(UnitsAndGridPresetsModel unitsAndGridsPresetsModel)
        {
            InitializeComponent();
            _unitsAndGridsPresetsModel = unitsAndGridsPresetsModel;

            // Bindings resolve against the dialog, so the XAML reaches the model through the
            // UnitsAndGridsPresetsModel property.
            DataContext = this;
        }

        private void CheckGridValue()
        {
            // Parses in _selectedUnit but formats in the combo's unit; outside the selection
            // handler the two are equal, so a valid entry is only normalised.
            int value = Geom.UnitFuncs.Parse(_GridEdit.Text, _selectedUnit);
            
            // A BadValue parse restores the text from GotFocus rather than keeping unreadable
            // input.
            string res = value == Geom.UnitFuncs.BadValue ? _currentGrid : Geom.UnitFuncs.ToString(value, (Geom.Units)UnitsCombo.SelectedIndex);
            _GridEdit.Text = res;
        }

        private void GridEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckGridValue();
        }

        private void GridEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CheckGridValue();
                // Return commits like losing focus and then drops keyboard focus from the box.
                Keyboard.ClearFocus();
            }
        }

        private void GridEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            _currentGrid = _GridEdit.Text;
        }

        private void UnitsCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Order matters: the text is parsed in the old unit before _selectedUnit is moved to
            // the new one, so the shown value converts (an inch value becomes its millimetre
            // equivalent) instead of being reread in the new unit.
            int value = Geom.UnitFuncs.Parse(_GridEdit.Text, _selectedUnit);
            string res = Geom.UnitFuncs.ToString(value, (Geom.Units)UnitsCombo.SelectedIndex);
            _GridEdit.Text = res;
            
            _selectedUnit = (Geom.Units) UnitsCombo.SelectedIndex;
        }

        private void AddPresetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Combo indexes 0 to 3 map to In, Cm, Mil, Mm, the same order the Geom.Units casts
            // assume; any other index adds nothing.
            switch (UnitsCombo.SelectedIndex)
            {
                case 0:
                    _unitsAndGridsPresetsModel.AddPreset(_unitsAndGridsPresetsModel.InGrids, Geom.Units.In, _GridEdit.Text);
                    break;
                case 1:
                    _unitsAndGridsPresetsModel.AddPreset(_unitsAndGridsPresetsModel.CmGrids, Geom.Units.Cm, _GridEdit.Text);
                    break;
                case 2:
                    _unitsAndGridsPresetsModel.AddPreset(_unitsAndGridsPresetsModel.MilGrids, Geom.Units.Mil, _GridEdit.Text);
                    break;
                case 3:
                    _unitsAndGridsPresetsModel.AddPreset(_unitsAndGridsPresetsModel.MmGrids, Geom.Units.Mm, _GridEdit.Text);
                    break;
            }
        }

        private void RemoveIcon_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The row comes from CurrentItem and the unit list from the clicked column's visible
            // position, so reordering grid columns changes which list is edited.
            var removableItem = PresetsDataGrid.CurrentItem as PresetModel;
            if (removableItem == null)
                return;

            switch (PresetsDataGrid.CurrentColumn.DisplayIndex)
            {
                case 0:
                    // Removes the first string equal to the cell's text from that unit's list.
                    _unitsAndGridsPresetsModel.InGrids.Remove(_unitsAndGridsPresetsModel.InGrids.FirstOrDefault(x => x == removableItem.InValue));
                    break;
                case 1:
                    _unitsAndGridsPresetsModel.CmGrids.Remove(_unitsAndGridsPresetsModel.CmGrids.FirstOrDefault(x => x == removableItem.CmValue));
                    break;
                case 2:
                    _unitsAndGridsPresetsModel.MilGrids.Remove(_unitsAndGridsPresetsModel.MilGrids.FirstOrDefault(x => x == removableItem.MilValue));
                    break;
                case 3:
                    _unitsAndGridsPresetsModel.MmGrids.Remove(_unitsAndGridsPresetsModel.MmGrids.FirstOrDefault(x => x == removableItem.MmValue));
                    break;
            }
            // The model is refreshed after any removal attempt so the grid matches the lists.
            _unitsAndGridsPresetsModel.UpdatePresets();
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            var pcbController = CadFramework.CurrentController as PcbController;
            // Each list becomes one comma-separated board property, which Cancel later splits on
            // commas again, so a preset must not contain a comma.
            pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbInPresets] = string.Join(",", _unitsAndGridsPresetsModel.InGrids);
            pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbCmPresets] = string.Join(",", _unitsAndGridsPresetsModel.CmGrids);
            pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMilPresets] = string.Join(",", _unitsAndGridsPresetsModel.MilGrids);
            pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMmPresets] = string.Join(",", _unitsAndGridsPresetsModel.MmGrids);

            // Setting DialogResult closes the dialog with a true result.
            DialogResult = true;
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            var pcbController = CadFramework.CurrentController as PcbController;
            var boardPresets = new List<string>();

            // An empty or absent property yields null, which RevertPresets receives for that
            // unit's list.
            boardPresets = !string.IsNullOrEmpty(pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbInPresets] as string) ? (pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbInPresets] as string).Split(',').ToList() : null;
            _unitsAndGridsPresetsModel.RevertPresets(_unitsAndGridsPresetsModel.InGrids, boardPresets);

            boardPresets = !string.IsNullOrEmpty(pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbCmPresets] as string) ? (pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbCmPresets] as string).Split(',').ToList() : null;
            _unitsAndGridsPresetsModel.RevertPresets(_unitsAndGridsPresetsModel.CmGrids, boardPresets);

            boardPresets = !string.IsNullOrEmpty(pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMilPresets] as string) ? (pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMilPresets] as string).Split(',').ToList() : null;
            _unitsAndGridsPresetsModel.RevertPresets(_unitsAndGridsPresetsModel.MilGrids, boardPresets);

            boardPresets = !string.IsNullOrEmpty(pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMmPresets] as string) ? (pcbController.PcbBoard[Framework.CadObject.SysPropId.PcbMmPresets] as string).Split(',').ToList() : null;
            _unitsAndGridsPresetsModel.RevertPresets(_unitsAndGridsPresetsModel.MmGrids, boardPresets);
        }
    }
}
