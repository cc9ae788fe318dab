/*
 * Schematic design view that keeps the main window's client tabs in step with the schematic's
 * pages and turns command messages into tool, zoom and pan actions. On ViewActivated it builds one
 * tab per page plus a "+" tab, maps the application commands and pushes a select tool, and the
 * drawing tools pushed later are given that select tool. Choosing a tab switches the controller's
 * active page, and a tab's context menu offers to delete a sheet or edit its properties. Page
 * changes go through the SchController taken from CurrentController, and messages not handled here
 * fall through to the base view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.ToolProcs.Sch;
using MelriRex.Widgets;
using CadCore;


namespace MelriRex.View.SchDesignView
{
    public class SchDesignView : CommonSchDesignView
    {
        public SchDesignView(Schematic schematic)
            : base(schematic)
        {
        }

        /// <summary>
        /// Rebuilds the client tabs and menu items from scratch. It is called on activation, on
        /// ResetClientTabs, and after a page is deleted.
        /// </summary>
        private void SetClientTabs()
        {
            var controller = CurrentController as SchController;
            var window = Application.Current.MainWindow as MainWindow;
            window.ClearClientTabs();
            window.ClearMenuItems();
            // The "+" tab is inserted first. Page tabs then go in at indices 0, 1, 2… in ChildList
            // order, and children that are not pages are skipped.
            window.InsertNewSchPageTab(0, "+", "+", null);
            var count = 0;
            foreach (DbBase o in controller.Schematic.ChildList)
            {
                if (o is SchPage)
                {
                    var page = o as SchPage;
                    window.InsertClientTab(count++, page.Name, page.Name, null, page);
                }
            }
            // The active page's tab is reselected after a rebuild. With no active page, the tab at
            // index 0 is selected instead.
            if (controller.Schematic.ActivePage != null)
                window.SelectClientTab(controller.Schematic.ActivePage);
            else
                window.SelectClientTabIndex(0);
        }

        public override bool HandleMessage(CadMsg msg)
        {
            SchController controller = null;
            switch (msg.Message)
            {
                case "ViewActivated":
                    // required
                    base.HandleMessage(msg);
                   SetClientTabs();
                    Mapper.MapAllCommands(); // map application commands
                    // The select tool is kept in a field because the shape tools below are
                    // constructed with it.
                    _selectTool = new SchSelectTool(this);
                    Dispatcher.PushTool(_selectTool);
                    Mapper.SetChecked("SchSelect", true);
                    return true;
                case "SchAddPolygon":
                    // The current tool is cancelled before the new drawing tool is pushed.
                    Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchPolyTool(_selectTool));
                    return true;
                case "SchAddCircle":
                    Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchCircleTool(_selectTool));
                    return true;
                case "SchAddRect":
                    Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchRectTool(_selectTool));
                    return true;
                case "SchAddArc":
                    Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchArcTool(_selectTool));
                    return true;
                case "Can_Left":
                case "Can_Right":
                case "Can_Up":
                case "Can_Down":
                case "Can_Home":
                case "Can_End":
                case "Can_PgUp":
                case "Can_PgDn":
                    // All navigation-key capability queries are answered true.
                    return true;
                case "Home":
                    controller = CurrentController as SchController;
                    var b1 = controller.Schematic.ActivePage.WorldBounds;
                    // The view radius is half of the larger page dimension, so the whole page
                    // fits. A page 1700 wide and 1100 high gives center plus radius 850.
                    if (b1.Width > b1.Height)
                        ZoomTo(b1.Center, b1.Width / 2);
                    else
                        ZoomTo(b1.Center, b1.Height / 2);
                    return true;
                case "End":
                    controller = CurrentController as SchController;
                    // RemapData rebuilds the map and zooms back to the page's saved centre and
                    // radius.
                    controller.RemapData();
                    return true;
                case "PgUp":
                    Mapper.SendMessage("ViewZoomIn");
                    return true;
                case "PgDn":
                    Mapper.SendMessage("ViewZoomOut");
                    return true;
                case "Left":
                    {
                        var pt = new Geom.Pnt(ViewCenter);
                        // Each arrow key pans by 8 screen units converted to world units at the
                        // current zoom. The radius is passed unchanged, so the zoom level is kept.
                        pt.X -= ScreenToUnits(8.0);
                        ZoomTo(pt, ViewRadius);
                        return true;
                    }
                case "Right":
                    {
                        var pt = new Geom.Pnt(ViewCenter);
                        pt.X += ScreenToUnits(8.0);
                        ZoomTo(pt, ViewRadius);
                        return true;
                    }
                case "Up":
                    {
                        var pt = new Geom.Pnt(ViewCenter);
                        // Up increases Y and Down decreases it.
                        pt.Y += ScreenToUnits(8.0);
                        ZoomTo(pt, ViewRadius);
                        return true;
                    }
                case "Down":
                    {
                        var pt = new Geom.Pnt(ViewCenter);
                        pt.Y -= ScreenToUnits(8.0);
                        ZoomTo(pt, ViewRadius);
                        return true;
                    }
                case "ResetClientTabs":
                    SetClientTabs();
                    return true;
                case "ClientTab":
                    {
                        // Only a checked tab message that carries a page in Extra is acted on.
                        if (msg.Extra != null && (msg.Flags & MsgFlags.Checked) == MsgFlags.Checked)
                        {
                            controller = CurrentController as SchController;
                            var p1 = controller.Schematic.ActivePage;
                            var p2 = msg.Extra as SchPage;
                            // Choosing the tab of the page that is already active skips
                            // SetActivePage, which would otherwise rebuild the view and the
                            // spatial map.
                            if (!ReferenceEquals(p1, p2))
                                controller.SetActivePage(msg.Extra as SchPage);
                        }
                        return true;
                    }
                case "ClientTabMenu":
                    ClientTabMenu(msg);
                        return true;
                default:
                    return base.HandleMessage(msg);
            }
        }

        private void ClientTabMenu(CadMsg msg)
        {
            var c = CurrentController as SchController;
            var count = 0;
            // The pages are counted by enumeration so that deleting the last sheet can be blocked.
            foreach(var o in c.Schematic.Pages)
                count++;
            var menu = new ContextMenu();
            var menuItem = new MenuItem();
            menuItem.Style = Application.Current.Resources["CustomPopupMenuItemStyle"] as Style;
            menuItem.Header = "Delete Sheet";
            // The page from msg.Extra rides on each item's Tag, which is how the click handlers
            // find their page.
            menuItem.Tag = msg.Extra;
            menuItem.Click += new RoutedEventHandler(DelPageButton_Click);
            // With one page or fewer, the delete item is shown but disabled.
            if (count <= 1)
                menuItem.IsEnabled = false;
            menu.Items.Add(menuItem);
            menuItem = new MenuItem();
            menuItem.Style = Application.Current.Resources["CustomPopupMenuItemStyle"] as Style;
            menuItem.Header = "Sheet Properties...";
            menuItem.Tag = msg.Extra;
            menuItem.Click += new RoutedEventHandler(PagePropsButton_Click);
            menu.Items.Add(menuItem);
            // The menu is attached to the control that raised the message and then opened at once.
            msg.Control.ContextMenu = menu;
            menu.Style = Application.Current.Resources["ContextMenuStyle"] as Style;
            menu.IsOpen = true;
        }

        private void PagePropsButton_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var page = menuItem.Tag as SchPage;
            var c = CurrentController as SchController;
            // The page is made active before its properties form opens, and the tools are
            // cancelled twice before the dialog is shown.
            c.SetActivePage(page);
            Mapper.SendMessage("Cancel");
            Mapper.SendMessage("Cancel");
            var form = new Forms.PropForm(CurrentController as CommonController, page, true, true);
            form.ShowPropDialog();
        }

        private void DelPageButton_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation title and text come from the localized resource strings.
            var result = MessageBox.Show(CadFramework.Rm.GetString("SchDesignView_SureToDeletePage"), CadFramework.Rm.GetString("SchDesignView_DeleteSheet"),
                            MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var menuItem = sender as MenuItem;
                // The deletion itself is done by whichever handler takes the DeletePage message
                // with the tagged page, and the tabs are rebuilt afterwards to drop the deleted
                // sheet.
                Mapper.SendMessage("DeletePage", menuItem.Tag);
                SetClientTabs();
            }
        }

     }
}
