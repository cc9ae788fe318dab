/*
 * Vertex layout for grids: a position, a colour pair, an outer extent and a grid size pair, 40
 * bytes in field order when marshalled.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct GridVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 Colors;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 OuterExtent;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 GridSize;
    }
}
