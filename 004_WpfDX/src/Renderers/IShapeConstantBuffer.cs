/*
 * Contract for a shape that sets up its Direct3D constant buffer from the given RenderState.
 */
using WpfDX.Shapes;
using SharpDX.Direct3D11;

namespace WpfDX.Renderers
{
    public interface IShapeConstantBuffer
    {
        void InitConstantBuffer(RenderState state);
    }

}
