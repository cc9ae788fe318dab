/*
 * Shared message handler for the part wizard. It adds or removes objects in the view's scene on
 * map and unmap messages, always reports the tab commands as available, and forwards mouse
 * coordinates and tab switches to the previous tool. It returns false for anything else so the
 * caller can handle it.
 */
using Framework;
using Framework.CadObject;
using System.Windows;
using CadCore;
using MelriRex;
using Geom;
using System.Windows.Controls;
using MelriRex.Controllers;
using MelriRex.Widgets;


namespace MelriRex.ToolProcs
{
    public class PartWizCommon
    {
        /// <summary>
        /// Receives the forwarded messages, so it must be assigned before "DisplayMouseCoords" or a
        /// tab command arrives.
        /// </summary>
        protected IHandleMessages _prevTool;

        #region IHandleMessages Members
        public bool HandleMessage(PartEditorController doc, PartWizView view, CadMsg msg)
        {
            switch (msg.Message)
            {
                case "UnmapObject":
                    DbBase itm = msg.Extra as DbBase;
                    view.RemoveObjectFromScene(itm);
                    return true;
                case "MapObject":
                    itm = msg.Extra as DbBase;
                    view.AddObjectToScene(itm);
                    return true;
                case "DisplayMouseCoords":
                    _prevTool.HandleMessage(msg);
                    return true;
                case "Can_SurfaceTab":
                case "Can_SMTab":
                case "Can_SPTab":
                case "Can_SSTab":
                case "Can_ASTab":
                    return true;
                case "SurfaceTab":
                case "SMTab":
                case "SPTab":
                case "SSTab":
                case "ASTab":
                    // The previous tool's own result is returned, so it decides whether the tab
                    // switch counts as handled.
                    return _prevTool.HandleMessage(msg);
                default:
                    return false;
            }
        }
        #endregion

    }
}
