/*
 * A window whose code only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;
using MelriRex.Properties;
using MelriRex.Controls;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for CheckingForUpdateDlg.xaml
    /// </summary>
    public partial class CheckingForUpdateDlg : Window
    {
        public CheckingForUpdateDlg()
        {
            InitializeComponent();
        }  
    }
}
