/*
 * Performs rubber-band selection in the symbol editor. Drag messages show a rectangle from the
 * drag start to the cursor. On EndDrag, the tree under the root object is walked to collect every
 * object the rectangle touches; the collection then toggles the selection with Ctrl, adds to it
 * with Shift, or replaces it otherwise. Every way out clears the rectangle and pops the tool.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;
using Geom;
using MelriRex.Controllers;
using static Framework.CadFramework;
using MelriRex.PartWiz;
using Framework.CadObject;
using MelriRex.Widgets;
using Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Sym {
	public class SymRectSelectTool : PartWizCommon, IHandleMessages {
		private PartEditorController _doc;
		private PartWizView			 _view;
		private DbBase				 _rootObj;
		private PartWiz2			 _partWiz;

		// =========================================
		public SymRectSelectTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, DbBase rootObj) {
			_prevTool = prevTool;
			_doc	  = doc;
			_view	  = view;
			_rootObj  = rootObj;
			_partWiz  = CadFramework.PartWiz as PartWiz2;

		}

		// ===========================================================
		internal void GetObjectsInRect(Rct r, DbBase obj, List<DbBase> selList) {
			// Ports and sections are never selected themselves, but their children are still
			// searched by the recursion below.
			if (obj.ClassId != DbClassId.SchPort && obj.ClassId != DbClassId.SchSection) {
				Rct objRct = obj.WorldBounds;
				// Touching is enough: an object is taken unless its bounds lie fully outside the
				// rectangle.
				if (!r.Excludes(objRct)) {
					if (obj is SchText) {
						SchText txt = obj as SchText;
						// Text marked Invisible is never selected, even inside the rectangle.
						if (!txt.Invisible)
							selList.Add(txt);

					} else
						selList.Add(obj);
				}
			}

			foreach (DbBase child in obj.ChildList)
				GetObjectsInRect(r, child, selList);
		}

		// =================================================
		public void EndTool() {
			_view.ClearSelectRect();
			Dispatcher.PopTool();
		}

		// =================================================
		public bool HandleMessage(CadMsg msg) {
			Rct r;

			switch (msg.Message) {
				case "Cancel":
					EndTool();
					return true;

				case "Drag":
					r = new Rct(_view.DragStartPos, _view.CursorPos);
					_view.SetSelectRect(r);
					return true;

				case "EndDrag":
					r = new Rct(_view.DragStartPos, _view.CursorPos);
					// The rectangle is sanitized before hit testing; the Drag preview above does
					// not do this.
					r.Sanitize();
					List<DbBase> objList = new List<DbBase>();
					GetObjectsInRect(r, _rootObj, objList);
					// Ctrl is tested before Shift, so holding both toggles.
					if (_view.CtrlDown)
						_doc.ToggleSelect(objList);
					else if (_view.ShiftDown)
						_doc.AppendSelect(objList);
					else
						_doc.Select(objList);

					EndTool();
					return true;

				default:
					if (HandleMessage(_doc, _view, msg))
						return true;
					else
						return _prevTool.HandleMessage(msg);
			}
		}
	}
}
