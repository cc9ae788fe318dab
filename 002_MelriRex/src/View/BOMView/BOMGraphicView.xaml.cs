/*
 * Code-behind for a BOM display control. On load it takes its DataContext as the BOMView it works
 * with. It opens absolute hyperlink targets through the brand utility and reports any other link
 * in a message box. It also keeps the parts kit quantity box in step with the kit model: clearing
 * the box zeroes the total cost at once, leaving it empty resets the quantity to 1, and any other
 * text change sends a PartKitQuantityChanged message.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using Framework;
using static Framework.CadFramework;
using MessageBox=System.Windows.MessageBox;
using UserControl=System.Windows.Controls.UserControl;



namespace MelriRex.View.BOMView
{
    /// <summary>
    /// Interaction logic for BOMGraphicView.xaml
    /// </summary>
    public partial class BOMGraphicView : UserControl
    {
        private BOMView _bomView;

        public BOMGraphicView()
        {
            this.InitializeComponent();

            Loaded += BOMGraphicView_Loaded;
        }

        private void BOMGraphicView_Loaded(object sender, RoutedEventArgs e)
        {

            // _bomView stays null until Loaded fires, or if DataContext is not a BOMView, and the
            // quantity handlers below rely on it being set.
            _bomView = DataContext as BOMView;
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            var hyperlinkOnClick = (Hyperlink)e.OriginalSource;

            if (hyperlinkOnClick.NavigateUri.IsAbsoluteUri)
                CadCore.BrandUtils.OpenURL(hyperlinkOnClick.NavigateUri.AbsoluteUri);
            else
            {
                MessageBox.Show("Link is not available/not valid");
            }
        }
        

        private void PartsKitQtyTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Restoring 1 here also recomputes TotalKitCost through the PartsKitQty setter,
            // undoing the zero set while the box was empty.
            if (PartsKitQtyTextBox.Text == "")
                _bomView.PartsKit.PartsKitQty = 1;
            
            
        }

        private void PartsKitQtyTextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (PartsKitQtyTextBox.Text == "")
            {
                _bomView.PartsKit.TotalKitCost = 0;
                return;
            }
            

            Mapper.SendMessage("PartKitQuantityChanged", null);
        }
        
    }
}
