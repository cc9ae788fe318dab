/*
 * Declares a parameterless ChangeAction delegate, a ProjectAccess enum with explicit codes 0 to 6,
 * and MsgFlags, a set of single-bit flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Geom;
using Framework.CadObject;
using Framework.Undo;

namespace Framework.CadObject
{
    public delegate void ChangeAction();
}

namespace Framework
{
    public enum ProjectAccess
    {
        Owner = 0,
        Guest = 1,
        ReadOnly = 2,
        ReadWrite = 3,
        Locked = 4,
        ReadOnlySample = 5,
        CheckedOut = 6
    }

    /// <summary>
    /// Each member is one bit and 0x04 and 0x08 are skipped, so members combine with OR without
    /// overlap, e.g. FromMenu | BtnClick = 0x12.
    /// </summary>
    [Flags]
    public enum MsgFlags
    {
        None = 0x00,
        FromAccel = 0x01,
        FromMenu = 0x02,
        BtnClick = 0x10,
        ComboChanged = 0x20,
        EditLostFocus = 0x40,
        EditGotFocus = 0x80,
        EditChanged = 0x100,
        Checked = 0x200,
        Unchecked = 0x400,
    }
}
