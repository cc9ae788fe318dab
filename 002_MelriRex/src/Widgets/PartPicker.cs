/*
 * Declares callback types for reporting a chosen PartNumFam or a Framework CadObject.PartType.
 */
using System.Windows.Controls;
using System.Windows;
using Framework;
using System.Windows.Threading;

namespace MelriRex.Widgets {
    public delegate void PartSelectedProc(PartNumFam pn);
    public delegate void PartTypeSelectedProc(Framework.CadObject.PartType pn);

}
