using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using CadCore;
using MelriRex;

namespace MelriRex.UpdateInfo
{
    /// <summary>
    ///     Interaction logic for UpdateDlg.xaml
    /// </summary>
    public partial class UpdateDlg : Window
    {
        public UpdateDlg()
        {
            InitializeComponent();
            // The build shown is the assembly version of this executable, filled into the
            // localized format string.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            SoftwareBuildTextBlock.Text = string.Format(Framework.CadFramework.Rm.GetString("UpdateDlg_SoftwareBuild"), version);

            LoadUpdateInfo();
            FillUpdateInfo();
        }

        private UpdateInfoList _updateInfo = new UpdateInfoList();

        /// <summary>
        /// Any download failure is swallowed, so the dialog still opens and _updateInfo keeps its
        /// empty list. A malformed document is likewise ignored and leaves the list empty.
        /// </summary>
        private void LoadUpdateInfo()
        {
            string xml = null;
            using (var wc = new WebClient())
            {
                try
                {
                    xml = wc.DownloadString($"{BrandUtils.DownloadURL}/files/UpdateInfoXML.xml");
                }
                catch (Exception)
                {
                }
            }

            if (xml != null)
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    var serializer = new XmlSerializer(typeof(UpdateInfoList));
                    try
                    {
                        _updateInfo = (UpdateInfoList)serializer.Deserialize(reader);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Categories stays null when nothing was downloaded or the root had no Categories element,
        /// so the panel is left empty. A category with no Items element would make Items null here.
        /// </summary>
        private void FillUpdateInfo()
        {
            if (_updateInfo.Categories != null)
            {
                foreach (var category in _updateInfo.Categories)
                {
                    var catView = new CategoryView { CategoryName = { Text = category.Name } };

                    foreach (var item in category.Items ?? new List<Item>())
                    {
                        catView.ItemsPanel.Children.Add(new TextBlock
                        {
                            Text = item.Description,
                            TextWrapping = TextWrapping.Wrap,
                            FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                            FontSize = 11,
                            Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51))
                        });
                    }

                    UpdateInfoPanel.Children.Add(catView);
                }
            }
        }

        /// <summary>
        /// Only the Update button sets a true result. Cancel closes through IsCancel, which leaves
        /// DialogResult false for the caller.
        /// </summary>
        private void UpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

    // while it's possible to be flexible with the storage of information regarding
    // features and sub-features, in this Xml version, these show up in Categories and Items

    // serialized item for the main updateinfo.xml entity

    [XmlRoot]
    public class UpdateInfoList
    {
        public List<Category> Categories { get; set; }
    }

    public class Category
    {
        [XmlAttribute] public string Name { get; set; }
        public List<Item> Items { get; set; }
    }

    public class Item
    {
        [XmlElement] public string Description { get; set; }
    }
}
