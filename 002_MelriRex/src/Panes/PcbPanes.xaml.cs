using System.Linq;
using System.Windows.Controls;
using Framework;

namespace MelriRex.Panes
{
    /// <summary>
    /// The board sidebar: the readout, display, technology, construction, continuity and
    /// autorouter panes stacked in one scrolling column. Messages and property changes go to every
    /// pane, since several panes act on the same message (DocActivate, CollapsePanes, ...).
    /// </summary>
    public partial class PcbPanes : UserControl, IHandleMessages, IHandlePropChanges
    {
        public PcbPanes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when any pane handled the message.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            bool handled = false;
            foreach (IHandleMessages pane in PaneList.Children.OfType<IHandleMessages>())
                handled |= pane.HandleMessage(msg);
            return handled;
        }

        public void PropChanged(ICadObject obj, int propId, object oldVal)
        {
            foreach (IHandlePropChanges pane in PaneList.Children.OfType<IHandlePropChanges>())
                pane.PropChanged(obj, propId, oldVal);
        }

        /// <summary>
        /// Drops the board-house controls of the construction and continuity panes before the
        /// rules decks are loaded again.
        /// </summary>
        public void ClearMfgServiceCtrls()
        {
            _pcbConstructionPane1.ClearMfgServiceCtrls();
            _PcbContinuityPane1.ClearMfgServiceCtrls();
        }
    }
}
