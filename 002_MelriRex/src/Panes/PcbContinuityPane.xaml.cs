using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using MelriRex.Widgets;

namespace MelriRex.Panes
{
    /// <summary>
    /// The board's design-conflict pane: one DRC list per board house (deck "0" first, then the
    /// downloaded decks) and a button that runs the check. After a check ("PcbDRC" collapses the
    /// panes, then sends "RefreshPcbViolationsPane") this pane opens with the new lists.
    /// </summary>
    public partial class PcbContinuityPane : UserControl, IHandleMessages
    {
        public PcbContinuityPane()
        {
            InitializeComponent();
        }

        public void AddMfgServiceCtrl(DrcViolationsMfgServiceCtrl ctrl)
        {
            _DrcGrid.AddMfgServiceCtrl(ctrl);
        }

        public void ClearMfgServiceCtrls()
        {
            _DrcGrid.ClearMfgServiceCtrls();
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "DocActivate":
                    ShowViolations();
                    return true;
                case "CollapsePanes":
                    _Expander.IsExpanded = false;
                    return true;
                case "RefreshPcbViolationsPane":
                    _RunDrcButton.Content = StringLibrary.PcbContinuityPane_ReRunDRC;
                    ShowViolations();
                    _Expander.IsExpanded = true;
                    return true;
            }
            return false;
        }

        private void ShowViolations()
        {
            _DrcGrid.ShowDesignViolations();
            DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
            if (design == null || design.PcbBoard == null)
                return;
            StatusText.Text = design.PcbBoard.Violations.Any()
                ? StringLibrary.PcbContinuityPane_SomeDesignConflicts
                : StringLibrary.PcbContinuityPane_NoDesignConflicts;
        }

        private void RunDrcButton_Click(object sender, RoutedEventArgs e)
        {
            CadFramework.Mapper.SendMessage("PcbDRC");
        }
    }
}
