/*
 * Lists keyboard shortcuts grouped by area from an XML file beside the executable, shows one area
 * per tab, and exports the whole list as a PDF. When the window loads, it registers with the
 * framework dispatcher, deserializes the list and builds the tabs, skipping "Mouse". A tab message
 * whose text equals an area name sets the heading. On that area's first visit it also creates the
 * area's ShortcutView rows, and it hides rows tagged with other areas. Area names are used
 * unchanged, both as the tab Name and as the message text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Framework;
using PdfSharp.Pdf;

namespace MelriRex.KeyboardShortcuts
{
    public partial class KeyboardShortcuts : IHandleMessages
    {
        // ReSharper disable once InconsistentNaming
        private KeyboardShortcutsList _keyboardShortcuts = new KeyboardShortcutsList();

        public KeyboardShortcuts()
        {
            InitializeComponent();
            Loaded += KeyboardShortcuts_Loaded;
            Closed += KeyboardShortcuts_Closed;
        }
     
        private void KeyboardShortcuts_Loaded(object sender, RoutedEventArgs e)
        {
            Framework.Dispatcher.PushTool(this);
            LoadShortcuts();
            CreateTabs();
        }
        private void KeyboardShortcuts_Closed(object sender, EventArgs e)
        {
            Framework.Dispatcher.PopTool();
        }

        private void LoadShortcuts()
        {
            // The path is resolved against the application's base directory; a missing or
            // malformed file throws out of the Loaded handler.
            using (XmlReader reader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KeyboardShortcutsXML.xml")))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(KeyboardShortcutsList));
                _keyboardShortcuts = (KeyboardShortcutsList)serializer.Deserialize(reader);
            }
        }

        private void CreateTabs()
        {
            foreach (Area area in _keyboardShortcuts.Areas)
            {
                // "Mouse" gets no tab but stays in the list, so the PDF export still receives it
                // and a "Mouse" message would still switch to it.
                if (area.Name == "Mouse") continue;

                // The raw area name becomes the WPF element Name, so area names must be valid
                // element names, which means no spaces.
                var tab = new RadioButton
                {
                    Name = area.Name,
                    Content = area.Name,
                    Style = (Style)KeyboardShortcutsPageTabs.FindResource("RoundedTabTopStyle"),
                };

                // Style for first tab
                if (_keyboardShortcuts.Areas.IndexOf(area) == 0)
                    tab.IsChecked = true;

                // Style for non-first tabs
                else
                    tab.Margin = new Thickness(3, 0, 0, 0);

                // IndexOf counts the skipped "Mouse" area too, so if "Mouse" came first in the
                // XML, no tab would be pre-checked.
                KeyboardShortcutsPageTabs.AreasPanel.Children.Add(tab);
            }
        }

        #region Page Manipulation & Keyboard Shortcuts
        /// <summary>
        /// Returns false when the list is null or no area name equals the message; otherwise it
        /// returns true.
        /// </summary>
        private bool HandleTabSwitching(CadMsg msg)
        {
            if (_keyboardShortcuts.Areas == null)
                return false;

            var activeArea = _keyboardShortcuts.Areas.FirstOrDefault(x => x.Name == msg.Message);
            if (activeArea == null)
                return false;

            // Only areas whose name equals the message act, and each one uses activeArea. With two
            // areas of the same name, the body runs twice before IsLoaded is set, so the first
            // area's rows are added twice.
            foreach (Area area in _keyboardShortcuts.Areas)
            {
                if (area.Name == msg.Message)
                {
                    HeadingName.Text = activeArea.Heading;
                    if (!activeArea.IsLoaded)
                    {
                        // Select is lazy, so the rows are built while the foreach below enumerates
                        // them; each row is tagged with the area name for the visibility filter.
                        var shortcuts = activeArea.Shortcuts.Select(shortcut => new ShortcutView
                        {
                            Command =
                            {
                                Text =  shortcut.Command 
                            },
                            Keys =
                            {
                                Text = shortcut.Keys 
                            },
                            Tag = activeArea.Name
                        });

                        foreach (ShortcutView shortcut in shortcuts)
                            Shortcuts.Children.Add(shortcut);
                    }
                }
            }
            // IsLoaded is set after the loop so later visits reuse the rows already in the panel.
            activeArea.IsLoaded = true;

            // Rows from every visited area stay in the panel, and only the active area's rows
            // remain visible.
            var shortcutViews = Shortcuts.Children.OfType<ShortcutView>();
            foreach (ShortcutView shortcutView in shortcutViews)
            {
                shortcutView.Visibility =
                    (string)shortcutView.Tag != activeArea.Name
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }

            return true;
        }

        public bool HandleMessage(CadMsg msg)
        {
            return HandleTabSwitching(msg);
        }

        private void KeyboardShortcuts_OnStateChanged(object sender, EventArgs e)
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                    return;
                case WindowState.Minimized:
                    Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    break;
                case WindowState.Maximized:
                    return;
            }
        }

        private void KeyboardShortcuts_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        #endregion

        #region Download
        private void DownloadPDFButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The PDF is built before the dialog opens, so it is discarded if the user cancels.
            // Path.GetFileName returns "Keyboard Shortcuts" unchanged, and DefaultExt adds the
            // .pdf extension.
            PdfDocument document = PDFCreator.BuildPDFDcoument(_keyboardShortcuts);
            var saveDialog = new System.Windows.Forms.SaveFileDialog()
            {
                FileName = Path.GetFileName("Keyboard Shortcuts"),
                Filter = "PDF file|*.pdf",
                DefaultExt = "pdf"
            };
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only IOException is caught and shown in a message box; other exception types
                // from Save are not caught here.
                try
                {
                    document.Save(saveDialog.FileName);
                }
                catch (IOException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        #endregion
    }
}
