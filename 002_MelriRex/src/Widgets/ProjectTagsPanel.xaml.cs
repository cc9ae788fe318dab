/*
 * Lets the user choose tags for a project. When the panel loads, it requests published projects,
 * gathers every tag they use into a sorted list, and checks the tags of the project whose id
 * equals CurrentProjectId. Check states live in _checkedTags, keyed by tag name, while Refresh
 * rebuilds the visible items from _tags. SaveCheckStates must run before any rebuild or read, so
 * that clicks on the items are copied back first. New tags arrive from the add item as a
 * comma-separated string, and RemoveTag drops one by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using MelriRex.Forms;
using MelriRex.REST;

namespace MelriRex.Widgets
{
    public partial class ProjectTagsPanel
    {
        /// <summary>
        /// A null value counts as unchecked when read.
        /// </summary>
        private Dictionary<string, bool?> _checkedTags = new Dictionary<string, bool?>();
        private ProjectTagManageItemAdd _addTagItem;
        private List<string> _tags = new List<string>();

        public List<string> CheckedTags
        {
            get
            {
                // Copies the items' live states first, so clicks since the last rebuild count;
                // {a:true, b:null, c:false} yields [a].
                SaveCheckStates();
                return (from tag in _checkedTags where (tag.Value ?? false) select tag.Key).ToList();
            }

            set
            {
                _checkedTags = new Dictionary<string, bool?>();
                foreach (var tag in value)
                {
                    if (!_checkedTags.ContainsKey(tag))
                    {
                        _checkedTags.Add(tag, true);
                    }
                }
                Refresh();
            }
        }

        public string CurrentProjectId { get; set; }

        public ProjectTagsPanel()
        {
            InitializeComponent();
            Loaded += ProjectTagsPanel_Loaded;
            // The field is still null here, so the add item is created once per panel.
            if (_addTagItem == null)
            {
                _addTagItem = new ProjectTagManageItemAdd(AddTags);
                AddNamePanel.Children.Add(_addTagItem);
            }
        }

        private void Refresh()
        {
            ItemsPanel.Children.Clear();
            if (_tags == null) return;
            foreach (var tag in _tags)
            {
                var tagItem = new ProjectTagsListItem(tag, this);
                ItemsPanel.Children.Add(tagItem);
                // A tag seen for the first time starts unchecked; a known tag restores its stored
                // state onto the new item.
                if (!_checkedTags.ContainsKey(tag))
                {
                    _checkedTags.Add(tag, false);
                }
                else
                {
                    tagItem.IsChecked = _checkedTags[tag];
                }
            }
            if (_addTagItem == null)
            {
                _addTagItem = new ProjectTagManageItemAdd(AddTags);
                AddNamePanel.Children.Add(_addTagItem);
            }
        }

        private void SaveCheckStates()
        {
            foreach (var child in ItemsPanel.Children)
            {
                if (child is ProjectTagsListItem)
                {
                    var tagItem = child as ProjectTagsListItem;
                    if (_checkedTags.ContainsKey(tagItem.TagName))
                    {
                        _checkedTags[tagItem.TagName] = tagItem.IsChecked;
                    }
                    else
                    {
                        _checkedTags.Add(tagItem.TagName, tagItem.IsChecked);
                    }
                }
            }
        }

        private void UpdateProjectList()
        {
            new REST.GetPublishedProjects(GetPublishedProjectsCallback, this);
        }

        private void GetPublishedProjectsCallback(object data)
        {
            var endpointResponse = (EndpointResponse)data;

            if (endpointResponse.Exception != null) return;

            var publishedProjects = endpointResponse.Xml;
            if (publishedProjects != null)
            {
                var projects = publishedProjects.Element("projects");
                if (projects != null)
                {
                    foreach (var item in projects.Elements("project"))
                    {
                        var tags = item.Element("tags");
                        var id = item.Element("id").Value;
                        if (tags != null)
                        {
                            foreach (var tag in tags.Elements())
                            {
                                if (!_tags.Contains(tag.Value))
                                {
                                    _tags.Add(tag.Value);
                                }
                                // Only the current project's tags are checked; tags used only by
                                // other projects are listed unchecked.
                                if (id == CurrentProjectId)
                                {
                                    _checkedTags[tag.Value] = true;
                                }
                            }
                        }
                    }
                }
            }
            // Sorting happens only here, so tags added later by AddTags are appended unsorted.
            _tags.Sort();
            Refresh();

            // The panel's Tag may hold the owning publish dialog, whose publish button is enabled
            // only once the load succeeds.
            var dlg = Tag as PublishProjectDlg;
            if (dlg != null)
                dlg.PublishButton.IsEnabled = true;
        }

        /// <summary>
        /// Returns false only for null. For "/a, b,,a/", the outer slashes are stripped and the
        /// rest is split and trimmed to a, b and a, with the empty piece dropped. New tags a and b
        /// are added as checked, and the repeated a is just checked again.
        /// </summary>
        private bool AddTags(string names)
        {
            if (names == null) return false;
            while (names.StartsWith("/"))
            {
                names = names.Substring(1);
            }
            while (names.EndsWith("/"))
            {
                names = names.Substring(0, names.Length - 1);
            }
            SaveCheckStates();
            var taglist = new List<string>(names.Split(','));
            foreach (var tag in taglist.Select(raw => raw.Trim()).Where(tag => tag.Length != 0))
            {
                if (_tags.Contains(tag))
                {
                    _checkedTags[tag] = true;
                    continue;
                }
                _tags.Add(tag);
                if (!_checkedTags.ContainsKey(tag))
                {
                    _checkedTags.Add(tag, true);
                }
            }
            Refresh();
            return true;
        }

        public void RemoveTag(string name)
        {
            SaveCheckStates();
            // An unknown name removes nothing, and the removed tag's check state stays in
            // _checkedTags.
            _tags.Remove(_tags.FirstOrDefault(x => x == name));
            Refresh();
        }

        private void ProjectTagsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateProjectList();
        }
    }
}
