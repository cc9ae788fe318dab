/*
 * Vertex layout for circles: a position, a pair of colour values and outer and inner extents, 40
 * bytes in field order when marshalled.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct CircleVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 Colors;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 OuterExtent;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 InnerExtent;
    }
}
