using System;
using System.Windows;
using System.Windows.Navigation;
using CadCore;

namespace MelriRex.Forms
{
    /// <summary>
    /// The details of one published project: its name, its web address (opened in the browser
    /// on click) and the embed code, selectable for copying.
    /// </summary>
    public partial class PublishedProjectDlg : Window
    {
        public PublishedProjectDlg(string name, string url, string id, string embedCode)
        {
            InitializeComponent();
            NameText.Text = name;
            UrlText.Text = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                UrlLink.NavigateUri = uri;
            }
            EmbedText.Text = embedCode;
        }

        private void UrlLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            BrandUtils.OpenURL(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
