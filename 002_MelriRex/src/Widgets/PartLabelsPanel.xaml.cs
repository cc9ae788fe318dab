/*
 * A panel of checkable label items built from the labels on the server's custom parts, plus an add
 * item where the user types new labels. Each label's check state lives in a dictionary keyed by
 * label name, separate from the on-screen items. SaveCheckStates copies the items' states into
 * that dictionary, and Refresh rebuilds every item from it, so any path that rebuilds must save
 * first or lose the user's toggles. UpdatePartList starts a request whose response goes to
 * ProcessList, which merges labels, sorts them and refreshes. _labels is only ever added to, so
 * labels build up across fetches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Framework;
using MelriRex.REST;

namespace MelriRex.Widgets
{
    public partial class PartLabelsPanel : UserControl
    {
        public PartLabelsPanel()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(PartLabelsPanel_Loaded);

            // Created here at construction; the same null check in Refresh keeps a second add item
            // from being put in the panel.
            if (_addPartItem == null)
            {
                _addPartItem = new PartLabelManageItemAdd(AddLabels);
                AddNamePanel.Children.Add(_addPartItem);
            }
        }

        void PartLabelsPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Label name to check state. Values are nullable because they copy the items' IsChecked.
        /// It can hold names that are not in _labels, set through CheckedLabels, and these keep
        /// their state until such a label shows up.
        /// </summary>
        private Dictionary<string, bool?> _checkedParts = new Dictionary<string,bool?>();

        public List<string> CheckedLabels
        {
            get
            {
                // Flushes the on-screen states first, so boxes the user just toggled are counted.
                SaveCheckStates();

                // Only entries that are exactly true count; false and null are left out. Example:
                // set to {"A","B"} while only A is displayed and still checked, this returns A and
                // B.
                return (from part in _checkedParts
                        where part.Value == true
                        select part.Key)
                       .ToList<string>();
            }
            set
            {
                // Replaces all earlier states rather than merging. Duplicate names in the value
                // are ignored.
                _checkedParts = new Dictionary<string, bool?>();
                foreach (string part in value)
                {
                    if (!_checkedParts.ContainsKey(part))
                        _checkedParts.Add(part, true);
                }
                Refresh();
            }
        }

        private List<string> _labels = new List<string>();

        public LibObjectType LabelsType { get; set; }

        /// <summary>
        /// Rebuilds every item in _labels order. A label with no stored state gets false and its
        /// item keeps its default. Otherwise the stored state is applied to the item.
        /// </summary>
        private void Refresh()
        {
            ItemsPanel.Children.Clear();
            if (_labels == null)
                return;

            foreach (var part in _labels)
            {
                var item = new PartLabelsListItem(part);
                ItemsPanel.Children.Add(item);

                if (!_checkedParts.ContainsKey(part))
                {
                    _checkedParts.Add(part, false);
                }
                else
                {
                    item.IsChecked = _checkedParts[part];
                }
            }

            if (_addPartItem == null)
            {
                _addPartItem = new PartLabelManageItemAdd(AddLabels);
                AddNamePanel.Children.Add(_addPartItem);
            }
        }

        /// <summary>
        /// Copies each label item's IsChecked into _checkedParts, adding names it lacks. Other
        /// children of ItemsPanel are skipped.
        /// </summary>
        private void SaveCheckStates()
        {
            foreach (var item in from object cur in ItemsPanel.Children
                                 where cur is PartLabelsListItem
                                 select cur as PartLabelsListItem)
            {
                if (_checkedParts.ContainsKey(item.LabelName))
                {
                    _checkedParts[item.LabelName] = item.IsChecked;
                }
                else
                {
                    _checkedParts.Add(item.LabelName, item.IsChecked);
                }
            }
        }

        private List<XElement> _parts;

        public void UpdatePartList()
        {
            // The request starts inside this constructor. ProcessList receives the response as its
            // context argument.
            new GetCustomListFromServer(ProcessList, null, new object());
        }

        /// <summary>
        /// Returns silently on a failed request or a response with no XML. It expects a root with a
        /// "parts" child holding "part" elements, each with a "name" and optional "partlabels".
        /// </summary>
        private void ProcessList(object context)
        {
            EndpointResponse o = (EndpointResponse)context;
            if (o.Exception != null)
                return;

            if (o.Xml == null)
                return;

            if (_labels == null)
                return;

            _parts = new List<XElement>();
            XElement partsList = o.Xml;

            XElement parts = partsList.Element("parts");
            if (parts == null)
                return;
            foreach (XElement part in parts.Elements("part"))
            {
                _parts.Add(part);
                var partName = part.Element("name").Value;
                var partLabels = part.Element("partlabels");
                if (partLabels != null)
                    switch (LabelsType)
                    {
                        case LibObjectType.PartObjects:
                            foreach (XElement partLabel in partLabels.Elements())
                            {
                                if (partName.StartsWith("PT_") && partLabel.Value.Length > 0 && !_labels.Contains(partLabel.Value))
                                {
                                    _labels.Add(partLabel.Value);
                                }
                            }
                            break;
                        case LibObjectType.SymObjects:
                            foreach (XElement partLabel in partLabels.Elements())
                            {
                                if (partName.StartsWith("SS_") && partLabel.Value.Length > 0 && !_labels.Contains(partLabel.Value))
                                {
                                    _labels.Add(partLabel.Value);
                                }
                            }
                            break;
                        case LibObjectType.FpObjects:
                            foreach (XElement partLabel in partLabels.Elements())
                            {
                                if (partName.StartsWith("FP_") && partLabel.Value.Length > 0 && !_labels.Contains(partLabel.Value))
                                {
                                    _labels.Add(partLabel.Value);
                                }
                            }
                            break;
                        default:
                            foreach (XElement partLabel in partLabels.Elements())
                            {
                                if (partLabel.Value.Length > 0 && !_labels.Contains(partLabel.Value))
                                {
                                    _labels.Add(partLabel.Value);
                                }
                            }
                            break;
                    }
            }
            // Sorting after the merge also moves labels added by hand into alphabetical place.
            _labels.Sort();

            Refresh();
        }

        PartLabelManageItemAdd _addPartItem;

        /// <summary>
        /// Callback for the add item. It returns false only for null or the reserved name, and true
        /// even when nothing new is added. Example: "/Analog, Power/" loses its outer slashes, and
        /// then "Analog" and "Power" are each added or marked checked.
        /// </summary>
        private bool AddLabels(string names)
        {
            if (names == null)
                return false;

            while (names.StartsWith("/"))
            {
                names = names.Substring(1);
            }
            while (names.EndsWith("/"))
            {
                names = names.Substring(0, names.Length - 1);
            }

            if (names.Equals(FullTaxonomyCtrl.UnlabeledString))
            {
                new GentleMessageBox(CadFramework.Rm.GetString("PartLabelsPanel_InvalidName"), "'" + FullTaxonomyCtrl.UnlabeledString + "' " + CadFramework.Rm.GetString("PartLabelsPanel_IsReserved"));
                return false;
            }

            // Saved before Refresh discards the current items.
            SaveCheckStates();

            var labels = new List<string>(names.Split(','));
            foreach (string item in from raw in labels
                                    select raw.Trim()
                                    into label
                                    where label.Length != 0
                                    select label)
            {
                // A label that already exists is forced to checked instead of being added again.
                if (_labels.Contains(item))
                {
                    _checkedParts[item] = true;
                }
                else
                {
                    // New labels are appended unsorted and stay that way until the next
                    // ProcessList sort.
                    _labels.Add(item);
                    if (!_checkedParts.ContainsKey(item))
                        _checkedParts.Add(item, true);
                }
            }
            Refresh();

            return true;
        }
    }
}
