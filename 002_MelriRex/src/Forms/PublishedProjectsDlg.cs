/*
 * Loads the user's published projects from the server when the window opens. It parses each XML
 * project entry into a PublishedProject held in a master list and shows them through two bound
 * collections: the grid rows and a label filter. Choosing a label rebuilds the grid from the
 * master list. Grid cells open a details dialog, an edit dialog or an unpublish confirmation. Each
 * of these finds its project by walking up the visual tree from the clicked element.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

using System.Linq;

using System.Windows;
using MelriRex.REST;
using MelriRex.Widgets;

using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Web;

using Framework;


namespace MelriRex.Forms
{
    public partial class PublishedProjectsDlg : Window
    {
        /// <summary>
        /// Rows shown in the grid. They are always rebuilt from _existedPublishedProjects, either
        /// in full or filtered by label.
        /// </summary>
        private ObservableCollection<PublishedProject> _publishedProjects = new ObservableCollection<PublishedProject>();

        /// <summary>
        /// Filter choices: a "none" entry at index 0, then the distinct labels in sorted order.
        /// </summary>
        private ObservableCollection<string> _labels = new ObservableCollection<string>();

        /// <summary>
        /// Every project received from the server. Deletions are removed from this list so that
        /// later rebuilds leave them out.
        /// </summary>
        private List<PublishedProject> _existedPublishedProjects = new List<PublishedProject>();

        public ObservableCollection<PublishedProject> PublishedProjects
        {
            get { return _publishedProjects; }
            set { _publishedProjects = value; }
        }

        public ObservableCollection<string> Labels
        {
            get { return _labels; }
            set { _labels = value; }
        }

        public PublishedProjectsDlg()
        {
            InitializeComponent();
            this.Loaded += PublishedProjectsDlg_Loaded;
            // With the window as its own DataContext, the XAML bindings reach the
            // PublishedProjects and Labels properties.
            this.DataContext = this;
        }

        private void PublishedProjectsDlg_Loaded(object sender, RoutedEventArgs e)
        {
             // The dialog passes itself as state, and the callback reads it back from the
             // response.
             new GetPublishedProjects(GetPublishedProjectsCallback,this);
        }

        private void GetPublishedProjectsCallback(object data)
        {
            EndpointResponse serverResponse = (EndpointResponse)data;

            PublishedProjectsDlg dlg = serverResponse.State as PublishedProjectsDlg;
            // Once the dialog already has a result, a late reply is ignored.
            if (dlg.DialogResult != null)
                return;

            if (serverResponse.Exception != null)
            {
                // A failed request closes the dialog with a false result.
                dlg.DialogResult = false; 
                return;
            }

            XElement xml = serverResponse.Xml;
            if (xml != null)
            {
                XElement projectsElement = xml.Element("projects");
                if (projectsElement != null)
                {
                    // Each project element is read as having id, name, url, embed, files and tags
                    // children.
                    foreach (XElement pElement in projectsElement.Elements("project"))
                    {
                        PublishedProject projData = new PublishedProject();
                        projData.Id = pElement.Element("id").Value;
                        projData.Name = pElement.Element("name").Value;
                        projData.Url = pElement.Element("url").Value;
                        // The embed code arrives HTML-encoded. For example, "&lt;iframe&gt;"
                        // becomes "<iframe>".
                        projData.EmbedCode = HttpUtility.HtmlDecode(pElement.Element("embed").Value);
                        XElement filesElement = pElement.Element("files");
                        foreach (var fileName in filesElement.Elements())
                        {
                            projData.Files.Add(fileName.Value);
                        }
                        
                        XElement tagElement = pElement.Element("tags");
                        foreach (var label in tagElement.Elements())
                        {
                            projData.Labels.Add(label.Value);
                        }
                        
                        _existedPublishedProjects.Add(projData);
                    }
                    // The display is rebuilt once, after all projects have been parsed.
                    UpdatePublishedProjects();
                }
            }
        }

        private void UpdatePublishedProjects()
        {
            _publishedProjects.Clear();
            _labels.Clear();
            List<string> tempLabelList = new List<string>();
            foreach (PublishedProject pp in _existedPublishedProjects)
            {
                _publishedProjects.Add(pp);
                foreach (string s in pp.Labels)
                {
                    // The labels are deduplicated across projects. Projects tagged {b, a} and {a}
                    // give "a" and "b" once each.
                    if (!tempLabelList.Contains(s))
                    {
                        tempLabelList.Add(s);
                    }
                }
            }
            tempLabelList.Sort();
            // The "none" entry goes first so that index 0 always means "no filter" in
            // FilterLabelComboBox_OnSelectionChanged.
            _labels.Add(CadFramework.Rm.GetString("PublishedProjectsDlg_None"));
            foreach (string s in tempLabelList)
            {
                _labels.Add(s);
            }
            // Selecting index 0 drops any active filter, so the whole list is shown after each
            // rebuild.
            FilterLabelComboBox.SelectedIndex = 0;
        }

        private void _PublishedProjectsDataGrid_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = (Hyperlink)e.OriginalSource;
            Process.Start(link.NavigateUri.AbsoluteUri);
            // Clearing the cell selection stops the clicked row from staying highlighted after the
            // link opens.
            _PublishedProjectsDataGrid.SelectedCells.Clear();

        }

         /// <summary>
         /// The first loop climbs to the enclosing cell and the second to its row. The result is
         /// that row's data item, or null when the click was not inside a row.
         /// </summary>
         private PublishedProject GetCurrentGridRow(DependencyObject dep)
        {
            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            
            while ((dep != null) && !(dep is DataGridRow))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            if (dep != null)
            {
                DataGridRow row = dep as DataGridRow;
                return row.Item as PublishedProject;
            }
            return null;
        }

        private void InfoCell_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            PublishedProject projData = GetCurrentGridRow((DependencyObject)e.OriginalSource);
            // The details dialog gets only the project's name, url, id and embed code, not the
            // object itself.
            PublishedProjectDlg detailDlg = new PublishedProjectDlg(projData.Name,projData.Url,projData.Id,projData.EmbedCode);
            detailDlg.Owner = this;
            detailDlg.ShowDialog();
        }

        private void DeleteCell_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            PublishedProject projData = GetCurrentGridRow((DependencyObject)e.OriginalSource);
            new YesNoBox(CadFramework.Rm.GetString("UnpublishProject"), 
                         string.Format(CadFramework.Rm.GetString("DeletePublishedProject"),projData.Name),
                         delegate(bool response)
                         {
                             if (response)
                             {
                                 // The delete request is sent with no callback. The local list is
                                 // updated at once, without waiting for the server to confirm.
                                 new DeletePublishedProjectEndpoint(projData.Id,null,null);
                                 _existedPublishedProjects.Remove(projData);
                                 // Rebuilding also resets the label filter to "none", since a
                                 // deleted project may have held the only copy of a label.
                                 UpdatePublishedProjects();
                             }
                             return true;
                         });
        }

        private void ColumnHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click as handled stops it from reaching the grid.
            e.Handled = true;
        }

        private void FilterLabelComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _publishedProjects.Clear();
            foreach (PublishedProject pp in _existedPublishedProjects)
            {
                // Any index other than 0 keeps only the projects carrying the selected label and
                // enables Reset. Index 0 shows every project and disables Reset.
                if (FilterLabelComboBox.SelectedIndex != 0)
                {
                    if (pp.Labels.Contains(FilterLabelComboBox.SelectedItem))
                    {
                        _publishedProjects.Add(pp);
                    }
                    ResetButton.IsEnabled = true;
                }
                else
                {
                    _publishedProjects.Add(pp);
                    ResetButton.IsEnabled = false;
                }
            }


        }

        private void ResetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Going back to index 0 triggers the selection handler, which shows every project
            // again.
            FilterLabelComboBox.SelectedIndex = 0;
        }

        private void Edit_Icon_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            PublishedProject projData = GetCurrentGridRow((DependencyObject)e.OriginalSource);
           
            // The edit dialog receives the PublishedProject object itself, unlike the details
            // dialog.
            PublishProjectDlg dlg = new PublishProjectDlg(projData);

            dlg.Owner = this;
            dlg.ShowDialog();
        }

    }
}
