/*
 * Turns window mouse input into 2D view changes and editing messages for a Direct3D scene, and
 * keeps an orthographic projection in step with the current view center and radius. ZoomTo derives
 * the per-pixel size and Projection from the window size and DPI that the base class caches on
 * each render, so it needs a frame to have recorded those values first. The mouse handlers act on
 * the view given to SetView. Left-button presses become Click, DoubleClick, BeginDrag, Drag,
 * EndDrag and MouseMove messages sent through Mapper, the right button or Shift pans the view, and
 * the wheel asks the view to zoom about the cursor. The handlers share button and drag flags
 * across calls, so they rely on down, move and up events arriving in order.
 */
using System;
using System.CodeDom;
using Framework;
using static Framework.CadFramework;
using Geom;
using MelriRex.View;
using MelriRex.View.PcbDesignView;
using MelriRex.View.SchDesignView;
using WpfDX;
using SharpDX;
using SharpDX.WPF;

namespace MelriRex.DXView
{
    public abstract class DX2DSceneBase<T> : DXSceneBase<T> where T : D3D
    {
        protected float PixelSize { get; set; }

        protected Vector2 ViewCenter { get; set; }


        /// <summary>
        /// Half-extent of the visible area in DirectX coordinates; it starts at one inch converted
        /// through the geometry helpers and is replaced on each ZoomTo.
        /// </summary>
        float viewRadius = Geom.Geom.InchToUnit(1.0).ToDXCoord();
        protected float ViewRadius
        {
            get { return viewRadius; }
            set
            {
                viewRadius = value;
            }
        }

        /// <summary>
        /// Level-of-detail factor exposed through LOD; it stays 0.8 until ZoomTo recomputes it for
        /// a PCB or schematic view, after which it lies between 0.05 and 0.95.
        /// </summary>
        private float lod = 0.8f;

        public float LOD
        {
            get { return lod; }
            set
            {
                lod = value;
            }
        }

        /// <summary>
        /// Per-axis pixel size in scene units, set by ZoomTo; ScreenToUnits uses its larger
        /// component, so it reads zero until the first ZoomTo.
        /// </summary>
        Vector2 pixelSize = Vector2.Zero;

        protected Matrix Projection { get; set; }

        /// <summary>
        /// Target of every mouse handler; each handler returns at once while it is null, so SetView
        /// must be called before input has any effect.
        /// </summary>
        private IGraphicView view;

