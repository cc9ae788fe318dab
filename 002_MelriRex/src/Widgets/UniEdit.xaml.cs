using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A text box with a button that opens a grid of UniChar cells; clicking a cell types that
    /// character at the caret, replacing any selection. Used for net, pin and port names, which
    /// may hold symbols a keyboard lacks.
    /// </summary>
    public partial class UniEdit : UserControl
    {
        private const string Chars = "ΩµΔπΣ°±×÷√∞≈≠≤≥²³½¼‰←→↑↓↔‾·•αβγλθφ";

        public UniEdit()
        {
            InitializeComponent();
            foreach (char c in Chars)
            {
                var cell = new UniChar { Width = 20, Height = 20, Foreground = Brushes.White, Tag = c.ToString() };
                cell.Text.Text = c.ToString();
                cell.Text.HorizontalAlignment = HorizontalAlignment.Center;
                cell.MouseLeftButtonUp += Cell_MouseLeftButtonUp;
                CharPanel.Children.Add(cell);
            }
        }

        public string Text
        {
            get { return TheEditBox.Text; }
            set { TheEditBox.Text = value; }
        }

        /// <summary>
        /// The control itself takes no focus; callers focusing it mean the edit box.
        /// </summary>
        public new bool Focus()
        {
            return TheEditBox.Focus();
        }

        private void CharButton_Click(object sender, RoutedEventArgs e)
        {
            CharPopup.IsOpen = true;
        }

        private void Cell_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CharPopup.IsOpen = false;
            TheEditBox.SelectedText = (string)((UniChar)sender).Tag;
            TheEditBox.CaretIndex = TheEditBox.SelectionStart + TheEditBox.SelectionLength;
            TheEditBox.Focus();
        }
    }
}
