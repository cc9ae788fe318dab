using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Lists one row per board house (a DrcViolationsMfgServiceCtrl each) with its violation
    /// count; clicking a row, or ShowMfgServiceCtrl, shows that house's violation list in place of
    /// the rows. The back button, or the BoardhousesButton of a given BoardhouseHeader, returns to
    /// the rows. Only the shown control is active, so only it answers "SelectNextViolation". All
    /// controls stay in ServiceHost (the others collapsed): one taken out of the tree would unload
    /// and stop listening.
    /// </summary>
    public partial class DRCGrid : UserControl
    {
        private ChangeBoardhouseHeader _boardhouseHeader;

        public DRCGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A header given here stands in for the grid's own back button and is shown only while a
        /// house's list is shown.
        /// </summary>
        public ChangeBoardhouseHeader BoardhouseHeader
        {
            get { return _boardhouseHeader; }
            set
            {
                _boardhouseHeader = value;
                _BackButton.Visibility = Visibility.Collapsed;
                _boardhouseHeader.BoardhousesButton.Click += BackButton_Click;
                _boardhouseHeader.Visibility = ServiceView.Visibility;
            }
        }

        public void AddMfgServiceCtrl(DrcViolationsMfgServiceCtrl ctrl)
        {
            ctrl.Visibility = Visibility.Collapsed;
            ServiceHost.Children.Add(ctrl);
            var row = new Button { Tag = ctrl, HorizontalContentAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(0, 1, 0, 1) };
            row.Click += (s, e) => ShowMfgServiceCtrl(ctrl);
            ServiceList.Children.Add(row);
            UpdateRow(row);
        }

        public void ClearMfgServiceCtrls()
        {
            ShowList();
            ServiceHost.Children.Clear();
            ServiceList.Children.Clear();
        }

        /// <summary>
        /// Refills every house's list from the current board's violations and updates the counts.
        /// </summary>
        public void ShowDesignViolations()
        {
            DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
            if (design == null || design.PcbBoard == null)
                return;
            foreach (DrcViolationsMfgServiceCtrl ctrl in ServiceHost.Children)
                ctrl.ShowDesignViolations(design.PcbBoard);
            foreach (Button row in ServiceList.Children)
                UpdateRow(row);
        }

        public void ShowMfgServiceCtrl(DrcViolationsMfgServiceCtrl ctrl)
        {
            foreach (DrcViolationsMfgServiceCtrl one in ServiceHost.Children)
            {
                one.IsActive = one == ctrl;
                one.Visibility = one == ctrl ? Visibility.Visible : Visibility.Collapsed;
            }
            ServiceList.Visibility = Visibility.Collapsed;
            ServiceView.Visibility = Visibility.Visible;
            if (_boardhouseHeader != null)
                _boardhouseHeader.Visibility = Visibility.Visible;
        }

        private void ShowList()
        {
            foreach (DrcViolationsMfgServiceCtrl one in ServiceHost.Children)
                one.IsActive = false;
            ServiceView.Visibility = Visibility.Collapsed;
            ServiceList.Visibility = Visibility.Visible;
            if (_boardhouseHeader != null)
                _boardhouseHeader.Visibility = Visibility.Collapsed;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            ShowList();
        }

        private static void UpdateRow(Button row)
        {
            var ctrl = (DrcViolationsMfgServiceCtrl)row.Tag;
            row.Content = string.Format("{0}  {1} {2}", ctrl.MfgName, ctrl.ViolationCount,
                                        StringLibrary.DrcViolationsMfgServiceListItem_Errors);
        }
    }
}
