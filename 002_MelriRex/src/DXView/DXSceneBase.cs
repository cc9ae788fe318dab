/*
 * Base for Direct3D scenes that wrap a renderer of type T. It subscribes to the renderer's
 * Rendering event, caches the render size and DPI on each frame, and then calls the abstract
 * RenderScene. Render, Reset and keyboard and mouse input are passed on to the current renderer
 * and are dropped while none is set. Subclasses that override the input handlers replace this
 * forwarding.
 */
using System.CodeDom;
using Framework;
using static Framework.CadFramework;
using Geom;
using MelriRex.View;
using WpfDX;
using SharpDX.WPF;

namespace MelriRex.DXView
{
    public abstract class DXSceneBase<T> : IInteractiveDirect3D where T : D3D
    {
        private T context = null;
        public abstract void RenderScene(DrawEventArgs args);


        public virtual T Renderer
        {
            get { return context; }
            set
            {
                // Swapping renderers unhooks and detaches the old one before storing the new one,
                // so the scene is never subscribed to two renderers; assigning null only detaches.
                if (Renderer != null)
                {
                    Renderer.Rendering -= ContextRendering;
                    Detach();
                }
                context = value;
                if (Renderer != null)
                {
                    Renderer.Rendering += ContextRendering;
                    Attach();
                }
            }
        }


        public FPS FPS { get; set; }

        public bool ForceRender { get; set; }

        protected float WindowWidth { get; set; }
        protected float WindowHeight { get; set; }
        protected float DPI { get; set; }


        /// <summary>
        /// Size and DPI are stored before RenderScene, so the scene and any zoom math that reads
        /// them use the current frame's values.
        /// </summary>
        void ContextRendering(object aCtx, DrawEventArgs args)
        {           
            WindowHeight = (float) args.RenderSize.Height;
            WindowWidth = (float) args.RenderSize.Width;
            DPI = args.DPI;
            RenderScene(args);
        }




        protected virtual void Attach()
        {
        }

        protected virtual void Detach()
        {
        }

        /// <summary>
        /// Explicit interface members run only through an IDirect3D reference, and each forwards to
        /// the renderer when one is set.
        /// </summary>
        void IDirect3D.Reset(DrawEventArgs args)
        {
            if (Renderer != null) Renderer.Reset(args);
        }

        void IDirect3D.Render(DrawEventArgs args)
        {
            if (Renderer != null) Renderer.Render(args);
        }

        public virtual void OnKeyDown(System.Windows.UIElement ui, System.Windows.Input.KeyEventArgs e)
        {
            if (Renderer != null) Renderer.OnKeyDown(ui, e);
        }

        public virtual void OnKeyUp(System.Windows.UIElement ui, System.Windows.Input.KeyEventArgs e)
        {
            if (Renderer != null) Renderer.OnKeyUp(ui, e);
        }

        public virtual void OnMouseDown(System.Windows.UIElement ui, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Renderer != null) Renderer.OnMouseDown(ui, e);
        }

        public virtual void OnMouseMove(System.Windows.UIElement ui, System.Windows.Input.MouseEventArgs e)
        {
            if (Renderer != null) Renderer.OnMouseMove(ui, e);
        }

        public virtual void OnMouseUp(System.Windows.UIElement ui, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Renderer != null) Renderer.OnMouseUp(ui, e);
        }

        public virtual void OnMouseWheel(System.Windows.UIElement ui, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (Renderer != null) Renderer.OnMouseWheel(ui, e);
        }

    }
}
