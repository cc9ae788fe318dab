using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// One label of a PartLabelsPanel as a check box.
    /// </summary>
    public partial class PartLabelsListItem : UserControl
    {
        public PartLabelsListItem(string label)
        {
            InitializeComponent();
            LabelName = label;
            _Check.Content = label;
        }

        public string LabelName { get; private set; }

        public bool? IsChecked
        {
            get { return _Check.IsChecked; }
            set { _Check.IsChecked = value; }
        }
    }
}
