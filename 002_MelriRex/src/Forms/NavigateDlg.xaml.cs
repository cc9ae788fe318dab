/*
 * Shows the current design's object hierarchy as a tree and moves the active schematic or PCB
 * editor to whichever object the user selects. CreateObjItem builds the whole tree up front and
 * recursively, from the header, groups and values that each object's GetInfo returns. Each object
 * node keeps its object in Tag so that objTvi_Selected can recover it. The constructor shows the
 * dialog modally, and the tree is filled on the first activation.
 */
using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using MelriRex.View.SchDesignView;

namespace MelriRex.Forms
{
	/// <summary>
	/// Interaction logic for NavigateDlg.xaml
	/// </summary>
	public partial class NavigateDlg : Window
	{
		
		#region Construct
		public NavigateDlg()
		{
			InitializeComponent();
			// ShowDialog runs inside the constructor, so `new NavigateDlg()` blocks until the
			// dialog closes, and OnActivated fires while it is open.
			ShowDialog();
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Object nodes are bold and hold their object in Tag. A group with one item adds that item
		/// directly as a child. A larger group gets a normal-weight intermediate node such as
		/// "Pins(3)" with one child per item, and empty groups are dropped.
		/// </summary>
		private TreeViewItem  CreateObjItem( DbBase obj )
		{
			var info = obj.GetInfo();
			var ti = new TreeViewItem
				{ 
					Style = (Style)Resources[ "TreeViewItemStyle1" ],
					FontWeight = FontWeights.Bold, 
					Header = info.ObjHeader, 
					Tag = obj
				};
			ti.Expanded += tvi_ObjExpanded;
			ti.Selected += objTvi_Selected;

			foreach (DbInfoGroup group in info.GroupList)
			{
				if (group.ItemList.Count >0 )
				{
					if ( group.ItemList.Count == 1 )
					{
						ti.Items.Add( CreateObjItem( group.ItemList[0] ) );
					}
					else
					{
						var groupNode = new TreeViewItem
							{
								Style = (Style) Resources["TreeViewItemStyle1"],
								FontWeight = FontWeights.Normal,
								Header = group.GroupName + "(" + group.ItemList.Count + ")",
								Tag = group
							};
						groupNode.Expanded += tvi_GroupExpanded;
						foreach (DbBase subObj in group.ItemList)
						{
							var childNode = CreateObjItem( subObj );
							groupNode.Items.Add( childNode );
						}
						ti.Items.Add( groupNode );
					}
				}

			}
			// Names and values go into two vertical stacks placed side by side, so row n of each
			// stack pairs up. Entries with a null Value are skipped in both stacks, which keeps
			// the rows aligned.
			if ( info.ValueList.Count > 0 )
			{
				var names = new StackPanel();
				var values = new StackPanel();
				foreach ( DbInfoValue item in info.ValueList )
				{
					if (item.Value != null)
					{
						var name = new TextBlock {Text = item.ValueName, Margin = new Thickness(0, 0, 8, 0)};
						names.Children.Add( name );
						var value = new TextBlock {Text = item.Value.ToString()};
						values.Children.Add( value );
					}
				}
				var valPanel = new StackPanel {Orientation = Orientation.Horizontal};
				valPanel.Children.Add( names );
				valPanel.Children.Add( values );

				var valuesNode = new TreeViewItem
				{
					Style = (Style)Resources["TreeViewItemStyle1"],
					FontWeight = FontWeights.Normal,
					Header = valPanel
				};
				ti.Items.Add( valuesNode );
			}
			return ti;		
		}

		private void objTvi_Selected( object sender, RoutedEventArgs e )
		{
			// Selected bubbles up through ancestor TreeViewItems. Marking it handled stops
			// enclosing object nodes from navigating as well. A group or values node has no
			// handler of its own, so selecting one reaches its parent object's handler.
			e.Handled = true;
			var tvi = sender as TreeViewItem;
			var obj = tvi.Tag as DbBase;
			if ( obj != null )
			{
				var ctlr = CadFramework.CurrentController;
				if ( ctlr is SchController )
				{
					var sc = ctlr as SchController;
					if ( obj is SchPage )
					{
						sc.SetActivePage( obj as SchPage );
						return;
					}
					else
					{
						// Walks up the parents to the nearest SchPage, activates it, then zooms
						// and selects. If the current view is not a SchDesignView, the walk
						// continues upward.
						DbBase schPage = obj.Parent;
						while ( schPage != null )
						{
							if ( schPage is SchPage )
							{
								sc.SetActivePage( schPage as SchPage );
								var view = sc.CurrentView as SchDesignView;
								if ( view != null )
								{
									Geom.Rct r = obj.WorldBounds;
									// The zoom size is half of the larger side. For example,
									// bounds of 40×10 give a size of 20 around the centre.
									var size = r.Width > r.Height ? r.Width/2 : r.Height/2;
									view.ZoomTo( r.Center, size );
									sc.Select( obj );
									break;
								}
							}
							schPage = schPage.Parent;
						}
						return; ;
					}
				}
				else if ( ctlr is PcbController )
				{
					// PCB objects have no page to switch, so the view zooms and selects directly.
					var pc = ctlr as PcbController;
					var view = pc.CurrentView as PcbDesignView;
					if ( view != null )
					{
						Geom.Rct r = obj.WorldBounds;
						var size = r.Width > r.Height ? r.Width / 2 : r.Height / 2;
						view.ZoomTo(r.Center, size);
						pc.Select(obj);
					}

				}
			}
		}
		#endregion

		#region Event Handlers
		protected override void OnActivated( System.EventArgs e )
		{
			base.OnActivated( e );

			// OnActivated runs every time the window regains focus, so the tree is only built
			// while it is still empty.
			if ( TreeCtrl.Items.Count > 0 )
			{
				return;
			}
			var design = CadFramework.CurrentDesign.Design as DbDesign;
			TreeViewItem topNode = CreateObjItem( design );
			TreeCtrl.Items.Add( topNode );
		}

		private void tvi_ObjExpanded( object sender, RoutedEventArgs e )
		{
			var tvi = sender as TreeViewItem;
			var obj = tvi.Tag as DbBase;
		}

		private void tvi_GroupExpanded( object sender, RoutedEventArgs e )
		{
			
		}

		private void Button_Click( object sender, RoutedEventArgs e )
		{
			// Setting DialogResult closes the modal window and makes ShowDialog return true.
			DialogResult = true;
		}
		#endregion
	}
}
