/*
 * Shows the current design as a tree and lets the user search it. On load, one root item is built
 * from CurrentDesign.Design by calling GetInfo recursively: objects become items, larger groups
 * become counted nodes, and named values form a two-column row. Selecting an item tagged with a
 * DbBase walks up to its owning SchPage or PcbBoard, switches to the matching tab if needed,
 * selects the object and zooms to it. Search matches the trimmed text case-insensitively against
 * string headers in a depth-first walk built on MoveNext. Enter or Find Next continues that walk
 * from the selected item. Selecting a match fires the same navigation as a click.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.View.SchDesignView;
using System;
using Geom;

namespace MelriRex.Widgets
{
  public partial class NavCtrl : UserControl
  {
    /// <summary>
    /// Static, so it is shared by every NavCtrl and by the static message-box properties that quote
    /// it.
    /// </summary>
    private static string _matchPattern = "";
    /// <summary>
    /// Set by the first search and cleared when a walk ends without a match. The Enter key uses it
    /// to choose between starting a new search and finding the next match.
    /// </summary>
    private TreeViewItem _startedFrom;

    public NavCtrl()
    {
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(this.NavCtrl_Loaded);
      this.KeyDown += new KeyEventHandler(this.NavCtrl_KeyDown);
    }

    private void NavCtrl_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Return)
        return;
      // A new search runs when no walk is in progress or the trimmed text has changed; otherwise
      // Enter acts like Find Next. An empty box does nothing.
      if (this._startedFrom == null || NavCtrl._matchPattern != this.SearchEdit.Text.Trim())
      {
        if (this.SearchEdit.Text.Length <= 0)
          return;
        this.Search();
      }
      else
        this.FindNextButton_Click(sender, (RoutedEventArgs) e);
    }

    private void NavCtrl_Loaded(object sender, RoutedEventArgs e)
    {
      this.ObjectTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(this.ObjectTree_SelectedItemChanged);
      if (Framework.CadFramework.CurrentDesign == null)
        return;
      TreeViewItem objItem = this.CreateObjItem(Framework.CadFramework.CurrentDesign.Design as DbDesign);
      this.ObjectTree.Items.Add(objItem);
    }

    /// <summary>
    /// A group with one item places that object directly under its owner. A larger group gets its
    /// own node, for example "Pins(3)", tagged with the group rather than a DbBase, so selecting it
    /// does not navigate. Null items are skipped but still counted in the header.
    /// </summary>
    private TreeViewItem CreateObjItem(DbBase obj)
    {
      DbInfo info = obj.GetInfo();
      TreeViewItem treeViewItem = new TreeViewItem();
      treeViewItem.FontFamily = new FontFamily("Segoe UI Semibold");
      treeViewItem.Header = info.ObjHeader;
      treeViewItem.Tag = obj;
      foreach (DbInfoGroup group in info.GroupList)
      {
        if (group.ItemList.Count != 0)
        {
          if (group.ItemList.Count == 1)
          {
            if (group.ItemList[0] != null)
              treeViewItem.Items.Add(this.CreateObjItem(group.ItemList[0]));
          }
          else
          {
            TreeViewItem grpItem = new TreeViewItem();
            grpItem.FontFamily = new FontFamily("Segoe UI Semibold");
            grpItem.Header = group.GroupName + "(" + group.ItemList.Count + ")";
            grpItem.Tag = group;
            foreach (DbBase item in group.ItemList)
            {
              if (item != null)
              {
                TreeViewItem objItem = this.CreateObjItem(item);
                grpItem.Items.Add(objItem);
              }
            }
            treeViewItem.Items.Add(grpItem);
          }
        }
      }
      // Names and values go into two vertical stacks side by side, separated by a 1-pixel gray
      // bar, and only entries with a non-null value are shown. The resulting item has a panel as
      // its header, so Match never matches it.
      if (info.ValueList.Count > 0)
      {
        StackPanel namesPanel = new StackPanel();
        StackPanel valuesPanel = new StackPanel();
        foreach (DbInfoValue dbInfoValue in info.ValueList)
        {
          if (dbInfoValue.Value != null)
          {
            TextBlock nameText = new TextBlock();
            nameText.FontFamily = new FontFamily("Segoe UI");
            nameText.Text = dbInfoValue.ValueName;
            nameText.Margin = new Thickness(0.0, 0.0, 8.0, 0.0);
            namesPanel.Children.Add(nameText);
            TextBlock valueText = new TextBlock();
            valueText.FontFamily = new FontFamily("Segoe UI");
            valueText.FontWeight = FontWeights.Light;
            valueText.Text = dbInfoValue.Value.ToString();
            valuesPanel.Children.Add(valueText);
          }
        }
        StackPanel rowPanel = new StackPanel();
        rowPanel.Orientation = Orientation.Horizontal;
        rowPanel.Children.Add(namesPanel);
        Rectangle rectangle = new Rectangle();
        rectangle.Width = 1.0;
        rectangle.Fill = new SolidColorBrush(Colors.LightGray);
        rectangle.VerticalAlignment = VerticalAlignment.Stretch;
        rectangle.Margin = new Thickness(4.0, 0.0, 4.0, 0.0);
        rowPanel.Children.Add(rectangle);
        rowPanel.Children.Add(valuesPanel);
        TreeViewItem valuesItem = new TreeViewItem();
        valuesItem.Header = rowPanel;
        treeViewItem.Items.Add(valuesItem);
      }
      return treeViewItem;
    }

    /// <summary>
    /// Finds the nearest SchPage or PcbBoard among the object and its parents. If there is none,
    /// nothing happens.
    /// </summary>
    private void SelectObject(DbBase obj)
    {
      DbBase targetOwner = (DbBase) null;
      for (DbBase parent = obj; parent != null; parent = parent.Parent)
      {
        if (parent is SchPage)
        {
          targetOwner = parent;
          break;
        }
        if (parent is PcbBoard)
        {
          targetOwner = parent;
          break;
        }
      }
      if (targetOwner == null)
        return;
      Framework.CadController currentController = Framework.CadFramework.CurrentController;
      if (targetOwner is SchPage)
      {
        // If a different controller is active, the tab message switches views, and
        // CurrentController is read again afterward.
        if (!(currentController is SchController))
          Framework.CadFramework.Mapper.SendMessage("SchematicTab", (object) null);
        currentController = Framework.CadFramework.CurrentController;
        SchController schController = currentController as SchController;
        if (!object.ReferenceEquals(schController.Schematic.ActivePage, targetOwner))
          schController.SetActivePage(targetOwner as SchPage, false);
        SchDesignView currentView = schController.CurrentView as SchDesignView;
        if (currentView != null)
        {
          schController.ClearSelection();
          schController.Select(obj);
          Rct worldBounds = obj.WorldBounds;
          // The zoom radius is half the larger bound dimension, using integer division, plus a
          // quarter inch. Example: bounds 400×100 give 200 + InchToUnit(0.25).
          int num = worldBounds.Width > worldBounds.Height ? worldBounds.Width / 2 : worldBounds.Height / 2;
          currentView.ZoomTo(worldBounds.Center, num + Geom.Geom.InchToUnit(0.25));
        }
      }
      else if (targetOwner is PcbBoard)
      {
        if (!(currentController is PcbController))
          Framework.CadFramework.Mapper.SendMessage("PCBDesignTab", (object) null);
        currentController = Framework.CadFramework.CurrentController;
        PcbController pcbController = currentController as PcbController;
        PcbDesignView currentView = pcbController.CurrentView as PcbDesignView;
        if (currentView == null)
          return;
        pcbController.ClearSelection();
        pcbController.Select(obj);
        Rct worldBounds = obj.WorldBounds;
        int num = worldBounds.Width > worldBounds.Height ? worldBounds.Width / 2 : worldBounds.Height / 2;
        currentView.ZoomTo(worldBounds.Center, num + Geom.Geom.InchToUnit(0.25));
      }
    }

    private void ObjectTree_SelectedItemChanged(
      object sender,
      RoutedPropertyChangedEventArgs<object> e)
    {
      TreeViewItem selectedItem = this.ObjectTree.SelectedItem as TreeViewItem;
      if (selectedItem == null)
        return;
      selectedItem.BringIntoView();
      selectedItem.Focus();
      e.Handled = true;
      if (!(selectedItem.Tag is DbBase))
        return;
      DbBase obj = selectedItem.Tag as DbBase;
      if (obj == null)
        return;
      // The dispatcher runs SelectObject after this handler returns, so the tree completes its
      // selection change before the views switch.
      Application.Current.Dispatcher.BeginInvoke((Delegate) new Action(() => this.SelectObject(obj)), new object[0]);
    }

    /// <summary>
    /// Lazy depth-first walk that yields each matching child before that child's descendants. A
    /// null input yields nothing.
    /// </summary>
    public static IEnumerable<T> FindVisualChildren<T>(
      DependencyObject depObj)
      where T : DependencyObject
    {
      if (depObj == null)
        yield break;
      int i = 0;
      while (i < VisualTreeHelper.GetChildrenCount(depObj))
      {
        DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
        if (child != null && child is T)
        {
          yield return (T) child;
        }
        foreach (T current in NavCtrl.FindVisualChildren<T>(child))
        {
          yield return current;
        }
        ++i;
      }
    }

    /// <summary>
    /// These stay None while no box is showing. The getter sets OK before calling Show, so a read
    /// during the modal box sees a non-None value and does not open a second box. After OK they
    /// return to None, so the next read shows the box again.
    /// </summary>
    private static MessageBoxResult _noInstances;
    private static MessageBoxResult _noResults;

    public static MessageBoxResult NoInstances
    {
      get
      {
        if (_noInstances == MessageBoxResult.None)
        {
          _noInstances = MessageBoxResult.OK;
          _noInstances = MessageBox.Show("No more instances of '" + _matchPattern + "'.");
          if (_noInstances == MessageBoxResult.OK)
            _noInstances = MessageBoxResult.None;
        }
        return _noInstances;
      }
    }

    public static MessageBoxResult NoResults
    {
      get
      {
        if (_noResults == MessageBoxResult.None)
        {
          _noResults = MessageBoxResult.OK;
          _noResults = MessageBox.Show("No results for '" + _matchPattern + "'.");
          if (_noResults == MessageBoxResult.OK)
            _noResults = MessageBoxResult.None;
        }
        return _noResults;
      }
    }

    /// <summary>
    /// Matches only items whose header is a string, using an upper-cased substring test. An empty
    /// pattern matches every string header.
    /// </summary>
    private bool Match(TreeViewItem item)
    {
      if (item == null || item.Header == null)
        return false;
      if (item.Header is string)
      {
        string upper = (item.Header as string).ToUpper();
        if (upper.Contains(_matchPattern.ToUpper()))
          return true;
      }
      return false;
    }

    private void Search()
    {
      string text = this.SearchEdit.Text.Trim();
      _matchPattern = text;
      // The search always starts at the root item. An empty tree has no root, so nothing is found.
      TreeViewItem treeViewItem = this.ObjectTree.Items.Count > 0 ? this.ObjectTree.Items[0] as TreeViewItem : null;
      if (_startedFrom == null)
        _startedFrom = treeViewItem;
      // Find Next is enabled only after a match is found. When nothing matches, FindNext has
      // already shown the "no more instances" box, and reading NoResults shows a second box.
      this.FindNextButton.IsEnabled = this.FindNext(treeViewItem);
      if (this.FindNextButton.IsEnabled)
        return;
      MessageBoxResult noResults = NoResults;
    }

    private void SearchButton_Click(object sender, RoutedEventArgs e)
    {
      this.Search();
    }

    /// <summary>
    /// Returns the pre-order successor: the first child, otherwise the next sibling of the nearest
    /// ancestor that has one. Example: B is the last child of A, and A is followed by C under the
    /// root, so B → C. It returns null after the last item. A null argument restarts at the root,
    /// which needs a non-empty tree.
    /// </summary>
    private TreeViewItem MoveNext(ItemsControl current)
    {
      if (current == null)
        return this.ObjectTree.Items[0] as TreeViewItem;
      if (current.Items.Count > 0)
        return current.Items[0] as TreeViewItem;
      for (ItemsControl control = LogicalTreeHelper.GetParent((DependencyObject) current) as ItemsControl; control != null; control = LogicalTreeHelper.GetParent((DependencyObject) current) as ItemsControl)
      {
        for (int index = 0; index < control.Items.Count - 1; ++index)
        {
          if (control.Items[index] == current)
            return control.Items[index + 1] as TreeViewItem;
        }
        current = control;
      }
      return (TreeViewItem) null;
    }

    /// <summary>
    /// Checks the given item itself before moving on, and does not wrap at the end. Setting
    /// IsSelected raises SelectedItemChanged, which navigates to the object.
    /// </summary>
    private bool FindNext(TreeViewItem item)
    {
      for (; item != null; item = this.MoveNext((ItemsControl) item))
      {
        if (this.Match(item))
        {
          item.IsExpanded = true;
          item.IsSelected = true;
          return true;
        }
      }
      MessageBoxResult noInstances = NoInstances;
      this._startedFrom = (TreeViewItem) null;
      return false;
    }

    private void FindNextButton_Click(object sender, RoutedEventArgs e)
    {
      // Continues after the selected item; with no selection, MoveNext starts at the root.
      TreeViewItem next = this.MoveNext(this.ObjectTree.SelectedItem as TreeViewItem);
      this.FindNextButton.IsEnabled = this.FindNext(next);
    }

    private void SearchEdit_TextChanged(object sender, TextChangedEventArgs e)
    {
      TextBox textBox = sender as TextBox;
      if (textBox == null)
        return;
      // Uses the untrimmed length, so text made only of spaces enables the button and searches for
      // an empty pattern.
      if (textBox.Text.Length > 0)
        this.SearchButton.IsEnabled = true;
      else
        this.SearchButton.IsEnabled = false;
    }

    private void SearchEdit_GotFocus(object sender, RoutedEventArgs e)
    {
      this.SearchEditHint.Visibility = Visibility.Hidden;
    }

    private void SearchEdit_LostFocus(object sender, RoutedEventArgs e)
    {
      // The hint comes back only if the box loses focus while empty.
      if (this.SearchEdit.Text.Length == 0)
        this.SearchEditHint.Visibility = Visibility.Visible;
      else
        this.SearchEditHint.Visibility = Visibility.Hidden;
    }

  }

}
