using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using Framework;

namespace MelriRex.Widgets
{
    /// <summary>
    /// custom popup menu system.
    /// </summary>
    class WpfPopupMenu
    {
        ContextMenu _contextMenu;

        /// <summary>
        /// Get popup context menu object.
        /// </summary>
        public ContextMenu ContextMenu {
            get { return _contextMenu; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="menuTitle"></param>
        public WpfPopupMenu(string menuTitle)
        {
            _contextMenu = new ContextMenu();
            // Alpha 120 of 255 makes the blue background partly see-through.
            _contextMenu.Background = new SolidColorBrush(Color.FromArgb(120, 0, 0, 255));
            _contextMenu.Foreground = new SolidColorBrush(Colors.White);
            _contextMenu.Style = (Style)Application.Current.Resources["PopupContextMenuStyle"];
        }

        /// <summary>
        /// Add a text item to the popup menu.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="label"></param>
        /// <param name="accel"></param>
        public void AddTextItem(string id, string label, string accel = null)
        {
            MenuItem mi = new MenuItem();
            // The Name doubles as the message id sent on click, so it must be a valid WPF element
            // name.
            mi.Name = id;
            mi.Header = label;
            mi.Foreground = new SolidColorBrush(Colors.White);
            mi.InputGestureText = accel;
            mi.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];
            mi.Click += new RoutedEventHandler(mi_Click);
            _contextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Click event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mi_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            var name = mi.Name;
            // Items with an empty name send nothing.
            if (!String.IsNullOrEmpty(name))
            {
                CadFramework.Mapper.SendMessage(name, (object)(MsgFlags.BtnClick | MsgFlags.FromMenu));
            }
        }
        /// <summary>
        /// Add a visual separator to the menu.
        /// </summary>
        public void AddSeparator()
        {
            Separator separator = new Separator();
            separator.Foreground = new SolidColorBrush(Colors.White);
            _contextMenu.Items.Add(separator);
        }

        /// <summary>
        /// Add an item with a checkbox to the menu.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="label"></param>
        /// <param name="isChecked"></param>
        public void AddCheckboxItem(string id, string label, bool isChecked)
        {
            CheckBox cb = new CheckBox();
            cb.Name = id;
            cb.Content = label;
            cb.Foreground = new SolidColorBrush(Colors.White);
            cb.IsChecked = isChecked;
            cb.Checked += cb_Checked;
            cb.Unchecked += cb_Unchecked;
            // The checkbox sits inside an UnclickableMenuItem, so clicking it toggles the box and
            // sends Check or UnCheck.
            UnclickableMenuItem mi = new UnclickableMenuItem();
            mi.Header = cb;
            mi.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];
            _contextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Handle checked event for a checkbox on the menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                CadFramework.Mapper.SendMessage(cb.Name, MsgFlags.Checked | MsgFlags.FromMenu, cb);
            }
        }

        /// <summary>
        /// Handle unchecked event for a checkbox on the menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                CadFramework.Mapper.SendMessage(cb.Name, MsgFlags.Unchecked | MsgFlags.FromMenu, cb);
            }
        }

        /// <summary>
        /// Add an edit line item to the popup menu.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="label"></param>
        /// <param name="initText"></param>
        public void AddEditItem(string id, string label, string initText="")
        {
            Grid grid = new Grid();
            ColumnDefinition colDef = new ColumnDefinition();
            grid.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            // The input column is fixed at 68 wide; the label column takes the rest.
            colDef.Width = new GridLength(68.0);
            grid.ColumnDefinitions.Add(colDef);

            TextBlock tb = new TextBlock();
            tb.Text = label;
            tb.Foreground = new SolidColorBrush(Colors.White);
            Grid.SetColumn(tb, 0);
            grid.Children.Add(tb);
            TextBox ed = new TextBox();
            ed.Name = id;
            ed.Text = initText;
            ed.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);
            // All text is selected on focus so typing replaces the old value.
            ed.GotFocus += editItem_GotFocus;
            ed.LostFocus += editItem_LostFocus;
            Grid.SetColumn(ed, 1);
            grid.Children.Add(ed);
           

            var mi = new UnclickableMenuItem();
            mi.Header = grid;
            mi.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];
            _contextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Handle GotFocus event for an edit item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void editItem_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox ed = sender as TextBox;
            if (ed != null)
            {
                ed.SelectAll();
            }
        }
        /// <summary>
        /// Handle LostFocus event for an edit item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void editItem_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox ed = sender as TextBox;
            if (ed != null)
            {
                // The value is sent only when focus leaves, not on each keystroke.
                CadFramework.Mapper.SendMessage(ed.Name, MsgFlags.EditLostFocus | MsgFlags.FromMenu, ed, ed.Text);
            }
        }

        /// <summary>
        /// Add a combobox item to the popup menu.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="label"></param>
        /// <param name="cb"></param>
        public void AddComboItem(string id, string label, ComboBox cb)
        {
            Grid grid = new Grid();
            ColumnDefinition colDef = new ColumnDefinition();
            grid.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(68.0);
            grid.ColumnDefinitions.Add(colDef);

            TextBlock tb = new TextBlock();
            tb.Text = label;
            tb.Foreground = new SolidColorBrush(Colors.White);
            Grid.SetColumn(tb, 0);
            grid.Children.Add(tb);

           
            // The caller supplies the ComboBox, with its items, and it is renamed to id here.
            cb.Margin = new Thickness(4.0, 2.0, 4.0, 2.0);
            cb.Padding = new Thickness(2.0, -1.0, 2.0, -1.0);
            cb.VerticalAlignment = VerticalAlignment.Center;
            cb.Name = id;
            cb.SelectionChanged += cb_SelectionChanged;
            Grid.SetColumn(cb, 1);
            grid.Children.Add(cb);
           

            var mi = new UnclickableMenuItem();
            mi.Header = grid;
            mi.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];
            _contextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Handle SelectionChanges event for an ComboBox item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                // Fires for every change, including programmatic ones made after the item is
                // added.
                CadFramework.Mapper.SendMessage(cb.Name, MsgFlags.ComboChanged | MsgFlags.FromMenu, cb);
            }
        }

        /// <summary>
        /// Resolve the popup menu.
        /// </summary>
        /// <param name="e"></param>
        public void ShowPopup(ContextMenuEventArgs e)
        {
            bool newMenu = false;
            // e.Source must be a FrameworkElement.
            FrameworkElement element = e.Source as FrameworkElement;
            // If the element had no menu, WPF will not open one for this event, so the menu is
            // opened by hand and the event marked handled; otherwise the assigned menu opens the
            // normal way.
            if (element.ContextMenu == null) {
                newMenu = true;
            }
            element.ContextMenu = _contextMenu;
            if (newMenu) {
                e.Handled = true;
                _contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Hide the popup menu.
        /// </summary>
        /// <param name="e"></param>
        public void HidePopup(ContextMenuEventArgs e) {
            e.Handled = true;
            _contextMenu.IsOpen = false;
        }
      
    }
}
