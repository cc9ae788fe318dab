/*
 * Bit flags with one bit per primitive kind, so several kinds can be combined into one value.
 */
using System;

namespace WpfDX.Renderers
{
    [Flags]
    public enum PrimFlag : int
    {
        None = 0,
        Circle = 0x1, Rect = 0x2, RoundedRect = 0x4, Line = 0x8,
        Poly = 0x10, Text = 0x20, Arc = 0x40, Grid = 0x80
    }
}
