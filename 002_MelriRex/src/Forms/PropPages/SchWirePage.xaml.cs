/*
 * Edits the net name and colour of selected schematic wires by working on the distinct subnets
 * they belong to. The name is editable only when every selected wire with a subnet shares one
 * subnet. A port-backed subnet changes the port's net name; otherwise the subnet is renamed and
 * its linked texts on the page are renamed or removed. Colour is written to every wire of each
 * subnet returned by GetWires, not just the selected ones.
 */
namespace MelriRex.Forms.PropPages
{
	using System;
	using System.Collections.Generic;
	using CadCore;
	using Framework;
	using Framework.CadObject;
	using Framework.CadObject.Sch;
	using Widgets;
	using KeyEventArgs = System.Windows.Input.KeyEventArgs;
	using KeyboardNs = System.Windows.Input.Keyboard;
	using Key = System.Windows.Input.Key;
	using MB = System.Windows.MessageBox;
	using UserControl = System.Windows.Controls.UserControl;

	public partial class SchWirePage : IPropPage
	{
		private PropForm _propForm;
		/// <summary>
		/// Filled by the caller before InitPage.
		/// </summary>
		public List<SchWire> WireList = new List<SchWire>();

		public SchWirePage(PropForm form)
		{
			this.InitializeComponent();
			this._propForm = form;
		}

		/// <summary>
		/// Collects distinct non-null subnets in first-seen order and skips wires without one; it
		/// is recomputed on each call.
		/// </summary>
		private List<SchSubNet> GetSubnets()
		{
			List<SchSubNet> result = new List<SchSubNet>();
			foreach (SchWire wire in this.WireList)
			{
				if (wire.SubNet != null && ! result.Contains(wire.SubNet))
					result.Add(wire.SubNet);
			}
			return result;
		}

		public void InitPage()
		{
			List<SchSubNet> subnets = GetSubnets();
			bool first_colors = false;

			// Zero or several subnets lock the name box, which makes CheckValues pass and
			// ApplyValues skip renaming.
			if (subnets.Count == 1)
			{
				var subnet = subnets[0];
				if (subnet.Port != null)
				{
					this.NetNameEdit.Text = subnet.Port.NetName;
					// A port's net name stays editable only when the port is off-page.
					if (! subnet.Port.IsOffPage)
						this.NetNameEdit.IsEnabled = false;
				}
				else
					this.NetNameEdit.Text = subnet.Name;
			}
			else
			{
				this.NetNameEdit.IsEnabled = false;
			}

			foreach (SchWire wire in this.WireList)
			{
				CadColor? pcolor = (CadColor?) wire[SysPropId.SchWireColor];

				// A missing colour compares as default CadColor().
				CadColor color = pcolor ?? new CadColor();

				if (first_colors)
				{
					// Mixed colours show SpecialColor, which ApplyValues treats as "leave
					// unchanged".
					if (!color.Equals(this.WireColorRect.Color))
						this.WireColorRect.Color = this._propForm.SpecialColor;
				}
				else
				{
					this.WireColorRect.Color = color;
					first_colors = true;
				}
			}

		}

		public bool CheckValues()
		{
			if (! this.NetNameEdit.IsEnabled) return true;

			string name_str = this.NetNameEdit.Text.Trim();
			// Names are upper-cased, so typing "vcc" is checked and stored as "VCC".
			name_str = name_str.ToUpperInvariant();

			List<SchSubNet> subnets = GetSubnets();

			if (subnets.Count == 1)
			{
				var subnet = subnets[0];
				if (subnet.Port != null)
				{
					// A port-backed subnet must keep a non-empty name.
					if (name_str.Length == 0)
					{
						MB.Show(CadFramework.Rm.GetString("SchWirePage_PortNetName"));
						this.NetNameEdit.Focus();
						return false;
					}
				}
				else if (name_str.Length > 0 && subnet.Parent is SchPage)
				{
					var page = subnet.Parent as SchPage;
					// Check for duplicate name.
					foreach (var snet2 in page.SubNets)
					{
						// ReferenceEquals excludes the edited subnet itself, so keeping its
						// current name is not a duplicate.
						if (! ReferenceEquals(snet2, subnet)
							&& snet2.Name.Length > 0
							&& snet2.Name == name_str)
						{
							MB.Show(CadFramework.Rm.GetString("SchWirePage_LocalNetName"));
							this.NetNameEdit.Focus();
							this.NetNameEdit.TheEditBox.SelectAll();
							return false;
						}
					}
				}
			}

			return true;
		}

		public void ApplyValues()
		{
			List<SchSubNet> subnets = GetSubnets();

			if (this.NetNameEdit.IsEnabled)
			{
				string name_str = this.NetNameEdit.Text.Trim();
				name_str = name_str.ToUpperInvariant();

				if (subnets.Count == 1)
				{
					var subnet = subnets[0];
					if (subnet.Port != null)
						subnet.Port.NetName = name_str;
					else
					{
						// Rename all text gadgets that have the same name as this net name.
						if (subnet.Parent is SchPage)
						{
							// Texts are gathered first and changed afterwards, so RemoveChild does
							// not alter ChildList while it is being enumerated.
							var texts_to_delete = new List<SchText>();
							var page = subnet.Parent as SchPage;
							foreach (var child in page.ChildList)
							{
								if (child is SchText)
								{
									var text = child as SchText;
									string net_name = (string) text[SysPropId.SchTextSubNet];
									// Matching uses the subnet's old name, so subnet.Name must be
									// renamed only after this loop.
									if (net_name != null && net_name == subnet.Name)
									{
										texts_to_delete.Add(text);
									}
								}
							}
							if (texts_to_delete.Count > 0)
							{
								foreach (var text in texts_to_delete)
								{
									// An empty new name deletes the linked texts; otherwise both
									// the shown string and the link property take the new name.
									if (name_str.Length == 0)
										page.RemoveChild(text);
									else
									{
										text.String = name_str;
										text[SysPropId.SchTextSubNet] = name_str;
									}
								}
							}
						}
						subnet.Name = name_str;
					}
				}
			}

			CadColor color = this.WireColorRect.Color;

			foreach (var subnet in subnets)
			{
				// Colour is written to every wire of the subnet, including wires outside WireList.
				List<SchWire> wires = subnet.GetWires();
				foreach (var wire in wires)
				{
					if (! color.Equals(this._propForm.SpecialColor))
					{
						if (color.Equals(this._propForm.DefaultWireColor))
							wire[SysPropId.SchWireColor] = null;
						else if (color.RGBEquals(this._propForm.SpecialColor))
						{
							// As on the text page, an RGB-only match with SpecialColor keeps each
							// wire's colour with alpha forced to 255.
							CadColor c = ((CadColor?) wire[SysPropId.SchWireColor]).GetValueOrDefault();
							c.A = 255;
							wire[SysPropId.SchWireColor] = c;
						}
						else
							wire[SysPropId.SchWireColor] = color;
					}
				}
			}

		}

		private void NetNameEdit_OnKeyDown(object sender, KeyEventArgs e)
		{
			// Return drops keyboard focus from the net name box.
			if (e.Key == Key.Return) KeyboardNs.ClearFocus();
		}
	}
}
