using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex
{
	/// <summary>
	/// The application window. PcbAppClass, the controllers and the views drive it through its named
	/// elements and the methods below.
	/// </summary>
	public partial class MainWindow : Window, IMessageListener
	{
		public MainWindow()
		{
			InitializeComponent();
			PopulateRecentFiles();
			Framework.Dispatcher.AddListener("NewPartsKitQty", this);
			// The views map the commands when they activate; this also maps them when no design
			// could be opened.
			Loaded += (s, e) =>
			{
				CadFramework.Mapper.MapAllCommands(this);
				CadFramework.Mapper.UpdateUI();
			};
		}

		public void ReceiveMessage(CadMsg msg)
		{
			// BOMView reads the kit quantity back from this text when it is built.
			PartsKitQtyTextBlock.Text = msg.Extra.ToString();
		}

		#region Client tabs (schematic sheets or board layers)

		public void ClearClientTabs()
		{
			_ClientTabs.Children.Clear();
		}

		/// <summary>
		/// The tabs have no menu items of their own; there is nothing to clear.
		/// </summary>
		public void ClearMenuItems()
		{
		}

		public void AddClientTab(string key, string label, CadColor? color, Layer layer, string kind)
		{
			InsertTab(_ClientTabs.Children.Count, label, color, layer);
		}

		public void InsertClientTab(int index, string key, string label, CadColor? color, SchPage page)
		{
			InsertTab(index, label, color, page);
		}

		/// <summary>
		/// The "+" tab carries no page, so clicking it asks for a new sheet.
		/// </summary>
		public void InsertNewSchPageTab(int index, string key, string label, CadColor? color)
		{
			InsertTab(index, label, color, null);
		}

		/// <summary>
		/// Selecting a tab from code sends no message; only a click sends "ClientTab".
		/// </summary>
		public void SelectClientTab(object obj)
		{
			foreach (RadioButton rb in _ClientTabs.Children)
				if (Equals(rb.Tag, obj))
					rb.IsChecked = true;
		}

		public void SelectClientTabIndex(int index)
		{
			if (index < _ClientTabs.Children.Count)
				((RadioButton)_ClientTabs.Children[index]).IsChecked = true;
		}

		private void InsertTab(int index, string label, CadColor? color, object obj)
		{
			var rb = new RadioButton { Content = label, Tag = obj, Style = (Style)FindResource(typeof(ToggleButton)) };
			if (color.HasValue)
				rb.Background = color.Value.ToSolidBrush();
			rb.Click += (s, e) => CadFramework.Mapper.SendMessage("ClientTab", MsgFlags.Checked, rb, label, rb.Tag);
			// The "+" tab has no sheet to offer a menu for.
			rb.MouseRightButtonUp += (s, e) =>
			{
				if (rb.Tag != null)
					e.Handled = CadFramework.Mapper.SendMessage("ClientTabMenu", MsgFlags.None, rb, label, rb.Tag);
			};
			_ClientTabs.Children.Insert(index, rb);
		}

		#endregion

		#region Display states

		public void DesignActiveDisplayState()
		{
			_ViewTabs.IsEnabled = true;
			LoadingProjectText.Visibility = Visibility.Collapsed;
		}

		public void NoDesignDisplayState()
		{
			_ViewTabs.IsEnabled = false;
			ViewGrid.Children.Clear();
			ClearClientTabs();
			ShowTools(null, null);
		}

		public void SchDesignDisplayState(CadMsg msg)
		{
			ShowTools(SchTB, fullTaxonomyCtrl1);
		}

		/// <summary>
		/// The side panes also get the activation message, so they show the board's values.
		/// </summary>
		public void PcbDesignDisplayState(CadMsg msg)
		{
			ShowTools(PcbTB, PcbPanes);
			if (msg != null)
				PcbPanes.HandleMessage(msg);
		}

		public void BOMDisplayState(CadMsg msg)
		{
			ShowTools(BomTB, null);
		}

		/// <summary>
		/// Shows one toolbar and one sidebar; without a sidebar the view takes its columns.
		/// </summary>
		private void ShowTools(UIElement toolbar, UIElement sidebar)
		{
			foreach (UIElement e in new UIElement[] { SchTB, PcbTB, BomTB, fullTaxonomyCtrl1, PcbPanes })
				e.Visibility = (e == toolbar || e == sidebar) ? Visibility.Visible : Visibility.Collapsed;
			SidebarStateButton.Visibility = sidebar != null ? Visibility.Visible : Visibility.Collapsed;
			Grid.SetColumnSpan(ClientGrid, sidebar != null ? 1 : 3);
		}

		#endregion

		/// <summary>
		/// Messages no controller handled go to the board's side panes.
		/// </summary>
		public bool MessagePanes(CadMsg msg)
		{
			return PcbPanes.HandleMessage(msg);
		}

		public void PropChanged(ICadObject obj, int propId, object oldVal)
		{
			PcbPanes.PropChanged(obj, propId, oldVal);
		}

		/// <summary>
		/// Fills File > Recent projects from the registry list; unused entries are hidden.
		/// </summary>
		public void PopulateRecentFiles()
		{
			var files = ((PcbAppClass)CadFramework.App).GetMostRecentFiles();
			for (int i = 0; i < 10; i++)
			{
				var item = (MenuItem)FindName("FileOpenLocal" + (i + 1));
				item.Header = i < files.Count ? files[i].Replace("_", "__") : null;
				item.Visibility = i < files.Count ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public void UpdateCustomParts()
		{
			fullTaxonomyCtrl1.UpdateCustomParts();
		}

		public void UpdateCustomParts(XElement xml, string source)
		{
			fullTaxonomyCtrl1.LoadCustomParts(xml, source);
		}

		#region Keys and closing

		/// <summary>
		/// Accelerators first, then Tab (switch view), then the key itself as "KeyDown". Keys typed
		/// into text boxes stay there.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Handled || e.OriginalSource is TextBoxBase) return;
			Key key = e.Key == Key.System ? e.SystemKey : e.Key;
			if (CadFramework.Mapper.TranslateKey(key, Keyboard.Modifiers))
				e.Handled = true;
			else if (key == Key.Tab ? CadFramework.Mapper.SendMessage("Tab")
			                        : CadFramework.Mapper.SendMessage("KeyDown", MsgFlags.None, null, key.ToString(), e))
				e.Handled = true;
		}

		private void Window_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Handled || e.OriginalSource is TextBoxBase) return;
			if (CadFramework.Mapper.SendMessage("KeyUp", MsgFlags.None, null, e.Key.ToString(), e))
				e.Handled = true;
		}

		/// <summary>
		/// Closing (File > Exit or the window's close box) offers to save first; Cancel keeps the
		/// window open. No question is asked while the app shuts down after a crash.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!((App)Application.Current).Crashing && !((PcbAppClass)CadFramework.App).AskSaveDesign())
				e.Cancel = true;
		}

		#endregion
	}
}
