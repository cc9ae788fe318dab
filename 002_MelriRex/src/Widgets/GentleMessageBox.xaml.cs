using System.Linq;
using System.Windows;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A message that does not block: the constructor shows it over the active window and returns
    /// at once; OK closes it.
    /// </summary>
    public partial class GentleMessageBox : Window
    {
        public GentleMessageBox(string title, string message)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            Show();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
