using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using Geom;
using Framework.CadObject;
using Framework.Undo;
using CadCore;

namespace Framework
{
    public class CadView:IHandleMessages, IHandlePropChanges
    {
        #region Properties
        /// <summary>
        /// The view holds onto a reference to a visual element so that the view can arrange to draw 
        /// childen elements onto the visual surface.
        /// </summary>
        public FWElement RootElement { get; set; }
        #endregion

        #region "Message Handling"
        /// <summary>
        /// Handle messages that target the view or for updating the UI.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public virtual bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "ViewActivated":
                    {
                        // The root element is read and the result discarded; activation is still
                        // reported as handled.
                        _ = RootElement;
                        return true;
                    }
            }
            return false;
        }
        #endregion

        public virtual void UnmapObject(ICadObject obj)
        {
        }

        public virtual void MapObject(ICadObject obj)
        {
        }

        public virtual void RefreshObject(ICadObject obj)
        {

        }

        public virtual void PropChanged(ICadObject obj, Int32 propId, Object oldVal)
        {

        }

        public virtual void AddDebugRect(Rct r, CadColor color)
        {

        }

        public virtual void ClearDebugRects()
        {

        }

    }
}
