/*
 * Rubber-band selection tool for the footprint editor. Drag draws a rectangle from the drag start
 * to the cursor, and EndDrag selects each object lying fully inside it, toggling with Ctrl, adding
 * with Shift and otherwise replacing the selection, then pops the tool.
 */
using System;
using Framework;
using MelriRex;
using MelriRex.Controllers;
using Framework.CadObject;
using MelriRex.Widgets;
using MelriRex.Forms;
using Framework.CadObject.Sch;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Sch = Framework.CadObject.Sch;
using App = System.Windows.Application;

namespace MelriRex.ToolProcs.Fp
{
	public class FpRectSelectTool : PartWizCommon, IHandleMessages
	{
		PartEditorController _doc;
		PartWizView _view;
		DbBase _rootObj;

		public FpRectSelectTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, DbBase rootObj)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;
			_rootObj = rootObj;
		}

		/// <summary>
		/// Walks down from obj. A Footprint is only a container and is never added, while any other
		/// object is added when its world bounds lie inside r, and only then are its children
		/// searched.
		/// </summary>
		internal void GetObjectsInRect(Geom.Rct r, Framework.CadObject.DbBase obj, List<DbBase> selList)
		{
			if (obj is Footprint)
			{
				foreach (DbBase childObj in obj.ChildList)
					GetObjectsInRect(r, childObj, selList);
			}
			else
			{
				Geom.Rct recr = obj.WorldBounds;
				if (r.Contains(recr))
				{
					selList.Add(obj);

					foreach (DbBase childObj in obj.ChildList)
						GetObjectsInRect(r, childObj, selList);
				}
			}
		}

		public void EndTool()
		{
			_view.ClearSelectRect();
			Framework.Dispatcher.PopTool();
		}
		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					this.EndTool();
					break;
				case "Drag":
					{
						var r1 = new Geom.Rct(_view.DragStartPos, _view.CursorPos);
						_view.SetSelectRect(r1);
						break;
					}

				case "EndDrag":
					{
						var r = new Geom.Rct(_view.DragStartPos, _view.CursorPos);
						// The rectangle is sanitized before the containment test, while the Drag
						// preview above uses the raw corners.
						r.Sanitize();
						List<DbBase> selList = new List<DbBase>();
						GetObjectsInRect(r, _rootObj, selList);
						if (_view.CtrlDown)
							_doc.ToggleSelect(selList);
						else if (_view.ShiftDown)
							_doc.AppendSelect(selList);
						else
							_doc.Select(selList);

						this.EndTool();
						break;
					}

				default:
					// Unhandled messages go only to the shared handler, never to the previous
					// tool.
					return HandleMessage(_doc, _view, msg);
			}

			return true;
		}
	}
}
