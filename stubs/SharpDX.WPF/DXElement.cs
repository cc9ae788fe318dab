// Stand-in for SharpDX.WPF's DXElement and FPS. DXElement hosts a renderer: it resets it when its
// size changes, renders it when it is drawn or invalidated, and passes mouse and key input on.
// The renderer's pixels are not shown; the element paints a transparent face so it takes input.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SharpDX.WPF
{
    public class DXElement : FrameworkElement
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private IDirect3D renderer;

        public DXElement()
        {
            Focusable = true;
        }

        public IDirect3D Renderer
        {
            get { return renderer; }
            set
            {
                renderer = value;
                if (renderer != null && IsLoaded)
                    renderer.Reset(Args());
                InvalidateVisual();
            }
        }

        public bool IsHighQuality { get; set; }

        /// <summary>
        /// Asks for a new frame.
        /// </summary>
        public void Invalidate()
        {
            InvalidateVisual();
        }

        private DrawEventArgs Args()
        {
            return new DrawEventArgs
            {
                RenderSize = RenderSize,
                DPI = (float)VisualTreeHelper.GetDpi(this).PixelsPerDip,
                TotalTime = clock.Elapsed
            };
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (renderer != null)
                renderer.Reset(Args());
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (renderer != null)
                renderer.Render(Args());
        }

        private IInteractiveDirect3D Input { get { return renderer as IInteractiveDirect3D; } }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (Input != null) Input.OnMouseDown(this, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Input != null) Input.OnMouseMove(this, e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (Input != null) Input.OnMouseUp(this, e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Input != null) Input.OnMouseWheel(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (Input != null) Input.OnKeyDown(this, e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (Input != null) Input.OnKeyUp(this, e);
        }
    }

    /// <summary>
    /// Frames per second, updated about once a second from the frame times given.
    /// </summary>
    public class FPS
    {
        private TimeSpan start;
        private int frames;

        public double Value { get; private set; }

        public void AddFrame(TimeSpan totalTime)
        {
            frames++;
            double seconds = (totalTime - start).TotalSeconds;
            if (seconds >= 1)
            {
                Value = frames / seconds;
                frames = 0;
                start = totalTime;
            }
        }
    }
}
