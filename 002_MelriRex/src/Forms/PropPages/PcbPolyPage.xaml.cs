/*
 * Provides a property page that edits the layer, net, polygon type and line width of one or more
 * selected PCB polygons at once. The caller fills PolyList, then InitPage builds the layer and net
 * choices from the current controller and board settings and shows each value the polygons share.
 * A combo box left with no selection, or an empty width box, stands for a field where the polygons
 * differ. CheckValues rejects a bad line width, and ApplyValues writes only the fields that hold a
 * value back to every polygon, moving each one between nets and refreshing its pour.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CadCore;
using Geom;
using Framework;
using Framework.CadObject;
using MelriRex.Controllers;

namespace MelriRex.Forms.PropPages
{
    public partial class PcbPolyPage : UserControl, IPropPage
    {
        /// <summary>
        /// The polygons this page edits; InitPage reads them and ApplyValues writes every change to
        /// each entry, so the list must be filled before either is called.
        /// </summary>
        public List<PcbPoly> PolyList = new List<PcbPoly>();

        private PropForm _propForm;

        public PcbPolyPage(PropForm form)
        {
            InitializeComponent();
            _propForm = form;
        }

        /// <summary>
        /// Fills the combo boxes, then walks PolyList so that the first polygon picks each shown
        /// value and any later polygon that differs clears it to no selection or empty text.
        /// </summary>
        public void InitPage()
        {
            int count = PolyList.Count;
            bool layerSet = false, netSet = false;
            bool typeSet = false, widthSet = false;

            LayerCombo.Items.Clear();
            NetCombo.Items.Clear();
            // The handler is attached before the type index is set below, so choosing the first
            // polygon's type also sets whether the width box is enabled.
            TypeCombo.SelectionChanged += TypeCombo_SelectionChanged;

            // Nets exist only for the PCB controller, so other controllers hide both net controls.
            if (!(CadFramework.CurrentController is PcbController))
            {
                NetText.Visibility = Visibility.Collapsed;
                NetCombo.Visibility = Visibility.Collapsed;
            }

            // For a PCB the offered layers follow the board settings; other controllers get the
            // fixed Fp layer set.
            var layerList = new List<Layer>();
            if (CadFramework.CurrentController is PcbController)
            {
                PcbController pcbController = CadFramework.CurrentController as PcbController;
                // Inner copper layers are numbered 1 to LayerCount-1, and Layer.Bot is added
                // after them. For example, LayerCount 4 gives layers 1, 2, 3, then Bot.
                int copperLayerCount = (int)pcbController.PcbBoard[SysPropId.PcbLayerCount];
                for(int layerNum = 1; layerNum < copperLayerCount; layerNum++)
                {
                    layerList.Add((Layer)(byte)layerNum);
                }
                layerList.Add(Layer.Bot);

                // Board flags are cast to nullable bools, so a null or false value leaves those
                // layers out.
                if ((bool?)pcbController.PcbBoard[SysPropId.PcbHasPaste] == true)
                {
                    layerList.Add(Layer.SpTop);
                    layerList.Add(Layer.SpBot);
                    layerList.Add(Layer.AsTop);
                    layerList.Add(Layer.AsBot);
                }

                if ((bool?)pcbController.PcbBoard[SysPropId.PcbTopSilk] == true)
                {
                    layerList.Add(Layer.SsTop);
                }

                if ((bool?)pcbController.PcbBoard[SysPropId.PcbAddSoldermask] == true)
                {
                    layerList.Add(Layer.SmTop);
                }

                if ((bool?)pcbController.PcbBoard[SysPropId.PcbTopSilk] == true)
                {
                    layerList.Add(Layer.SsBot);
                }

                if ((bool?)pcbController.PcbBoard[SysPropId.PcbAddSoldermask] == true)
                {
                    layerList.Add(Layer.SmBot);
                }
            }
            else
            {
                layerList.Add(Layer.FpSurface);
                layerList.Add(Layer.FpMask);
                layerList.Add(Layer.FpSilk);
                layerList.Add(Layer.FpPaste);
                layerList.Add(Layer.FpAssy);
            }

            // Each item keeps its Layer in Tag for the lookups below and in ApplyValues; the text
            // shown is the enum name.
            foreach (Layer layer in layerList)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = layer;
                item.Content = layer.ToString();
                LayerCombo.Items.Add(item);
            }

            // The first net item has a null Tag and stands for no net, so a polygon whose Net is
            // null matches it by ReferenceEquals.
            if (CadFramework.CurrentController is PcbController)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = null;
                item.Content = CadFramework.Rm.GetString("PcbPolyPage_NoNet");
                NetCombo.Items.Add(item);

                var pcbController = CadFramework.CurrentController as PcbController;
                foreach (PcbNet net in pcbController.PcbBoard.Nets)
                {
                    item = new ComboBoxItem();
                    item.Tag = net;
                    item.Content = net.Name;
                    NetCombo.Items.Add(item);
                }
            }

            // Found before the merge loop so that a board outline anywhere in the selection later
            // locks the type, layer and net controls.
            bool haveBoardOutline = false;
            foreach (PcbPoly poly in PolyList)
            {
                if (poly.Type == PcbPolyType.BoardOutline)
                {
                    haveBoardOutline = true;
                    break;
                }
            }

            // Example: three polygons on layers 1, 1 and Bot select layer 1 for the first, keep it
            // for the second and clear to -1 for the third; once cleared, later polygons leave it
            // at -1.
            foreach (PcbPoly poly in PolyList)
            {
                if (layerSet)
                {
                    if (LayerCombo.SelectedIndex >= 0)
                    {
                        ComboBoxItem item = (ComboBoxItem)LayerCombo.SelectedItem;
                        Layer layer = (Layer)item.Tag;
                        if (poly.Layer != layer)
                        {
                            LayerCombo.SelectedIndex = -1;
                        }
                    }
                }
                else
                {
                    // If the first polygon's layer is not among the items, nothing is selected,
                    // since Items.Clear above reset the selection.
                    for (int index = 0; index < LayerCombo.Items.Count; index++)
                    {
                        ComboBoxItem item = LayerCombo.Items[index] as ComboBoxItem;
                        Layer layer = (Layer)item.Tag;
                        if (layer == poly.Layer)
                        {
                            LayerCombo.SelectedIndex = index;
                            break;
                        }
                    }

                    layerSet = true;
                }

                if (netSet)
                {
                    if (NetCombo.SelectedIndex >= 0)
                    {
                        ComboBoxItem item = (ComboBoxItem)NetCombo.SelectedItem;
                        PcbNet net = (PcbNet)item.Tag;
                        // Nets are compared by reference, so only the very same PcbNet object
                        // counts as a shared net.
                        if (!ReferenceEquals(net, poly.Net))
                        {
                            NetCombo.SelectedIndex = -1;
                        }
                    }
                }
                else
                {
                    for (var index = 0; index < NetCombo.Items.Count; index++)
                    {
                        var item = NetCombo.Items[index] as ComboBoxItem;
                        var net = (PcbNet)item.Tag;
                        if (ReferenceEquals(net, poly.Net))
                        {
                            NetCombo.SelectedIndex = index;
                            break;
                        }
                    }

                    netSet = true;
                }

                if (typeSet)
                {
                    if (TypeCombo.SelectedIndex >= 0)
                    {
                        // Index 0 is the board outline choice and is not checked here, because a
                        // board outline in the selection forces index 0 after the loop.
                        switch (TypeCombo.SelectedIndex)
                        {
                            case 0: break;
                            case 1:
                                if (poly.Type != PcbPolyType.Outline)
                                {
                                    TypeCombo.SelectedIndex = -1;
                                }
                                break;
                            case 2:
                                if (poly.Type != PcbPolyType.Filled)
                                {
                                    TypeCombo.SelectedIndex = -1;
                                }
                                break;
                            case 3:
                                if (poly.Type != PcbPolyType.Keepout)
                                {
                                    TypeCombo.SelectedIndex = -1;
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // BoardOutline has no case, so such a polygon leaves the type index as it was
                    // until the override after the loop.
                    switch (poly.Type)
                    {
                        case PcbPolyType.Outline:
                            TypeCombo.SelectedIndex = 1;
                            break;
                        case PcbPolyType.Filled:
                            TypeCombo.SelectedIndex = 2;
                            break;
                        case PcbPolyType.Keepout:
                            TypeCombo.SelectedIndex = 3;
                            break;
                    }

                    typeSet = true;
                }

                // Widths are compared as text in the current units, so two widths that format to
                // the same string count as equal; any difference empties the box.
                string dimString = UnitFuncs.ToString(poly.LineWidth, CadFramework.CurrentController.CurrentUnits);
                if (widthSet)
                {
                    if (dimString != LineWidthEdit.Text)
                    {
                        LineWidthEdit.Text = "";
                    }
                }
                else
                {
                    LineWidthEdit.Text = dimString;
                    widthSet = true;
                }
            }

            // With the combos disabled, ApplyValues leaves the type unchanged, since it reads the
            // type only from an enabled TypeCombo.
            if (haveBoardOutline)
            {
                TypeCombo.SelectedIndex = 0;
                LayerCombo.IsEnabled = false;
                TypeCombo.IsEnabled = false;
                NetCombo.IsEnabled = false;
            }

            var selectedObjects = new List<DbBase>();
            selectedObjects.AddRange(PolyList);
        }


        /// <summary>
        /// Only indexes 0 and 2 allow a line width; index 1, index 3 and no selection (-1) disable
        /// the width box, so ApplyValues then skips the width.
        /// </summary>
        private void TypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            switch (combo.SelectedIndex)
            {
                case 0://Board outline
                case 2://Xnet
                    LineWidthEdit.IsEnabled = true;
                    break;
                case 1: // Outline
                case 3:
                default:
                    LineWidthEdit.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Validates only an enabled, non-empty width box; an empty box passes because it means the
        /// widths are left as they are.
        /// </summary>
        public bool CheckValues()
        {
            int count = PolyList.Count;

            if (LineWidthEdit.IsEnabled)
            {
                string lineW = LineWidthEdit.Text.Trim();
                if (lineW.Length > 0)
                {
                    int val = UnitFuncs.StringToUnit(lineW,
                    CadFramework.CurrentController.CurrentUnits);
                    // A value that does not parse or is zero or negative is refused, and the text
                    // is focused and selected so the user can retype it.
                    if (val == UnitFuncs.BadValue || val <= 0)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("PcbPolyPage_BadLineWidth"));
                        LineWidthEdit.Focus();
                        LineWidthEdit.SelectAll();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Works out one layer and one type from the controls, then applies them, the net and the
        /// width to each polygon in PolyList.
        /// </summary>
        public void ApplyValues()
        {
            int count = PolyList.Count;

            // Layer.Rats and PcbPolyType.BadType mark "no change". Mixed fields and rejected
            // choices keep these values, so the polygons are not touched.
            Layer layer = Layer.Rats;
            if (LayerCombo.SelectedIndex >= 0)
            {
                var item = LayerCombo.SelectedItem as ComboBoxItem;
                layer = (Layer)item.Tag;
            }

            PcbPolyType type = PcbPolyType.BadType;
            // The type is read only from an enabled TypeCombo; for a disabled combo or no
            // selection it stays BadType.
            if (TypeCombo.IsEnabled)
            {
                switch (TypeCombo.SelectedIndex)
                {
                    // Index 0 never sets a type, so the type stays BadType and no polygon becomes
                    // a board outline here; the message is shown when the selection is not a
                    // single existing board outline.
                    case 0:
                        if (count > 1 || PolyList[0].Type != PcbPolyType.BoardOutline)
                        {
                            MessageBox.Show(CadFramework.Rm.GetString("PcbPolyPage_AlreadyBoardOutline"));
                        }
                        // Board Outline
                        break;
                    case 1:
                        // The vertex count is read from the first selected polygon. A closed shape
                        // needs more than 3 corners and an open one needs at least 3. On failure
                        // the type stays BadType.
                        if (PolyList[0].Count <= 3 && PolyList[0].Corners.Closed ||
                            PolyList[0].Count < 3 && PolyList[0].Corners.Closed == false)
                        {
                            MessageBox.Show(CadFramework.Rm.GetString("PcbPolyPage_NeedMoreVertices"));
                            break;
                        }
                        type = PcbPolyType.Outline;
                        break;
                    case 2: type = PcbPolyType.Filled; break;
                    case 3: type = PcbPolyType.Keepout; break;
                }
            }

            foreach (PcbPoly poly in PolyList)
            {
                // The pour is refreshed before the net, layer and type change, and outlines are
                // refreshed again at the end of the loop.
                poly.RefreshPour();

                if (CadFramework.CurrentController is PcbController)
                {
                    var pcbController = CadFramework.CurrentController as PcbController;
                    // Nets change only when a net item is selected; with mixed nets (index -1)
                    // each polygon keeps its own.
                    if (NetCombo.SelectedIndex >= 0)
                    {
                        var item = NetCombo.SelectedItem as ComboBoxItem;
                        var net = item.Tag as PcbNet;
                        // The polygon is first detached from its old net, which is then refreshed,
                        // so it belongs to only one parent afterwards.
                        if (poly.Net != null)
                        {
                            var oldNet = poly.Net;
                            oldNet.RemoveChild(poly);
                            oldNet.RefreshNet();
                        }

                        if (net != null)
                        {
                            net.AddChild(poly);
                            poly.Net.RefreshNet();
                        }
                        else
                        {
                            // Choosing the no-net item makes the board itself the polygon's
                            // parent.
                            pcbController.PcbBoard.AddChild(poly);
                        }
                    }
                }

                // Uses Parse here because CheckValues has already refused text that does not give
                // a positive width.
                if (LineWidthEdit.IsEnabled)
                {
                    string lineW = LineWidthEdit.Text.Trim();
                    if (lineW.Length > 0)
                    {
                        poly.LineWidth = UnitFuncs.Parse(lineW, 
                            CadFramework.CurrentController.CurrentUnits);
                    }
                }

                // The layer is written only when a layer item was selected, so a mixed layer field
                // leaves each polygon on its own layer.
                if (layer != Layer.Rats)
                {
                    poly.Layer = layer;
                }
                if (type != PcbPolyType.BadType)
                {
                    poly.Type = type;
                }
                if (type == PcbPolyType.Outline)
                {
                    // An open outline whose first corner is CrnFlags.Corner is closed by appending
                    // a copy of its first corner. The pour is then recomputed for the new shape.
                    if (!poly.LocalCorners.Closed && poly.LocalCorners[0].Flags == CrnFlags.Corner)
                    {
                        poly.AddCorner(new PolyPnt(poly.GetCorner(0)));
                    }

                    poly.RefreshPour();
                }
            }
        }

        /// <summary>
        /// Pressing Return takes keyboard focus off the text box, which ends the edit without
        /// closing the page.
        /// </summary>
        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
    }
}
