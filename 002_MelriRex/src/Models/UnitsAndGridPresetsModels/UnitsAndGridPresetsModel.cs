/*
 * Keeps up to four grid presets for each of four units and folds them into a table for display.
 * Each unit has its own list of grid strings, and UnitsId chooses which list CanAddPreset
 * reflects, with 0 to 3 meaning in, cm, mil and mm. AddPreset and RevertPresets change one list
 * and then call UpdatePresets. UpdatePresets recomputes CanAddPreset and rebuilds Presets as rows,
 * where row i holds the i-th entry of each list. Property changes are reported through
 * INotifyPropertyChanged so bound controls refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace MelriRex.Models.UnitsAndGridPresetsModels
{
    public class UnitsAndGridPresetsModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// This is the cap on entries per unit list; a list at this count makes CanAddPreset false.
        /// </summary>
        private const int MaxPresetsPerUnitsCount = 4;

        #region Backing Fields

        private int _unitsId;
        private string _grid;

        private bool _canAddPreset;
        private bool _noDefinedPresets;

        // Values for units and grid.
        private ObservableCollection<string> _inGrids = new ObservableCollection<string>();
        private ObservableCollection<string> _cmGrids = new ObservableCollection<string>();
        private ObservableCollection<string> _milGrids = new ObservableCollection<string>();
        private ObservableCollection<string> _mmGrids = new ObservableCollection<string>();
        private ObservableCollection<PresetModel> _presets = new ObservableCollection<PresetModel>();

        #endregion

        #region Public Properties

        public int UnitsId
        {
            get { return _unitsId; }
            set
            {
                _unitsId = value;

                // Only ids 0 to 3 are handled; any other value leaves CanAddPreset as it was.
                // UpdatePresets repeats the same mapping, so both must change together.
                switch (_unitsId)
                {
                    case 0:
                        CanAddPreset = _inGrids.Count < MaxPresetsPerUnitsCount;
                        break;
                    case 1:
                        CanAddPreset = _cmGrids.Count < MaxPresetsPerUnitsCount;
                        break;
                    case 2:
                        CanAddPreset = _milGrids.Count < MaxPresetsPerUnitsCount;
                        break;
                    case 3:
                        CanAddPreset = _mmGrids.Count < MaxPresetsPerUnitsCount;
                        break;
                }

                OnPropertyChanged("Units");
            }
        }

        public string Grid
        {
            get { return _grid; }
            set
            {
                _grid = value;
                OnPropertyChanged("Grid");
            }
        }

        public bool CanAddPreset
        {
            get { return _canAddPreset; }
            set
            {
                _canAddPreset = value;
                OnPropertyChanged("CanAddPreset");
            }
        }

        public bool NoDefinedPresets
        {
            get { return _noDefinedPresets; }
            set
            {
                _noDefinedPresets = value;
                OnPropertyChanged("NoDefinedPresets");
            }
        }

        public ObservableCollection<string> InGrids
        {
            get { return _inGrids; }
            set { _inGrids = value; }
        }

        public ObservableCollection<string> CmGrids
        {
            get { return _cmGrids; }
            set { _cmGrids = value; }
        }

        public ObservableCollection<string> MilGrids
        {
            get { return _milGrids; }
            set { _milGrids = value; }
        }

        public ObservableCollection<string> MmGrids
        {
            get { return _mmGrids; }
            set { _mmGrids = value; }
        }

        public ObservableCollection<PresetModel> Presets
        {
            get { return _presets; }
            set { _presets = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts grid into the given list in ascending order of its parsed value and rejects
        /// duplicates. Values are compared after Geom.UnitFuncs.Parse, so two strings that parse to
        /// the same number count as the same preset.
        /// </summary>
        public void AddPreset(ObservableCollection<string> grids, Geom.Units unit, string grid)
        {
            var insertionIndex = 0;

            int parsedGrid = Geom.UnitFuncs.Parse(grid, unit);
            int parsedCurrentGrid;

            foreach (var currentGrid in grids)
            {
                parsedCurrentGrid = Geom.UnitFuncs.Parse(currentGrid, unit);

                // On a duplicate the list is left untouched and UpdatePresets is not called.
                if (parsedGrid == parsedCurrentGrid)
                {
                    MessageBox.Show("Current preset already exists. Please change units or grid and try again.");
                    return;
                }

                // insertionIndex ends just after the last entry smaller than the new value. For
                // example, entries parsing to 10, 20 and 40 with a new value of 30 give index 2,
                // so the list becomes 10, 20, 30, 40. A value below every entry stays at index 0.
                if (parsedGrid > parsedCurrentGrid)
                {
                    insertionIndex = grids.IndexOf(currentGrid) + 1;
                }
            }

            grids.Insert(insertionIndex, grid);
            UpdatePresets();
        }

        /// <summary>
        /// Replaces the list's contents with the given presets; a null list leaves it empty.
        /// UpdatePresets then refreshes the table and CanAddPreset.
        /// </summary>
        public void RevertPresets(ObservableCollection<string> grids, List<string> presets)
        {
            grids.Clear();

            if (presets != null)
            {
                foreach (var preset in presets)
                {
                    grids.Add(preset);
                }
            }

            UpdatePresets();
        }

        /// <summary>
        /// Empties all four lists but does not call UpdatePresets, so Presets and CanAddPreset keep
        /// their previous values until it is called.
        /// </summary>
        public void ClearPresets()
        {
            _inGrids.Clear();
            _cmGrids.Clear();
            _milGrids.Clear();
            _mmGrids.Clear();
        }

        public void UpdatePresets()
        {
            switch (_unitsId)
            {
                case 0:
                    CanAddPreset = _inGrids.Count < MaxPresetsPerUnitsCount;
                    break;
                case 1:
                    CanAddPreset = _cmGrids.Count < MaxPresetsPerUnitsCount;
                    break;
                case 2:
                    CanAddPreset = _milGrids.Count < MaxPresetsPerUnitsCount;
                    break;
                case 3:
                    CanAddPreset = _mmGrids.Count < MaxPresetsPerUnitsCount;
                    break;
            }

            // The table needs as many rows as the longest of the four lists.
            var presetsCount = _inGrids.Count;
            if (presetsCount < _cmGrids.Count)
            {
                presetsCount = _cmGrids.Count;
            }
            if (presetsCount < _milGrids.Count)
            {
                presetsCount = _milGrids.Count;
            }
            if (presetsCount < _mmGrids.Count)
            {
                presetsCount = _mmGrids.Count;
            }

            // Presets is cleared and refilled rather than replaced, so views bound to the same
            // collection instance see the new rows.
            _presets.Clear();

            for (var i = 0; i < presetsCount; i++)
            {
                // A list shorter than the current row leaves its column null. For example, two in
                // entries and three mm entries give three rows, and the last row has InValue null.
                string inGrid = null, cmGrid = null, milGrid = null, mmGrid = null;

                if (_inGrids.Count > i)
                {
                    inGrid = _inGrids[i];
                }
                if (_cmGrids.Count > i)
                {
                    cmGrid = _cmGrids[i];
                }
                if (_milGrids.Count > i)
                {
                    milGrid = _milGrids[i];
                }
                if (_mmGrids.Count > i)
                {
                    mmGrid = _mmGrids[i];
                }

                _presets.Add(new PresetModel()
                {
                    InValue = inGrid,
                    CmValue = cmGrid,
                    MilValue = milGrid,
                    MmValue = mmGrid
                });
            }
        }
        #endregion
    }
}
