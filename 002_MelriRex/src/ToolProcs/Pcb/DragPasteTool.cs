/*
 * Carries a set of pasted board objects along with the gridded cursor until a click places them or
 * a cancel drops them. The constructor copies the list, marks the handled objects as dragging and
 * shifts them so their combined bounds center on the cursor. Each Drag or MouseMove then shifts
 * every object by how far the cursor moved since the previous message, which _lastCursorLoc holds
 * between calls. On Click an undo frame named Paste is opened, the objects are attached to the
 * board and the frame is closed; on Cancel each object is unmapped, and both paths pop the tool
 * and reset the cursor.
 */
using System.Collections.Generic;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;

namespace MelriRex.ToolProcs.Pcb
{
   public class DragPasteTool : IHandleMessages
   {
      /// <summary>
      /// Supplies the view whose gridded cursor location drives every move, and the document whose
      /// root receives the pasted objects.
      /// </summary>
      private SelectTool _selTool;
      private PcbController _doc;

      private Rct _bounds;
      private Pnt _delta;
      /// <summary>
      /// Gridded cursor location at the previous move; moves use the difference from it, not
      /// absolute positions.
      /// </summary>
      private Pnt _lastCursorLoc;

      /// <summary>
      /// Private copy of the caller's list, so later changes to that list do not alter what is
      /// moved or committed.
      /// </summary>
      private List<DbBase> _pasteList;

      /// <summary>
      /// Moves one object by delta in place. A net moves through its children; classes not listed
      /// stay where they are.
      /// </summary>
      private void Shift(DbBase obj, Pnt delta)
      {
         // Pads go through the same Tie cast as ties, so a pad object must be a Tie.
         switch (obj.ClassId)
         {
            case DbClassId.PcbPad:
            case DbClassId.PcbTie:
               {
                  var tie = obj as Tie;
                  tie.Location += delta;
               }
               break;

            // A net is moved by moving each child, recursively, so nested nets move as well.
            case DbClassId.PcbNet:
               {
                  var net = obj as PcbNet;
                  foreach (var child in net.ChildList)
                  {
                     Shift(child, delta);
                  }
               }
               break;

            case DbClassId.PcbRoute:
               {
                  var route = obj as Route;
                  for (int n = 0; n < route.Count; n++)
                  {
                     // Each corner is copied, translated and written back through SetCornerLoc,
                     // keeping the route's corner count and order.
                     var p = new Pnt(route.GetCornerLoc(n));
                     p.Translate(delta);
                     route.SetCornerLoc(n, p);
                  }
               }
               break;

            case DbClassId.PcbComp:
               {
                  var comp = obj as Comp;
                  comp.Location += delta;
               }
               break;

            case DbClassId.PcbText:
               {
                  var text = obj as PcbText;
                  text.Location += delta;
               }
               break;

            case DbClassId.PcbPoly:
               {
                  var poly = obj as PcbPoly;
                  for (int i = 0; i < poly.Count; i++)
                  {
                     var p = new Pnt(poly.GetCorner(i).Pnt);
                     p.Translate(delta);
                     poly.SetCorner(i, new PolyPnt(p));
                  }
               }
               break;
         }
      }

