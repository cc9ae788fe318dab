using System.Windows;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Lists the errors and warnings of a schematic-to-PCB sync, one per line.
    /// </summary>
    public partial class ErrorLogWindow : Window
    {
        public ErrorLogWindow()
        {
            InitializeComponent();
        }

        public void AddMessage(string message)
        {
            MessageList.Items.Add(message);
        }
    }
}
