/*
 * Event data that carries the active SchSection; only this assembly can create it, because the
 * constructor is internal.
 */
using System;
using Framework.CadObject.Sch;

namespace MelriRex.Widgets
{
    public class SymViewerEventArgs : EventArgs
    {
        public SchSection ActiveSection { get; set; }

        internal SymViewerEventArgs(SchSection sec)
        {
            ActiveSection = sec;
        }
    }
}
