/*
 * Code-behind for a pane that implements the message and property-change interfaces but ignores
 * both: it does nothing on a property change.
 */
using System.Windows;
using System.Windows.Controls;
using Framework;
using MelriRex.Properties;


namespace MelriRex.Panes
{
    /// <summary>
    ///     Interaction logic for PcbAutorouterPane.xaml
    /// </summary>
    public partial class PcbAutorouterPane : IHandleMessages, IHandlePropChanges
    {
        public PcbAutorouterPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false for every message, whatever it contains.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {

            return false;
        }

        public void PropChanged(ICadObject obj, int propId, object oldVal)
        {

        }
    }
}
