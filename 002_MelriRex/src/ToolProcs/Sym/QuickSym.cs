/*
 * An interactive tool that lets the user drag a rectangle on the grid and builds a symbol body
 * with pins along one, two or four of its sides. The constructor fills a pool of SchPin objects
 * and checks the matching menu item. The first Click or BeginDrag starts a rectangle. Each later
 * MouseMove or Drag resizes it and moves pins from the pool into place. A second click or an
 * EndDrag commits the result, and Cancel discards it; both go through EndTool. A pin is part of
 * the result only while its Dragging flag is set. EndTool then numbers and adds those pins, or
 * deletes them, and pops the tool.
 */
using MelriRex.Controllers;
using MelriRex.Widgets;
using Geom;
using System;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Sym {
    public class QuickSym : PartWizCommon, IHandleMessages {

        /// <summary>
        /// Caps the number of pooled pins. Every layout loop stops at this index, so a very large
        /// rectangle gets at most this many pins.
        /// </summary>
        const int MAX_PINS = 400;

        // local instances
        PartEditorController _doc;
        PartWizView _view;
        /// <summary>
        /// This is null when the active object is not a SchSection, because it is read with "as".
        /// </summary>
        SchSection _section;

        // tool mode variables
        bool _dragging;
        int _sides; // 1 = one, 2 = two, 4 = four
        /// <summary>
        /// This is the gridded corner where the first click landed. Every later resize is measured
        /// from it.
        /// </summary>
        Pnt _startPnt;
        SchRect _rect;

        // member arrays
        SchPin[] _pinBucket;

        // constructor
        public QuickSym(IHandleMessages prevTool, PartEditorController doc, PartWizView view, int sides, bool fromBeginDrag = false) {
            _prevTool = prevTool;
            _doc = doc;
            _view = view;
            _section = _doc.ActiveObject as SchSection;
            _sides = sides;

            // init arrays
            _pinBucket = new SchPin[MAX_PINS+1];
            // Only indices below MAX_PINS get a pin object, and only those are ever read. The pins
            // are made once here and reused on every mouse move.
            for (int i = 0; i < MAX_PINS; i++) {
                _pinBucket[i] = new SchPin();
            }

            _view.SetToolCursor("QuickSymCursor", Rm.GetString("QuickSym_ClickToBegin"));

            // A sides value other than 1, 2 or 4 checks no menu item, and later it places no pins.
            switch (sides) {
                case 1:
                    Mapper.SetChecked("DragOneRowPins", true);
                    break;
                case 2:
                    Mapper.SetChecked("DragTwoRowPins", true);
                    break;
                case 4:
                    Mapper.SetChecked("DragFourRowPins", true);
                    break;
            }
        }

        // called from end drag and complete operation and cancel
        private void EndTool(bool cancel) {

            // The count starts from the document's current total, so the committed pins add to it.
            // On cancel it is written back unchanged.
            int pinCount = _doc.PinCount;

            // cancel
            if (cancel) {
                // invalidate buckets
                for (int i = 0; i < MAX_PINS; i++) {
                    // Only pins that are currently shown are deleted. The whole pool is then
                    // dropped, since the tool is exiting.
                    if (_pinBucket[i].Dragging) {
                        _pinBucket[i].Delete();
                    }
                    _pinBucket[i] = null;
                }
                _pinBucket = null;

                // delete rectangle
                if (_rect != null) {
                    _rect.Dragging = false;
                    _rect.Delete();
                    _rect = null;
                }
            }
            // complete transaction
            else{
                // The rectangle and all the pins are added inside one undo frame, so a single undo
                // removes the whole symbol body.
                _doc.OpenUndoFrame("Quicksym add pins");

                // add rect
                _rect.Dragging = false;
                _section.AddChild(_rect);

                // add pins
                string temp = "1";
                // Pins are numbered in pool order, which runs counterclockwise from the top left.
                // For each pin, temp is stepped until it is not in PinNumbers. The chosen number
                // is then added to PinNumbers, so the next pin skips it.
                for (int i = 0; i < MAX_PINS; i++) {
                    if (_pinBucket[i].Dragging == true) {
                        _pinBucket[i].Dragging = false;

                        SchPin p = _pinBucket[i];
                        while (_doc.PinNumbers.Contains(temp)) {
                            temp = StringUtils.StepName(temp, 0, 1);
                        }
                        p.PinNum = temp;
                        // The name is one less than the number: pin "5" gets the name "A4".
                        // Convert.ToInt32 throws if temp is not all digits.
                        p.PinName = "A" + (Convert.ToInt32(temp) - 1);
                        _section.AddChild(p);
                        _doc.PinNumbers.Add(p.PinNum);

                        pinCount++;
                    }
                }
                _doc.CloseUndoFrame(true);
            }

            _doc.PinCount = pinCount;

            // exit tool
            Mapper.SetChecked("SymSelect", true);
            Dispatcher.PopTool();
        }

        #region message handler

        // message handler
        public bool HandleMessage(CadMsg msg) {
            switch (msg.Message) {
                case "Cancel":
                    EndTool(true);
                    return true;
                case "Click":
                case "BeginDrag":
                    // The first Click or BeginDrag starts the rectangle, and the next one commits
                    // it. So both click-move-click and press-drag-release work; the release
                    // arrives as EndDrag.
                    if (!_dragging) {
                        _dragging = true;
                        _startPnt = new Pnt(_view.UnitGriddedCursorPos);
                        _rect = new SchRect();
                        // The rectangle starts with zero size at the start point. It stays marked
                        // as Dragging until EndTool either adds it to the section or deletes it.
                        _rect.LocalRect = new Rct(_startPnt, _startPnt);
                        _rect.Dragging = true;
                    }
                    else {
                        EndTool(false);
                    }
                    return true;
                case "MouseMove":
                case "Drag":

                    if (_dragging) {

                        // make rect
                        Rct rect = new Rct(_startPnt, _view.UnitGriddedCursorPos);
                        rect.Sanitize();

                        // apply constraints
                        int unitGrid = DbBase.SchToUnit(1);
                        rect.Expand(unitGrid);

                        // expand for dual
                        if (_sides == 4) {
                            rect.Expand(unitGrid);
                        }

                        int rowCount    = 0;
                        int columnCount = 0;
                        int yOffset     = 0;
                        int xOffset     = 0;

                        // min size
                        if (_sides == 1) {
                            if (rect.Width < unitGrid * 3) {
                                rect.Width = unitGrid * 3;
                            }
                            if (rect.Height < unitGrid * 2) {
                                rect.Height = unitGrid * 2;
                            }
                            rowCount = (rect.Height / unitGrid) - 1;
                            yOffset = rect.Top - unitGrid;
                        }
                        else if (_sides == 2) {
                            if (rect.Width < unitGrid * 4) {
                                rect.Width = unitGrid * 4;
                            }
                            if (rect.Height < unitGrid * 2) {
                                rect.Height = unitGrid * 2;
                            }
                            rowCount = (rect.Height / unitGrid) - 1;
                            yOffset = rect.Top - unitGrid;
                        }
                        else if (_sides == 4) {
                            if (rect.Width < unitGrid * 4) {
                                rect.Width = unitGrid * 4;
                            }
                            if (rect.Height < unitGrid * 4) {
                                rect.Height = unitGrid * 4;
                            }
                            rowCount = (rect.Height / unitGrid)- 3;
                            columnCount = (rect.Width / unitGrid) - 3;
                            yOffset = rect.Top - (unitGrid * 2);
                            xOffset = rect.Left + (unitGrid * 2);
                        }
                        _rect.LocalRect = rect;

                        int idx = 0;
                        // columnCount stays 0 unless there are four sides, so the cursor text then
                        // reports 0 columns.
                        _view.SetToolCursor("QuickSymCursor", rowCount.ToString() + " " + Rm.GetString("QuickSym_Rows") + ", " +
                                                              columnCount.ToString() + " " + Rm.GetString("QuickSym_Cols"));

                        // rowCount stays 0 for a sides value other than 1, 2 or 4. Then no pin is
                        // shown and the clearing loop below is skipped as well.
                        if (rowCount > 0) {

                            // left column
                            for (int j = 0; j < rowCount && idx < MAX_PINS; j++) {
                                _pinBucket[idx].Dragging = true;
                                _pinBucket[idx].PinOri = PinOri.Right;

                                _pinBucket[idx].Location = new Pnt(rect.Left - (unitGrid * 2), yOffset);

                                idx++;
                                yOffset -= unitGrid;
                            }

                            // This undoes the last step, so yOffset is the y of the lowest left
                            // pin, where the right column starts.
                            yOffset += unitGrid;

                            // bottom row
                            if (_sides == 4) {
                                // The bottom row runs left to right. Afterwards xOffset is pulled
                                // back to the last pin's x, so the top row can run right to left
                                // from there.
                                for (int j = 0; j < columnCount && idx < MAX_PINS; j++) {
                                    _pinBucket[idx].Dragging = true;
                                    _pinBucket[idx].PinOri = PinOri.Top;

                                    _pinBucket[idx].Location = new Pnt(xOffset, rect.Bottom - (unitGrid * 2));

                                    idx++;
                                    xOffset += unitGrid;
                                }
                                xOffset -= unitGrid;
                            }

                            // right column
                            if (_sides > 1) {
                                // The right column runs bottom to top, mirroring the left column.
                                for (int j = 0; j < rowCount && idx < MAX_PINS; j++) {
                                    _pinBucket[idx].Dragging = true;
                                    _pinBucket[idx].PinOri = PinOri.Left;

                                    _pinBucket[idx].Location = new Pnt(rect.Right + (unitGrid * 2), yOffset);

                                    idx++;
                                    yOffset += unitGrid;
                                }
                            }

                            // top row
                            if (_sides == 4) {
                                for (int j = 0; j < columnCount && idx < MAX_PINS; j++) {
                                    _pinBucket[idx].Dragging = true;
                                    _pinBucket[idx].PinOri = PinOri.Bottom;

                                    _pinBucket[idx].Location = new Pnt(xOffset, rect.Top + (unitGrid * 2));

                                    idx++;
                                    xOffset -= unitGrid;
                                }
                            }

                            // force dragging of other pins off
                            for (int x = idx; x < MAX_PINS; x++) {
                                if (_pinBucket[x].Dragging) {
                                    _pinBucket[x].Dragging = false;
                                }
                            }

                        }
                    }

                    return true;
                case "EndDrag":
                    EndTool(false);
                    return true;
                case "ObjectAdded":
                case "ObjectRemoved":
                    return _prevTool.HandleMessage(msg);
                default:
                    // Any other message goes first to the shared PartWizCommon handler. The
                    // previous tool gets it only if that handler does not.
                    if (HandleMessage(_doc, _view, msg)) {
                        break;
                    }
                    return _prevTool.HandleMessage(msg);
            }
            return true;
        }

        #endregion
    }
}