        public void SetView(IGraphicView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Stores the new center and radius, then derives pixel sizes and the projection. Example
        /// with radius 500 in an 800 by 600 window: pixelSize.X is 1000/600 ≈ 1.667, pixelSize.Y is
        /// 1000/800 = 1.25 and renderRadius is 400, so the projection spans center.X ± 666.7 and
        /// center.Y ± 500. The window size comes from the last render, so it must be nonzero.
        /// </summary>
        public void ZoomTo(Vector2 center, float radius)
        {
            ViewCenter = center;
            ViewRadius = radius;

            pixelSize.X = ViewRadius * 2 / WindowHeight;
            pixelSize.Y = ViewRadius * 2 / WindowWidth;
            // PixelSize keeps only the larger axis value and divides it by DPI, giving one figure
            // for both axes.
            PixelSize = Math.Max(pixelSize.X, pixelSize.Y) / DPI;
            // Half of the longer window side in pixels; both projection extents come from this one
            // radius, each scaled by its own axis's pixel size.
            var renderRadius = WindowWidth > WindowHeight ? WindowWidth / 2.0f : WindowHeight / 2.0f;

            Projection = Matrix.OrthoOffCenterRH(ViewCenter.X - renderRadius * pixelSize.X, ViewCenter.X + renderRadius * pixelSize.X,
              ViewCenter.Y - renderRadius * pixelSize.Y, ViewCenter.Y + renderRadius * pixelSize.Y, 0.0f, 1.0f);
            
            // Only PCB and schematic views get a LOD recomputed from the radius and clamped to
            // 0.05–0.95; any other view keeps its previous LOD.
            if (view is CommonPcbView)
            {
                var newLod = Math.Min(0.95f, Math.Max(0.05f, LagrangeInterpolation(radius)));
                     lod = (float)newLod;
                return;
            }

            if (view is CommonSchDesignView)
            {
               
                    var newLod = Math.Min(0.95f, Math.Max(0.05f, LagrangeInterpolation(radius)));
                        lod =(float) newLod;
               
            }
        }

        private double CubicInterpolation(double radius)
        {
            radius /= 1000.0;
            return (-8590.0 * radius * radius + 196459.0 * radius - 8300) / 557200.0;
        }

        /// <summary>
        /// Linear map from the radius in thousands to a LOD value. Radius 1000 gives (70 + 17) /
        /// 240 ≈ 0.3625 and radius 2000 gives 157 / 240 ≈ 0.654. The 0.95 clamp in ZoomTo takes
        /// over from about radius 3014 upward.
        /// </summary>
        private double LagrangeInterpolation(double radius)
        {
            radius /= 1000.0;
            return (70.0 * radius + 17.0 ) / 240.0;
        }

        /// <summary>
        /// 将屏幕坐标转换为场景坐标
        /// </summary>
        public Pnt ScreenToUnits(System.Windows.Point point)
        {
            // Screen Y points down and design Y points up, so the Y offset is subtracted; both
            // axes use the larger per-pixel size, which spans the shorter side.
            var scale = Math.Max(pixelSize.X, pixelSize.Y);
            // Example: with center (0, 0), scale 2 and an 800 by 600 window, the screen point
            // (500, 200) maps to x = 200 and y = 200 before MilToUnit.
            var x = ViewCenter.X + (point.X - WindowWidth / 2) * scale;
            var y = ViewCenter.Y - (point.Y - WindowHeight / 2) * scale;
            return new Pnt(Geom.Geom.MilToUnit(x), Geom.Geom.MilToUnit(y));
        }

        /// <summary>
        /// 取消视场的移动
        /// </summary>
        public void CancelPan()
        {
            // Clears both the view's and this scene's right-button state, so a later move no
            // longer pans and a later right release does nothing.
            view.RightButtonDown = false;
            rightDragging = false;
        }
        private System.DateTime leftTime;
        private System.DateTime rightTime;
        private System.DateTime leftUpTime;
        private bool leftButtonDown;
        /// <summary>
        /// dragging becomes true once a left press moves past the threshold, and it makes the
        /// release send EndDrag instead of Click; leftButtonDown is set only when the view allows
        /// dragging.
        /// </summary>
        private bool dragging;
        private bool rightDragging;
        private System.Windows.Point rightDownLoc; 
        /// <summary>
        /// Every press first cancels any pan in progress. A left press while the mouse is locked
        /// only unlocks it and sends nothing. Otherwise the view's current screen, design and
        /// gridded locations are copied as the drag start points.
        /// </summary>
        public override void OnMouseDown(System.Windows.UIElement ui, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(view==null)
            {
                return;
            }
            CancelPan();
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                if (view.MouseLocked)
                {
                    view.MouseLocked = false;
                    return;
                }
                leftTime = System.DateTime.Now;
                view.DragStartScreenLoc = view.CurrentScreenLoc;
                view.DragStartLoc = view.CurrentLoc;
                view.GriddedDragStartLoc = view.CurrentGriddedLoc;
                if (!view.DraggingAllowed)
                {
                    // Without dragging, messages go out on the press itself: one click sends
                    // Click, two send DoubleClick, and higher click counts send nothing.
                    // leftButtonDown stays false, so the matching release is ignored.
                    if (e.ClickCount == 1)
                    {
                        Mapper.SendMessage("Click");
                        return;
                    }
                    if (e.ClickCount == 2)
                    {
                        Mapper.SendMessage("DoubleClick");
                        return;
                    }
                }
                else
                {
                    ((System.Windows.UIElement)e.OriginalSource).CaptureMouse();
                    leftTime = System.DateTime.Now;
                    // In drag mode nothing is sent yet; OnMouseMove and OnMouseUp later decide
                    // between a drag and a click.
                    dragging = false;
                    leftButtonDown = true;
                }
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                // The right button captures the mouse and marks the view for panning;
                // rightDragging later records whether any movement happened before the release.
                rightDownLoc = view.CurrentScreenLoc;
                ((System.Windows.UIElement)e.OriginalSource).CaptureMouse();
                     rightTime = System.DateTime.Now;
                    rightDragging = false;
                    view.RightButtonDown=true;
               
                    e.Handled = true;
                 
            }


        }

