/*
 * Shows a board manufacturer's design-rules deck as six name/value rows, with each limit formatted
 * in the current controller's units. Each grid row is paired by position with one description
 * panel, and moving the current cell shows that row's panel and hides the one shown before. The
 * overview button opens the deck's service address in the default browser, but only when it is an
 * absolute http or https URL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Framework;
using Geom;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for BoardhouseDesignRulesDlg.xaml
    /// </summary>
    public partial class BoardhouseDesignRulesDlg
    {
        /// <summary>
        /// Rows are added in the same order as the panels in _rulesDeckDescriptions, because a
        /// row's index is what picks its description panel.
        /// </summary>
        public List<RulesDeckModel> RulesDeckModels { get; set; }
        readonly List<StackPanel> _rulesDeckDescriptions = new List<StackPanel>();
        /// <summary>
        /// Starts at 0, so the first cell change collapses the first panel before showing the
        /// selected row's panel.
        /// </summary>
        int _currentSelectedRowIndex;
        readonly RulesDeck _rulesDeck;
        public BoardhouseDesignRulesDlg(RulesDeck rulesDeck)
        {
            InitializeComponent();

            _rulesDeck = rulesDeck;

            TipTextBlock.Text = string.Format(CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_Tip"), _rulesDeck.Manufacturer);
            OverviewButton.Content = string.Format(CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_Overview"), _rulesDeck.Manufacturer);
            RulesDeckModels = new List<RulesDeckModel>();
            FillRulesDecks();
            FillRulesDeckDescriptionsList();

            // Set after both lists are filled, because a plain List raises no change notifications
            // for the bindings to pick up later.
            DataContext = this;
        }

        /// <summary>
        /// The order here must match the row order in FillRulesDecks, and both must hold six
        /// entries, since DataGrid_OnCurrentCellChanged uses the grid row index straight into this
        /// list.
        /// </summary>
        void FillRulesDeckDescriptionsList()
        {
            _rulesDeckDescriptions.Add(MinTrackWidthStackPanel);
            _rulesDeckDescriptions.Add(MinClearanceStackPanel);
            _rulesDeckDescriptions.Add(MinDrillDiamStackPanel);
            _rulesDeckDescriptions.Add(MaxDrillDiamStackPanel);
            _rulesDeckDescriptions.Add(MinAnnularStackPanel);
            _rulesDeckDescriptions.Add(MinDistToEdgeStackPanel);
        }

        void FillRulesDecks()
        {
            var controller = CadFramework.CurrentController;

            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MinTrackWidth"), Value = UnitFuncs.ToString(_rulesDeck.MinTrace, controller.CurrentUnits) });
            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MinClearance"), Value = UnitFuncs.ToString(_rulesDeck.MinSpace, controller.CurrentUnits) });
            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MinDrillDiam"), Value = UnitFuncs.ToString(_rulesDeck.MinDrillDiam, controller.CurrentUnits) });
            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MaxDrillDiam"), Value = UnitFuncs.ToString(_rulesDeck.MaxDrillDiam, controller.CurrentUnits) });
            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MinAnnular"), Value = UnitFuncs.ToString(_rulesDeck.MinAnnular, controller.CurrentUnits) });
            RulesDeckModels.Add(new RulesDeckModel { Name = CadFramework.Rm.GetString("BoardhouseDesignRulesDlg_MinDistToEdge"), Value = UnitFuncs.ToString(_rulesDeck.MinDistToEdge, controller.CurrentUnits) });
        }

        void DataGrid_OnCurrentCellChanged(object sender, EventArgs e)
        {
            // Hides the previous panel before the index moves, so only one description is visible
            // at a time.
            _rulesDeckDescriptions[_currentSelectedRowIndex].Visibility = Visibility.Collapsed;
            
            // When there is no current item, the index stays the same, so the previously shown
            // panel is made visible again.
            if (RulesDataGrid.CurrentItem != null)
            {
                _currentSelectedRowIndex = RulesDataGrid.Items.IndexOf(RulesDataGrid.CurrentItem);
            }

            _rulesDeckDescriptions[_currentSelectedRowIndex].Visibility = Visibility.Visible;
        }

        void OverviewButton_OnClick(object sender, RoutedEventArgs e)
        {
            Uri uri;
            // Any text that is not an absolute http or https URI is ignored without any message.
            if (Uri.TryCreate(_rulesDeck.ServiceUrl, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(_rulesDeck.ServiceUrl);
        }
    }

    public class RulesDeckModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
