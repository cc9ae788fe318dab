/*
 * Lists six column kinds, each with an explicit code from 0 to 5, so reordering the members keeps
 * every code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Media;
using Geom;
using Framework.CadObject;
using Framework.Undo;

namespace Framework.CadObject
{
    public enum DbColumnType
    {
        Atomic = 0,
        Unit = 1,
        Pnt = 2,
        Color = 3,
        ObjRef = 4,
        ObjList = 5,
    }
}
