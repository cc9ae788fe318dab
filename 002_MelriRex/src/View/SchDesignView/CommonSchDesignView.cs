/*
 * Hosts a schematic page inside the main window. It puts a scrollable graphic view there, sends
 * drawing to a SharpDX 2D scene, and keeps the scroll bars, the grid and the page's stored view in
 * step with the view center and radius. Zoom keys, zoom messages and scroll bar drags all end in
 * ZoomTo or Pan. Those methods erase the grid at the old view, change ViewCenter and ViewRadius,
 * and write both back to the active page. They then rebuild the scroll bar ranges in CalcViewport,
 * move the DX scene, and paint the grid again. HandleMessage turns framework mapper messages into
 * these calls. The scene methods add, remove and refresh objects unless graphics updates are
 * suspended.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Geom;
using MelriRex.Controllers;
using MelriRex.ToolProcs;
using MelriRex.ToolProcs.Sch;

using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

using MelriRex.View.SchDesignView;
using WpfGeom;
using System.Windows.Media.Media3D;
using MelriRex.DXView;
using CadCore;
using SharpDX.WPF;
using WpfDX;
using WpfCadFramework;
using SharpDX;
#endregion

namespace MelriRex.View.SchDesignView
{
	public class CommonSchDesignView : CommonView, IGraphicView
	{
		private const double PIX_PER_INCH = 1000;
		private const double HOME_UNITS_PER_PIX = 10000;

		#region Properties
		/// <summary>
		/// Shared buffer that GetChildList fills. CalcViewParameters replaces it with a new list
		/// before each walk.
		/// </summary>
		List<DbBase> _schPageChildren = new List<DbBase>();
		public Pnt CurrentPageCenteredPoint { get; set; }
		public int CurrentPageCenteredRadius { get; set; }

		// miscellaneous
		protected SchSelectTool _selectTool;
		public SchSelectTool SelectTool { get { return _selectTool; } }
		protected ScrollableSchGraphicView _gv;
		protected ScrollableSchGraphicView ScrollableSchGraphicView { get { return _gv; } }
		/// <summary>
		/// Set by Pan. It is cleared by a right button release, a shift key release and CancelPan.
		/// </summary>
		private bool _panned;

		// DX SharpDX.WPF stuff
		private DXElement dxelem;
		private DX2DScene dxscene;

		public override System.Windows.Point CurrentScreenLoc
		{
			get { return _currentScreenLoc; }
			// Setting the location also moves the cursor drawn in the graphic view, so the two
			// stay matched.
			set
			{
				_currentScreenLoc = value;
				_gv._SchGraphicView.MoveCursor(_currentScreenLoc);
			}
		}

		public override Pnt CurrentGriddedLoc
		{
			get { return base.CurrentGriddedLoc; }
			set
			{
				base.CurrentGriddedLoc = value;
			}
		}
		#endregion

		public void CancelPan()
		{
			// Repaint recalculates the viewport and paints the grid. The grid is then painted a
			// second time at the same center and scale, before the DX scene drops its pan.
			Repaint();
			_panned = false;
			_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
			dxscene.CancelPan();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CommonSchDesignView(Schematic schematic)
		  : base()
		{
			var mainwin = (MainWindow)System.Windows.Application.Current.MainWindow;
			// Removes whatever view the main window's view grid held, so this view replaces it.
			mainwin.ViewGrid.Children.Clear();

			_gv = new ScrollableSchGraphicView();

			GraphicView = _gv;
			// Row 1 and column 1 of the main window's view grid.
			Grid.SetRow(_gv, 1);
			Grid.SetColumn(_gv, 1);
			RootElement = new FWElement(_gv);

			mainwin.ViewGrid.Children.Add(_gv);

			// get at the DX stuff
			dxelem = _gv._SchGraphicView.DxElement;
			// Scene and view are linked both ways. The scene gets this view through SetView, and
			// this class drives the scene directly from its zoom, pan and object methods.
			dxscene = dxelem.Renderer as DX2DScene;
			dxscene.SetView(this);

			Grid.SetRowSpan(mainwin.ViewBorder, 1);
			mainwin.ClientTabsGrid.Visibility = System.Windows.Visibility.Visible;

			// some event handlers
			_gv.MouseRightButtonUp += new MouseButtonEventHandler(_gv_MouseRightButtonUp);

			_gv.UpdateLayout();

			Framework.CadFramework.Mapper.SendMessage("RepaintGrid", null);
			// Templates are applied before the context menus are removed and the Scroll handlers
			// are attached.
			_gv._HScroll.ApplyTemplate();
			_gv._VScroll.ApplyTemplate();
			_gv._HScroll.ContextMenu = null;
			_gv._VScroll.ContextMenu = null;
			_gv._HScroll.Scroll += new ScrollEventHandler(_HScroll_Scroll);
			_gv._VScroll.Scroll += new ScrollEventHandler(_VScroll_Scroll);
			_gv.Focus();
		}

		void _gv_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_panned)
				_panned = false;
		}

		void ZoomIn()
		{
			// Zooming in stops once the radius is half an inch or less.
			if (ViewRadius <= Geom.Geom.InchToUnit(0.5))
				return;

			// Moves the center halfway toward the cursor and divides the radius by 1.618. For
			// example, a radius of 1618 becomes 1000.
			Pnt p = CurrentLoc - ViewCenter;
			p.X = p.X / 2;
			p.Y = p.Y / 2;

			ZoomTo(ViewCenter + p, (int)(ViewRadius / 1.618));
		}
		void ZoomOut()
		{
			if (ViewRadius >= Geom.Geom.InchToUnit(20))
				return;

			// Moves the center away from the cursor by half the offset and multiplies the radius
			// by 1.618, up to a 20 inch radius.
			Pnt p = CurrentLoc - ViewCenter;
			p.X = p.X / -2;
			p.Y = p.Y / -2;

			ZoomTo(ViewCenter + p, (int)(1.618 * ViewRadius));
		}
		void ZoomAll()
		{
			ZoomTo(CurrentPageCenteredPoint, CurrentPageCenteredRadius);
		}

		/// <summary>
		/// Returns false when the active page has no children outside the initial view, and the
		/// view is then left unchanged. Unlike ZoomTo, it computes the view from the content bounds
		/// and always sets the zoom-to-fit tag to "Centered".
		/// </summary>
		public bool ZoomToFit()
		{
			SchController schController = Framework.CadFramework.CurrentController as SchController;

			var v = CalcViewParameters(schController);

			if (v == null)
				return false;

			// The grid is erased at the old center and scale before they change.
			_gv._SchGraphicView.EraseGrid(GridSize.X, ViewCenter, _unitsPerPix);

			ViewCenter = v.Item1;
			ViewRadius = v.Item2;

			var page = schController.Schematic.ActivePage;

			page[SysPropId.SchPageViewCenter] = new Pnt(ViewCenter);
			page[SysPropId.SchPageViewRadius] = ViewRadius;

			CalcViewport();
			CalcPageCenter();

			dxscene.ZoomTo(ViewCenter.ToVector2(), ViewRadius.ToDXCoord());

			_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
			_gv.ViewZoomToFit.Tag = "Centered";

			return true;
		}

		/// <summary>
		/// Walks the tree depth first, adding each item before its children. Results are appended
		/// to the shared _schPageChildren list, which is also what is returned, so a call made
		/// without clearing that list first adds to the previous result.
		/// </summary>
		public List<DbBase> GetChildList(List<DbBase> childList)
		{
			if (childList != null)
			{
				foreach (DbBase item in childList)
				{
					_schPageChildren.Add((DbBase)item);
					GetChildList(item.ChildList.ToList());
				}
			}
			return _schPageChildren;
		}

		Tuple<Pnt, int> CalcViewParameters(SchController doc)
		{
			_schPageChildren = new List<DbBase>();
			// Only top-level children whose InitView is false are taken, together with all of
			// their descendants.
			var list = GetChildList(doc.Schematic.ActivePage.ChildList.Where(x => !x.InitView).ToList());

			if (list.Count == 0)
				return null;

			// The content bounds are the union of the world bounds of every collected object.
			Rct viewRangeInWorldCoor = list[0].WorldBounds;

			for (int i = 1; i < list.Count; i++)
				viewRangeInWorldCoor.Union(list[i].WorldBounds);

			Pnt viewPoint = viewRangeInWorldCoor.Center;
			int viewRadius;

			int viewRangeInWorldCoorHeight = viewRangeInWorldCoor.Height;
			int viewRangeInWorldCoorWidth = viewRangeInWorldCoor.Width;

			if (viewRangeInWorldCoorHeight > viewRangeInWorldCoorWidth)
			{
				// The radius is half the page width, scaled by the ratio of content height to page
				// height.
				viewRadius = (int)((doc.Schematic.ActivePage.WorldBounds.Width / 2.0) * viewRangeInWorldCoorHeight / doc.Schematic.ActivePage.WorldBounds.Height);
			}
			else
			{
				viewRadius = (int)((doc.Schematic.ActivePage.WorldBounds.Width / 2.0) * viewRangeInWorldCoorHeight / doc.Schematic.ActivePage.WorldBounds.Height);
				// When the content is at least as wide as it is tall, the radius is raised to at
				// least half the content width. For example, a 1000×800 page with 400×200 content
				// gives 500×200/800 = 125, which is raised to 200.
				if (viewRadius < (viewRangeInWorldCoorWidth / 2))
				{
					viewRadius = viewRangeInWorldCoorWidth / 2;
				}
			}

			return new Tuple<Pnt, int>(viewPoint, viewRadius);
		}

		public override bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "RepaintGrid":
					Repaint();
					return true;
				case "StealThisFocus":
					_gv.Focus();
					return true;
				case "PopupMenuDismissed":
					_gv.Focus();
					return true;
				case "ViewDeactivate":
					// Sends "Cancel" twice and then pops every tool off the dispatcher.
					Framework.CadFramework.Mapper.SendMessage("Cancel", null);
					Framework.CadFramework.Mapper.SendMessage("Cancel", null);
					Framework.Dispatcher.PopAllTools();
					return true;
				case "ShowToolTip":
					return true;
				case "Can_ViewZoomIn":
				case "Can_ViewZoomOut":
				case "Can_ViewZoomAll":
					return true;
				case "Can_ViewZoomToFit":
					return true;
				case "ViewZoomIn":
					ZoomIn();
					return true;
				case "ViewZoomOut":
					ZoomOut();
					return true;
				case "ViewZoomAll":
					ZoomAll();
					return true;
				case "ViewZoomToFit":
					// If there is no content to fit, this falls back to the whole-page view.
					if (!ZoomToFit())
						ZoomAll();
					return true;
				case "KeyDown":
					var arg = msg.Extra as KeyEventArgs;
					switch (arg.Key)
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
							// Through the keyboard, a failed fit leaves the view as it is, because
							// ZoomAll is only used as a fallback for the message.
							ZoomToFit();
							return true;
						default:
							return false;
					}
				case "KeyUp":
					var arg2 = msg.Extra as KeyEventArgs;
					switch (arg2.Key)
					{
						case Key.LeftShift:
						case Key.RightShift:
							ShiftDown = false;
							if (_panned)
								_panned = false;
							return true;
						case Key.End:
							ZoomToFit();
							return true;
						case Key.Home:
							ZoomAll();
							return true;
						default:
							return false;
					}
				case "StartRenderQueue":
					dxscene.StartRenderQueue();
					return true;
				case "EndRenderQueue":
					dxscene.EndRenderQueue();
					return true;
				case "RefreshScene":  
					// A zero pan reapplies the current center, which recomputes the viewport and
					// grid and pushes the view to the scene again.
					Pan(new Pnt(0, 0));
					return true;
				case "InvalidateView":
					dxelem.Invalidate();
					return true;
				case "StartSuspend":
					return true;
				case "EndSuspend":
					return true;
				case "StartResume":
					dxscene.ForceRender = true;
					return true;
				case "EndResume":
					// Only acts if StartResume has set ForceRender. The flag is cleared after the
					// invalidate and refresh messages are sent.
					if (dxscene.ForceRender)
					{
						Framework.CadFramework.Mapper.SendMessage("InvalidateView", null);
						Framework.CadFramework.Mapper.SendMessage("RefreshScene", null);
						dxscene.ForceRender = false;
					}
					return true;
				case "RecreateDevice":
					// If the device could not be recreated, the scene is not refreshed and the
					// message counts as unhandled.
					if (!RecreateDevice())
						return false;
					Framework.CadFramework.Mapper.SendMessage("RefreshScene", null);
					return true;
				default:
					return base.HandleMessage(msg);
			}
		}

		private bool RecreateDevice()
		{
			try
			{
				// The old renderer is disposed before a new D3D11_MSAA renderer takes its place.
				// Any exception during the swap is swallowed and reported as false.
				dxscene.Renderer.Dispose();
				dxscene.Renderer = new D3D11_MSAA();
				dxelem.InvalidateVisual();
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		public void SetToolCursor(string cursorTypeName, string fadeText)
		{
			// The cursor change is queued on the view's dispatcher. CurrentScreenLoc is read when
			// the action runs, not when it is queued.
			_gv.Dispatcher.BeginInvoke(new Action(() =>
			{
				_gv._SchGraphicView.SetToolCursor(cursorTypeName, fadeText, CurrentScreenLoc);
			}));
		}

		public void SetSelectRect(Rct r)
		{
			dxscene.SetSelectRect(r);
		}

		public void ClearSelectRect()
		{
			dxscene.ClearSelectRect();
		}

		public void ResizeWindow(System.Windows.Size newSize)
		{
			// Sizes of zero or less are ignored.
			if (newSize.Width <= 0 || newSize.Height <= 0)
				return;

			WindowSize = newSize;
			// The radius is set from the shorter window side divided by 1.6, times the current
			// UnitsPerPix. For example, a height of 800 and 10 units per pixel give 5000.
			if (newSize.Width > newSize.Height)
			{
				ViewRadius = (int)((WindowSize.Height / 1.6) * UnitsPerPix);
			}
			else
			{
				ViewRadius = (int)((WindowSize.Width / 1.6) * UnitsPerPix);
			}

			CalcViewport();
			Repaint();
		}

		public void CalcViewport(bool fireRepaint = true)
		{
			// Does nothing unless a schematic controller is active.
			if (Framework.CadFramework.CurrentController == null
               || !(Framework.CadFramework.CurrentController is SchController))
				return;

			if ((WindowSize.Width <= 0) || (WindowSize.Height <= 0))
			{
				// If no window size has been recorded, the graphic view's actual size is used. If
				// that is unknown too, the method returns.
				if (_gv.ActualWidth > 0)
				{
					_windowSize.Width = _gv.ActualWidth;
					_windowSize.Height = _gv.ActualHeight;
				}
				else
					return;
			}

			if (ViewRadius > MaxRadius)
				ViewRadius = MaxRadius;
			if (ViewRadius < MinRadius)
				ViewRadius = MinRadius;

			// The scale is derived from the shorter side so that the radius spans side/1.6 pixels.
			// For example, radius 5000 on an 800 pixel height gives 10 units per pixel. The radius
			// is then recomputed through int truncation.
			if (WindowSize.Width > WindowSize.Height)
			{
				UnitsPerPix = (ViewRadius * 1.6) / WindowSize.Height;
				ViewRadius = (int)((WindowSize.Height / 1.6) * UnitsPerPix);
			}
			else
			{
				UnitsPerPix = (ViewRadius * 1.6) / WindowSize.Width;
				ViewRadius = (int)((WindowSize.Width / 1.6) * UnitsPerPix);
			}

			SchController schController = Framework.CadFramework.CurrentController as SchController;
			var schPage = schController.Schematic.ActivePage;
			int pageWidth, pageHeight;
			// Missing page width or height properties count as 0.
			pageWidth = (int?)schPage[SysPropId.SchPageWidth] ?? 0;
			pageHeight = (int?)schPage[SysPropId.SchPageHeight] ?? 0;
			Rct schPageRct = new Rct(0, 0, pageWidth, pageHeight);

			// The scroll ranges only ever widen to take in the page rectangle. They are never
			// shrunk here.
			if (schPageRct.Left < (int)_gv._HScroll.Minimum)
				_gv._HScroll.Minimum = schPageRct.Left;
			if (schPageRct.Right > (int)_gv._HScroll.Maximum)
				_gv._HScroll.Maximum = schPageRct.Right;


			_gv._HScroll.ViewportSize = ViewRadius * 2;
			// One large step is ten ninths of the visible span, and one small step is a tenth of
			// it.
			_gv._HScroll.LargeChange = ((ViewRadius * 2) * 10.0) / 9.0;
			_gv._HScroll.SmallChange = (ViewRadius * 2) / 10.0;
			_gv._HScroll.Value = ViewCenter.X;

			if (schPageRct.Bottom < _gv._VScroll.Minimum)
				_gv._VScroll.Minimum = schPageRct.Bottom;
			if (schPageRct.Top > _gv._VScroll.Maximum)
				_gv._VScroll.Maximum = schPageRct.Top;
			_gv._VScroll.ViewportSize = ViewRadius * 2;
			_gv._VScroll.LargeChange = ((ViewRadius * 2) * 10.0) / 9.0;
			_gv._VScroll.SmallChange = (ViewRadius * 2) / 10.0;
			// The vertical scrollbar runs top to bottom while page Y grows upward, so the value is
			// the distance from the range's top, which never shrinks below the page top.
			// _VScroll_Scroll reverses this with Maximum - value.
			_gv._VScroll.Value = _gv._VScroll.Maximum - ViewCenter.Y;
		}

		public void CalcPageCenter()
		{
			SchController schController = Framework.CadFramework.CurrentController as SchController;
			var schPage = schController.Schematic.ActivePage;
			int pageWidth, pageHeight;
			pageWidth = (int?)schPage[SysPropId.SchPageWidth] ?? 0;
			pageHeight = (int?)schPage[SysPropId.SchPageHeight] ?? 0;

			// The center is half the page size, and the radius is half the longer side. For
			// example, a 1100×850 page gives (550, 425) and a radius of 550.
			CurrentPageCenteredPoint = new Pnt(pageWidth / 2, pageHeight / 2);

			CurrentPageCenteredRadius = pageWidth > pageHeight ? pageWidth / 2 : pageHeight / 2;

		}

		private void _HScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
		{
			// A horizontal drag keeps the vertical center and the radius, and moves only X.
			int value = (int)e.NewValue;

			Pnt sbarCenter = new Pnt(value, ViewCenter.Y);
			ZoomTo(sbarCenter, ViewRadius);
		}

		private void _VScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
		{
			int value = (int)e.NewValue;

			// Turns the top-down scroll value back into page Y with Maximum minus the value.
			Pnt sbarCenter = new Pnt(ViewCenter.X, (int)_gv._VScroll.Maximum - value);
			ZoomTo(sbarCenter, ViewRadius);
		}

		public void ZoomActualScale()
		{
			double scale;
			if (WindowSize.Width > WindowSize.Height)
			{
				scale = (WindowSize.Height / 2) / PIX_PER_INCH;
			}
			else
			{
				scale = (WindowSize.Width / 2) / PIX_PER_INCH;
			}

			// Always zooms to the origin with a 2 inch radius, whatever the window size.
			ZoomTo(new Pnt(0, 0), Geom.Geom.InchToUnit(2));
		}

		public virtual void ZoomTo(Pnt center, int radius)
		{
			// The grid is erased at the old center and scale first, because PaintGrid below draws
			// it at the new ones.
			_gv._SchGraphicView.EraseGrid(GridSize.X, ViewCenter, _unitsPerPix);

			ViewCenter = center;
			ViewRadius = radius;

			SchController schController = Framework.CadFramework.CurrentController as SchController;
			if (schController != null)
			{
				// Storing the center and radius on the active page keeps the view with that page.
				schController.Schematic.ActivePage[SysPropId.SchPageViewCenter] = new Pnt(ViewCenter);
				schController.Schematic.ActivePage[SysPropId.SchPageViewRadius] = ViewRadius;
			}

			CalcViewport();
			CalcPageCenter();

			// The tag becomes "NotCentered" when any top-level child is outside the initial view,
			// and "Centered" otherwise.
			var HasZoomToFit = schController != null ? schController.Schematic.ActivePage.ChildList.Any(x => x.InitView == false) : false;
			if (HasZoomToFit)
				_gv.ViewZoomToFit.Tag = "NotCentered";
			else
				_gv.ViewZoomToFit.Tag = "Centered";

			dxscene.ZoomTo(ViewCenter.ToVector2(), ViewRadius.ToDXCoord());

			_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
		}

		public void Pan(Pnt amount)
		{
			_gv._SchGraphicView.EraseGrid(GridSize.X, ViewCenter, _unitsPerPix);

			// The radius is unchanged. Only the center moves by the given amount in world units.
			ViewCenter += amount;

			CalcViewport();
			// The grid is painted after CalcViewport so that it uses the recomputed scale.
			_panned = true;
			_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
			SchController schController = Framework.CadFramework.CurrentController as SchController;
			if (schController != null)
			{
				schController.Schematic.ActivePage[SysPropId.SchPageViewCenter] = new Pnt(ViewCenter);
				schController.Schematic.ActivePage[SysPropId.SchPageViewRadius] = ViewRadius;
			}

			var HasZoomToFit = schController != null ? schController.Schematic.ActivePage.ChildList.Any(x => x.InitView == false) : false;
			if (HasZoomToFit)
				_gv.ViewZoomToFit.Tag = "NotCentered";
			else
				_gv.ViewZoomToFit.Tag = "Centered";

			dxscene.ZoomTo(ViewCenter.ToVector2(), ViewRadius.ToDXCoord());
		}

		public void ResetViewport()
		{
		}

		public void Repaint()
		{
			// Passes false, so the viewport is recalculated without a repaint request.
			CalcViewport(false);
			_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
		}

		public int ScreenToUnits(double pixels)
		{
			// Uses the current scale. For example, 12 pixels at 10 units per pixel gives 120
			// units.
			return (int)(pixels * UnitsPerPix);
		}

		public Pnt ScreenToUnits(System.Windows.Point screen)
		{
			// Screen-to-world conversion for points is left to the DX scene, which holds the
			// current transform.
			return dxscene.ScreenToUnits(screen);
		}

		public double UnitsToScreen(int val)
		{
			// These conversions return mils from Geom and do not depend on UnitsPerPix.
			return Geom.Geom.UnitToMil(val);
		}
		public System.Windows.Point UnitsToScreen(Pnt uPnt)
		{
			double x = Geom.Geom.UnitToMil(uPnt.X);
			double y = Geom.Geom.UnitToMil(uPnt.Y);
			return new System.Windows.Point(x, y);
		}
		public System.Windows.Rect UnitsToScreen(Rct uRct)
		{
			double l = Geom.Geom.UnitToMil(uRct.Left);
			double t = Geom.Geom.UnitToMil(uRct.Top);
			double r = Geom.Geom.UnitToMil(uRct.Right);
			double b = Geom.Geom.UnitToMil(uRct.Bottom);

			// The rectangle's origin is taken from the bottom edge, and its height is top minus
			// bottom.
			return new System.Windows.Rect(l, b, r - l, t - b);
		}

		private void ShowPageShadow()
		{

		}

		#region Scene Management

		public void ClearGraphics()
		{
			dxscene.ResetScene();
		}

		public override void UnmapObject(ICadObject obj)
		{
			// While graphics updates are suspended, objects are not removed from the scene.
			if (SuspendGraphicsUpdates)
				return;

			dxscene.RemoveObjectFromScene(obj as DbBase);
		}

		public override void MapObject(ICadObject obj)
		{
			if (SuspendGraphicsUpdates)
				return;

			// The object is cast with "as", so anything that is not a DbBase reaches the scene as
			// null.
			dxscene.AddObjectToScene(obj as DbBase);
		}

		public override void RefreshObject(ICadObject obj)
		{
			if (SuspendGraphicsUpdates)
				return;

			dxscene.RefreshObjectOnScene(obj as DbBase);
		}

		public override void AddDebugRect(Rct r, CadColor color)
		{
			dxscene.AddDebugRect(r, color);
		}

		public override void ClearDebugRects()
		{
			dxscene.ClearDebugRects();
		}

		public override void PropChanged(ICadObject obj, int propId, object oldVal)
		{
			// Only a change to a page's grid size causes a repaint here. The grid is painted at
			// the current center and scale.
			if (obj is SchPage)
			{
				// paint the grid
				if (propId == (int)SysPropId.SchPageGridSize)
				{
					_gv._SchGraphicView.PaintGrid(GridSize.X, ViewCenter, _unitsPerPix);
				}
			}
		}
		#endregion
	}
}
