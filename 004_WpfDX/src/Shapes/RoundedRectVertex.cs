/*
 * Vertex layout for rounded rectangles: a position with outer and inner extent pairs, 32 bytes in
 * field order.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct RoundedRectVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 OuterExtent;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 InnerExtent;
    }
}
