using System.Windows;

namespace MelriRex
{
    /// <summary>
    /// A message with an OK button over the main window. Constructing it shows it, and the
    /// constructor returns when it is closed.
    /// </summary>
    public partial class CadMessageBox : Window
    {
        public CadMessageBox(string title, string message)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
            Owner = Application.Current.MainWindow as MainWindow;
            ShowDialog();
        }
    }
}
