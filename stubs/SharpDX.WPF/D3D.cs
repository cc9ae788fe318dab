// Stand-in for SharpDX.WPF's renderer types (IDirect3D, IInteractiveDirect3D, DrawEventArgs, D3D,
// D3D11_MSAA). D3D11_MSAA makes a real Direct3D 11 device and an off-screen render target, so
// scenes can set states and clear, but nothing reaches the screen (no D3DImage bridge).
using System;
using System.Windows;
using System.Windows.Input;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.WPF.Cameras;
using Device = SharpDX.Direct3D11.Device;

namespace SharpDX.WPF
{
    public interface IDirect3D
    {
        void Reset(DrawEventArgs args);
        void Render(DrawEventArgs args);
    }

    public interface IInteractiveDirect3D : IDirect3D
    {
        void OnMouseDown(UIElement ui, MouseButtonEventArgs e);
        void OnMouseMove(UIElement ui, MouseEventArgs e);
        void OnMouseUp(UIElement ui, MouseButtonEventArgs e);
        void OnMouseWheel(UIElement ui, MouseWheelEventArgs e);
        void OnKeyDown(UIElement ui, KeyEventArgs e);
        void OnKeyUp(UIElement ui, KeyEventArgs e);
    }

    /// <summary>
    /// One frame: the element's size, its DPI scale (1 at 96 dpi) and the time since it started.
    /// </summary>
    public class DrawEventArgs : EventArgs
    {
        public Size RenderSize { get; set; }
        public float DPI { get; set; }
        public TimeSpan TotalTime { get; set; }
    }

    /// <summary>
    /// A renderer: Render raises Rendering, where the scene draws the frame.
    /// </summary>
    public abstract class D3D : IInteractiveDirect3D, IDisposable
    {
        public event EventHandler<DrawEventArgs> Rendering;

        public ModelViewerCamera Camera { get; set; }

        public virtual void Reset(DrawEventArgs args)
        {
        }

        public virtual void Render(DrawEventArgs args)
        {
            if (Rendering != null)
                Rendering(this, args);
        }

        public virtual void OnMouseDown(UIElement ui, MouseButtonEventArgs e) { }
        public virtual void OnMouseMove(UIElement ui, MouseEventArgs e) { }
        public virtual void OnMouseUp(UIElement ui, MouseButtonEventArgs e) { }
        public virtual void OnMouseWheel(UIElement ui, MouseWheelEventArgs e) { }
        public virtual void OnKeyDown(UIElement ui, KeyEventArgs e) { }
        public virtual void OnKeyUp(UIElement ui, KeyEventArgs e) { }

        public virtual void Dispose()
        {
        }
    }

    public class D3D11_MSAA : D3D
    {
        private Texture2D target;

        public Device Device { get; private set; }
        public RenderTargetView RenderTargetView { get; private set; }

        /// <summary>
        /// Takes the hardware device, else the WARP software device.
        /// </summary>
        public D3D11_MSAA()
        {
            try
            {
                Device = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport);
            }
            catch (SharpDXException)
            {
                Device = new Device(DriverType.Warp, DeviceCreationFlags.BgraSupport);
            }
        }

        /// <summary>
        /// Makes a render target of the frame's size (one sample, at least 1 x 1).
        /// </summary>
        public override void Reset(DrawEventArgs args)
        {
            DisposeTarget();
            var desc = new Texture2DDescription
            {
                Width = Math.Max(1, (int)args.RenderSize.Width),
                Height = Math.Max(1, (int)args.RenderSize.Height),
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.B8G8R8A8_UNorm,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource
            };
            target = new Texture2D(Device, desc);
            RenderTargetView = new RenderTargetView(Device, target);
        }

        public override void Render(DrawEventArgs args)
        {
            if (RenderTargetView == null)
                Reset(args);
            Device.ImmediateContext.OutputMerger.SetTargets(RenderTargetView);
            Device.ImmediateContext.Rasterizer.SetViewport(0, 0, (float)args.RenderSize.Width, (float)args.RenderSize.Height);
            base.Render(args);
            Device.ImmediateContext.Flush();
        }

        public override void Dispose()
        {
            DisposeTarget();
            if (Device != null)
                Device.Dispose();
            Device = null;
        }

        private void DisposeTarget()
        {
            if (RenderTargetView != null)
                RenderTargetView.Dispose();
            if (target != null)
                target.Dispose();
            RenderTargetView = null;
            target = null;
        }
    }
}
