/*
 * Holds the document and view shared by the selection-based tools, which pass unhandled messages
 * here.
 */
using System.Windows;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using MelriRex.Forms;

namespace MelriRex.ToolProcs
{
    public class SelectToolBase : IHandleMessages
    {
        public CommonController doc; //Document object
        public CommonPcbView _view; //View object

        /// <summary>
        /// Returns false, reporting every message as unhandled; subclasses override it.
        /// </summary>
        public virtual bool HandleMessage(CadMsg msg)
        {
            return false;
        }
    }
}
