/*
 * A WPF dialog for editing the net, layer, filled state and line width of one or more selected PCB
 * polygons at once. The constructor builds the layer list from board properties and fills both
 * combo boxes. It then scans the selection: a value shared by every poly is preselected, mixed
 * values are left blank or indeterminate, and controls that cannot apply are disabled. The check
 * box and layer handlers re-enable or disable the width and net boxes as the user edits. OK
 * applies only the choices the user left enabled and definite, reparenting polys under their new
 * net or the board and refreshing each affected net.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Geom;
using Framework;
using Framework.CadObject;

namespace MelriRex.Forms
{
public partial class PcbPolyProps : Window
{
// Constructor.
public PcbPolyProps(PcbBoard board, IEnumerable<PcbPoly> polyList)
{
    InitializeComponent();
    _board = board;
    _layerList = new List<Layer>();
    _polyList = new List<PcbPoly>();
    _polyList.AddRange(polyList);
    var controller = CadFramework.CurrentController as Controllers.PcbController;
    // Build the list of layers.
    int routingCount = (int)controller.PcbBoard[SysPropId.PcbLayerCount];
    // Routing layers are added by number starting at 1, so a layer count of 4 adds the casts of 1,
    // 2 and 3, followed by Bot.
    for (int i = 1; i < routingCount; i++)
        _layerList.Add((Layer)(int)(byte)i);
    _layerList.Add(Layer.Bot);
    if (((bool?)controller.PcbBoard[SysPropId.PcbUsePads]) == true)
    {
        _layerList.Add(Layer.Top);
        _layerList.Add(Layer.Bot);
        _layerList.Add(Layer.Top);
        _layerList.Add(Layer.Bot);
    }
    if (((bool?)controller.PcbBoard[SysPropId.PcbUseVias]) == true)
        _layerList.Add(Layer.AllLayers);
    if (((bool?)controller.PcbBoard[SysPropId.PcbUseUnroutedVias]) == true)
        _layerList.Add(Layer.Rats);
    // Set up the layer combo box.
    foreach (Layer layer in _layerList)
    {
        string layerString = layer.ToString();
        // The board property is indexed by layer number, so each layer entry can be labelled as a
        // plane on its own.
        if (((bool?)_board[SysPropId.PcbLayerIsPlane, (int)layer]) == true)
            layerString += " (plane layer)";
        ComboBoxItem item = new ComboBoxItem();
        item.Content = layerString;
        // Tag keeps the Layer itself, which the selection handler and OK read back in place of the
        // display text.
        item.Tag = layer;
        LayerCombo.Items.Add(item);
    }
    // Set up the net combo box.
    List<PcbNet> nets = new List<PcbNet>();
    nets.AddRange(_board.Nets);
    {
        ComboBoxItem item = new ComboBoxItem();
        item.Content = "<No net>";
        // A null tag makes OK treat this entry as removing the net, which moves the polys directly
        // under the board.
        item.Tag = null;
        NetCombo.Items.Add(item);
    }
    foreach (var net in nets)
    {
        ComboBoxItem item = new ComboBoxItem();
        item.Content = net.Name;
        item.Tag = net;
        NetCombo.Items.Add(item);
    }

    // Calculate the properties of the polys.
    Layer firstLayer = Layer.Rats;
    // -1 means no outline poly has been seen yet, since only outline polys carry a width to
    // compare.
    int firstWidth = -1;
    PcbNet firstNet = null;
    // Null until the first poly sets it, after which every later poly is compared against it.
    bool? firstFilledState = null;
    bool polyLayersSame = true;
    bool filledStatesSame = true;
    bool widthsSame = true;
    bool netsSame = true;
    bool routingLayers = true;
    bool allowWidth = true;
    NetCombo.IsEnabled = true;
    LayerCombo.IsEnabled = true;
    WidthEdit.IsEnabled = true;
    Title = "Polygon Properties (" + _polyList.Count.ToString() + " selected)";
    foreach (var poly in _polyList)
    {
        // Layer.Rats marks that no poly has been seen yet.
        if (firstLayer == Layer.Rats)
            firstLayer = poly.Layer;
        else if (poly.Layer != firstLayer)
            // Layers don't match.
            polyLayersSame = false;
        if (!_board.IsRoutingLayer(poly.Layer))
            routingLayers = false;
        // firstNet is taken from the first poly, netless or not, so a netless poly anywhere in the
        // selection clears netsSame.
        if (poly == _polyList[0])
            firstNet = poly.Net;
        else if (poly.Net != firstNet)
            netsSame = false;
        if (firstFilledState == null)
        {
            if (poly.Type == PcbPolyType.Filled)
                firstFilledState = true;
            else
                firstFilledState = false;
        }
        else
        {
            if ((poly.Type == PcbPolyType.Filled && firstFilledState == false) ||
                (poly.Type != PcbPolyType.Filled && firstFilledState == true))
                filledStatesSame = false;
        }
        // Any filled poly in the selection disables width editing, so widths are compared only
        // between outline polys.
        if (poly.Type == PcbPolyType.Filled)
            allowWidth = false;
        else if (firstWidth == -1)
            firstWidth = poly.LineWidth;
        else if (poly.LineWidth != firstWidth)
            widthsSame = false;
    }

    // A poly on a layer that isn't a routing layer disables the net box for the whole selection.
    if (!routingLayers)
        NetCombo.IsEnabled = false;
    else if (netsSame)
    {
        // When every poly is netless, nothing is selected, so OK sees no net item and leaves the
        // nets as they are.
        if (firstNet != null)
        {
            foreach (ComboBoxItem item in NetCombo.Items)
            {
                // Reference equality matches the exact PcbNet object stored in the item's tag.
                if (object.ReferenceEquals(item.Tag, firstNet))
                {
                    NetCombo.SelectedItem = item;
                    break;
                }
            }

        }
    }
    else
        NetCombo.SelectedItem = null;
    if (polyLayersSame)
    {
        // firstLayer is still Rats only when the scan saw no poly.
        if (firstLayer != Layer.Rats)
        {
            foreach (ComboBoxItem item in LayerCombo.Items)
                if ((Layer)item.Tag == firstLayer)
                {
                    LayerCombo.SelectedItem = item;
                    break;
                }
        }
        else
            LayerCombo.SelectedItem = null;
    }
    // A null IsChecked shows the indeterminate state, and OK then leaves every poly's filled state
    // unchanged.
    if (filledStatesSame)
        FilledCheck.IsChecked = firstFilledState;
    else
        FilledCheck.IsChecked = null;
    if (!allowWidth)
        WidthEdit.IsEnabled = false;
    else
    {
        WidthEdit.IsEnabled = true;
        // The width is shown only when all outline polys agree; otherwise the box stays blank and
        // OK leaves widths alone.
        if (widthsSame && firstWidth != -1)
            WidthEdit.Text = UnitFuncs.ToString(firstWidth, controller.CurrentUnits);
    }
    // One PourFill poly anywhere in the selection locks the net, layer and filled controls.
    bool unrouted = false;
    foreach (var poly in polyList)
    {
        if (poly.Type == PcbPolyType.PourFill)
        {
            unrouted = true;
            break;
        }
    }

    if (unrouted)
    {
        // With the layer box disabled too, OK leaves every poly's net as it is.
        NetCombo.IsEnabled = false;
        LayerCombo.IsEnabled = false;
        FilledCheck.IsEnabled = false;
    }
}
/// <summary>
/// Copy of the selection that OK walks when applying changes.
/// </summary>
private List<PcbPoly> _polyList;
private PcbBoard _board;
private List<Layer> _layerList;

// Event handlers.
private void NetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
{
    
}
/// <summary>
/// Keeps the net box usable only while the chosen layer is a routing layer, matching the rule the
/// constructor applies.
/// </summary>
private void LayerCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
{
    ComboBoxItem item = LayerCombo.SelectedItem as ComboBoxItem;
    Layer layer = (Layer)item.Tag;
    if (!_board.IsRoutingLayer(layer))
    {
        NetCombo.IsEnabled = false;
    }
    else
        NetCombo.IsEnabled = true;
}
/// <summary>
/// Filled polys don't use a line width, so the width box is disabled while the box is checked.
/// </summary>
private void FilledCheck_Checked(object sender, RoutedEventArgs e)
{
    WidthEdit.IsEnabled = false;
}
/// <summary>
/// Switching to outline needs a width. If the box is blank, it is filled from the board's default
/// poly width, or 0 when that property is unset.
/// </summary>
private void FilledCheck_Unchecked(object sender, RoutedEventArgs e)
{
    WidthEdit.IsEnabled = true;
    WidthEdit.Text = WidthEdit.Text.Trim();
    if (WidthEdit.Text.Length == 0)
    {
        var controller = CadFramework.CurrentController as Controllers.PcbController;
        int w = ((int?)_board[SysPropId.PolyLineWidth]).GetValueOrDefault();
        WidthEdit.Text = UnitFuncs.ToString(w, controller.CurrentUnits);
    }
}
private void FilledCheck_Indeterminate(object sender, RoutedEventArgs e)
{
}
private void OKButton_Click(object sender, RoutedEventArgs e)
{
    PcbNet newNet = null;
    int width = 0;
    Layer layer = Layer.Top;
    bool filled = false;
    bool changeNet = false;
    bool changeLayer = false;
    bool changeFilled = false;
    bool changeWidth = false;

    // Validate the width.
    var controller = CadFramework.CurrentController as Controllers.PcbController;
    // A null value means the selection stays mixed, so the filled state and width are left
    // untouched.
    if (FilledCheck.IsChecked.HasValue)
    {
        changeFilled = true;
        if (FilledCheck.IsChecked == false)
        {
            filled = false;
            WidthEdit.Text = WidthEdit.Text.Trim();
            // Blank width text keeps the existing widths instead of counting as an error.
            if (WidthEdit.Text.Length > 0)
            {
                int v = UnitFuncs.Parse(WidthEdit.Text, controller.CurrentUnits);
                // On an invalid width the dialog stays open with the text selected, and no poly
                // has been changed yet.
                if (v == UnitFuncs.BadValue)
                {
                    MessageBox.Show("Invalid poly line width.");
                    WidthEdit.SelectAll();
                    return;
                }
                width = v;
                changeWidth = true;
            }
        }
        else
            filled = true;
    }
    // The layer changes only when the box is enabled and has a selection, so mixed layers stay as
    // they are.
    if (LayerCombo.IsEnabled)
    {
        ComboBoxItem layerItem = LayerCombo.SelectedItem as ComboBoxItem;
        if (layerItem != null)
        {
            layer = (Layer)layerItem.Tag;
            changeLayer = true;
        }
    }
    if (NetCombo.IsEnabled)
    {
        ComboBoxItem netItem = NetCombo.SelectedItem as ComboBoxItem;
        if (netItem != null)
        {
            newNet = netItem.Tag as PcbNet;
            changeNet = true;
        }
    }
    // A disabled net box takes the nets away only when the polys move to a layer that isn't routed.
    else if (changeLayer)
    {
        newNet = null;
        changeNet = true;
    }
    // Ok, now we can make the changes.
    for (int i = 0; i < _polyList.Count; i++)
    {
        var poly = _polyList[i];
        // PourFill polys are never modified here.
        if (poly.Type == PcbPolyType.PourFill)
            continue;
        if (changeNet)
        {
            // A poly that has a net is detached only when the net differs. A netless poly is
            // detached from whatever parent it has before being re-added under the new net or the
            // board.
            if (poly.Net != null)
            {
                if (!object.ReferenceEquals(newNet, poly.Net))
                    poly.Parent.RemoveChild(poly);
            }
            else if (poly.Parent != null)
                poly.Parent.RemoveChild(poly);
            if (newNet != null)
                newNet.AddChild(poly);
            else
                _board.AddChild(poly);
        }
        if (changeLayer)
            poly.Layer = layer;
        if (changeWidth)
            poly.LineWidth = width;
        if (changeFilled)
        {
            if (filled)
                poly.Type = PcbPolyType.Filled;
            else
                poly.Type = PcbPolyType.Outline;
        }
        // Editing a poly can change what it connects to, so its current net's connectivity is
        // marked stale and rebuilt.
        if (poly.Net != null)
        {
            poly.Net.ConnectivityValid = false;
            poly.Net.RefreshNet();
        }
    }

    // Close the dialog.
    DialogResult = true;
}
private void CancelButton_Click(object sender, RoutedEventArgs e)
{
    // Returns false to the caller without touching any poly.
    DialogResult = false;
}
} // Class.
} // Namespace.
