/*
 * Vertex holding a homogeneous position and a UV texture coordinate pair, 24 bytes when
 * marshalled.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct TexturedPolyVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 8)]
        public Vector2 UV;
    }
}
