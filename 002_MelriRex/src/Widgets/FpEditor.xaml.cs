/*
 * Hosts a footprint editing view: construction tints the viewport's fade tip light gray, Activate
 * only stores the supplied PartWiz2 and reports success, and Deactivate reports success without
 * releasing it.
 */
using System.Windows;
using System.Windows.Controls;
using Framework;
using MelriRex.PartWiz;

namespace MelriRex.Widgets
{
    /// <summary>
    ///     Interaction logic for FpEditor.xaml
    /// </summary>
    public partial class FpEditor : UserControl
    {
        private PartWiz2 _wiz;

        public FpEditor()
        {
            InitializeComponent();
            viewport.PartWizView.fadeTip.TextColor = System.Windows.Media.Color.FromArgb(255, 235, 235, 235);
        }

        public bool Activate(PartWiz2 wiz)
        {
            _wiz = wiz;
            return true;
        }

        public bool Deactivate()
        {
            return true;
        }
    }
}
