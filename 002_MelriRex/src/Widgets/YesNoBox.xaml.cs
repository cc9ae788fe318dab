using System;
using System.Linq;
using System.Windows;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A question with Yes and No that does not block: it shows itself, and the answer goes to
    /// onAnswer (true = Yes). The box closes when onAnswer returns true.
    /// </summary>
    public partial class YesNoBox : Window
    {
        private readonly Func<bool, bool> _onAnswer;

        public YesNoBox(string title, string message, Func<bool, bool> onAnswer)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
            _onAnswer = onAnswer;
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            Show();
        }

        private void Answer(bool yes)
        {
            if (_onAnswer(yes))
            {
                Close();
            }
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(true);
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Answer(false);
        }
    }
}
