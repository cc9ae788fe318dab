/*
 * Byte bit flags for horizontal and vertical blocking, four compass bits, source and target marks,
 * plus combined masks.
 */
using System;
using Geom;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace Router {
    [Flags]
    enum SchMazeFlags : byte { None = 0x00, HBlocked = 0x01, VBlocked = 0x02, Blocked = 0x03, E = 0x04, N = 0x08, W = 0x10, S = 0x20, NEWS = 0x3C, Source = 0x40, Target = 0x80, Reset = 0xFC }
}