        /// <summary>
        /// Updates the view's screen, design and gridded positions and its modifier flags, then
        /// either pans or sends a message. The previous screen location is read before it is
        /// overwritten, because both pan branches need the delta between the two.
        /// </summary>
        public override void OnMouseMove(System.Windows.UIElement ui, System.Windows.Input.MouseEventArgs e)
        {
            if (view == null)
            {
                return;
            }
            if (view.MouseLocked)
            {
                return;
            }
            System.Windows.Point lastScreenLocation = view.CurrentScreenLoc;
            view.CurrentScreenLoc = e.GetPosition(ui);
            view.CurrentLoc = view.ScreenToUnits(view.CurrentScreenLoc);
            // Ctrl skips grid snapping unless the view allows only gridded moves; otherwise a copy
            // of the point is snapped to the grid size.
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0 && !view.OnlyGridMoves)
            {
                view.CurrentGriddedLoc = view.CurrentLoc;
            }
            else
            {
                Pnt pnt = new Pnt(view.CurrentLoc);
                pnt.SnapToGrid(view.GridSize);
                view.CurrentGriddedLoc = pnt;
            }
            view.AltDown = ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt);
            view.CtrlDown = ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control);
            view.ShiftDown = ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift);
            if (view.RightButtonDown)
            {
                // The X delta is last minus current while the Y delta is current minus last,
                // because screen Y grows downward. Example: a 10-pixel move to the right with
                // UnitsPerPix 254 gives a pan of (-2540, 0); the int cast truncates fractions
                // toward zero.
                double panDx = lastScreenLocation.X - view.CurrentScreenLoc.X;
                double panDy = view.CurrentScreenLoc.Y - lastScreenLocation.Y;
                Pnt pan = new Pnt((int)(panDx * view.UnitsPerPix), (int)(panDy * view.UnitsPerPix));
                view.Pan(pan);
                rightDragging = true;
            }
            else if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
            {
                double panDx = lastScreenLocation.X - view.CurrentScreenLoc.X;
                double panDy = view.CurrentScreenLoc.Y - lastScreenLocation.Y;
                Pnt pan = new Pnt((int)(panDx * view.UnitsPerPix), (int)(panDy * view.UnitsPerPix));
                view.Pan(pan);
            }
            else if (leftButtonDown && view.DraggingAllowed)
            {
                if (dragging)
                {
                    Mapper.SendMessage("Drag");
                }
                else
                {
                    // The threshold uses the sum of the X and Y distances. A move of 4 right and 3
                    // down totals 7 and starts the drag, sending BeginDrag instead of MouseMove
                    // for that event.
                    double dragDx = System.Math.Abs(view.CurrentScreenLoc.X - view.DragStartScreenLoc.X);
                    double dragDy = System.Math.Abs(view.CurrentScreenLoc.Y - view.DragStartScreenLoc.Y);
                    double dragDistance = dragDx + dragDy;
                    if(dragDistance>=7)
                    {
                        dragging = true;
                        Mapper.SendMessage("BeginDrag");
                        return;
                    }
                    Mapper.SendMessage("MouseMove");
                }
            }
            else
            {
                Mapper.SendMessage("MouseMove");
            }
        }

        /// <summary>
        /// Ends a left or right press started in this scene and releases capture from the event
        /// source, or from ui when the source is null.
        /// </summary>
        public override void OnMouseUp(System.Windows.UIElement ui, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (view == null)
            {
                return;
            }
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // Only presses made in drag mode set leftButtonDown, so a release after a non-drag
                // press or after an unlock click sends nothing here.
                if (!leftButtonDown)
                {
                    return;
                }
                if (e.OriginalSource != null)
                {
                    ((System.Windows.UIElement)e.OriginalSource).ReleaseMouseCapture();
                }
                else if (ui != null)
                {
                    ui.ReleaseMouseCapture();
                }
                leftButtonDown = false;
                if (view.DraggingAllowed)
                {
                    Mapper.SendMessage(dragging ? "EndDrag" : "Click");
                }
                else
                {
                    Mapper.SendMessage("Click");
                }
                // A second release within 300 ms of the previous one sends DoubleClick after the
                // Click or EndDrag already sent, so a fast double click yields Click, Click,
                // DoubleClick.
                if ((System.DateTime.Now - leftUpTime).TotalMilliseconds < 300.0)
                {
                    Mapper.SendMessage("DoubleClick");
                }
                leftUpTime = System.DateTime.Now;
                dragging = false;
                return;
            }
            if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                if (!view.RightButtonDown)
                {
                    return;
                }
                if (e.OriginalSource != null)
                {
                    ((System.Windows.UIElement)e.OriginalSource).ReleaseMouseCapture();
                }
                else if (ui != null)
                {
                    ui.ReleaseMouseCapture();
                }
                view.RightButtonDown = false;
                // A right click without movement leaves the event unhandled, so WPF keeps routing
                // it to other handlers; after a drag, a zero pan is issued and the event is marked
                // handled.
                if (!rightDragging)
                {
                    return;
                }
                view.Pan(new Pnt(0, 0));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Zooms about the cursor. The point under the cursor stays fixed because the center moves
        /// by the cursor's offset times the change in radius. After the mouse unlock, views that
        /// are not CommonView are ignored, and a zero delta changes nothing.
        /// </summary>
        public override void OnMouseWheel(System.Windows.UIElement ui, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (view == null)
            {
                return;
            }
            if (view.MouseLocked)
            {
                view.MouseLocked = false;
            }
            System.Windows.Point position = e.GetPosition(ui);
            Pnt zoomAt = view.ScreenToUnits(position);
            CommonView commonView = view as CommonView;
            if (commonView == null)
            {
                return;
            }
            // Zooming in multiplies the radius by 0.618 and zooming out by 1/0.618 ≈ 1.618, each
            // clamped to the view's MinRadius or MaxRadius.
            double zoomStep = 0.618;
            Pnt pnt = zoomAt - commonView.ViewCenter;
            if (e.Delta < 0 && commonView.ViewRadius < commonView.MaxRadius)
            {
                // Example: radius 1000 and MaxRadius 1200 give scale min(1.618, 1.2) = 1.2, so the
                // new radius is 1200 and the center moves by -0.2 times the cursor offset. The new
                // center plus 1.2 times the offset still equals the cursor point.
                double scale = System.Math.Min(1.0 / zoomStep, 1.0 * commonView.MaxRadius / commonView.ViewRadius);
                Pnt viewCenter = commonView.ViewCenter - pnt * (scale - 1.0);
                int viewRadius = (int)((double)commonView.ViewRadius * scale);
                view.ZoomTo(viewCenter, viewRadius);
            }
            if (e.Delta > 0 && commonView.ViewRadius > commonView.MinRadius)
            {
                // Example: radius 1000 and MinRadius 700 give scale max(0.618, 0.7) = 0.7, so the
                // radius becomes 700 and the center moves 0.3 of the way toward the cursor.
                double scale = System.Math.Max(zoomStep, 1.0 * (double)commonView.MinRadius / (double)commonView.ViewRadius);
                Pnt viewCenter2 = commonView.ViewCenter + pnt * (1.0 - scale);
                int viewRadius2 = (int)((double)commonView.ViewRadius * scale);
                view.ZoomTo(viewCenter2, viewRadius2);
            }
        }
    }
}
