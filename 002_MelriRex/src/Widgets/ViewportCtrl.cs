/*
 * Hosts the drawing layers of an attached IGraphicView and turns mouse, wheel and two-finger touch
 * input into zooms, pans and named messages sent through CadFramework.Mapper. HookView stores the
 * view, builds a CanvasModel and creates the stacked layer canvases. The first Loaded event
 * creates those canvases if they are still missing, re-zooms the current PCB view and turns on
 * touch manipulation. Mouse moves update the view's current screen, world and gridded locations,
 * which the button handlers then copy as the drag start. The fields _leftButtonDown, _dragging,
 * _rightDragging and _leftUpTime carry click, drag and pan state between handlers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework;
using MelriRex.Controllers;
using MelriRex.View;
using ContainerList = System.Collections.Generic.Stack<System.Windows.Controls.Panel>;
using MelriRex.View.PcbDesignView;
using System.Collections;


namespace MelriRex.Widgets
{
    public class ViewportCtrl : Canvas
    {
        /// <summary>
        /// Stays null until HookView runs, and every input handler returns early while it is null.
        /// </summary>
        private IGraphicView _view;
        /// <summary>
        /// PrepareCanvas replaces this with a DatumCtrl or a SchDatumCtrl, depending on the
        /// control's Name.
        /// </summary>
        private UserControl _datumCtrl = new DatumCtrl();
        /// <summary>
        /// Ensures the Loaded setup runs once, even if Loaded is raised again.
        /// </summary>
        private bool _firstTimeLoaded = true;

        #region ViewXForm

        private TranslateTransform _screenCenterXForm = new TranslateTransform();
        private TranslateTransform _worldCenterXForm = new TranslateTransform();
        private ScaleTransform _scaleXForm = new ScaleTransform();
        /// <summary>
        /// PrepareCanvas fills this group and sets it as the RenderTransform of every layer canvas,
        /// so changing any of the three member transforms moves all layers together.
        /// </summary>
        private TransformGroup _viewXForm = new TransformGroup();
        /// <summary>
        /// Sized for 54 layers, but the schematic and symbol viewports fill only indices 0 and 1
        /// and leave the other slots null.
        /// </summary>
        public Canvas[] ContainerCanvas = new Canvas[54];
        public Canvas[] RouteCanvas = new Canvas[54];

        public TranslateTransform ScreenCenterXForm { get => _screenCenterXForm; set => _screenCenterXForm = value; }
        public TranslateTransform WorldCenterXForm { get => _worldCenterXForm; set => _worldCenterXForm = value; }
        public ScaleTransform WorldScaleXForm { get => _scaleXForm; set => _scaleXForm = value; }
        public TransformGroup ViewXForm { get => _viewXForm; set => _viewXForm = value; }

        #endregion

        private CanvasModel _canvasModel;
        public CanvasModel CanvasModel => _canvasModel;

        public ViewportCtrl()
        {
            Loaded += ViewportCtrl_Loaded;
            SizeChanged += ViewportSizeChanged;
            MouseMove += ViewportMouseMove;
            MouseLeftButtonDown += ViewportMouseLeftButtonDown;
            MouseLeftButtonUp += ViewportMouseLeftButtonUp;
            MouseRightButtonDown += ViewportMouseRightButtonDown;
            MouseRightButtonUp += ViewportMouseRightButtonUp;
            MouseWheel += ViewportMouseWheel;
        }
        #region 多点触控支持
        private void ViewportCtrl_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Only multi-finger scaling is reported, measured relative to the main window.
            e.IsSingleTouchEnabled = false;
            e.Mode = ManipulationModes.Scale;
            e.ManipulationContainer = Application.Current.MainWindow;
        }
        private void ViewportCtrl_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.TranslationBehavior.DesiredDeceleration =   0.00096;
        }

        private void ViewportCtrl_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Only two-finger gestures zoom, and the view center stays fixed. With a Scale.Y of
            // 1.25 (fingers spreading) and a radius of 1000, the new radius is (int)(1000 / 1.25)
            // = 800, which zooms in.
            if(e.Manipulators.Count() == 2)
            {
                if ((CadFramework.CurrentController as CommonController) != null)
                {
                    var commonView = ((CommonController)CadFramework.CurrentController).CurrentView as CommonView;
                    if (commonView != null)
                    {
                        Geom.Pnt viewCenter = commonView.ViewCenter;
                        _view.ZoomTo(viewCenter, (int)((1 / e.DeltaManipulation.Scale.Y) * commonView.ViewRadius));
                    }   
                }
            }
        }
        #endregion
        private void ViewportCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_firstTimeLoaded)
            {
                PrepareCanvas(); // 限制: 不支持动态增加新的 Viewport

                // Re-zooms to the PCB view's own center and radius, so it recalculates once the
                // control is in the visual tree.
                if ((CadFramework.CurrentController as CommonController) != null)
                {
                    var pcbView = ((CommonController)CadFramework.CurrentController).CurrentView as CommonPcbView;
                    if (pcbView != null)
                        pcbView.ZoomTo(pcbView.ViewCenter, pcbView.ViewRadius);
                }
                _firstTimeLoaded = false;
                #region 多点触控支持
                // Touch handling is wired here, on the first load only, rather than in the
                // constructor.
                IsManipulationEnabled = true;
                ManipulationStarting += ViewportCtrl_ManipulationStarting;
                ManipulationDelta += ViewportCtrl_ManipulationDelta;
                #endregion
            }
        }

        private void PrepareCanvas()
        {
            // Both HookView and Loaded call this method, so the first call builds the layers and
            // later calls return early instead of adding duplicate children.
            if (ContainerCanvas[0] != null)
                return;

            // Apply transform to current layer
            ViewXForm.Children.Clear();
            ViewXForm.Children.Add(WorldScaleXForm);
            ViewXForm.Children.Add(WorldCenterXForm);
            ViewXForm.Children.Add(ScreenCenterXForm);

            int total_layers = 54;
            // The match is on the control's Name. Those two viewports get the schematic datum and
            // only 2 layers, while every other viewport gets 54.
            if ((Name == "_SchematicViewport2") || (Name == "SymViewport"))
            {
                _datumCtrl = new SchDatumCtrl();
                total_layers = 2;
            }
            else
            {
                _datumCtrl = new DatumCtrl();
            }

            // Each pass adds a container canvas and then a route canvas, so children stack as
            // container0, route0, container1 and so on. Later children draw on top. Hit testing is
            // switched off so the layers do not take mouse hits themselves.
            for (int i = 0; i < total_layers; i++)  // 54 layers
            {
                ContainerCanvas[i] = new Canvas();
                Children.Add(ContainerCanvas[i]);
                ContainerCanvas[i].IsHitTestVisible = false;
                ContainerCanvas[i].RenderTransform = ViewXForm;

                RouteCanvas[i] = new Canvas();
                Children.Add(RouteCanvas[i]);
                RouteCanvas[i].IsHitTestVisible = false;
                RouteCanvas[i].RenderTransform = ViewXForm;
            }

            // 在第一层放置一个 _datumCtrl, 用来支持对原点的 IsMouseOver
            Canvas.SetLeft(_datumCtrl, 0);
            Canvas.SetTop(_datumCtrl, 0);
            var l = ContainerCanvas[0];
            if (l != null)
                l.Children.Add(_datumCtrl);
        }

        private void ViewportSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_view != null)
            {
                // When UnitsPerPix is exactly 1, the view takes the new size and recalculates its
                // viewport. Otherwise ResizeWindow handles the change.
                if (_view.UnitsPerPix == 1)
                {
                    _view.WindowSize = e.NewSize;
                    _view.CalcViewport(true);
                }
                else
                {
                    _view.ResizeWindow(e.NewSize);
                }
            }

            // The clip is updated only if it is already a RectangleGeometry, which keeps it
            // matching the control's new bounds.
            if (this.Clip is RectangleGeometry viewport)
                viewport.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);

            Invalidate();
        }

        /// <summary>
        /// The view is stored before the CanvasModel is built from it, and PrepareCanvas then
        /// creates the layers if they do not exist yet.
        /// </summary>
        public void HookView(IGraphicView view)
        {
            _view = view;
            _canvasModel = new CanvasModel(view, this);
            PrepareCanvas();
        }

        public void Invalidate()
        {
        }

        public void Repaint()
        {
        }

        private void ViewportMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_view == null)
                return;
            // A wheel turn clears the mouse lock and then still zooms, unlike a left click, which
            // only unlocks.
            if (_view.MouseLocked == true)
                _view.MouseLocked = false;
            var pos = e.GetPosition(this);
            Geom.Pnt coord = _view.ScreenToUnits((Point)pos);
            Geom.Pnt vector;
            if ((CadFramework.CurrentController as CommonController) != null)
            {
                var commonView = ((CommonController)CadFramework.CurrentController).CurrentView as CommonView;
                if (commonView != null)
                {
                    Geom.Pnt viewCenter = commonView.ViewCenter;
                    // The new center moves half the distance toward the cursor, and the radius
                    // changes by 1.618. With the center at (0,0), the cursor at (100,40) and a
                    // radius of 1000, wheel up gives center (50,20) and radius 618. Wheel down
                    // gives center (-50,-20) and radius 1618. The Min/Max check uses the current
                    // radius, so one step can pass the limit.
                    vector = coord - viewCenter;
                    vector.X = vector.X / 2;
                    vector.Y = vector.Y / 2;
                    if (e.Delta < 0)
                    {
                        if (commonView.ViewRadius < commonView.MaxRadius)
                        {
                            vector.X = -vector.X;
                            vector.Y = -vector.Y;
                            _view.ZoomTo(viewCenter + vector, (int)(commonView.ViewRadius * 1.618));
                        }
                    }
                    else
                        if (commonView.ViewRadius > commonView.MinRadius)
                        _view.ZoomTo(viewCenter + vector, (int)(commonView.ViewRadius / 1.618));
                }
            }
        }

        /// <summary>
        /// Called at the start of every left press, so a left click ends any right-button pan.
        /// </summary>
        public void CancelPan()
        {
            if (_view != null)
                _view.RightButtonDown = false;
            _rightDragging = false;
        }

        #region Event Handler for left button
        /// <summary>
        /// _leftButtonDown is set only when dragging was allowed at press time. _dragging becomes
        /// true once the movement threshold is crossed. _leftUpTime holds the time of the last left
        /// release, used to detect double clicks.
        /// </summary>
        private bool _leftButtonDown;
        private DateTime _leftUpTime;
        private bool _dragging;
        #endregion
        #region Event Handler for right button
        /// <summary>
        /// Set by any mouse move while the right button is held. Right-button up uses it to tell a
        /// pan from a plain right click.
        /// </summary>
        private bool _rightDragging;
        #endregion

        #region MouseEvent    

        private void ViewportMouseMove(object sender, MouseEventArgs e)
        {
            if (_view == null)
                return;

            // While locked, moves are ignored completely and no locations are updated, until a
            // left click or a wheel turn unlocks the mouse.
            if (_view.MouseLocked == true)
                return;
            // The previous location is saved before it is overwritten, because the pan delta needs
            // both positions.
            var prevScreenLoc = _view.CurrentScreenLoc;
            _view.CurrentScreenLoc = e.GetPosition(this);
            _view.CurrentLoc = _view.ScreenToUnits(_view.CurrentScreenLoc);
            // Holding Ctrl skips grid snapping, unless the view allows only gridded moves.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && _view.OnlyGridMoves == false)
            {
                // Don't snap to grid if control key has been pressed
                _view.CurrentGriddedLoc = _view.CurrentLoc;
            }
            else
            {
                Geom.Pnt griddedPos = new Geom.Pnt(_view.CurrentLoc);
                griddedPos.SnapToGrid(_view.GridSize);
                _view.CurrentGriddedLoc = griddedPos;
            }
            _view.AltDown = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            _view.CtrlDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            _view.ShiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            if (_view.RightButtonDown)
            {
                // Moving the mouse 10 px right at UnitsPerPix 5 gives a pan vector of (-50,0).
                // Moving it 10 px down gives (0,50).
                var deltaX = prevScreenLoc.X - _view.CurrentScreenLoc.X;
                var deltaY = _view.CurrentScreenLoc.Y - prevScreenLoc.Y;
                Geom.Pnt vector = new Geom.Pnt((int)(deltaX * _view.UnitsPerPix), (int)(deltaY * _view.UnitsPerPix));
                _view.Pan(vector);
                _rightDragging = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                var deltaX = (prevScreenLoc.X - _view.CurrentScreenLoc.X);
                var deltaY = (_view.CurrentScreenLoc.Y - prevScreenLoc.Y);
                Geom.Pnt vector = new Geom.Pnt((int)(deltaX * _view.UnitsPerPix), (int)(deltaY * _view.UnitsPerPix));
                _view.Pan(vector);
            }
            else if (_leftButtonDown && _view.DraggingAllowed)
            {
                if (_dragging)
                {
                    CadFramework.Mapper.SendMessage("Drag");
                }
                else
                {
                    // Uses the Manhattan distance from the press point. Moving 4 px across and 3
                    // px down gives 7, which starts the drag. Any smaller movement is still sent
                    // as MouseMove.
                    double deltaX = Math.Abs(_view.CurrentScreenLoc.X - _view.DragStartScreenLoc.X);
                    double deltaY = Math.Abs(_view.CurrentScreenLoc.Y - _view.DragStartScreenLoc.Y);
                    double b = deltaX + deltaY;
                    if (b >= 7)
                    {
                        _dragging = true;
                        CadFramework.Mapper.SendMessage("BeginDrag");
                    }
                    else
                    {
                        CadFramework.Mapper.SendMessage("MouseMove");
                    }
                }
            }
            else
            {
                CadFramework.Mapper.SendMessage("MouseMove");
            }
        }

        private void ViewportMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CancelPan();

            if (_view == null)
                return;
            // A click while the mouse is locked only unlocks it. No message is sent and no drag
            // start is recorded.
            if (_view.MouseLocked == true)
            {
                _view.MouseLocked = false;
                return;
            }
            // Copies the locations kept by the move handler, so drags and the threshold test are
            // measured from here.
            _view.DragStartScreenLoc = _view.CurrentScreenLoc;
            _view.DragStartLoc = _view.CurrentLoc;
            _view.GriddedDragStartLoc = _view.CurrentGriddedLoc;
            
            if (_view.DraggingAllowed == false)
            {
                // Without dragging, the message depends on ClickCount, and a third or later click
                // in a row sends nothing.
                if (e.ClickCount == 1)
                {
                    CadFramework.Mapper.SendMessage("Click");
                }
                else if (e.ClickCount == 2)
                {
                    CadFramework.Mapper.SendMessage("DoubleClick");
                }
            }
            else
            {
                ((UIElement)e.OriginalSource).CaptureMouse();
                // With dragging, the mouse is captured so moves and the release keep arriving
                // outside the control. The Click or drag message waits until the button is
                // released.
                _dragging = false;
                _leftButtonDown = true;
            }
        }

        private void ViewportMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_view == null)
                return;
            // Ignores a release that did not follow a press made while dragging was allowed.
            if (_leftButtonDown == false)
                return;

            if (e.OriginalSource != null)
            {
                ((UIElement)e.OriginalSource).ReleaseMouseCapture();
            }
            else if (sender != null)
            {
                ((UIElement)sender).ReleaseMouseCapture();
            }

            _leftButtonDown = false;
            if (_view.DraggingAllowed == true)
            {
                // Sends EndDrag if the 7 px threshold was crossed, and Click otherwise.
                CadFramework.Mapper.SendMessage(_dragging == true ? "EndDrag" : "Click");
            }
            else
            {
                CadFramework.Mapper.SendMessage("Click");
            }

            // A release within 300 ms of the previous one also sends DoubleClick, after its Click.
            // Because _leftUpTime starts at DateTime.MinValue, the first release never matches.
            if ((DateTime.Now - _leftUpTime).TotalMilliseconds < 300)
            {
                CadFramework.Mapper.SendMessage("DoubleClick");
            }
            _dragging = false;
            // The time is stored after the check, so each release is compared with the one before
            // it.
            _leftUpTime = DateTime.Now;
        }

        private void ViewportMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_view == null)
                return;
            ((UIElement)e.OriginalSource).CaptureMouse();
            _rightDragging = false;
            _view.RightButtonDown = true;
            e.Handled = true;
        }

        private void ViewportMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_view == null)
                return;
            if (_view.RightButtonDown == false)
                return;

            if (e.OriginalSource != null)
            {
                ((UIElement)e.OriginalSource).ReleaseMouseCapture();
            }
            else if (sender != null)
            {
                ((UIElement)sender).ReleaseMouseCapture();
            }
            // Clearing this first stops panning whether or not a drag happened.
            _view.RightButtonDown = false;

            if (_rightDragging == false)
                return; // 如果无拖拽发生, 则返回上级 Context Menu

            _view.Pan(new Geom.Pnt(0, 0));

            // The release is marked handled only after a real drag, so a plain right click stays
            // unhandled.
            e.Handled = true;
        }
        #endregion
    }
}
