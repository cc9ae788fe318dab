/*
 * Edits the net name and line color of the schematic ports held in PortList. InitPage loads the
 * values the ports share into the controls, and shows a blank name or PropForm's SpecialColor
 * where the ports disagree. CheckValues then guards the name, and ApplyValues writes the name and
 * color back to each port. When a renamed port shares its old net name with ports outside the
 * selection, the user is asked once per old name whether to rename those ports too.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;

namespace MelriRex.Forms.PropPages
{
    /// <summary>
    /// Interaction logic for SchPortPage.xaml
    /// </summary>
    public partial class SchPortPage : UserControl, IPropPage
    {
        /// <summary>
        /// Ports being edited; the list must be filled before InitPage runs, and ApplyValues reads
        /// it again to leave selected ports out of the linked-port search.
        /// </summary>
        public List<SchPort> PortList = new List<SchPort>();
        PropForm _propForm;

        public SchPortPage(PropForm form)
        {
            InitializeComponent();
            _propForm = form;
        }

        #region IPropPage メンバー

        public void InitPage()
        {
            var netNameSet = false; //ネット名
            var colorSet = false; //色
            foreach (var port in PortList)
            {
                if (!netNameSet)
                {
                    PortNameEdit.Text = port.NetName;
                    netNameSet = true;
                }
                else if (PortNameEdit.Text != port.NetName)
                    PortNameEdit.Text = ""; //その他

                // The name can be edited only when every port is an off-page type (in,
                // bidirectional or out); a single port of any other type disables the box for the
                // whole selection.
                if (port.PortType != PortType.OffPageIn && port.PortType != PortType.OffPageBiDi && port.PortType != PortType.OffPageOut)
                    PortNameEdit.IsEnabled = false;
                
                // A port without its own line color counts as a default CadColor here, so two
                // uncolored ports match each other.
                var color = (CadColor?)port[SysPropId.SchLineColor] ?? new CadColor();
                if(colorSet)
                {
                    // Any mismatch with the first port's color shows SpecialColor, which
                    // ApplyValues treats as "leave each port's color as it is".
                    if (!color.Equals(PortColorRect.Color))
                        PortColorRect.Color = _propForm.SpecialColor;
                }
                else
                {
                    PortColorRect.Color = color;
                    colorSet = true;
                }
            }
        }

        public bool CheckValues()
        {
            if (!PortNameEdit.IsEnabled) return true;

            var net = PortNameEdit.Text.Trim();
            net = net.ToUpperInvariant();

            // An empty name is refused only for a single port; with several ports a blank box
            // means their names differed, and ApplyValues then leaves the names unchanged.
            if (PortList.Count == 1 && net.Length == 0)
            {
                MessageBox.Show(Framework.CadFramework.Rm.GetString("SchWirePage_PortNetName"));
                PortNameEdit.Focus();
                return false;
            }

            return true;
        }

        public void ApplyValues()
        {
            var askedNetNames = new List<string>();
            var docPortList = new List<SchPort>();
            var schCon = Framework.CadFramework.CurrentController as SchController;
            // Gathers the ports on every page so that a rename can reach ports outside the
            // selection.
            foreach (var page in schCon.Schematic.Pages)
            {
                docPortList.AddRange(page.Ports);
            }

            var net = PortNameEdit.Text.Trim();
            net = net.ToUpperInvariant();

            foreach (var port in PortList)
            {
                //同一ポートをチェック
                if (PortNameEdit.IsEnabled && net.Length > 0)
                {
                    var linkedPorts = new List<SchPort>();
                    foreach (var p in docPortList)
                    {
                        // Linked ports are the unselected ports that carry this port's current,
                        // old net name; selected ports are skipped because they get the new name
                        // anyway.
                        if (!ReferenceEquals(p, port) && !PortList.Contains(p))
                        {
                            if (p.NetName == port.NetName)
                                linkedPorts.Add(p);
                        }
                    }
                    if (linkedPorts.Count > 0)
                    {
                        //一度も聞かれたことのないネット名
                        var notAskedYet = true;
                        foreach (var name in askedNetNames)
                        {
                            if (name == port.NetName)
                            {
                                notAskedYet = false;
                                break;
                            }
                        }
                        //ネット名の変更
                        if (notAskedYet && MessageBox.Show(string.Format(Framework.CadFramework.Rm.GetString("SchPortPage_RenamePortsMessage"), port.NetName), Framework.CadFramework.Rm.GetString("SchPortPage_RenamePortsCaption"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            foreach (var p in linkedPorts)
                            {
                                p.NetName = net;
                            }
                        }
                        // The old name is recorded whatever the answer, so another selected port
                        // with the same old name does not ask a second time.
                        if (notAskedYet)
                            askedNetNames.Add(port.NetName);
                    }
                    port.NetName = net;
                }

                var color = PortColorRect.Color;
                // SpecialColor means the ports had mixed colors and no new one was picked, so each
                // port keeps its own.
                if (color.Equals(_propForm.SpecialColor)) continue;
                // Choosing the default line color removes the property instead of storing the
                // color.
                if (color.Equals(_propForm.DefaultLineColor))
                    port[SysPropId.SchLineColor] = null;
                else if (color.RGBEquals(_propForm.SpecialColor))
                {
                    // A color that matches SpecialColor only in RGB keeps the port's own color and
                    // only makes it opaque (alpha 255).
                    var c = (CadColor?)port[SysPropId.SchLineColor] ?? new CadColor();
                    c.A = 255;
                    port[SysPropId.SchLineColor] = c;
                }
                else
                    port[SysPropId.SchLineColor] = color;
            }
        }

        #endregion

        private void PortNameEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter drops keyboard focus, so the caret leaves the name box.
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
    }
}
