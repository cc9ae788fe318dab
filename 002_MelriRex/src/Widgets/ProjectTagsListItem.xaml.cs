using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// One tag of a ProjectTagsPanel: a check box, and a button that takes the tag off the list.
    /// </summary>
    public partial class ProjectTagsListItem : UserControl
    {
        private readonly ProjectTagsPanel _panel;

        public ProjectTagsListItem(string tag, ProjectTagsPanel panel)
        {
            InitializeComponent();
            TagName = tag;
            _panel = panel;
            _Check.Content = tag;
        }

        public string TagName { get; private set; }

        public bool? IsChecked
        {
            get { return _Check.IsChecked; }
            set { _Check.IsChecked = value; }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            _panel.RemoveTag(TagName);
        }
    }
}
