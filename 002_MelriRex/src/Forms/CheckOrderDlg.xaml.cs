/*
 * A dialog that checks the current design before an order and decides whether the order may
 * proceed. When the window loads it runs the board check, counts violations that belong to the
 * given rules deck and those with no deck, and shows the results in the grid. With no counted
 * violations it sets a true result at once. Otherwise it shows a message and waits for OK or
 * Cancel.
 */
using System.Windows;
using MelriRex.Controls;
using MelriRex.Properties;
using MelriRex.Widgets;
using Framework.CadObject;
using Framework;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for CheckOrderDlg.xaml
    /// </summary>
    public partial class CheckOrderDlg : Window
    {
        /// <summary>
        /// Deck whose violations count as fabrication problems. Each violation's deck is compared
        /// with it by reference.
        /// </summary>
        RulesDeck _rulesDeck;

        public CheckOrderDlg( RulesDeck rulesDeck )
        {
            _rulesDeck = rulesDeck;

            InitializeComponent();

            Spinner.Bitmap = Properties.Resources.Spinner2;
            Spinner.StartAnimate();
            ChangeBoardhouseHeader.RefreshButton.Visibility = Visibility.Collapsed;

            _DrcGrid.BoardhouseHeader = ChangeBoardhouseHeader;


            // The check runs in Loaded rather than in the constructor, so it starts only once the
            // window is loaded.
            Loaded += CheckOrderDlg_Loaded;
        }

        void CheckOrderDlg_Loaded(object sender, RoutedEventArgs e)
        {
            DbDesign Dsgn = CadFramework.CurrentDesign.Design as DbDesign;
            Dsgn.PcbBoard.RunDrc(false);
            int MfgRuleViol = 0;
            int DesignRuleViol = 0;
            // Violations from any other non-null deck count toward neither total. For example, two
            // violations from _rulesDeck and one with no deck give 2 and 1.
            foreach (PcbViolation V in Dsgn.PcbBoard.Violations)
            {
                if (V.RulesDeck == _rulesDeck)
                {
                    MfgRuleViol++;
                }
                else if (V.RulesDeck == null)
                {
                    DesignRuleViol++;
                }
            }
            Spinner.StopAnimate();
            _DrcGrid.ClearMfgServiceCtrls();
            {
                DrcViolationsMfgServiceCtrl DrcCtrl = new DrcViolationsMfgServiceCtrl(_rulesDeck);
                _DrcGrid.AddMfgServiceCtrl(DrcCtrl);
                _DrcGrid.ShowDesignViolations();
                _DrcGrid.ShowMfgServiceCtrl(DrcCtrl);

                ChangeBoardhouseHeader.Visibility = Visibility.Collapsed;

                // Fabrication problems take priority, so only one message is ever shown.
                if (MfgRuleViol > 0)
                {
                    _OneMomentText.Text = "This design has bad fabrication options. Please correct " +
                        "these problems in the Board Fabrication pane before proceeding.";
                }
                else if (DesignRuleViol > 0)
                {
                    _OneMomentText.Text = "This design does not conform to manufacturing requirements and/or " +
                        "the specified design rules. You should cancel the Order operation and clear " +
                        "the violations.";
                }
                else
                {
                    // Nothing was counted, so a true result closes the dialog with no user input
                    // when it was opened with ShowDialog.
                    DialogResult = true;
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
