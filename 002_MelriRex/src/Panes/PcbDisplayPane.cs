using Framework;
using Framework.CadObject;
using CadCore;
using MelriRex.Controllers;
using MelriRex.Widgets;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MelriRex.Panes
{
    public partial class PcbDisplayPane : UserControl, IHandleMessages, IHandlePropChanges
    {
        // the last layer whose color was changed, and the color picked for 
        // it, so that its swatch keeps the picked color when redrawn.
        private Layer _currentLayer;
        /// <summary>
        /// A default value means no color has been picked for that swatch yet. ModifySwatch then
        /// reads the board instead.
        /// </summary>
        private CadColor _currentColor = default(CadColor);

        // the colors picked for the other swatches are saved in a variable 
        // until a new color is picked from the dialogue box.
        private CadColor _hiContrastColor = default(CadColor);
        private CadColor _dimColor = default(CadColor);
        private CadColor _ratsColor = default(CadColor);
        private CadColor _netNamesColor = default(CadColor);
        private CadColor _pinNamesColor = default(CadColor);
        private CadColor _gridColor = default(CadColor);

        public PcbDisplayPane()
        {
            InitializeComponent();
        }

        private void AddLayerSwatch(Layer layer)
        {
            PcbController pcbCont =
                                  CadFramework.CurrentController as PcbController;

            Grid swatchContainer = new Grid();           
            swatchContainer.HorizontalAlignment = HorizontalAlignment.Left;
            
            // create the swatch, set its content and tag
            DisplaySettingsColorRect swatch = new DisplaySettingsColorRect()
            {
                Style = (System.Windows.Style)Resources["TextStyle"],
                Width = 109,
                Tag = layer
            };

            // choose the correct color and set the checkboxes
            if (layer == _currentLayer &&
                MatchesStored(_currentColor, (CadColor?)pcbCont.PcbBoard[SysPropId.PcbLayerColor, (int)layer] ?? default(CadColor)))
            {
                swatch.Color = _currentColor;
            }
            else
            {
                // The stored color keeps its own alpha, and alpha 0 marks the layer as hidden.
                // Only the copy shown in the swatch is made opaque, so a hidden layer still shows
                // its hue. The visible box below reads the stored alpha, not the swatch.
                swatch.Color = (CadColor?)pcbCont.PcbBoard[SysPropId.PcbLayerColor, (int)layer] ?? default(CadColor);
                
                // leave the alpha (color visibility) of all 1s and 0s alone, and 
                // bump all 0s up to 1s or the box won't create the correct color
                CadColor temp = default(CadColor);
                temp = swatch.Color;
                if (temp.A == 0)
                {
                    temp.A = 255;
                    swatch.Color = temp;
                }
            }

            // check the box, hide the color of the object by leaving the 
            // alpha alone that part of the board when drawing
            swatch.VisibleCheckBox.IsChecked = 
                (((CadColor?)pcbCont.PcbBoard[SysPropId.PcbLayerColor, (int)layer] ?? 
                                               default(CadColor)).A != 0);

            // hook up the listener for later
            swatch.ColorChanged += new ColorRect
                                   .ColorEventHandler(layerSwatch_ColorChanged);

            if (layer != Layer.Top)
            {
                // Each swatch except Top is pulled up by one unit so that neighbouring
                // borders overlap. This matches the margin on the fixed swatches in the XAML.
                swatch.Margin = new Thickness(0, -1, 0, 0);
            }

            // add the swatch to the list, with spacing between each other
            swatchContainer.Children.Add(swatch);
            // This only appends. DisplayValues clears LayerListBox first, and any other caller
            // that skips the clear would get duplicate swatches.
            LayerListBox.Children.Add(swatchContainer);
        }

        void layerSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            // Tag holds the Layer set in AddLayerSwatch, and the cast relies on that.
            Layer layer = (Layer)senderRect.Tag;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            // store changes for next time a new color is picked
            _currentLayer = layer;
            // The picked color is kept with its own alpha. The board write below raises
            // PropChanged, which rebuilds every swatch, and this lets the changed layer keep the
            // picked color rather than the stored one, whose alpha may be 0. Only the most recent
            // layer is remembered, and every other layer is read back from the board.
            _currentColor = e.Color;

            // The board write in this block makes up the undo step named here.
            doc.OpenUndoFrame("Change layer color");
            {
                // if hiding the color (removing it from alpha) occurred
                if ((bool)!senderRect.VisibleCheckBox.IsChecked)
                {
                    // get the color passed back
                    CadColor color = e.Color;

                    // don't bother to save color, I'll take care of it here.
                    // Remove the alpha portion from the color
                    color.A = 0;

                    // re-set the user variable to remove the alpha value, and the 
                    // item will not be drawn on the screen. It will still be 
                    // saved in the file. Saving it lets user turn it back 'on' 
                    // in the future, and keeps track of the color change
                    doc.PcbBoard[SysPropId.PcbLayerColor, (int)layer] = color;
                }
                else // if the alpha was replaced back
                {
                    // get the color passed back
                    CadColor color = e.Color;

                    // if the alpha was 0, bump it up to its previous setting
                    if (color.A == 0)
                    {
                        // A visible color must have a nonzero alpha, because alpha 0 is what marks
                        // it hidden. For example, a picked color with alpha 0 and the box checked
                        // is stored with alpha 1.
                        color.A = 1;
                    }

                    // set the user variable with the new color which will 
                    // cause a propchanged to refresh the screen
                    doc.PcbBoard[SysPropId.PcbLayerColor, (int)layer] = color;
                }
            }
            doc.CloseUndoFrame(true);
        }

        /// <summary>
        /// This rebuilds the layer list from the current controller's board and refreshes the six
        /// fixed swatches. It runs on every relevant PropChanged, so board changes show up even
        /// while this pane is not the source.
        /// </summary>
        private void DisplayValues()
        {
            PcbController pcbCont =
                                  CadFramework.CurrentController as PcbController;
            
            // remove currently displayed colors ready for the new colors
            LayerListBox.Children.Clear();

            // add the board layers (count is 1 too large)
            int layerCount = (int)pcbCont.PcbBoard[SysPropId.PcbLayerCount];

            // don't add PCBSize layer here
            for (int j = 1; j < layerCount; ++j)
            {
                AddLayerSwatch((Layer)j);
            }

            // Swatches are appended, so the order of these calls is the order on screen.
            AddLayerSwatch(Layer.Bot);

            // A missing flag is treated as false, and that set of layers is left out.
            if ((bool?)pcbCont.PcbBoard[SysPropId.PcbHasPaste] ?? false)
            {                
                AddLayerSwatch(Layer.SpTop);
                AddLayerSwatch(Layer.SpBot);
                AddLayerSwatch(Layer.SmTop);
                AddLayerSwatch(Layer.SmBot);
            }

            // add the rest, only when the board has copper
            if ((bool?)pcbCont.PcbBoard[SysPropId.PcbHasCopper] ?? false)
            {
                AddLayerSwatch(Layer.SsTop);
            }

            if ((bool?)pcbCont.PcbBoard[SysPropId.PcbHasHoles] ?? false)
            {
                AddLayerSwatch(Layer.SsBot);
            }
            
            AddLayerSwatch(Layer.Fab1);
            AddLayerSwatch(Layer.AsTop);
            AddLayerSwatch(Layer.AsBot);
            AddLayerSwatch(Layer.Fab2);

            // add the other swatches
            ModifySwatch(pcbCont, _hiContrastColor, HiContrastSwatch, 
                         SysPropId.PcbHiContrastColor);
            ModifySwatch(pcbCont, _dimColor, DimSwatch, 
                         SysPropId.PcbDimColor);
            ModifySwatch(pcbCont, _ratsColor, RatsSwatch, 
                         SysPropId.PcbRatColor);
            ModifySwatch(pcbCont, _netNamesColor, NetNamesSwatch, 
                         SysPropId.PcbNetNameColor);
            ModifySwatch(pcbCont, _pinNamesColor, PinNumsSwatch, 
                         SysPropId.PcbPinNameColor);
            ModifySwatch(pcbCont, _gridColor, GridSwatch, 
                         SysPropId.PcbGridColor);
        }

        /// <summary>
        /// When color is default(CadColor), it counts as not picked yet, and the swatch is read
        /// from the board. A picked color equal to default(CadColor) is treated the same way. The
        /// visible box always comes from the stored alpha.
        /// </summary>
        private void ModifySwatch(PcbController doc, CadColor color, 
                                  DisplaySettingsColorRect swatch, SysPropId sysPropId)
        {
            // if no color has been picked yet, or the board no longer holds it
            if (color.Equals(default(CadColor)) ||
                !MatchesStored(color, (CadColor?)doc.PcbBoard[sysPropId] ?? default(CadColor)))
            {
                // go get the variable and set it
                swatch.Color = (CadColor?)doc.PcbBoard[sysPropId] ?? 
                                                          default(CadColor);

                // leave the alpha (color visibility) of all 1s and 0s alone, 
                // and bump all 0s up to 1s or the swatch will not show the 
                // correct color.
                CadColor temp = default(CadColor);
                temp = swatch.Color;
                // Only the swatch's copy is made opaque, and the board value is left as stored.
                if (temp.A == 0)
                {
                    temp.A = 255;
                    swatch.Color = temp;
                }

            }
            else
            {
                swatch.Color = color;
            }

            // check the box, hide the color of the object by leaving the 
            // alpha alone that part of the board when drawing
            swatch.VisibleCheckBox.IsChecked = 
                                 (((CadColor?)doc.PcbBoard[sysPropId] ?? 
                                                        default(CadColor)).A != 0);
        }

        /// <summary>
        /// CadColor is a value type, so this changes only the copy passed in. The caller's field
        /// keeps the alpha as it was picked.
        /// </summary>
        private CadColor ChangeColor(CadColor color, DisplaySettingsColorRect swatch)
        {
            // if hiding the color (removing it from alpha) occurred
            if ((bool)!swatch.VisibleCheckBox.IsChecked)
            {
                // don't bother to save color, I'll take care of it here.
                // Remove the alpha portion from the color
                color.A = 0;

            }
            else // if the alpha was replaced back
            {
                // if the alpha was 0, bump it up to its previous setting
                if (color.A == 0)
                {
                    // A visible color must keep a nonzero alpha, since alpha 0 is the hidden
                    // marker. An alpha of 0 becomes 1 here, and any other alpha is kept.
                    color.A = 1;
                }
            }

            return color;
        }

        /// <summary>
        /// True when the stored value is what picking this color would have stored.
        /// </summary>
        private static bool MatchesStored(CadColor picked, CadColor stored)
        {
            if (stored.A == 0)
            {
                picked.A = 0;
            }
            else if (picked.A == 0)
            {
                picked.A = 1;
            }
            return picked.Equals(stored);
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {

            case "DocActivate":
                // A newly active document can have different layers and colors, so everything is
                // read again.
                DisplayValues();
                return true;

            case "CollapsePanes":
                // ensure expander gets closed
                Expander.IsExpanded = false;
                return true;

            // This is claimed as handled but has no effect on this pane.
            case "RefreshPcbViolationsPane":
                return true;

            default:
                // Returning false leaves the message for other handlers.
                return false;
            }
        }

        public void PropChanged(ICadObject obj, int propId, object oldVal)
        {
            switch ((SysPropId)propId)
            {

            case SysPropId.PcbHasCopper:
            case SysPropId.PcbHasHoles:
            case SysPropId.PcbHasPaste:
            // These change which layers exist, so the list is rebuilt. No remap is done for them.
            case SysPropId.PcbLayerCount:
                DisplayValues();
                break;

            // these just have to re-draw the canvas
            case SysPropId.PcbHiContrastColor:
            case SysPropId.PcbDimColor:
            // Color changes rebuild the swatches and also remap the board data so the view picks
            // up the new colors.
            case SysPropId.PcbLayerColor:
            case SysPropId.PcbGridColor:
            case SysPropId.PcbPinNameColor:
            case SysPropId.PcbNetNameColor:
            case SysPropId.PcbRatColor:
                DisplayValues();
                PcbController doc = CadFramework.CurrentController as PcbController;
                doc.RemapData();
                break;

            // ignore notifications we no longer care about
            case (SysPropId.PcbCurrentUnits):
            case (SysPropId.PcbOriginOffset):
            case SysPropId.PcbLayerName:
            case SysPropId.PcbRatsEnabled:
            case SysPropId.PcbRatsBestType:
            case SysPropId.PcbCircleTolerance:
            case SysPropId.PcbExposeMask:
            case SysPropId.PcbHasViolations:
            case SysPropId.PcbViolationsRunWhenLoaded:
            case SysPropId.PcbHasFootprintRefs:
                break;

            default:
                break;
            }
        }

        /// <summary>
        /// Redisplay the layers when the expander is opened.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt on each expand so that it matches the board at that moment.
            DisplayValues();
            return;
        }

        private void HiContrastSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            // The field is set before the board write because that write triggers DisplayValues,
            // and ModifySwatch reads this field to redraw the swatch.
            _hiContrastColor = e.Color;

            doc.OpenUndoFrame("Change high-contrast color");
            {
                doc.PcbBoard[SysPropId.PcbHiContrastColor] = 
                    ChangeColor(_hiContrastColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            // High contrast is turned on exactly when the stored high-contrast color has a nonzero
            // alpha. This runs after any fixed swatch changes, and never after a layer color
            // change.
            HiContrastCheck(doc);
        }

        private void DimSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            _dimColor = e.Color;

            doc.OpenUndoFrame("Change dim color");
            {
                doc.PcbBoard[SysPropId.PcbDimColor] = 
                    ChangeColor(_dimColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            HiContrastCheck(doc);
        }

        private void RatsSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            _ratsColor = e.Color;

            doc.OpenUndoFrame("Change rats color");
            {
                doc.PcbBoard[SysPropId.PcbRatColor] = 
                    ChangeColor(_ratsColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            HiContrastCheck(doc);
        }

        private void NetNamesSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            _netNamesColor = e.Color;

            doc.OpenUndoFrame("Change net names color");
            {
                doc.PcbBoard[SysPropId.PcbNetNameColor] = 
                    ChangeColor(_netNamesColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            HiContrastCheck(doc);
        }

        private void PinNumsSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            _pinNamesColor = e.Color;

            doc.OpenUndoFrame("Change pin numbers color");
            {
                doc.PcbBoard[SysPropId.PcbPinNameColor] = 
                    ChangeColor(_pinNamesColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            HiContrastCheck(doc);
        }

        private void GridSwatch_ColorChanged(object sender, ColorEventArgs e)
        {
            // the source of this would be the name of the swatch
            DisplaySettingsColorRect senderRect =
                                            sender as DisplaySettingsColorRect;

            PcbController doc =
                                  CadFramework.CurrentController as PcbController;

            _gridColor = e.Color;

            doc.OpenUndoFrame("Change grid color");
            {
                doc.PcbBoard[SysPropId.PcbGridColor] = 
                    ChangeColor(_gridColor, senderRect);

            }
            doc.CloseUndoFrame(true);
            HiContrastCheck(doc);
        }

        private void HiContrastCheck(PcbController doc)
        {
            // A missing value is taken as default(CadColor), and it is handled here like an alpha
            // of 0, which turns high contrast off.
            CadColor tempColor = (CadColor?)doc.PcbBoard[SysPropId.PcbHiContrastColor] ?? 
                                                          default(CadColor);
            
            if (tempColor.A != 0)
            {
                doc.PcbBoard[SysPropId.PcbHiContrast] = true;
                // The board flag and the message are always set together, so the two never
                // disagree.
                CadFramework.Mapper.SendMessage("HighContrastOn", null);
            }
            else
            {
                doc.PcbBoard[SysPropId.PcbHiContrast] = false;
                CadFramework.Mapper.SendMessage("HighContrastOff", null);
            }
        }
    }
}
