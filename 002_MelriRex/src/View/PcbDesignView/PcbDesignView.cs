/*
 * Keeps the PCB editing view in step with the board-level properties stored on
 * PcbController.PcbBoard, which every method reaches through CadFramework.CurrentController. On
 * activation it rebuilds the main window's layer tabs, maps commands, pushes a select tool and
 * copies the pick-flag bits into command check marks. User actions such as tab clicks, digit, T
 * and B keys and the pickable toggles write board properties. PropChanged answers those writes by
 * redrawing the grid, reselecting the tab or rebuilding the tabs. The _preventRace flag links the
 * two directions: it is set while PropChanged selects a tab, so a ClientTab message arriving in
 * that window is ignored instead of writing the layer back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CadCore;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.ToolProcs.Pcb;

namespace MelriRex.View.PcbDesignView
{
    public class PcbDesignView : CommonPcbView
    {
        /// <summary>
        /// True only while PropChanged handles PcbCurrentLayer. The ClientTab case does nothing
        /// while it is set, so selecting a tab from code does not store the current layer again and
        /// re-enter PropChanged.
        /// </summary>
        bool _preventRace = false;
        /// <summary>
        /// Reads and writes only the inherited field. ZoomTo is what copies the center and radius
        /// onto the board.
        /// </summary>
        public override Pnt ViewCenter
        {
            get
            {
                return _viewCenter;
            }
            set
            {
                _viewCenter = value;
            }
        }

        public override int ViewRadius
        {
            get
            {
                return _viewRadius;
            }
            set
            {
                _viewRadius = value;
            }
        }

        /// <summary>
        /// A null stored color comes back as a default CadColor through GetValueOrDefault. The
        /// setter writes only to the board; the grid is redrawn by the PcbGridColor case in
        /// PropChanged when that change is reported.
        /// </summary>
        public override CadColor GridColor { get {
            PcbController doc = CadFramework.CurrentController as PcbController;
            return ((CadColor?)doc.PcbBoard[SysPropId.PcbGridColor]).GetValueOrDefault(); 
            } 
            set
            {
                PcbController doc = CadFramework.CurrentController as PcbController;
                doc.PcbBoard[SysPropId.PcbGridColor] = value;
            } 
        }

        public PcbDesignView()
            : base()
        {
        }

        /// <summary>
        /// Clears all tabs and menu items, then adds tabs in a fixed order: loop layers, bottom,
        /// both masks, top silk, bottom silk, then paste, assembly and fab, which are always added.
        /// It ends by selecting the tab of the stored current layer. The first argument to
        /// AddClientTab is the enum name and the second is the visible label.
        /// </summary>
        private void SetClientTabs()
        {
            CadColor layerColor = new CadColor();
            PcbController doc = CadFramework.CurrentController as PcbController;
            MainWindow win = (MainWindow)Application.Current.MainWindow;
            win.ClearClientTabs();
            win.ClearMenuItems();

            string layerName = null;
            // Example: a count of 4 gives loop tabs for layers 1, 2 and 3, with Bot added
            // separately after the loop.
            int maxlayer = ((int?)doc.PcbBoard[SysPropId.PcbLayerCount]).GetValueOrDefault();
            // Starts at 1 and stops before NumLayers, so layer 0 and layer NumLayers get no tab
            // here. Bottom gets its own tab below through Layer.Bot. A missing or zero count
            // adds no loop tabs.
            for (int i = 1; i < maxlayer; i++)
            {
                layerName = doc.PcbBoard[SysPropId.PcbLayerName, i] as string;
                // Falls back to the enum member's name when the board stores no name for this
                // layer.
                if (layerName == null) layerName = ((Layer)i).ToString();
                layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, i]);
                win.AddClientTab(((Layer)i).ToString(), layerName, layerColor, (Layer)i, "PCB");
            }
            layerName = doc.PcbBoard[SysPropId.PcbLayerName, (int)Layer.Bot] as string;
            if (layerName == null) layerName = "Bot";
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.Bot]);
            win.AddClientTab(((Layer)Layer.Bot).ToString(), layerName, layerColor, Layer.Bot, "PCB");
            // This one flag adds both the top and the bottom mask tabs.
            bool hasTopMask = ((bool?)doc.PcbBoard[SysPropId.PcbAddSoldermask]).GetValueOrDefault();
            if(hasTopMask)
            {
                layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SmTop]);
                win.AddClientTab(((Layer)Layer.SmTop).ToString(), "Top Mask", layerColor, Layer.SmTop, "PCB");

                layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SmBot]);
                win.AddClientTab(((Layer)Layer.SmBot).ToString(), "Bottom Mask", layerColor, Layer.SmBot, "PCB");
            }
            bool hasTopSilk = ((bool?)doc.PcbBoard[SysPropId.PcbTopSilk]).GetValueOrDefault();
            if (hasTopSilk)
            {
                layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SsTop]);
                win.AddClientTab(((Layer)Layer.SsTop).ToString(), "Top Silk", layerColor, Layer.SsTop, "PCB");
            }
            bool hasBottomSilk = ((bool?)doc.PcbBoard[SysPropId.PcbBotSilk]).GetValueOrDefault();
            if (hasBottomSilk)
            {
                layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SsBot]);
                win.AddClientTab(((Layer)Layer.SsBot).ToString(), "Bottom Silk", layerColor, Layer.SsBot, "PCB");
            }
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SpTop]);
            win.AddClientTab(((Layer)Layer.SpTop).ToString(), "Top Paste", layerColor, Layer.SpTop, "PCB");
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.SpBot]);
            win.AddClientTab(((Layer)Layer.SpBot).ToString(), "Bottom Paste", layerColor, Layer.SpBot, "PCB");
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.AsTop]);
            win.AddClientTab(((Layer)Layer.AsTop).ToString(), "Top Assy", layerColor, Layer.AsTop, "PCB");
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.AsBot]);
            win.AddClientTab(((Layer)Layer.AsBot).ToString(), "Bottom Assy", layerColor, Layer.AsBot, "PCB");
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.Fab1]);
            win.AddClientTab(((Layer)Layer.Fab1).ToString(), "Fab1", layerColor, Layer.Fab1, "PCB");
            layerColor = (CadColor)(doc.PcbBoard[SysPropId.PcbLayerColor, (int)Layer.Fab2]);
            win.AddClientTab(((Layer)Layer.Fab2).ToString(), "Fab2", layerColor, Layer.Fab2, "PCB");

            win.SelectClientTab((Layer)doc.PcbBoard[SysPropId.PcbCurrentLayer]);
        }

        /// <summary>
        /// Both board writes sit between BeginQueueChanges and EndQueueChanges(true), so they go
        /// out as one queued batch. Without a PcbController only the base zoom runs.
        /// </summary>
        public override void ZoomTo(Pnt center, int radius)
        {
            PcbController doc = CadFramework.CurrentController as PcbController;
            if (doc != null)
            {
                DbBase.BeginQueueChanges();
                doc.PcbBoard[SysPropId.PcbViewCenter] = new Pnt(center);
                doc.PcbBoard[SysPropId.PcbViewRadius] = radius;
                DbBase.EndQueueChanges(true);
            }
            base.ZoomTo(center, radius);
        }

        /// <summary>
        /// Returns true for each message handled here. A KeyDown without KeyEventArgs, a key not
        /// listed, and any other message fall through to the base handler.
        /// </summary>
        public override bool HandleMessage(CadMsg msg)
        {
            PcbController doc = null;
            switch (msg.Message)
            {
                // Order matters: base activation runs first, then the tabs are built before
                // commands are mapped and the select tool is pushed. Check marks are set only once
                // the mapper knows the commands.
                case "ViewActivated":
                    base.HandleMessage(msg);
                    doc = CadFramework.CurrentController as PcbController;

                    SetClientTabs();
                    CadFramework.Mapper.MapAllCommands();

                    _selectTool = new SelectTool(this);
                    Framework.Dispatcher.PushTool(_selectTool);
                    CadFramework.Mapper.SetChecked("PcbSelect", true);

                    doc = CadFramework.CurrentController as PcbController;
                    // Each check mark mirrors one bit of PcbPickFlags. Example: stored flags
                    // holding only PadsPickable check PadsPickable and uncheck the other four.
                    CadFramework.Mapper.SetChecked("CompsPickable", ((int)(PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags] & (int)PickableFlags.CompsPickable) != 0);
                    CadFramework.Mapper.SetChecked("PadsPickable", ((int)(PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags] & (int)PickableFlags.PadsPickable) != 0);
                    CadFramework.Mapper.SetChecked("RoutesPickable", ((int)(PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags] & (int)PickableFlags.RoutesPickable) != 0);
                    CadFramework.Mapper.SetChecked("PolysPickable", ((int)(PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags] & (int)PickableFlags.PolysPickable) != 0);
                    CadFramework.Mapper.SetChecked("TextPickable", ((int)(PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags] & (int)PickableFlags.TextPickable) != 0);

                    // Writes the current layer back unchanged. If the board reports this write,
                    // PropChanged selects the matching tab and points the graphic view at that
                    // layer.
                    doc.PcbBoard[SysPropId.PcbCurrentLayer] = doc.PcbBoard[SysPropId.PcbCurrentLayer];
                    return true;

                // Each Can_ query reports its command as available without checking state.
                case "Can_CompsPickable":
                    return true;
                case "CompsPickable":
                    // The current operation is cancelled before the pick flags change. Checked
                    // sets the bit and unchecked clears only this bit. Example: Comps|Pads with
                    // Comps unchecked leaves Pads.
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    doc = CadFramework.CurrentController as PcbController;
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            | PickableFlags.CompsPickable;
                    else
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            & ~PickableFlags.CompsPickable;
                    return true;

                case "Can_PadsPickable":
                    return true;
                case "PadsPickable":
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    doc = CadFramework.CurrentController as PcbController;
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            | PickableFlags.PadsPickable;
                    else
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            & ~PickableFlags.PadsPickable;
                    return true;

                case "Can_RoutesPickable":
                    return true;
                case "RoutesPickable":
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    doc = CadFramework.CurrentController as PcbController;
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            | PickableFlags.RoutesPickable;
                    else
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            & ~PickableFlags.RoutesPickable;
                    return true;

                case "Can_PolysPickable":
                    return true;
                case "PolysPickable":
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    doc = CadFramework.CurrentController as PcbController;
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            | PickableFlags.PolysPickable;
                    else
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            & ~PickableFlags.PolysPickable;
                    return true;

                case "Can_TextPickable":
                    return true;
                case "TextPickable":
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    doc = CadFramework.CurrentController as PcbController;
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            | PickableFlags.TextPickable;
                    else
                        doc.PcbBoard[SysPropId.PcbPickFlags] = ((PickableFlags)doc.PcbBoard[SysPropId.PcbPickFlags])
                            & ~PickableFlags.TextPickable;
                    return true;

                case "Can_ConfigButton":
                case "Can_DisplayButton":
                case "Can_ObjectsButton":
                case "Can_RulesButton":
                    return true;

                case "ClientTab":
                    // Skipped while PropChanged is selecting a tab from code.
                    if (!_preventRace)
                    {
                        doc = CadFramework.CurrentController as PcbController;
                        // msg.Extra carries the Layer of the clicked tab. The layer is stored on
                        // the board, and then the graphic view and grid are updated directly in
                        // this case.
                        doc.PcbBoard[SysPropId.PcbCurrentLayer] = (Layer)msg.Extra;
                        _gv.GraphicView.ChangeCurrentLayer((int)(Layer)msg.Extra);
                        _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);

                        // Others are told about the new layer only after the view has been
                        // updated.
                        CadFramework.Mapper.SendMessage("LayerChanged", null);
                    }
                    return true;

                case "ResetClientTabs":
                    SetClientTabs();
                    return true;

                case "KeyDown":
                    KeyEventArgs e = msg.Extra as KeyEventArgs;
                    if (e == null)
                        break;

                    switch (e.Key)
                    {
                        case Key.D1:
                        case Key.D2:
                        case Key.D3:
                        case Key.D4:
                        case Key.D5:
                        case Key.D6:
                        case Key.D7:
                        case Key.D8:
                        case Key.D9:
                            doc = CadFramework.CurrentController as PcbController;
                            if (doc == null)
                                return true;
                            // The digit gives the layer offset from Top, and Ctrl adds 10.
                            // Example: Ctrl+3 gives 13. The limit is the layer count minus 2, so
                            // with 6 layers the maximum is 4 and D5 is ignored. A count below 2
                            // keeps the limit equal to the count.
                            int layer = e.Key - Key.D0;
                            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
                                layer += 10;
                            int maxlayer = ((int?)doc.PcbBoard[SysPropId.PcbLayerCount]).GetValueOrDefault();
                            if (maxlayer >= 2)
                                maxlayer -= 2;
                            if (layer <= maxlayer)
                            {
                                // The offset is added to Top's numeric value and narrowed to byte
                                // before being cast back to Layer.
                                Layer newLayer = (Layer)(byte)((int)Layer.Top + layer);
                                doc.PcbBoard[SysPropId.PcbCurrentLayer] = newLayer;
                            }

                            return true;

                        // Without Ctrl this stores the zero value of Layer. With Ctrl it selects
                        // In10 only when the count minus 2 is at least 10, for example a count of
                        // 12. Otherwise nothing changes.
                        case Key.D0:
                            doc = CadFramework.CurrentController as PcbController;
                            if (doc == null)
                                return true;
                            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
                            {
                                int cnt = ((int?)doc.PcbBoard[SysPropId.PcbLayerCount]).GetValueOrDefault();
                                if (cnt >= 2)
                                    cnt -= 2;
                                if (cnt >= 10)
                                    doc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.In10;
                            }
                            else
                                doc.PcbBoard[SysPropId.PcbCurrentLayer] = default(Layer);
                            return true;

                        // T and B set Top or Bot directly, whatever the layer count.
                        case Key.T:
                            doc = CadFramework.CurrentController as PcbController;
                            doc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Top;

                            return true;

                        case Key.B:
                            doc = CadFramework.CurrentController as PcbController;
                            doc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;

                            return true;
                    }
                    // Keys not listed reach the base handler.
                    break;

                case "ClientTabMenu":
                    ClientTabMenu(msg);
                    return true;
            }
            return base.HandleMessage(msg);
        }

        /// <summary>
        /// Runs for each board property change. The listed ids update the view, the base handler
        /// runs next, and ResetClientTabs is then sent for every id. That message comes back to
        /// HandleMessage and rebuilds the tabs through SetClientTabs, even for ids not listed.
        /// </summary>
        public override void PropChanged(ICadObject obj, int propId, object oldVal)
        {
            PcbController doc;
            switch ((SysPropId)propId)
            {
                // These ids change which tabs exist or how many loop tabs there are.
                case SysPropId.PcbAddSoldermask:
                case SysPropId.PcbTopSilk:
                case SysPropId.PcbBotSilk:
                case SysPropId.PcbLayerCount:
                    SetClientTabs();
                    break;

                case SysPropId.PcbGridColor:
                    _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
                    break;

                case SysPropId.PcbCurrentLayer:
                    doc = CadFramework.CurrentController as PcbController;
                    MainWindow win = (MainWindow)Application.Current.MainWindow;
                    // The flag wraps the tab selection so the ClientTab case ignores any message
                    // that selection produces. It is cleared after the redraw.
                    _preventRace = true;
                    Layer layer = (Layer)doc.PcbBoard[SysPropId.PcbCurrentLayer];
                    win.SelectClientTab(layer);
                    _gv.GraphicView.ChangeCurrentLayer((int)layer);
                    _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
                    _preventRace = false;
                    break;

                case SysPropId.PcbGridSize:
                    doc = CadFramework.CurrentController as PcbController;
                    // GridSize is refreshed from the board before redrawing. DrawGrid uses only
                    // its X component as the spacing.
                    GridSize = (Pnt)doc.PcbBoard[SysPropId.PcbGridSize];
                    _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
                    break;

                case SysPropId.HighlightColor:
                case SysPropId.PcbSelectionColor:
                    Repaint();
                    break;

                case SysPropId.PcbHasTopAssembly:
                    break;

                case SysPropId.PcbHasBotAssembly:
                    break;

                case SysPropId.PcbHasPaste:
                    break;
            }
            base.PropChanged(obj, propId, oldVal);
            CadFramework.Mapper.SendMessage("ResetClientTabs", null);

        }

        /// <summary>
        /// Builds a context menu with one item for the tab in msg.Control and opens it at once. The
        /// menu toggles the layer's visibility through the alpha of its stored color: an alpha of 0
        /// means hidden.
        /// </summary>
        void ClientTabMenu(CadMsg msg)
        {
            PcbController doc = Framework.CadFramework.CurrentController as PcbController;
            // CadColor is a value type, as the nullable casts show, so the click handlers change
            // this captured local and then store it back under the same layer index.
            CadColor layerColor = (CadColor)doc.PcbBoard[SysPropId.PcbLayerColor, (int)(Layer)msg.Extra];
            RadioButton rb = msg.Control as RadioButton;

            ContextMenu contextMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            contextMenu.Style = (Style)Application.Current.Resources["ContextMenuStyle"];
            item.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];

            // Any nonzero alpha counts as visible and offers Hide. Hide sets alpha to 0 and Show
            // sets it to 0xFF. Either handler then writes the color and repaints the tab's
            // background with it.
            if (layerColor.A != 0)
            {
                item.Header = "Hide Layer";
                item.Click += (o, e) =>
                {
                    layerColor.A = 0;
                    doc.PcbBoard[SysPropId.PcbLayerColor, (int)(Layer)msg.Extra] = layerColor;
                    rb.Background = layerColor.ToSolidBrush();
                };
            }
            else
            {
                item.Header = "Show Layer";
                item.Click += (o, e) =>
                {
                    layerColor.A = 0xFF;
                    doc.PcbBoard[SysPropId.PcbLayerColor, (int)(Layer)msg.Extra] = layerColor;
                    rb.Background = layerColor.ToSolidBrush();
                };
            }
            contextMenu.Items.Add(item);

            // The menu replaces any earlier context menu on this control and opens immediately,
            // without waiting for another right click.
            msg.Control.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }
    }
}
