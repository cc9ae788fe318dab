/*
 * Gives a DirectX scene a perspective camera that the mouse wheel moves along Z and a right-button
 * drag pans. InitCamera must run before the wheel or move handlers touch the camera. The
 * right-button press records a start point that each later move compares against.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SharpDX.WPF;
using SharpDX.WPF.Cameras;

namespace MelriRex.DXView
{
    public abstract class DX3DSceneBase<T> : DXSceneBase<T> where T:D3D
    {
        private SharpDX.Vector3 LookAt { get; set; }
        private SharpDX.Vector3 Eye { get; set; }

        const float zNear = 1000;
        const float zFar = 10000;

        ModelViewerCamera camera;

        /// <summary>
        /// Derived from the camera's Z distance divided by the larger window side and by DPI, so
        /// its sign follows the camera's Z.
        /// </summary>
        protected float PixelSize { get { return 1.8f * camera.Position.Z / Math.Max(WindowWidth, WindowHeight) / DPI; } }

        protected SharpDX.Matrix WorldViewProjection { get { return camera.World * camera.View * camera.Projection; } }

        protected void InitCamera()
        {
            // A repeat call only reattaches the existing camera, so its current position and zoom
            // are kept.
            if (camera != null)
            {
                Renderer.Camera = camera;
                return;
            }

            Renderer.Camera =camera=new ModelViewerCamera();

            Eye = new SharpDX.Vector3(0.0f, 0.0f, -5500.0f);
            LookAt = new SharpDX.Vector3(0.0f, 0.0f, 0.0f);

            camera.SetViewParams(Eye, LookAt);
            camera.SetProjParams(SharpDX.MathUtil.PiOverFour, WindowWidth / WindowHeight, 1, -1);
            camera.SetScalers(1.0f, -1.0f);
        }

        bool CheckZ(float z)
        {
            // Only distances strictly between 1000 and 10000 from the origin pass, whichever side
            // of it the camera is on.
            return Math.Abs(z) > zNear && Math.Abs(z) < zFar;
        }
        SharpDX.Vector3 ScreenToScene(Vector point)
        {
            // X is negated and both axes scaled by 5, so dragging 10 pixels right gives -50 in X.
            return new SharpDX.Vector3(-(float)point.X, (float)point.Y, 0) * 5f;
        }


        public override void OnMouseWheel(UIElement ui, MouseWheelEventArgs e)
        {
            if (camera != null)
            {
                // A step that would leave the range is dropped, not clamped: at Z -5500 a delta of
                // 120 gives -5380, which passes.
                if (CheckZ(camera.Position.Z + e.Delta))
                    camera.Position = new SharpDX.Vector3(camera.Position.X, camera.Position.Y, camera.Position.Z + e.Delta);
            }
        }

        Point oldPos;

        public override void OnMouseDown(UIElement ui, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                oldPos = e.GetPosition(ui);
            }                
            base.OnMouseDown(ui, e);
        }
        public override void OnMouseMove(UIElement ui, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var pos = e.GetPosition(ui);
                var vec = ScreenToScene(pos - oldPos);
                oldPos = pos;

                // Shifting eye and target by the same vector pans without turning the view.
                camera.Position = camera.Position + vec;
                camera.LookAt = camera.LookAt + vec;
                return;
            }
            base.OnMouseMove(ui, e);
        }
    }
}
