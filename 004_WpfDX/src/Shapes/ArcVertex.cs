/*
 * Vertex layout for arcs: a position followed by outer extent, inner extent and angle pairs, 40
 * bytes in field order when marshalled.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct ArcVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 OuterExtent;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 InnerExtent;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 Angle;
    }
}
