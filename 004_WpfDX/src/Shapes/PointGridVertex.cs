/*
 * Vertex layout that DXPointGrid fills: the position with layer in Z, the colour and fill indices,
 * the offset from the corner and the spacing, 40 bytes in all.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct PointGridVertex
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