      public DragPasteTool(List<DbBase> objList)
      {
         _pasteList = new List<DbBase>();
         _pasteList.AddRange(objList);

         // Requires the current controller to be a PcbController whose current view is a
         // PcbDesignView; either cast throws InvalidCastException otherwise.
         _doc = (PcbController)CadFramework.CurrentController;
         var view = (PcbDesignView)_doc.CurrentView;
         _selTool = view.SelectTool;
         // The bounds start invalid and grow only by the world bounds of each handled object.
         _bounds = new Rct();
         _bounds.Invalidate();

         //Collect the bounds and mark each object as dragging
         foreach (var obj in objList)
         {
            switch (obj.ClassId)
            {
               case DbClassId.PcbPad:
               case DbClassId.PcbNet:
               case DbClassId.PcbComp:
               case DbClassId.PcbRoute:
               case DbClassId.PcbTie:
               case DbClassId.PcbText:
               case DbClassId.PcbPoly:
                  {
                     _bounds.Union(obj.WorldBounds);
                     // Each handled object is shown, unselected, unhovered and flagged as dragging
                     // while the tool runs.
                     obj.Selected = false;
                     obj.Hovered = false;
                     obj.Dragging = true;
                     obj.Hidden = false;
                  }
                  break;
            }
         }

         // Moves the bounds center onto the gridded cursor: with the cursor at (500, 300) and the
         // center at (100, 100), every object shifts by (400, 200).
         _delta = _selTool._view.CurrentGriddedLoc - _bounds.Center;
         // Later moves measure from here, so the first MouseMove shifts only by how far the cursor
         // has moved since construction.
         _lastCursorLoc = _selTool._view.CurrentGriddedLoc;

         DbBase.BeginQueueChanges();
         foreach (var obj in objList)
         {
            Shift(obj, _delta);
         }
         DbBase.EndQueueChanges(false);
      }

      /// <summary>
      /// Called with true only after Click has opened the Paste undo frame, which this method
      /// closes; with false no undo frame is touched.
      /// </summary>
      private void EndTool(bool recordChange)
      {
         if (recordChange)
         {
            // The first pass attaches each non-route object to the document root and clears its
            // dragging flag.
            foreach (var obj in _pasteList)
            {
               switch (obj.ClassId)
               {
                  case DbClassId.PcbPad:
                  case DbClassId.PcbNet:
                  case DbClassId.PcbComp:
                  case DbClassId.PcbTie:
                  case DbClassId.PcbText:
                  case DbClassId.PcbPoly:
                     _selTool.doc.RootObj.AddChild(obj);
                     obj.Dragging = false;
                     break;
               }
            }

            //Each route is added to the net of its start.
            foreach (var obj in _pasteList)
            {
               // Runs after the first pass, so a net pasted in the same batch is already under the
               // root before its routes join it; routes are added only here.
               switch (obj.ClassId)
               {
                  case DbClassId.PcbRoute:
                     Route route = obj as Route;
                     route.Start.Net.AddChild(route);
                     obj.Dragging = false;
                     break;
               }
            }

            // Closes the frame opened in the Click case.
            CadFramework.CurrentController.CloseUndoFrame(true);
         }
         else
         {
            foreach (var obj in _pasteList)
            {
               // On cancel the pasted objects are removed from the document's object map instead
               // of being attached.
               _doc.UnmapObject(obj, -1);
            }
         }
         // The tool is popped before the cursor reset and before the Click case sends EditPaste.
         Dispatcher.PopTool();

         // Turn off whatever cursor we did before.
         _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("DragPasteTool_Select"));
      }

      public bool HandleMessage(CadMsg msg)
      {
         switch (msg.Message)
         {
            case "Cancel":
               EndTool(false);
               return true;

            case "Drag":
            case "MouseMove":
               {
                  // Relative move: from (500, 300) to (600, 300) gives (100, 0) for every object;
                  // the stored location is updated only after all shifts.
                  Pnt delta = _selTool._view.CurrentGriddedLoc - _lastCursorLoc;
                  foreach (var obj in _pasteList)
                  {
                     Shift(obj, delta);
                  }
                  _lastCursorLoc = _selTool._view.CurrentGriddedLoc;
               }
               return true;

            case "Click":
            {
               // Must be opened before EndTool(true), which closes the frame after the objects are
               // attached.
               CadFramework.CurrentController.OpenUndoFrame("Paste");
               EndTool(true);
               CadFramework.Mapper.SendMessage("EditPaste", null);
               return true;
            }
         }
         // Any other message is left unhandled.
         return false;
      }
   }
}
