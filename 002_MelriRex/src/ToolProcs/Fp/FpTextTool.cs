/*
 * Footprint text tool that either moves an existing PcbText or places new ones. Given a text, the
 * constructor selects it and opens a Move text undo frame that EndTool closes; new text comes from
 * CreateText, which fills a PcbText from the page defaults and asks for its content in TextDlg. In
 * add mode each click commits the text in its own undo frame and immediately asks for the next
 * one, and cancelling that dialog ends the tool. While the tool runs, view dragging is off and
 * moves snap to the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Framework;
using MelriRex;
using MelriRex.Controllers;
using Framework.CadObject;
using MelriRex.Widgets;
using MelriRex.Forms;
using Sch = Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Fp
{
	public class FpTextTool : PartWizCommon, IHandleMessages
	{
		readonly FpDefaultSettingsText _defaultSettings;
		readonly PartEditorController _doc;
		readonly Footprint _footprint;
		readonly PartWizView _view;

		bool _bAddingNew;
		bool _fromDrag;
		PcbText _text;

		public FpTextTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, PcbText text, bool fromBeginDrag = false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;

			_footprint = _doc.ActiveObject as Footprint;

			_text = text;

			_defaultSettings = _doc.Wizard.FpPage.defaultSettingsText;

			_fromDrag = fromBeginDrag;

			_view.DraggingAllowed = false;
			_view.OnlyGridMoves = true;

			if (_text != null)
			{
				_doc.OpenUndoFrame("Move text ");
				_bAddingNew = false;
				_text.Selected = true;
				_doc.SetDraggingAndSelected(_text);
			}

			_view.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("FpTextTool_AddText"));
			CadFramework.Mapper.SetChecked("FpAddText", true);
		}

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					EndTool(false);
					break;

				case "ContextMenu":
					{
						var popUp = new WpfPopupMenu(CadFramework.Rm.GetString("FpTextTool_MoveTextTool"));
						popUp.AddTextItem("Cancel", "Cancel", "Esc");
						popUp.AddSeparator();
						popUp.AddTextItem("Rotate", CadFramework.Rm.GetString("FpTextTool_Rotate"), "R");
						popUp.AddTextItem("Properties", CadFramework.Rm.GetString("FpTextTool_TextProperties"), "Ctrl+Enter");
						popUp.ShowPopup(msg.Extra as ContextMenuEventArgs);
					}
					break;

				case "Properties":
					{
						var dlg = new TextDlg(_doc, _text, _view);
						dlg.Owner = Application.Current.MainWindow as MainWindow;
						dlg.ShowDialog();
					}
					break;

				case "Rotate":
					// Each Rotate adds a quarter turn.
					_text.Rotation += 90.0;
					break;

				case "KeyDown":
					// The R key is sent through the mapper as a Rotate message, so it follows the
					// same path as the menu item.
					switch (msg.ControlValue)
					{
						case "r":
						case "R":
							CadFramework.Mapper.SendMessage("Rotate");
							break;
					}
					break;

				case "MouseMove":
				case "Drag":
					// The text follows the gridded cursor on every move.
					_text.Location = _view.GriddedCursorPos;
					break;

				case "Click":
				case "BeginDrag":
					// In add mode the text is committed in an Add text undo frame, its settings
					// become the defaults, and the dialog opens for the next text. If that dialog
					// is cancelled, the tool ends.
					if (_bAddingNew)
					{
						_text.Dragging = false;
						_doc.OpenUndoFrame("Add text");
						_footprint.AddChild(_text);
						_doc.CloseUndoFrame(true);
						_text.Selected = false;
						_defaultSettings.RememberSettings(_text);

						// When the dialog is cancelled, CreateText has already set _text to null,
						// so EndTool's null checks skip deleting and remembering it.
						if (!CreateText())
							EndTool(false);
					}
					else
						EndTool(true);
					break;

				case "EndDrag":
					if (!_bAddingNew)
						EndTool(true);
					break;

				case "ViewportRepainted":
					_text.RefreshObject();
					break;

				default:
					{
						if (!HandleMessage(_doc, _view, msg))
							return _prevTool.HandleMessage(msg);
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Returns true when the dialog is accepted, leaving the new text dragging and selected in
		/// add mode. On cancel it deletes the text, sets _text to null, restores the view and the
		/// select tool, and returns false.
		/// </summary>
		public bool CreateText()
		{
			// Create subclassed text object
			_text = new PcbText();
			_text.String = "TEXT";

			// initialize settings from default settings
			_text.TextHeight = _defaultSettings.TextHeight;
			_text.LineWidth = _defaultSettings.LineWidth;
			_text.Rotation = _defaultSettings.Rotation;
			_text.Layer = _defaultSettings.Layer;
			_text.Mirrored = _defaultSettings.Mirror;
			_text.Location = _view.GriddedCursorPos;
			_text.Dragging = true;

			// let user change text string and height
			var dlg = new TextDlg(_doc,_text,_view);
			dlg.Owner = Application.Current.MainWindow as MainWindow;
			var result = dlg.ShowDialog();

			if (result == true)
			{
				_bAddingNew = true;
				_doc.SetDraggingAndSelected(_text);
			}
			else
			{
				_text.Delete();
				_text = null;
				CadFramework.Mapper.SetChecked("FpSelect", true);
				_view.DraggingAllowed = true;
				_view.OnlyGridMoves = false;
				_view.SetToolCursor("", CadFramework.Rm.GetString("FpTextTool_Select"));
				_doc.ClearDraggingAndSelected();
				return false;
			}
			return true;
		}

		/// <summary>
		/// In add mode the floating text is deleted. In move mode the undo frame opened in the
		/// constructor is closed, passing recordChange. The null checks cover the case where
		/// CreateText has already dropped the text.
		/// </summary>
		void EndTool(bool recordChange=true)
		{
			if(_text != null)
				_text.Dragging = false;

			if (_bAddingNew)
			{
				if(_text != null)
					_text.Delete();
			}
			else
			{
				_doc.CloseUndoFrame(recordChange);
				if(_text != null)
					_text.Selected = false;
			}

			if (_text != null)
				_defaultSettings.RememberSettings(_text);

			CadFramework.Mapper.SetChecked("FpSelect", true);
			_view.DraggingAllowed = true;
			_view.OnlyGridMoves = false;
			_view.SetToolCursor("", CadFramework.Rm.GetString("FpTextTool_Select"));
			_doc.ClearDraggingAndSelected();

			Framework.Dispatcher.PopTool();
		}
	}
}
