using System;
using System.Runtime.InteropServices;

namespace WpfDX.Shapes
{
    /// <summary>
    /// A shape drawn from its own vertex and index buffers. The base has no vertices, so its
    /// getters report none; shapes override them and fall back here while theirs are missing.
    /// </summary>
    public abstract class DXShape : DXObject
    {
        protected uint[] indices;

        public virtual byte[] GetVertices()
        {
            return new byte[0];
        }

        public virtual int GetVerticesSize()
        {
            return 0;
        }

        public virtual int GetVerticesCount()
        {
            return 0;
        }

        /// <summary>
        /// Turns the shape by angle radians about the shape's own pivot.
        /// </summary>
        public virtual void Rotate(float angle)
        {
        }

        /// <summary>
        /// Marshals one vertex struct into its unmanaged byte layout, as the vertex buffer takes it.
        /// </summary>
        public byte[] VertexToBytes<T>(T vertex) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(vertex, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }
    }
}
