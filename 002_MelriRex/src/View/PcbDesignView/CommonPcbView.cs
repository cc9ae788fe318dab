/*
 * Hosts the PCB editing canvas inside the main window. The constructor replaces the window's view
 * grid contents with a scrollable graphic view and binds that view's DirectX 2D scene to this
 * object. View state is kept in world units (ViewCenter, ViewRadius, _unitsPerPix, _windowSize).
 * CalcViewport derives the scale, the visible world rectangle and the scrollbar ranges from that
 * state, and ZoomTo, Pan and ZoomToFit push the result to the scene and redraw the grid.
 * HandleMessage routes framework commands (navigation keys, zoom, render queue, suspend/resume,
 * device recreation) into those methods, while MapObject, UnmapObject and RefreshObject forward
 * database objects to the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Geom;
using Framework;
using MelriRex.Controllers;
using CadCore;
using Framework.CadObject;
using WpfDX;
using MelriRex.DXView;
using MelriRex.ToolProcs.Pcb;
using SharpDX.WPF;

namespace MelriRex.View.PcbDesignView
{
    /// <summary>
    /// PCB-specific view: it keeps world-unit viewport state, drives the scrollbars by hand, and
    /// delegates drawing and screen-to-world hit conversion to a DX2DScene.
    /// </summary>
    public class CommonPcbView : CommonView, IGraphicView
    {
        private const double PIX_PER_INCH = 1000;
        private const double HOME_UNITS_PER_PIX = 10000;

        /// <summary>
        /// Rendering element owned by the graphic view; its Renderer is the scene below.
        /// </summary>
        private readonly SharpDX.WPF.DXElement dxelem;
        /// <summary>
        /// Scene that draws mapped objects, debug and selection rectangles, and receives every
        /// zoom/pan change through ZoomTo.
        /// </summary>
        private readonly DX2DScene dxscene;

        /// <summary>
        /// Wrapper holding the graphic view plus its horizontal and vertical scrollbars; created
        /// once in the constructor.
        /// </summary>
        protected ScrollableGraphicView _gv;
        protected SelectTool _selectTool;

        /// <summary>
        /// Centre and radius covering the root object's bounds, filled by CalcPageCenter and used
        /// by ZoomAll.
        /// </summary>
        public Pnt CurrentPageCenteredPoint { get; set; }
        public int CurrentPageCenteredRadius { get; set; }
        
        public SelectTool SelectTool
        {
            get { return _selectTool; }
        }

        public CommonPcbView()
        {
            // Hard cast, so the application's main window must be a MainWindow; the grid is
            // cleared so only this view's control remains in it.
            var mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            mw.ViewGrid.Children.Clear();

            _gv = new ScrollableGraphicView();
            GraphicView = _gv.GraphicView;
            _gv.MouseRightButtonUp += _gv_MouseRightButtonUp;
            
            Grid.SetRow(_gv, 1);
            Grid.SetColumn(_gv, 1);
            
            RootElement = new FWElement(_gv);
            mw.ViewGrid.Children.Add(_gv);

            this.dxelem = _gv.GraphicView.DxElement;
            // The renderer must be a DX2DScene; SetView then lets the scene query this view.
            this.dxscene = this.dxelem.Renderer as DX2DScene;
            this.dxscene.SetView(this);
            
            Grid.SetRowSpan(mw.ViewBorder, 1);

            mw.ClientTabsGrid.Visibility = Visibility.Visible;
            // Layout and template application come before the button lookups below, because the
            // scrollbars' named template parts exist only once their templates are applied.
            _gv.UpdateLayout();
            _gv._HScroll.ApplyTemplate();
            _gv._VScroll.ApplyTemplate();
            _gv._HScroll.ContextMenu = null;
            _gv._VScroll.ContextMenu = null;

            // Scroll handlers react only to large steps and thumb drags; the line buttons are
            // hooked separately below to handle single steps.
            _gv._HScroll.Scroll += new ScrollEventHandler(_HScroll_Scroll);
            _gv._VScroll.Scroll += new ScrollEventHandler(_VScroll_Scroll);

            // Each named repeat button is looked up in the scrollbar template; a button that is
            // not found is simply left unhooked.
            RepeatButton hLineLeftBtn = GetRepeatButton(_gv._HScroll, "LineLeft");
            if (hLineLeftBtn != null)
            {
                hLineLeftBtn.Click += new RoutedEventHandler(lineLeftButton_Click);
            }

            RepeatButton hLineRightBtn = GetRepeatButton(_gv._HScroll, "LineRight");
            if (hLineRightBtn != null)
            {
                hLineRightBtn.Click += new RoutedEventHandler(lineRightButton_Click);
            }

            RepeatButton vLineUpBtn = GetRepeatButton(_gv._VScroll, "LineUp");
            if (vLineUpBtn != null)
            {
                vLineUpBtn.Click += new RoutedEventHandler(lineUpButton_Click);
            }

            RepeatButton vLineDownBtn = GetRepeatButton(_gv._VScroll, "LineDown");
            if (vLineDownBtn != null)
            {
                vLineDownBtn.Click += new RoutedEventHandler(lineDownButton_Click);
            }
        }

        /// <summary>
        /// Setter always stores the value, but refreshes the X/Y readout (formatted in the
        /// controller's current units) only when a CadController is active and the graphic view
        /// exists.
        /// </summary>
        public override Pnt CurrentGriddedLoc
        {
            get { return _currentGriddedLoc; }
            set
            {
                CadController cad = CadFramework.CurrentController as CadController;
                _currentGriddedLoc = value;
                if (cad != null && _gv != null && _gv.GraphicView != null)
                {
                    string sx = UnitFuncs.ToString(_currentGriddedLoc.X, cad.CurrentUnits);
                    _gv.GraphicView.cursorReadout1.XCoord.Text = sx;
                    string sy = UnitFuncs.ToString(_currentGriddedLoc.Y, cad.CurrentUnits);
                    _gv.GraphicView.cursorReadout1.YCoord.Text = sy;
                }
            }
        }

        /// <summary>
        /// Setting the screen location also moves the drawn cursor on the graphic view.
        /// </summary>
        public override Point CurrentScreenLoc
        {
            get { return _currentScreenLoc; }
            set
            {
                _currentScreenLoc = value;
                _gv.GraphicView.MoveCursor(_currentScreenLoc);
            }
        }

        /// <summary>
        /// Ignores zero or negative sizes, then derives the radius from the shorter side at the
        /// current scale so the zoom level is kept. Example: 800x600 at 100 units/pixel gives
        /// ViewRadius = 600/2*100 = 30000.
        /// </summary>
        public void ResizeWindow(Size newSize)
        {
            if (newSize.Width <= 0 ||
                newSize.Height <= 0)
                return;

            _windowSize = newSize;

            if (newSize.Width > newSize.Height) 
            {
                ViewRadius = (int)(_windowSize.Height / 2 * _unitsPerPix);
            } 
            else 
            {
                ViewRadius = (int)(_windowSize.Width / 2 * _unitsPerPix);
            }

            CalcViewport();
            Repaint();
        }

        /// <summary>
        /// Does nothing without an active controller, or before layout has given the view a size.
        /// If _windowSize is unset, it falls back to the control's actual size.
        /// </summary>
        public void CalcViewport(bool fireRepaint = true)
        {
            if (CadFramework.CurrentController == null)
                return;

            if (_windowSize.Width <= 0 ||
                _windowSize.Height <= 0)
            {
                if (_gv.ActualWidth > 0)
                {
                    _windowSize.Width = _gv.ActualWidth;
                    _windowSize.Height = _gv.ActualHeight;
                }
                else
                {
                    return;
                }
            }

            // ViewRadius is clamped into [MinRadius, MaxRadius] before the scale is derived from
            // it.
            if (ViewRadius > MaxRadius)
            {
                ViewRadius = MaxRadius;
            }

            if (ViewRadius < MinRadius)
            {
                ViewRadius = MinRadius;
            }

            // Scale is fitted so the radius spans half the shorter side. Example: radius 30000 on
            // a 600-pixel-high window gives _unitsPerPix = 60000/600 = 100; the radius is then
            // recomputed from that scale so both agree after integer truncation.
            if (_windowSize.Width > _windowSize.Height) 
            {
                _unitsPerPix = ViewRadius * 2 / _windowSize.Height;
                ViewRadius = (int)(_windowSize.Height / 2 * _unitsPerPix);
            }
            else
            {
                _unitsPerPix = ViewRadius * 2 / _windowSize.Width;
                ViewRadius = (int)(_windowSize.Width / 2 * _unitsPerPix);
            }

            // Visible world extent centred on ViewCenter; with 800x600 at 100 units/pixel this is
            // 80000 by 60000 units.
            int width = (int)(_unitsPerPix * _windowSize.Width);
            int height = (int)(_unitsPerPix * _windowSize.Height);
            _worldRect = new Rct(ViewCenter.X - width / 2, ViewCenter.Y - height / 2,
                                 ViewCenter.X + width / 2, ViewCenter.Y + height / 2
                );

            double scrollStep = HOME_UNITS_PER_PIX / _unitsPerPix;

            // Hard cast: this code assumes a PcbController is the current controller.
            var doc = (PcbController)CadFramework.CurrentController;

            // Scrollbars are updated only when the board has an outline.
            var poly = doc.PcbBoard.BoardOutline;
            if (poly != null)
            {
                Rct r = poly.Corners.Bounds();
                // Ranges are widened to cover the outline's bounds but never narrowed here.
                // Viewport size equals the visible diameter, LargeChange is 10/9 of it and
                // SmallChange a tenth; for radius 30000 that is 60000, about 66667 and 6000.
                if (r.Left < (int)_gv._HScroll.Minimum) _gv._HScroll.Minimum = r.Left;
                if (r.Right > (int)_gv._HScroll.Maximum) _gv._HScroll.Maximum = r.Right;
                _gv._HScroll.ViewportSize = ViewRadius * 2;
                _gv._HScroll.LargeChange = ViewRadius * 2 * 10.0 / 9.0;
                _gv._HScroll.SmallChange = ViewRadius * 2 / 10.0;
                _gv._HScroll.Value = ViewCenter.X;

                // Bottom feeds the Minimum and Top the Maximum, since world Y grows upward.
                if (r.Bottom < _gv._VScroll.Minimum) _gv._VScroll.Minimum = r.Bottom;
                if (r.Top > _gv._VScroll.Maximum) _gv._VScroll.Maximum = r.Top;
                _gv._VScroll.ViewportSize = ViewRadius * 2;
                _gv._VScroll.LargeChange = ViewRadius * 2 * 10.0 / 9.0;
                _gv._VScroll.SmallChange = ViewRadius * 2 / 10.0;
                // The vertical value is inverted because the scrollbar grows downward; for example
                // Maximum 100000 and centre Y 20000 give 80000. _VScroll_Scroll applies the same
                // inversion back.
                _gv._VScroll.Value = (_gv._VScroll.Maximum) - ViewCenter.Y;
            }
        }

        /// <summary>
        /// Sets centre and radius first, so CalcViewport can clamp and snap the radius before the
        /// scene receives it. Also refreshes the page-centre values used by ZoomAll.
        /// </summary>
        public virtual void ZoomTo(Pnt center, int radius)
        {
            ViewCenter = center;
            ViewRadius = radius;
            CalcViewport();
            CalcPageCenter();

            // The zoom-to-fit button's Tag records whether any top-level board child has InitView
            // unset, which marks the view as not centred.
            var controller = CadFramework.CurrentController as PcbController;
            if (controller != null && controller.PcbBoard.ChildList.Any(x => !x.InitView))
                _gv.ViewZoomToFit.Tag = "NotCentered";
            else
                _gv.ViewZoomToFit.Tag = "Centered";

            this.dxscene.ZoomTo(this.ViewCenter.ToVector2(), this.ViewRadius.ToDXCoord());
            _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
        }

        /// <summary>
        /// Offsets the centre by a world-unit amount; RefreshScene uses a zero amount to recompute
        /// and resend the current view without moving it.
        /// </summary>
        public void Pan(Pnt amount)
        {
            ViewCenter += amount;
            CalcViewport();

            _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);

            var controller = CadFramework.CurrentController as PcbController;
            if (controller != null && controller.PcbBoard.ChildList.Any(x => !x.InitView))
                _gv.ViewZoomToFit.Tag = "NotCentered";
            else
                _gv.ViewZoomToFit.Tag = "Centered";

            this.dxscene.ZoomTo(this.ViewCenter.ToVector2(), this.ViewRadius.ToDXCoord());
        }

        /// <summary>
        /// Recomputes the viewport and redraws the grid only; the scene's zoom is left untouched.
        /// </summary>
        public void Repaint()
        {
            this.CalcViewport(false);
            _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
        }

        /// <summary>
        /// Converts a pixel length to world units at the current scale, truncating; 8 pixels at 100
        /// units/pixel gives 800.
        /// </summary>
        public int ScreenToUnits(double pixels)
        {
            return (int)(pixels * _unitsPerPix);
        }

        /// <summary>
        /// Point conversion is delegated to the scene, which applies its own pan and zoom
        /// transform.
        /// </summary>
        public Pnt ScreenToUnits(System.Windows.Point screen)
        {
            return this.dxscene.ScreenToUnits(screen);
        }

        /// <summary>
        /// Converts world units to mils through Geom.UnitToMil, independent of the current zoom and
        /// pan.
        /// </summary>
        public double UnitsToScreen(int val)
        {
            return Geom.Geom.UnitToMil(val);
        }

        public Point UnitsToScreen(Pnt uPnt)
        {
            double x = Geom.Geom.UnitToMil(uPnt.X);
            double y = Geom.Geom.UnitToMil(uPnt.Y);
            return new Point(x, y);
        }

        public Rect UnitsToScreen(Rct uRct)
        {
            double x0 = Geom.Geom.UnitToMil(uRct.Left);
            double y0 = Geom.Geom.UnitToMil(uRct.Top);
            double x1 = Geom.Geom.UnitToMil(uRct.Right);
            double y1 = Geom.Geom.UnitToMil(uRct.Bottom);
            // The rectangle's origin uses Bottom as its Y and its height is Top minus Bottom,
            // matching Rct's upward Y axis.
            return new Rect(x0, y1, x1 - x0, y0 - y1);
        }

        public override void AddDebugRect(Rct r, CadColor color)
        {
            this.dxscene.AddDebugRect(r, color);
        }

        public override void ClearDebugRects()
        {
            this.dxscene.ClearDebugRects();
        }

        private void _gv_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public void CancelPan()
        {
            this.dxscene.CancelPan();
        }

        /// <summary>
        /// Moves the centre halfway toward the cursor and divides the radius by 1.618. Example:
        /// centre (0,0), cursor (1000,0), radius 30000 gives centre (500,0) and radius 18541.
        /// </summary>
        private void ZoomIn()
        {
            Pnt delta = (CurrentLoc - ViewCenter);
            delta.X /= 2;
            delta.Y /= 2;

            ZoomTo(ViewCenter + delta, (int)(ViewRadius / 1.618));
        }

        /// <summary>
        /// Mirror of ZoomIn: moves the centre half the cursor offset away and multiplies the radius
        /// by 1.618. Example: centre (0,0), cursor (1000,0), radius 30000 gives centre (-500,0) and
        /// radius 48540.
        /// </summary>
        private void ZoomOut()
        {
            Pnt delta = (CurrentLoc - ViewCenter);
            delta.X /= -2;
            delta.Y /= -2;

            ZoomTo(ViewCenter + delta, (int)(1.618 * ViewRadius));
        }

        /// <summary>
        /// Uses the page values last computed by CalcPageCenter; ZoomTo then clamps the radius.
        /// </summary>
        private void ZoomAll()
        {
            this.ZoomTo(CurrentPageCenteredPoint, CurrentPageCenteredRadius);
        }

        /// <summary>
        /// Returns false when nothing qualifies for fitting, and the ViewZoomToFit command then
        /// falls back to ZoomAll. On success the fitted centre and radius are also written to the
        /// board's view properties.
        /// </summary>
        public bool ZoomToFit()
        {
            var doc = CadFramework.CurrentController as PcbController;
            Tuple<Pnt, int> xy = CalcViewParameters(doc);
            if (xy == null)
                return false;

            ViewCenter = xy.Item1;
            ViewRadius = xy.Item2;
            doc.PcbBoard[SysPropId.PcbViewCenter] = new Pnt(ViewCenter);
            doc.PcbBoard[SysPropId.PcbViewRadius] = ViewRadius;
            CalcViewport();
            CalcPageCenter();

            this.dxscene.ZoomTo(this.ViewCenter.ToVector2(), this.ViewRadius.ToDXCoord());
            _gv.GraphicView.DrawGrid(GridSize.X, ViewCenter, _unitsPerPix, GridColor);
            _gv.ViewZoomToFit.Tag = "Centered";

            return true;
        }

        /// <summary>
        /// Accumulator filled by GetChildList. Every call appends to the same list, so a caller
        /// wanting a fresh result has to replace it first, as CalcViewParameters does.
        /// </summary>
        private List<DbBase> _pcbDocChildren = new List<DbBase>();
        /// <summary>
        /// Depth-first flattening of the given objects and their descendants. Violations and
        /// board-outline polygons are skipped together with everything beneath them, because the
        /// continue comes before the recursive call.
        /// </summary>
        public List<DbBase> GetChildList(List<DbBase> childList)
        {
            if (childList != null)
            {
                foreach (var x in childList)
                {
                    if (x is PcbViolation)
                        continue;

                    var poly = x as PcbPoly;
                    if (poly != null && poly.Type == PcbPolyType.BoardOutline)
                        continue;

                    _pcbDocChildren.Add(x);
                    GetChildList(x.ChildList.ToList());
                }
            }
            return _pcbDocChildren;
        }
        
        /// <summary>
        /// Fits the union of world bounds of all qualifying objects, starting from the top-level
        /// board children whose InitView is unset; returns null when none qualify.
        /// </summary>
        private Tuple<Pnt, int> CalcViewParameters(PcbController doc)
        {
            _pcbDocChildren = new List<DbBase>();
            var ch = GetChildList(doc.PcbBoard.ChildList.Where(x => !x.InitView).ToList());
            if (ch.Count == 0)
                return null;

            Rct r = ch[0].WorldBounds;
            for (int i = 1; i < ch.Count; i++)
            {
                r.Union(ch[i].WorldBounds);
            }

            // The radius scales the content height by the board's width/height ratio, using
            // integer arithmetic left to right. In the wide branch it is also at least half the
            // content width. Example: board 20000x10000 and content 6000 wide by 4000 high give
            // 10000*4000/10000 = 4000, which beats 3000.
            Pnt center = r.Center;
            int radius;
            int h = r.Height;
            int w = r.Width;
            if (h > w)
            {
                radius = (int)(doc.PcbBoard.WorldBounds.Width / 2 * h / doc.PcbBoard.WorldBounds.Height);
            }
            else
            {
                radius = (int)(doc.PcbBoard.WorldBounds.Width / 2 * h / doc.PcbBoard.WorldBounds.Height);
                if (radius < w / 2)
                    radius = w / 2;
            }

            return new Tuple<Pnt, int>(center, radius);
        }

        /// <summary>
        /// Returns true when this view handles a command, or when answering a Can_ query
        /// positively; commands it does not match fall through to the base view.
        /// </summary>
        public override bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case CadCommands.RepaintGrid:
                    Repaint();
                    return true;

                case CadCommands.StealThisFocus:
                    _gv.Focus();
                    return true;

                case CadCommands.PopupMenuDismissed:
                    _gv.Focus();
                    return true;

                // Cancels the active operation and clears the tool stack so no tool stays active
                // on a deactivated view.
                case CadCommands.ViewDeactivate:
                    CadFramework.Mapper.SendMessage(CadCommands.Cancel);
                    CadFramework.Mapper.SendMessage(CadCommands.Cancel);
                    Dispatcher.PopAllTools();
                    return true;

                case CadCommands.Can_CompsPickable:
                    return true;

                case CadCommands.Can_UnitsCombo:
                    return true;

                // The combo index is cast directly to Units, and the board property change is
                // wrapped in a queued-change block. The method returns false in both cases.
                case CadCommands.UnitsCombo:
                    int n = MessageMapper.GetComboSelectedIndex(msg.Control);
                    if (n >= 0)
                    {
                        var doc = CadFramework.CurrentController as PcbController;
                        DbBase.BeginQueueChanges();
                        doc.PcbBoard[SysPropId.PcbCurrentUnits] = (Units)n;
                        DbBase.EndQueueChanges();
                    }
                    return false;

                case CadCommands.Can_PartFilter:
                case CadCommands.Can_PadFilter:
                case CadCommands.Can_TextFilter:
                case CadCommands.Can_PolyFilter:
                case CadCommands.Can_RouteFilter:
                    return true;

                case CadCommands.Can_GridEdit:
                case CadCommands.Can_CursorXEdit:
                case CadCommands.Can_CursorYEdit:
                    return true;

                case CadCommands.Can_Left:
                case CadCommands.Can_Right:
                case CadCommands.Can_Up:
                case CadCommands.Can_Down:
                case CadCommands.Can_Home:
                case CadCommands.Can_End:
                case CadCommands.Can_PgUp:
                case CadCommands.Can_PgDn:
                    return true;

                // Zooms to the root object's bounds with a radius of half the longer side, the
                // same values CalcPageCenter computes.
                case CadCommands.Home:
                    {
                        var c = (CommonController)CadFramework.CurrentController;
                        Rct r = c.RootObj.WorldBounds;
                        if (r.Width > r.Height)
                        {
                            ZoomTo(r.Center, r.Width / 2);
                        }
                        else
                        {
                            ZoomTo(r.Center, r.Height / 2);
                        }
                    }
                    return true;

                case CadCommands.End:
                    {
                        CommonController c = (CommonController)CadFramework.CurrentController;
                        c.RemapData();
                    }
                    return true;

                case CadCommands.Can_ViewRefresh:
                    return true;

                // Rebuilds the mapped graphics from the data and refreshes the board's copper
                // pours.
                case CadCommands.ViewRefresh:
                    var pcbController = (PcbController)CadFramework.CurrentController;
                    pcbController.RemapData();
                    pcbController.PcbBoard.RefreshCopperPours();
                    return true;

                // Page keys are re-sent as zoom commands so they go through the mapper like menu
                // zooms.
                case CadCommands.PgUp:
                    CadFramework.Mapper.SendMessage(CadCommands.ViewZoomIn);
                    return true;

                case CadCommands.PgDn:
                    CadFramework.Mapper.SendMessage(CadCommands.ViewZoomOut);
                    return true;

                // Arrow commands pan by the world length of 8 pixels, for example 800 units at 100
                // units/pixel. Up adds to Y because world Y grows upward.
                case CadCommands.Left:
                    {
                        Pnt p = new Pnt(ViewCenter);
                        p.X -= ScreenToUnits(8);
                        ZoomTo(p, ViewRadius);
                    }
                    return true;

                case CadCommands.Right:
                    {
                        Pnt p = new Pnt(ViewCenter);
                        p.X += ScreenToUnits(8);
                        ZoomTo(p, ViewRadius);
                    }
                    return true;

                case CadCommands.Up:
                    {
                        Pnt p = new Pnt(ViewCenter);

                        p.Y += ScreenToUnits(8);
                        ZoomTo(p, ViewRadius);
                    }
                    return true;

                case CadCommands.Down:
                    {
                        Pnt p = new Pnt(ViewCenter);
                        p.Y -= ScreenToUnits(8);
                        ZoomTo(p, ViewRadius);
                    }
                    return true;

                case CadCommands.Can_ViewZoomIn:
                case CadCommands.Can_ViewZoomOut:
                case CadCommands.Can_ViewZoomAll:
                    return true;

                case CadCommands.Can_ViewZoomToFit:
                    return true;

                case CadCommands.ViewZoomIn:
                    ZoomIn();
                    return true;

                case CadCommands.ViewZoomOut:
                    ZoomOut();
                    return true;

                case CadCommands.ViewZoomAll:
                    ZoomAll();
                    return true;

                case CadCommands.ViewZoomToFit:
                    if (!ZoomToFit())
                        ZoomAll();
                    return true;

                // Numpad shortcuts; unlike the ViewZoomToFit command, NumPad1 ignores ZoomToFit's
                // result and has no ZoomAll fallback.
                case CadCommands.KeyDown:
                    {
                        KeyEventArgs k = msg.Extra as KeyEventArgs;
                        switch (k.Key)
                        {
                            case Key.NumPad9:
                                ZoomIn();
                                return true;

                            case Key.NumPad7:
                                ZoomAll();
                                return true;

                            case Key.NumPad3:
                                ZoomOut();
                                return true;

                            case Key.NumPad1:
                                ZoomToFit();
                                return true;

                            default:
                                return false;
                        }
                    }

                // Shows a tooltip only while an object is hovered and PopupYLoc is above 90. The
                // text lines are gathered here, and the display is queued on the tooltip's own
                // dispatcher.
                case CadCommands.ShowToolTip:
                    {
                        CommonController cad = (CommonController)CadFramework.CurrentController;
                        if (cad.HoveredObject != null && CadFramework.PopupYLoc > 90)
                        {
                            List<string> toolTipLines = new List<string>();
                            cad.HoveredObject.GetToolTipInfo(toolTipLines);

                            ((System.Windows.Threading.DispatcherObject)CadFramework.ToolTip).Dispatcher.BeginInvoke(new Action(() =>
                            {
                                CadFramework.ToolTip.SetTooltipText(toolTipLines);
                                CadFramework.ToolTip.ShowToolTip(_gv.GraphicView.Overlay, CurrentScreenLoc);
                            }));
                        }
                    }
                    return true;

                // Releasing either Shift key clears ShiftDown; Home and End zoom on key release,
                // and any other key returns false.
                case CadCommands.KeyUp:
                    KeyEventArgs args = msg.Extra as KeyEventArgs;
                    if (args != null)
                    {

                        switch (args.Key)
                        {
                            case Key.LeftShift:
                            case Key.RightShift:
                                ShiftDown = false;
                                return true;
                                
                            case Key.Home:
                                ZoomAll();
                                return true;

                            case Key.End:
                                ZoomToFit();
                                return true;
                        }
                    }
                    return false;

                // Render-queue brackets are forwarded to the scene unchanged.
                case CadCommands.StartRenderQueue:
                    this.dxscene.StartRenderQueue();
                    return true;

                case CadCommands.EndRenderQueue:
                    this.dxscene.EndRenderQueue();
                    return true;

                case CadCommands.RefreshScene:
                    this.Pan(new Pnt(0, 0));
                    return true;

                case CadCommands.InvalidateView:
                    this.dxelem.Invalidate();
                    return true;

                // Suspend notifications are acknowledged without any action.
                case CadCommands.StartSuspend:
                case CadCommands.EndSuspend:
                    return true;

                // StartResume sets ForceRender, and EndResume then invalidates and refreshes the
                // scene once and clears the flag; with the flag unset, EndResume does nothing.
                case CadCommands.EndResume:
                    if (this.dxscene.ForceRender)
                    {
                        CadFramework.Mapper.SendMessage(CadCommands.InvalidateView);
                        CadFramework.Mapper.SendMessage(CadCommands.RefreshScene);
                        this.dxscene.ForceRender = false;
                    }
                    return true;

                case CadCommands.StartResume:
                    this.dxscene.ForceRender = true;
                    return true;

                // Short-circuit order: the 2D device is recreated only if the 3D recreation
                // message reports success, and the scene is refreshed only when both succeed.
                case CadCommands.RecreateDevice:
                    if(CadFramework.Mapper.SendMessage(CadCommands.Recreate3DDevice) && RecreateDevice())
                    {
                        CadFramework.Mapper.SendMessage(CadCommands.RefreshScene);
                        return true;
                    }
                    return false;
            }

            return base.HandleMessage(msg);
        }

        /// <summary>
        /// Disposes the current renderer, installs a new D3D11_MSAA one and invalidates the
        /// element. Any exception is swallowed and reported as false.
        /// </summary>
        private bool RecreateDevice()
        {
            try
            {
                this.dxscene.Renderer.Dispose();
                this.dxscene.Renderer = new D3D11_MSAA();
                this.dxelem.InvalidateVisual();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Queued on the view's dispatcher; the closure reads _currentScreenLoc when it runs, not
        /// when this method is called.
        /// </summary>
        public void SetToolCursor(string cursorTypeName, string fadeText)
        {
            _gv.Dispatcher.BeginInvoke(new Action(() =>
            {
                _gv.GraphicView.SetToolCursor(cursorTypeName, fadeText, _currentScreenLoc);
            }));
        }

        public void SetSelectRect(Rct r)
        {
            this.dxscene.SetSelectRect(r);
        }

        public void ClearSelectRect()
        {
            this.dxscene.ClearSelectRect();
        }

        /// <summary>
        /// Centre of the root object's bounds, with a radius of half the longer side; for bounds
        /// 40000x30000 the radius is 20000.
        /// </summary>
        public void CalcPageCenter()
        {
            var c = (CommonController)CadFramework.CurrentController;
            Rct r = c.RootObj.WorldBounds;
            CurrentPageCenteredPoint = r.Center;
            CurrentPageCenteredRadius = (r.Width > r.Height) ? r.Width / 2 : r.Height / 2;
        }

        /// <summary>
        /// Only large steps and thumb drags move the view here; single steps arrive through the
        /// line-button handlers, and other scroll types are ignored. The scroll value becomes the
        /// new centre X.
        /// </summary>
        private void _HScroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollEventType == ScrollEventType.LargeDecrement ||
                e.ScrollEventType == ScrollEventType.LargeIncrement ||
                e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                int x = (int)e.NewValue;
                Pnt center = new Pnt(x, ViewCenter.Y);
                ZoomTo(center, ViewRadius);
            }
        }

        /// <summary>
        /// Converts back from the inverted scrollbar value: centre Y = Maximum - value.
        /// </summary>
        private void _VScroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollEventType == ScrollEventType.LargeDecrement ||
                e.ScrollEventType == ScrollEventType.LargeIncrement ||
                e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                int y = (int)e.NewValue;
                Pnt center = new Pnt(ViewCenter.X, (int)_gv._VScroll.Maximum - y);
                ZoomTo(center, ViewRadius);
            }
        }

        /// <summary>
        /// Steps the centre left by one SmallChange, a tenth of the view diameter. Minimum is
        /// lowered first so the scrollbar can represent the new position. Marking the event handled
        /// stops further routing of the click.
        /// </summary>
        private void lineLeftButton_Click(object sender, RoutedEventArgs e)
        {
            int x = ViewCenter.X - (int)_gv._HScroll.SmallChange;
            Pnt center = new Pnt(x, ViewCenter.Y);
            if (x < _gv._HScroll.Minimum)
                _gv._HScroll.Minimum = x;    
            ZoomTo(center, ViewRadius);
            e.Handled = true;
        }

        private void lineRightButton_Click(object sender, RoutedEventArgs e)
        {
            int x = ViewCenter.X + (int)_gv._HScroll.SmallChange;
            Pnt center = new Pnt(x, ViewCenter.Y);
            if (x > _gv._HScroll.Maximum)
                _gv._HScroll.Maximum = x;
            ZoomTo(center, ViewRadius);
            e.Handled = true;
        }

        /// <summary>
        /// Steps up in world Y by one SmallChange; the matching scrollbar value is Maximum - y, and
        /// Minimum is lowered if that value falls below it.
        /// </summary>
        private void lineUpButton_Click(object sender, RoutedEventArgs e)
        {
            int y = ViewCenter.Y + (int)_gv._VScroll.SmallChange;
            Pnt center = new Pnt(ViewCenter.X, y);
            int min = (int)_gv._VScroll.Maximum - y;

            if (min < _gv._VScroll.Minimum)
                _gv._VScroll.Minimum = min;
            ZoomTo(center, ViewRadius);
            e.Handled = true;
        }

        /// <summary>
        /// Steps the centre down in world Y by one SmallChange, possibly raising the scrollbar's
        /// Maximum before zooming.
        /// </summary>
        private void lineDownButton_Click(object sender, RoutedEventArgs e)
        {
            int y = ViewCenter.Y - (int)_gv._VScroll.SmallChange;
            Pnt center = new Pnt(ViewCenter.X, y);
            int max = (int)_gv._VScroll.Minimum - y;

            if (max > _gv._VScroll.Maximum)
                _gv._VScroll.Maximum = max;
            ZoomTo(center, ViewRadius);
            e.Handled = true;
        }

        public void ResetViewport()
        {
        }

        /// <summary>
        /// Empties the scene of all rendered content.
        /// </summary>
        public void ClearGraphics()
        {
            this.dxscene.ResetScene();
        }

        /// <summary>
        /// While graphics updates are suspended the removal is dropped rather than queued. The
        /// object is cast with as, so a non-DbBase object reaches the scene as null.
        /// </summary>
        public override void UnmapObject(ICadObject obj)
        {
            if (SuspendGraphicsUpdates)
                return;

            this.dxscene.RemoveObjectFromScene(obj as DbBase);
        }

        /// <summary>
        /// Same suspension rule and cast as UnmapObject, adding the object to the scene.
        /// </summary>
        public override void MapObject(ICadObject obj)
        {
            if (SuspendGraphicsUpdates)
                return;

            this.dxscene.AddObjectToScene(obj as DbBase);
        }

        /// <summary>
        /// Same suspension rule and cast, asking the scene to redraw an object it already holds.
        /// </summary>
        public override void RefreshObject(ICadObject obj)
        {
            if (SuspendGraphicsUpdates)
                return;

            this.dxscene.RefreshObjectOnScene(obj as DbBase);
        }
    }
}
