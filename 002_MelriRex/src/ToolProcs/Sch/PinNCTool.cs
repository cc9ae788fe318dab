/*
 * Marks schematic pins as no-connect while it sits on the dispatcher's tool stack above a
 * SchSelectTool. The SchSelectTool supplies picking, the view and the controller, and it receives
 * every message not handled here. Mouse moves only change the cursor and hint, while clicks change
 * a pin. The tool stays active until Cancel pops it and rechecks the select command.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex;

namespace MelriRex.ToolProcs.Sch
{
	public class PinNCTool : IHandleMessages
	{
		// the SchSelectTool where we transferred from
		SchSelectTool _selTool;

		/// <summary>
		/// initializes a new instance of the <see cref="PinNCTool"/> class.
		/// </summary>
		/// <param name="selTool">The selection tool.</param>
		public PinNCTool(SchSelectTool selTool)
		{
			_selTool = selTool;
		}

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					CadFramework.Mapper.SetChecked("SchSelect", true);
					Dispatcher.PopTool();
					_selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
					return true;

				case "MouseMove":
					PickTicket ticket = _selTool.Pick(_selTool.View.CurrentLoc);
					if(ticket.BestObject is SchPin)
					{
						SchPin p = ticket.BestObject as SchPin;
						// A pin with a SubNet counts as connected and cannot be marked, so the
						// hint says so and the NC cursor is withheld.
						if(p.SubNet != null)
							_selTool.View.SetToolCursor("", Rm.GetString("PinNCTool_PinAlreadyConnected"));
						else
							_selTool.View.SetToolCursor("NCCursor", Rm.GetString("PinNCTool_AssignNC"));
					}
					else
						_selTool.View.SetToolCursor("NCCursor", Rm.GetString("PinNCTool_AssignNC"));
					return true;

				case "Click":
					PickTicket t = _selTool.Pick(_selTool.View.CurrentLoc);
					if(t.BestObject is SchPin)
					{
						SchPin p = t.BestObject as SchPin;
						if(p.SubNet == null)
						{
							_selTool.Controller.OpenUndoFrame("No-connect");
							// NC becomes Passive and any other type becomes NC, so a second click
							// leaves the pin Passive rather than restoring the type it had before.
							p.PinType = p.PinType == PinType.NC ? PinType.Passive : PinType.NC;
							_selTool.Controller.CloseUndoFrame(true);
						}
					}
					return true;
			}

			return _selTool.HandleMessage(msg);
		}
	}
}
