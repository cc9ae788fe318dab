/*
 * Hosts a three-page wizard for creating a part: a component page, a symbol page and a footprint
 * page, shown one at a time. The constructor records the framework's current controller and builds
 * a fresh part, symbol set and footprint with one PartEditorController each. It also registers the
 * window with the dispatcher and gives each page a reference back to the wizard. HandleMessage
 * handles tab switches itself and forwards other messages to the visible page. On closing, unsaved
 * changes prompt Yes/No/Cancel, and the recorded controller is restored.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.ComponentModel;
using System.CodeDom;
using MelriRex.Controllers;
using Framework.CadObject.Sch;
using Framework.CadObject;
using Framework;
using MelriRex.PartEditor;
using System.Windows.Controls;

namespace MelriRex.PartWiz
{
    public partial class PartWiz2 : Window, IHandleMessages, IResizeable
    {
        private const int GWLStyle = -16;
        private const int MaximizeIcon = 0x10000;
        private const int MinimizeIcon = 0x20000;

        /// <summary>
        /// Backing field for ActiveController; writes go through the property so the framework's
        /// current controller stays in step.
        /// </summary>
        private PartEditorController _activeController;
        /// <summary>
        /// The framework's controller at construction time, restored in both Closing and Closed.
        /// </summary>
        private CadController _oldController;

        /// <summary>
        /// Receives messages that HandleMessage's own cases don't take; only SetActivePage assigns
        /// it.
        /// </summary>
        private IHandleMessages _currentPage;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        #region Properties
        // part specific data
        public SchSymbolSet Symbol { get; set; }
        public Footprint Fp { get; set; }
        public SchPart Part { get; set; }

        public bool IsCatalogPart { get; set; }

        public PartEditorController SymbolController { get; set; }
        public PartEditorController FpController { get; set; }
        public PartEditorController PartController { get; set; }

        public PartEditorController ActiveController
        {
            get { return _activeController; }
            set
            {
                _activeController = value;
                CadFramework.SilentlySetCurrentController(value);
            }
        }

        public bool InitingNewPart { get; set; }
        public bool InitingNewSymbol { get; set; }
        public Boolean InitingNewFp { get; set; }

        public PartWiz2CompPage CompPage
        {
            get
            {
                return partWiz2CompPage1;
            }
        }

        public PartWiz2FpPage FpPage
        {
            get
            {
                return partWiz2FpPage1;
            }
        }

        public PartWiz2SymPage SymPage
        {
            get
            {
                return partWiz2SymPage1;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// When the component page is null, only the tab is checked: no controllers are built, no
        /// registration happens and no Closing or Closed handlers are attached.
        /// </summary>
        public PartWiz2()
        {
            InitializeComponent();
            Loaded += PartWiz2_Loaded;

            if (partWiz2CompPage1 != null)
            {
                // Captured before InitNewPart makes PartController current through
                // ActiveController.
                _oldController = Framework.CadFramework.CurrentController;

                InitNewPart();

                Framework.Dispatcher.PushTool(this);

                Closed += PartWiz2_Closed;
                Closing += PartWiz2_Closing;

                // The component and symbol pages reach the wizard through WizRoot, and the
                // footprint page through PartEditor.
                partWiz2CompPage1.WizRoot = this;
                partWiz2SymPage1.WizRoot = this;
                partWiz2FpPage1.PartEditor = this;

                // refdes and part num toggle default values of true
                partWiz2SymPage1.PartNumCheckChecked(this, null);
                partWiz2SymPage1.RefDesCheckChecked(this, null);

                SetActivePage(partWiz2CompPage1);

                _partWizTabs.CompTab.IsChecked = true;
            }
            else
            {
                _partWizTabs.CompTab.IsChecked = true;
            }
        }

        /// <summary>
        /// Publishes the window as CadFramework.PartWiz; Closing sets it back to null.
        /// </summary>
        private void PartWiz2_Loaded(object sender, RoutedEventArgs e)
        {
            Framework.CadFramework.PartWiz = this;
        }
        #endregion Constructor

        #region Methodss

        /// <summary>
        /// All three controllers must already exist, which InitNewPart ensures; it is true if any
        /// of their undo states changed since the last save.
        /// </summary>
        public bool HasChangedAfterSave()
        {
            return SymbolController.HasUndoChangedAfterSave ||
                   FpController.HasUndoChangedAfterSave ||
                   PartController.HasUndoChangedAfterSave;
        }

        public bool HasSymbolChangedAfterSave()
        {
            return SymbolController.HasUndoChangedAfterSave;
        }

        public bool HasFpChangedAfterSave()
        {
            return FpController.HasUndoChangedAfterSave;
        }

        /// <summary>
        /// Unchanged parts close without a prompt. With changes, Yes keeps the window open if the
        /// save message returns false, No closes without saving, and Cancel keeps the window open.
        /// </summary>
        void PartWiz2_Closing(object sender, CancelEventArgs e)
        {
            if (HasChangedAfterSave())
            {
                MessageBoxResult mbr =
                    MessageBox.Show(CadFramework.Rm.GetString("MainWiz2_SaveChanges"),
                        CadFramework.Rm.GetString("MainWiz2_PartChanged"), MessageBoxButton.YesNoCancel);

                if (mbr == MessageBoxResult.Yes)
                {
                    // If not already show comp tab will through NREs
                    _partWizTabs.CompTab.IsChecked = true;
                    if (!CadFramework.Mapper.SendMessage("SaveObject"))
                    {
                        e.Cancel = true;
                    }
                }
                else if (mbr == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }

            if (e.Cancel)
            {
                return;
            }

            // Runs only once closing is certain, before the recorded controller, command mapping
            // and UI are restored.
            CadFramework.Mapper.SendMessage("Cancel");
            CadFramework.Mapper.SendMessage("Cancel");

            if (_oldController != null)
            {
                Framework.CadFramework.SilentlySetCurrentController(_oldController);
            }
            // Maps commands without the wizard argument, unlike MapAllCommands(this) in
            // SetActivePage, then refreshes the UI.
            CadFramework.Mapper.MapAllCommands();
            CadFramework.Mapper.UpdateUI();

            CadFramework.PartWiz = null;
        }

        /// <summary>
        /// Replaces all part data and all three controllers, so earlier edits and undo history are
        /// dropped. The new part gets the name "NewPart", refdes prefix "U", part number "PN???"
        /// and one default section, which is made current.
        /// </summary>
        public void InitNewPart()
        {
            Fp = null;

            SymbolController = new PartEditorController((PcbAppClass)CadFramework.App, this);
            FpController = new PartEditorController((PcbAppClass)CadFramework.App, this);
            PartController = new PartEditorController((PcbAppClass)CadFramework.App, this);

            Part = new SchPart();
            Part.Name = "NewPart";
            // Set refdes prefix
            Part[SysPropId.SchRefDesPrefix] = "U";
            Part[SysPropId.SchPartNum] = "PN???";

            Part.Sections.DefaultNewSection();
            Part.Sections.CurrentSection = Part.Sections.SectionList[0];
            Part.Dragging = false;

            // Symbol refers to the same object as Part.Sections, so renaming Symbol renames the
            // part's sections too.
            Symbol = Part.Sections;
            Symbol.Name = "NewSymbol";

            Fp = new Footprint();
            Fp.Name = "NewFootprint";

            // Only PartController gets an active object here; it then becomes the framework's
            // current controller through the ActiveController setter.
            PartController.ActiveObject = Part;
            ActiveController = PartController;

            partWiz2SymPage1.ResetGridData();
            partWiz2FpPage1.ResetGridData();

            // refdes and part num toggle default values of true
            partWiz2SymPage1.PartNumCheckChecked(this, null);
            partWiz2SymPage1.RefDesCheckChecked(this, null);
        }

        /// <summary>
        /// Pops the registration pushed in the constructor; if the component page was saved, its
        /// Labels are sent with "MyLibTab".
        /// </summary>
        private void PartWiz2_Closed(object sender, EventArgs e)
        {
            Framework.Dispatcher.PopTool();

            if (_oldController != null)
            {
                Framework.CadFramework.SilentlySetCurrentController(_oldController);
            }

            if (partWiz2CompPage1.IsSaved)
            {
                Framework.CadFramework.Mapper.SendMessage("MyLibTab", partWiz2CompPage1.Labels);
            }
        }

        /// <summary>
        /// The background is set even for a null page, and a null page then returns before anything
        /// else changes.
        /// </summary>
        private void SetActivePage(UserControl page)
        {
            LayoutRoot.Background = new System.Windows.Media.SolidColorBrush(
              System.Windows.Media.Color.FromArgb(255, 228, 228, 228));

            if (page == null)
            {
                return;
            }

            // DeactivatePage is sent while the previous page is still current, and ActivatePage is
            // sent after the new page has taken its place.
            Framework.CadFramework.Mapper.SendMessage("DeactivatePage");

            partWiz2CompPage1.Visibility = Visibility.Collapsed;
            partWiz2SymPage1.Visibility = Visibility.Collapsed;
            partWiz2FpPage1.Visibility = Visibility.Collapsed;

            page.Visibility = Visibility.Visible;
            // The cast throws if the page doesn't implement IHandleMessages, so each of the three
            // pages must implement it.
            _currentPage = (IHandleMessages)page;

            CadFramework.Mapper.MapAllCommands(this);

            // UpdateUI is queued on the dispatcher to run after this method returns, whereas
            // ActivatePage is sent at once.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { CadFramework.Mapper.UpdateUI(); }));
            CadFramework.Mapper.SendMessage("ActivatePage");
        }

        /// <summary>
        /// The "Can_" queries return true for the close button and all three tabs. The FpTab case
        /// switches pages but returns false, unlike CompTab and SymTab. Other messages go to the
        /// current page, and the method returns false if there is none.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Can_CloseButton":
                    return true;
                case "Can_CompTab":
                case "Can_SymTab":
                case "Can_FpTab":
                    return true;
                case "CompTab":
                    SetActivePage(partWiz2CompPage1);
                    return true;

                case "SymTab":
                    SetActivePage(partWiz2SymPage1);
                    return true;
                case "FpTab":
                    SetActivePage(partWiz2FpPage1);
                    return false;
            }

            if (_currentPage != null)
            {
                return _currentPage.HandleMessage(msg);
            }

            return false;
        }

        void Window_StateChanged(object sender, EventArgs e)
        {
            // Only Minimized acts, minimizing the main window with a single border; Normal and
            // Maximized return without change.
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    {
                        return;
                    }
                case WindowState.Minimized:
                    {
                        Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;

                        Application.Current.MainWindow.WindowState = WindowState.Minimized;
                        break;
                    }
                case WindowState.Maximized:
                    {
                        return;
                    }
            }
        }

        #endregion Methodss

        #region Miscellany

        /// <summary>
        /// The IResizeable request is accepted and ignored; the window keeps its size.
        /// </summary>
        public void Resize(double width, double height)
        {
        }
        #endregion
    }
}
