/*
 * Groups the Direct3D 11 device, context and render target with the projection, LOD, pixel size
 * and colour table; as a struct it is copied whenever it is passed.
 */
namespace WpfDX.Renderers
{
    public struct RenderState
    {
        public SharpDX.Direct3D11.Device Device;
        public SharpDX.Direct3D11.RenderTargetView RenderView;
        public SharpDX.Direct3D11.DeviceContext Context;
        public SharpDX.Matrix ProjectionMatrix;
        public float LOD;
        public float PixelSize;
        /// <summary>
        /// Colour table that vertices index into through their colour fields.
        /// </summary>
        public SharpDX.Color4[] Colors;
    }

}
