/*
 * Vertex holding a homogeneous position and a 3D normal, 28 bytes when marshalled.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    public struct OpenPrismVertex
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 16)]
        public Vector4 Position;
        [MarshalAs(UnmanagedType.Struct, SizeConst = 12)]
        public Vector3 Normal;
    };

}
