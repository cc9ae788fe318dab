/*
 * Shows CAD part geometry (schematic lines, shapes, text and pins, and PCB pads, polygons and
 * text) as WPF shapes on a canvas, with a dotted grid drawn into a bitmap behind them, and turns
 * mouse and key input into named messages sent through Framework.CadFramework.Mapper.
 * DisplayPcbObjects or DisplaySchObjects sets the colours and hands the object list to
 * DisplayObjects, which stores it, picks a zoom, computes the viewport and calls Repaint. Repaint
 * clears the canvas and rebuilds every shape through AddObjectToScene, which records each object's
 * shapes in _objPrims so RemoveObjectFromScene can take them out again. Shapes are placed in
 * screen pixels from ZoomCenter and _unitsPerPix, so CalcViewport must run before shapes are
 * built. Panning, wheel and key zoom, scrollbars and full-fit all end in ZoomTo, which erases the
 * grid with the old view, updates the view, paints the grid again and rebuilds the scene.
 */
using CadCore;
using System;
using System.Collections.Generic;
using Geom;
using Framework.CadObject;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Input;
using MelriRex.Forms;
using MelriRex.Controllers;
using Framework.CadObject.Sch;

namespace MelriRex.Widgets
{
    public partial class PartWizView : UserControl
    {
        #region PROPERTIES

        #region PROPERTIES: COMMON TO PCB AND STANDALONE
        /// <summary>
        /// The hosting scroll wrapper. When it is set before Loaded, its two scrollbars are hooked
        /// to panning, and CalcViewport keeps them in step with the view. ZoomTo and ZoomFullFit
        /// write its ViewZoomAll.Tag, so those calls expect it to be set.
        /// </summary>
        public ScrollablePartWizView ScrollablePartWizView { get; set; }

        /// <summary>
        /// Centre of the object extents as last computed by CalcPageCenter. ZoomTo compares the
        /// requested view against this pair to tag ViewZoomAll as "Centered" or "NotCentered".
        /// </summary>
        public Pnt CurrentPageCenteredPoint { get; set; }
        /// <summary>
        /// Set by CalcPageCenter to the larger of the extents' width and height, and used as the
        /// zoom radius for a full fit.
        /// </summary>
        public int CurrentPageCenteredRadius { get; set; }


        /// <summary>
        /// Starts on FpSurface. The setter broadcasts "LayerChanged" on every assignment, even when
        /// the value does not change, but only when a Mapper exists.
        /// </summary>
        private Framework.CadObject.Layer _currentLayer = Framework.CadObject.Layer.FpSurface;
        public Framework.CadObject.Layer CurrentLayer { get { return _currentLayer; } set { _currentLayer = value; if(Framework.CadFramework.Mapper != null) Framework.CadFramework.Mapper.SendMessage("LayerChanged", null); } }


        /// <summary>
        /// Grid spacing in world units, 0.1 inch from the constructor. The setter broadcasts
        /// "GridChanged". Callers that change it while a grid is drawn call EraseGrid first and
        /// PaintGrid after, because the erase finds the dots from the current spacing.
        /// </summary>
        private int _workingGrid;
        public int WorkingGrid { get { return _workingGrid; } set { _workingGrid = value; if(Framework.CadFramework.Mapper != null)Framework.CadFramework.Mapper.SendMessage("GridChanged", null); } }
        // cursor position
        public Pnt CursorPos { get; set; }

        // cursor position rounded to nearest grid intersection
        public Pnt GriddedCursorPos { get; set; }

        // cursor position rounded to nearest grid intersection
        public Pnt UnitGriddedCursorPos { get; set; }

        // For dragging
        public Pnt DragStartPos { get; set; }
        /// <summary>
        /// Snapped counterpart of DragStartPos. Both are taken from the cursor state at left-button
        /// down, before any drag begins.
        /// </summary>
        public Pnt GriddedStartPos { get; set; }

        // cursor position in screen coordinates
        public Point WindowPos { get; set; }

        // zoom parameters
        public int ZoomRadius { get; set; }
        /// <summary>
        /// World point shown at the canvas centre. Together with ZoomRadius, the world distance
        /// from the centre to the nearer canvas edge, it defines the view. CalcViewport clamps the
        /// radius between 0.01 and 30 inches.
        /// </summary>
        public Pnt ZoomCenter { get; set; }

        /// <summary>
        /// Refreshed from Keyboard.Modifiers on each mouse move. ShiftDown turns a mouse move into
        /// a pan, just as a held right button does.
        /// </summary>
        public bool CtrlDown { get; set; }
        public bool ShiftDown { get; set; }
        public bool AltDown { get; set; }

        /// <summary>
        /// True from the constructor. When false, a left press sends "Click" or "DoubleClick" at
        /// once, no mouse capture is taken and no drag messages are sent.
        /// </summary>
        public bool DraggingAllowed { get; set; }
        /// <summary>
        /// When true, mouse moves that stay in the same snapped grid cell send no messages, unless
        /// Shift is held or the right button is down for panning.
        /// </summary>
        public bool OnlyGridMoves { get; set; }// set to true only to get movement at grid coords

        public Units CurrentUnits { get; set; }

        /// <summary>
        /// Set from WidthDlg in lineWidthChanged, which broadcasts "LineWidthChanged". The shape
        /// builders in this class take their widths from the objects instead.
        /// </summary>
        public int LineWidth { get; set; }

        // for display of grid
        public Grid RootGridCtrl { get; set; }
        /// <summary>
        /// Image that shows the grid bitmap. Every grid draw returns without doing any work while
        /// it is null.
        /// </summary>
        public Image GridImage { get; set; }
        #endregion PROPERTIES: COMMON TO PCB AND STANDALONE

        #region PROPERTIES: PCB SPECIFIC
        /// <summary>
        /// Caches transform groups for the text overload that takes a boolean rotation, keyed by
        /// font size in pixels. Both maps are filled together on the first request for a size, so
        /// checking the first map is enough before indexing either.
        /// </summary>
        Dictionary<double, TransformGroup> _schTextXFormMap = new Dictionary<double, TransformGroup>();
        Dictionary<double, TransformGroup> _schTextXFormMap90 = new Dictionary<double, TransformGroup>();
        // build up view of objects on the view (CadObjects -> WPF shapes)
        Dictionary<DbBase, Prim[]> _objPrims = new Dictionary<DbBase, Prim[]>();    // may contain more than one shape per CadObject

        /// <summary>
        /// Stroke for hovered or selected schematic objects, overriding any colour property they
        /// carry.
        /// </summary>
        SolidColorBrush _schSelectedBrush = new SolidColorBrush(Color.FromArgb(255, 177, 102, 163));
        SolidColorBrush _blueBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 255));
        SolidColorBrush _redBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        SolidColorBrush _whiteBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
        SolidColorBrush _blackBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
        SolidColorBrush _yellowBrush = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
        SolidColorBrush _copperBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 200, 150, 70));
        /// <summary>
        /// Fill or stroke for hovered or selected pads, PCB polygons and copper-layer text.
        /// </summary>
        SolidColorBrush _hoveredCopperBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 80));
        SolidColorBrush _hoveredBlackBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 80, 80, 80));
        SolidColorBrush _pcbBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
        /// <summary>
        /// Its alpha is zero, so it paints nothing. It is the fill of schematic shapes that are
        /// hovered, selected or have no fill colour.
        /// </summary>
        SolidColorBrush _invisBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));

        /// <summary>
        /// One instance shared by every text transform group. The constructor leaves ScaleY at 1,
        /// so it changes nothing as set. Because the same instance sits in every group, changing it
        /// would affect all text at once.
        /// </summary>
        ScaleTransform _flipYTransform = new ScaleTransform();
        /// <summary>
        /// Set to -90 degrees in the constructor and used only by the rotated entries of the text
        /// transform cache.
        /// </summary>
        RotateTransform _rotTransform = new RotateTransform();
        #endregion PROPERTIES: PCB SPECIFIC

        #endregion PROPERTIES

        #region FIELDS: COMMON TO PCB AND STANDALONE
        /// <summary>
        /// Origin marker, rebuilt by each Repaint and placed at world (0, 0) with a z-index of 999.
        /// </summary>
        public PSDatum _datum;
        /// <summary>
        /// Bitmap behind GridImage. DrawGrid reallocates it whenever the control's pixel size no
        /// longer matches.
        /// </summary>
        private WriteableBitmap _bm;
        private SolidColorBrush _datumBrush;
        private SolidColorBrush _backgroundBrush;
        /// <summary>
        /// Colour of the grid dots. DisplayPcbObjects and DisplaySchObjects set it to different
        /// values before any grid is painted.
        /// </summary>
        private CadColor _gridColor;
        /// <summary>
        /// World rectangle covered by the canvas, recomputed by CalcViewport from ZoomCenter and
        /// the canvas size.
        /// </summary>
        private Rct _worldRect;
        /// <summary>
        /// Becomes true once a left press has moved at least 7 pixels or been held past 0.4
        /// seconds. It then selects "Drag" over "MouseMove" and "EndDrag" over "Click". It is
        /// cleared on every left release.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Stays true between right press and release. CancelPan also clears it, as does any mouse
        /// move that sees the right button already released.
        /// </summary>
        private bool _rightButtonDown;
        /// <summary>
        /// Set at left press only when dragging is allowed. The release handler ignores releases
        /// that come without it.
        /// </summary>
        private bool _leftButtonDown;
        /// <summary>
        /// Time of the last left release. A release within 300 ms of it also sends "DoubleClick".
        /// </summary>
        private DateTime _leftUpTime;
        /// <summary>
        /// Time of the last left press. A drag starts once the press has been held 0.4 seconds,
        /// even without movement.
        /// </summary>
        private DateTime _leftTime;

        /// <summary>
        /// World units per screen pixel, derived in CalcViewport. Every coordinate conversion
        /// multiplies or divides by it, and it stays at 1 until the canvas first has a size.
        /// </summary>
        private double _unitsPerPix = 1;

        /// <summary>
        /// Top-level objects last given to DisplayObjects. Repaint rebuilds the scene from this
        /// list, and GetExtents measures it.
        /// </summary>
        private List<DbBase> _objectList = new List<DbBase>();

        /// <summary>
        /// Screen point of the last left press, measured from for the 7-pixel drag threshold.
        /// </summary>
        private Point _dragStartScreenLoc = new Point();
        #endregion

        #region FIELDS: STANDALONE ONLY

        // for controlling mouse and other cursors
        private string _cursorTypeName = "";
        /// <summary>
        /// Tool cursor control created by name in SetToolCursor. It follows the mouse, 15 pixels
        /// right of and above the pointer.
        /// </summary>
        private UserControl _cursorCtrl;

        // track display rectangle
        private Rectangle _dragRect;
        /// <summary>
        /// Kept in fields because Repaint clears the canvas children and must add these controls
        /// back each time.
        /// </summary>
        private UserControl _crossHairCursor;
        private UserControl _fadeText;

        #endregion

        #region COMMON LOGIC
        #region COMMON LOGIC: INIT AND VIEWPORT MANAGEMENT
        /// <summary>
        /// Sets default grid, cursor and zoom state and subscribes the input and layout handlers.
        /// The closing CalcViewport returns at once because the canvas has no size yet; the real
        /// viewport is computed on SizeChanged and in DisplayObjects.
        /// </summary>
        public PartWizView()
        {
            InitializeComponent();

            WorkingGrid = Geom.Geom.InchToUnit(0.1);

            CursorPos = new Pnt();
            // calc grid intersection
            Pnt griddedPnt = new Pnt(CursorPos);
            // At construction CursorPos is the origin, so the snapped point is the origin as well.
            griddedPnt.SnapToGrid(new Pnt(WorkingGrid, WorkingGrid));
            GriddedCursorPos = griddedPnt;

            DraggingAllowed = true;

            // Always snapped to a fixed 0.1 inch grid, whatever WorkingGrid is.
            Pnt unitGriddedPnt = new Pnt(CursorPos);
            unitGriddedPnt.SnapToGrid(new Pnt(Geom.Geom.InchToUnit(0.1), Geom.Geom.InchToUnit(0.1)));
            UnitGriddedCursorPos = unitGriddedPnt;

            _flipYTransform.ScaleY = 1;
            _rotTransform.Angle = -90;

            CurrentUnits = Units.In;

            ZoomCenter = new Pnt(0, 0);
            // The first view shows 2 inches from the centre to the nearer canvas edge.
            ZoomRadius = Geom.Geom.InchToUnit(2);

            _crossHairCursor = this.crosshairCursor1;
            _fadeText = this.fadeTip;

            // Input and layout handlers are attached once here. The context menu and scrollbar
            // handlers are attached later, in PartWizView_Loaded.
            this.Loaded += new RoutedEventHandler(PartWizView_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(PartWizView_SizeChanged);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(PartWizView_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(PartWizView_MouseLeftButtonUp);
            this.MouseRightButtonDown += new MouseButtonEventHandler(PartWizViewMouseRightButtonDown);
            this.MouseRightButtonUp += new MouseButtonEventHandler(PartWizViewMouseRightButtonUp);
            this.MouseMove += new MouseEventHandler(PartWizView_MouseMove);
            this.MouseWheel += new MouseWheelEventHandler(PartWizViewMouseWheel);

            this.KeyDown += new KeyEventHandler(PartWizView_KeyDown);
            this.KeyUp += new KeyEventHandler(PartWizView_KeyUp);
            this.PreviewKeyDown += new KeyEventHandler(PartWizView_PreviewKeyDown);
            this.PreviewKeyUp += new KeyEventHandler(PartWizView_PreviewKeyUp);

            CalcViewport(true);
        }

        /// <summary>
        /// Forwards the context menu request, with its event args, as a "ContextMenu" message.
        /// </summary>
        void PartWizView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            Framework.CadFramework.Mapper.SendMessage("ContextMenu", e);
        }

        /// <summary>
        /// Finishes setup that needs the visual tree. It copies the control's Background to the
        /// canvas and records LayoutRoot as RootGridCtrl. When a scroll wrapper is present, it lays
        /// the wrapper out and applies the scrollbar templates before subscribing to their Scroll
        /// events.
        /// </summary>
        void PartWizView_Loaded(object sender, RoutedEventArgs e)
        {
            if (Background != null)
                this.canvas1.Background = Background;
            this.RootGridCtrl = this.LayoutRoot;

            this.ContextMenuOpening += new ContextMenuEventHandler(PartWizView_ContextMenuOpening);

            if (ScrollablePartWizView != null)
            {
                ScrollablePartWizView.UpdateLayout();
                if (ScrollablePartWizView._HScroll != null && ScrollablePartWizView._VScroll != null)
                {
                    ScrollablePartWizView._HScroll.ApplyTemplate();
                    ScrollablePartWizView._VScroll.ApplyTemplate();

                    ScrollablePartWizView._HScroll.Scroll += new ScrollEventHandler(_HScroll_Scroll);
                    ScrollablePartWizView._VScroll.Scroll += new ScrollEventHandler(_VScroll_Scroll);
                }
            }
        }

         /// <summary>
         /// Rebuilds the viewport and the scene, and does nothing while the canvas has no size.
         /// </summary>
         void InitView()
        {
            if (canvas1.ActualWidth <= 0 ||
                canvas1.ActualHeight <= 0)
            {
                return;
            }

            CalcViewport(true);

            Repaint();
        }

        /// <summary>
        /// A new size changes _unitsPerPix and the pixel position of every shape, so the scene is
        /// rebuilt and the grid redrawn. Redrawing also reallocates the bitmap at the new size.
        /// </summary>
        void PartWizView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InitView();
            PaintGrid();
        }

        /// <summary>
        /// Replaces the grid bitmap with a fresh, cleared one sized to the control. If GridImage or
        /// the bitmap is missing, it first tries InitView and returns if they are still missing.
        /// InitView creates neither, so this never makes the first bitmap itself.
        /// </summary>
        unsafe void ResetGrid()
        {
            if (GridImage == null || _bm == null)
            {
                InitView();
                if (GridImage == null || _bm == null)
                    return;
            }

            // Width falls back to 1 when the control is not laid out; height is taken as it is.
            _bm = new WriteableBitmap((int)(ActualWidth > 0 ? ActualWidth : 1), (int)ActualHeight, 96, 96, PixelFormats.Bgra32, null);
            GridImage.Source = _bm;

            // WPF only allows writes to the back buffer between Lock and Unlock, and after Unlock
            // it shows only the area marked dirty.
            _bm.Lock();
            uint white = Geom.Geom.Make32BitColors(0, 0, 0, 0);
            // Each Bgra32 pixel is 4 bytes. Its address is the buffer start, plus y rows of
            // BackBufferStride bytes, plus x times 4. The value from Make32BitColors is written
            // there as one 32-bit int.
            for (int y = 0; y < _bm.PixelHeight; ++y)
            {
                for (int x = 0; x < _bm.PixelWidth; ++x)
                {
                    IntPtr pBack = _bm.BackBuffer;
                    pBack += y * _bm.BackBufferStride;
                    pBack += x * 4;
                    *((int*)pBack) = (int)white;
                }
            }
            _bm.AddDirtyRect(new Int32Rect(0, 0, _bm.PixelWidth, _bm.PixelHeight));
            _bm.Unlock();
        }

        /// <summary>
        /// Draws one pixel for each grid intersection in view. gridSize arrives by value, so
        /// doubling it here at coarse zoom never changes the caller's WorkingGrid. gridSize must be
        /// positive, or the doubling never reaches 12 pixels.
        /// </summary>
        unsafe void DrawGrid(Image gridImage, ref WriteableBitmap bm, int bmWidth, int bmHeight, int gridSize, Pnt viewCenter, double unitsPerPix, CadColor ccolor)
        {
            // ensure bitmap as correct size and initialize to transparent

            if (bm == null || bm.PixelWidth != bmWidth || bm.PixelHeight != bmHeight)
            {
                // The bitmap is reallocated only when it is missing or the size has changed, and
                // is then cleared before any dot is drawn. The ref parameter hands the new bitmap
                // back to the caller's field, and it also becomes the image source.
                bm = new WriteableBitmap(bmWidth, bmHeight, 96, 96, PixelFormats.Bgra32, null);
                gridImage.Source = bm;

                bm.Lock();
                uint white = Geom.Geom.Make32BitColors(0, 0, 0, 0);
                for (int y = 0; y < bm.PixelHeight; ++y)
                {
                    for (int x = 0; x < bm.PixelWidth; ++x)
                    {
                        IntPtr pBack = bm.BackBuffer;
                        pBack += y * bm.BackBufferStride;
                        pBack += x * 4;
                        *((int*)pBack) = (int)white;
                    }
                }
                bm.AddDirtyRect(new Int32Rect(0, 0, bmWidth, bmHeight));
                bm.Unlock();
            }

            double gridPix;
            // Keeps dots at least 12 pixels apart by doubling the spacing. Example: gridSize 1000
            // at 200 units per pixel gives 5 px; 2000 gives 10 px; 4000 gives 20 px and the loop
            // stops.
            while (true)
            {
                gridPix = gridSize / unitsPerPix;
                if (gridPix >= 12)
                    break;
                gridSize *= 2;
            }

            int halfW = bm.PixelWidth / 2;
            int halfH = bm.PixelHeight / 2;

            // Bounds of the visible world area, widened by one grid step on each side and
            // truncated toward zero to a multiple of gridSize. Example: centre X 0, 200 units per
            // pixel, 400 half-width pixels and grid 4000 give left = (0 - 80000 - 4000) / 4000 *
            // 4000 = -84000.
            int left = ((int)(viewCenter.X - unitsPerPix * halfW - gridSize) / gridSize) * gridSize;
            int right = ((int)(viewCenter.X + unitsPerPix * halfW + gridSize) / gridSize) * gridSize;
            int bottom = ((int)(viewCenter.Y - unitsPerPix * halfH - gridSize) / gridSize) * gridSize;
            int top = ((int)(viewCenter.Y + unitsPerPix * halfH + gridSize) / gridSize) * gridSize;

            // World coordinates of the bitmap's left and bottom edges, from which each
            // intersection is converted to pixels.
            int screenLeft = (int)(viewCenter.X - unitsPerPix * halfW);
            int screenBottom = (int)(viewCenter.Y - unitsPerPix * halfH);

            bm.Lock();
            uint ucolor = ccolor.ToUInt32();

            // Each world intersection maps to pixel x by its distance from the left edge in
            // pixels. Pixel y is flipped, because bitmap rows run downward while world Y runs
            // upward.
            for (int wy = bottom; wy < top; wy += gridSize)
            {
                for (int wx = left; wx < right; wx += gridSize)
                {
                    int sx = (int)((wx - screenLeft) / unitsPerPix);
                    int sy = bm.PixelHeight - (int)((wy - screenBottom) / unitsPerPix);
                    // Intersections in the widened margin fall outside the bitmap and are skipped.
                    if (sx >= 0 && sy >= 0 && sx < bm.PixelWidth && sy < bm.PixelHeight)
                    {

                        IntPtr pBack = bm.BackBuffer;
                        pBack += sy * bm.BackBufferStride;
                        pBack += sx * 4;
                        *((int*)pBack) = (int)ucolor;

                        // Only the touched pixel is marked dirty, one rectangle per dot.
                        bm.AddDirtyRect(new Int32Rect(sx, sy, 1, 1));
                    }
                }
            }
            bm.Unlock();
        }

        /// <summary>
        /// Draws at the control's current pixel size. It does nothing before layout or while
        /// GridImage is missing.
        /// </summary>
        public void DrawGrid(int gridSize, Pnt viewCenter, double unitsPerPix, CadColor ccolor)
        {
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return;

            if (GridImage == null)
                return;

            DrawGrid(GridImage, ref _bm, (int)ActualWidth, (int)ActualHeight, gridSize, viewCenter, unitsPerPix, ccolor);
        }

        /// <summary>
        /// Redraws the dots with CadColor(0, 0, 0, 0) at ZoomCenter, using the given spacing and
        /// scale.
        /// </summary>
        public void EraseGrid(int gridSize, Pnt viewCenter, double unitsPerPix)
        {
            DrawGrid(gridSize, ZoomCenter, unitsPerPix, new CadColor(0, 0, 0, 0));
        }

        /// <summary>
        /// Draws the dots for the current grid, centre and scale in _gridColor.
        /// </summary>
        public void PaintGrid()
        {
            DrawGrid(WorkingGrid, ZoomCenter, _unitsPerPix, _gridColor);
        }

        /// <summary>
        /// Overwrites the current dots with CadColor(0, 0, 0, 0). It finds them from the current
        /// WorkingGrid, ZoomCenter and _unitsPerPix, so it must run before any of these change. The
        /// bitmap is not otherwise cleared, so dots from an earlier view would stay.
        /// </summary>
        public void EraseGrid()
        {
            DrawGrid(WorkingGrid, ZoomCenter, _unitsPerPix, new CadColor(0, 0, 0, 0));
        }

        /// <summary>
        /// Dialog callback run with the closing GridDlg. It erases with the old spacing, stores the
        /// chosen size through WorkingGrid so "GridChanged" is broadcast, then paints the new grid.
        /// The cast requires the window to be a GridDlg.
        /// </summary>
        bool gridChanged(Window win)
        {
            GridDlg gridDlg = (GridDlg)win;

            EraseGrid();

            WorkingGrid = gridDlg.GridSize;

            PaintGrid();

            return true;
        }

        /// <summary>
        /// Dialog callback that stores WidthDlg's LineWidth and broadcasts "LineWidthChanged" when
        /// a Mapper exists.
        /// </summary>
        bool lineWidthChanged(Window win)
        {
            WidthDlg widthDlg = (WidthDlg)win;

            LineWidth = widthDlg.LineWidth;

            if(Framework.CadFramework.Mapper != null)
                Framework.CadFramework.Mapper.SendMessage("LineWidthChanged", null);

            return true;
        }

        /// <summary>
        /// Halves the spacing, down to 1/160 inch. From 0.1 inch it steps through 1/20, 1/40, 1/80
        /// and 1/160, then stops, since 1/160 is not above the minimum.
        /// </summary>
        public void HalveGrid()
        {
            int min = Geom.Geom.InchToUnit(0.1) / 16; // 1/160th inch
            if (WorkingGrid > min)
            {
                EraseGrid();
                WorkingGrid = WorkingGrid / 2;
                PaintGrid();
            }
        }

        /// <summary>
        /// Doubles the spacing, up to 0.4 inch. From 0.1 inch it goes to 0.2, then 0.4, then stops.
        /// </summary>
        public void DoubleGrid()
        {
            int max = Geom.Geom.InchToUnit(0.1) * 4;// = 4 tenths inch
            if (WorkingGrid < max)
            {
                EraseGrid();
                WorkingGrid = WorkingGrid * 2;
                PaintGrid();
            }
        }

        /// <summary>
        /// Opens GridDlg modally with the current spacing; the new value arrives through
        /// gridChanged. Owner is null when the main window is not a MainWindow.
        /// </summary>
        public void ShowGridDlg()
        {
            GridDlg dlg = new GridDlg(new EndDlgFunc(gridChanged)) { GridSize = WorkingGrid, Owner=Application.Current.MainWindow as MainWindow };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Opens WidthDlg modally with the current LineWidth; lineWidthChanged receives the result.
        /// </summary>
        public void ShowWidthDlg()
        {
            WidthDlg dlg = new WidthDlg(new EndDlgFunc(lineWidthChanged)) { LineWidth = LineWidth, Owner=Application.Current.MainWindow as MainWindow };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Labels the spacing in tenths of an inch. It covers every size HalveGrid and DoubleGrid
        /// can reach from 0.1 inch; any other spacing, such as one entered in GridDlg, gives "???".
        /// </summary>
        public string GetGridText()
        {
            int min = Geom.Geom.InchToUnit(0.1);// = 1/10th inch

            if (WorkingGrid == min) // 1/10th inch
                return "1";
            else if (WorkingGrid == min * 2) // 2/10th inch
                return "2";
            else if (WorkingGrid == min * 4)// 4/10th inch
                return "4";
            if (WorkingGrid == min / 2) // 1/20th inch
                return "1/2";
            else if (WorkingGrid == min / 4) // 1/40th inch
                return "1/4";
            else if (WorkingGrid == min / 8) // 1/80th inch
                return "1/8";
            else if (WorkingGrid == min / 16) // 1/160th inch
                return "1/16";
            else
                return "???";
        }

        /// <summary>
        /// Restores the 0.1 inch grid and snaps GriddedCursorPos to it again, so the snapped cursor
        /// matches the new spacing without waiting for a mouse move.
        /// </summary>
        public void GridIdentity()
        {
            EraseGrid();

            WorkingGrid = Geom.Geom.InchToUnit(0.1);

            PaintGrid();

            Pnt griddedPnt = new Pnt(GriddedCursorPos);
            griddedPnt.SnapToGrid(new Pnt(WorkingGrid, WorkingGrid));
            GriddedCursorPos = griddedPnt;
        }

        /// <summary>
        /// Maps keys to named messages. Ctrl with Return, Z, Y, C, V or X sends an edit command;
        /// the same keys without Ctrl are consumed and send nothing. Zoom and bracket keys act
        /// here. Any other key goes out as a "KeyDown" message carrying the key name and the event.
        /// </summary>
        void PartWizView_KeyDown(object sender, KeyEventArgs e)
        {
            bool sendCoreKey = true;

            switch (e.Key)
            {
                case Key.Return:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("Properties", null); break;
                    }
                    break;
                case Key.Z:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("EditUndo", null); break;
                    }
                    break;

                case Key.Y:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("EditRedo", null); break;
                    }
                    break;

                case Key.C:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("EditCopy", null); break;
                    }
                    break;

                case Key.V:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("EditPaste", null); break;
                    }
                    break;

                case Key.X:
                    if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        Framework.CadFramework.Mapper.SendMessage("EditCut", null); break;
                    }
                    break;

                case Key.Escape: Framework.CadFramework.Mapper.SendMessage("Cancel", null); break;
                case Key.Delete: Framework.CadFramework.Mapper.SendMessage("Delete", null); break;
                case Key.Back: Framework.CadFramework.Mapper.SendMessage("Delete", null); break;

                case Key.OemMinus:
                case Key.Subtract:
                case Key.Next:
                    // Zooms out by 1.618 while the radius is under 30 inches, moving the centre
                    // away from the cursor by half its offset. Example: a cursor 1000 units right
                    // of the centre moves the centre 500 units left.
                    if (ZoomRadius < Geom.Geom.InchToUnit(30))
                    {
                        double zoomOut = 1.618;
                        Pnt offsetFromCenter = CursorPos - ZoomCenter;
                        offsetFromCenter.X /= -2;
                        offsetFromCenter.Y /= -2;
                        ZoomTo(ZoomCenter + offsetFromCenter, (int)(zoomOut * ZoomRadius));
                    }
                    break;

                case Key.Add:
                case Key.OemPlus:
                case Key.Prior:
                    // Zooms in by 1.618 while the radius is above 0.05 inch, moving the centre
                    // halfway toward the cursor. Example: radius 10000 becomes 6180, and a cursor
                    // 1000 units right of the centre moves the centre 500 units right.
                    if (ZoomRadius > Geom.Geom.InchToUnit(0.05))
                    {
                        double zoomIn = 1.618;
                        Pnt offsetFromCenter = CursorPos - ZoomCenter;
                        offsetFromCenter.X /= 2;
                        offsetFromCenter.Y /= 2;
                        ZoomTo(ZoomCenter + offsetFromCenter, (int)(ZoomRadius / zoomIn));
                    }
                    break;
                // "]" sends "CoarseGrid" and "[" sends "FineGrid"; neither changes the grid here.
                case Key.OemCloseBrackets:
                    Framework.CadFramework.Mapper.SendMessage("CoarseGrid", null);
                    break;
                case Key.OemOpenBrackets:
                    Framework.CadFramework.Mapper.SendMessage("FineGrid", null);
                    break;
                default:
                    Framework.CadFramework.Mapper.SendMessage("KeyDown", Framework.MsgFlags.None, null, e.Key.ToString(), e);
                    sendCoreKey = false;
                    break;
            }

            // Only keys handled by the switch reach this point. When a modifier is held, the
            // framework is asked to refresh its UI.
            if (sendCoreKey)
            {
                if (Keyboard.Modifiers != ModifierKeys.None)
                {
                    Framework.CadFramework.Mapper.UpdateUI();// used to tell application to update UI based on possible modifier key change
                }
            }
        }

        /// <summary>
        /// Arrow keys are caught at the preview stage and marked handled, so the bubbling KeyDown
        /// handler never sees them. Each is sent as a message named after the key itself.
        /// </summary>
        void PartWizView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.Up ||
                e.Key == Key.Down)
            {
                Framework.CadFramework.Mapper.SendMessage(e.Key.ToString(), Framework.MsgFlags.None, null, e.Key.ToString(), e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Arrow releases are sent as "KeyUp" here and marked handled, so PartWizView_KeyUp does
        /// not send them a second time.
        /// </summary>
        void PartWizView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.Up ||
                e.Key == Key.Down)
            {
                Framework.CadFramework.Mapper.SendMessage("KeyUp", Framework.MsgFlags.None, null, e.Key.ToString(), e);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Forwards every other key release as "KeyUp" with the key name.
        /// </summary>
        void PartWizView_KeyUp(object sender, KeyEventArgs e)
        {
            Framework.CadFramework.Mapper.SendMessage("KeyUp", Framework.MsgFlags.None, null, e.Key.ToString(), e);
        }

        /// <summary>
        /// Ends a pan from outside by clearing both right-button flags, so the next mouse move no
        /// longer pans.
        /// </summary>
        public void CancelPan()
        {
            _rightButtonDown = false;
            _rightDragging = false;
        }

        /// <summary>
        /// Updates the cursor positions and modifier flags on every move, then sends one message.
        /// It pans when the right button or Shift is held, sends "BeginDrag" or "Drag" during an
        /// allowed left drag, and otherwise sends "MouseMove".
        /// </summary>
        void PartWizView_MouseMove(object sender, MouseEventArgs e)
        {
            // Clears the pan flag when the right button is already up, so a release that never
            // reached the button-up handler does not leave panning on.
            if (e.RightButton == MouseButtonState.Released)
            {
                _rightButtonDown = false;
            }

            // Saved before updating, for the pan delta and for the same-cell test of
            // OnlyGridMoves.
            Point prevWindowPos = WindowPos;
            Pnt prevGriddedPos = GriddedCursorPos;

            WindowPos = e.GetPosition(this);
            CursorPos = ScreenToUnits(WindowPos);

            Pnt griddedPnt = new Pnt(CursorPos);
            griddedPnt.SnapToGrid(new Pnt(WorkingGrid, WorkingGrid));
            GriddedCursorPos = griddedPnt;

            Pnt unitGriddedPnt = new Pnt(CursorPos);
            unitGriddedPnt.SnapToGrid(new Pnt(Geom.Geom.InchToUnit(0.1), Geom.Geom.InchToUnit(0.1)));
            UnitGriddedCursorPos = unitGriddedPnt;

            // Published so popups can open at the pointer. It is set before any early return
            // below.
            Framework.CadFramework.PopupXLoc = WindowPos.X;
            Framework.CadFramework.PopupYLoc = WindowPos.Y;

            MoveCursor(WindowPos);

            AltDown = ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt);
            CtrlDown = ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
            ShiftDown = ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);

            // Sent on every move, even when OnlyGridMoves drops the rest.
            Framework.CadFramework.Mapper.SendMessage("DisplayMouseCoords", null);

            if (OnlyGridMoves)
            {
                if (GriddedCursorPos == prevGriddedPos &&
                    !ShiftDown &&
                    !_rightButtonDown)
                {
                    return;
                }
            }

            // The screen delta times units per pixel moves the centre opposite to the pointer, so
            // the content follows it; Y is reversed because screen Y runs down. Example: a pointer
            // 10 px to the right at 200 units per pixel gives dx -10 and moves the centre 2000
            // units left.
            if (_rightButtonDown || ShiftDown)
            {
                // pan to new Pnt
                double dx = prevWindowPos.X - WindowPos.X;
                double dy = WindowPos.Y - prevWindowPos.Y;
                Pnt newCenter = new Pnt((int)(dx * _unitsPerPix), (int)(dy * _unitsPerPix));
                ZoomTo(ZoomCenter + newCenter, ZoomRadius);
                _rightDragging = true;
            }
            else if (_leftButtonDown && DraggingAllowed)
            {
                // Once dragging has begun, every move sends "Drag" until the left release.
                if (_dragging)
                {
                    Framework.CadFramework.Mapper.SendMessage("Drag", null);
                }
                else
                {
                    // must have at least 7 screen pix movement before dragging obj
                    double screenDx = Math.Abs(WindowPos.X - _dragStartScreenLoc.X);
                    double screenDy = Math.Abs(WindowPos.Y - _dragStartScreenLoc.Y);
                    TimeSpan timeDiff = DateTime.Now - _leftTime;
                    double timeD = timeDiff.TotalSeconds + .001;
                    double screenDist = screenDx + screenDy;
                    // A drag starts at a Manhattan distance of 7 pixels, or after 0.4 seconds
                    // held. Example: 4 px right and 3 px down adds up to 7 and starts it; 3 px
                    // right and 2 down within 0.4 s only sends "MouseMove".
                    if (screenDist >= 7 || timeD > 0.4)
                    {
                        _dragging = true;
                        Framework.CadFramework.Mapper.SendMessage("BeginDrag", null);
                    }
                    else
                    {
                        Framework.CadFramework.Mapper.SendMessage("MouseMove", null);
                    }
                }
            }
            else
            {
                Framework.CadFramework.Mapper.SendMessage("MouseMove", null);
            }
        }

        /// <summary>
        /// Records the drag origin in world and screen coordinates, then takes keyboard focus so
        /// the key handlers receive input. With dragging allowed, the element under the pointer
        /// captures the mouse, and the choice between click and drag waits for the following moves
        /// and the release.
        /// </summary>
        void PartWizView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            DragStartPos = CursorPos;
            GriddedStartPos = GriddedCursorPos;

            _leftTime = DateTime.Now;
            _dragStartScreenLoc = WindowPos;

            this.Focus();
            if (!DraggingAllowed)
            {
                if (e.ClickCount == 1)
                {
                    Framework.CadFramework.Mapper.SendMessage("Click", null);
                }
                else if (e.ClickCount == 2)
                {
                    Framework.CadFramework.Mapper.SendMessage("DoubleClick", null);
                }
            }
            else
            {
                ((UIElement)e.OriginalSource).CaptureMouse();
                this._dragging = false;
                _leftButtonDown = true;
            }
        }

        /// <summary>
        /// Ends a left press that began with dragging allowed. Presses in the no-drag branch never
        /// set _leftButtonDown, so their release returns here and no second "Click" is sent.
        /// </summary>
        void PartWizView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_leftButtonDown)
                return;

            if (e.Handled)
                return;

            // Releases the capture taken at press time, falling back to the sender when there is
            // no original source.
            if (e.OriginalSource != null)
                ((UIElement)e.OriginalSource).ReleaseMouseCapture();
            else if (sender != null)
                ((UIElement)sender).ReleaseMouseCapture();

            _leftButtonDown = false;

            // A finished drag reports "EndDrag"; a press that never became a drag reports "Click".
            if (DraggingAllowed)
                Framework.CadFramework.Mapper.SendMessage(_dragging ? "EndDrag" : "Click", null);
            else
                Framework.CadFramework.Mapper.SendMessage("Click", null);

            // Two releases within 300 ms also send "DoubleClick", after the second "Click".
            if ((DateTime.Now - this._leftUpTime).TotalMilliseconds < 300)
            {
                Framework.CadFramework.Mapper.SendMessage("DoubleClick", null);
            }

            // Reset here so the next press starts undecided. The release time is kept for the next
            // double-click test.
            this._dragging = false;
            _leftUpTime = DateTime.Now;
        }

        /// <summary>
        /// Screen point of the last right press.
        /// </summary>
        Point _rightDownLoc;
        /// <summary>
        /// Set once a right-button pan has moved the view. The right release uses it to decide
        /// whether to mark its event handled.
        /// </summary>
        bool _rightDragging;
        /// <summary>
        /// Starts a possible pan; mouse moves pan while the flag holds. Marking the press handled
        /// stops it from routing further.
        /// </summary>
        void PartWizViewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _rightDownLoc = WindowPos;
            _rightDragging = false;
            _rightButtonDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// Ends panning. After a real pan the release is marked handled, so the drag is not also
        /// treated as an ordinary right-click.
        /// </summary>
        void PartWizViewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _rightButtonDown = false;

            if (_rightDragging)
            {
                e.Handled = true;
                _rightDragging = false;
            }
        }

        /// <summary>
        /// Zooms by 0.618 per wheel step about the pointer, so the world point under the pointer
        /// stays on the same pixel. The factor is capped so the radius stops exactly at 0.05 or 30
        /// inches.
        /// </summary>
        void PartWizViewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point rawP = e.GetPosition(this);
            Pnt pnt = ScreenToUnits(rawP);

            int minZoom = Geom.Geom.InchToUnit(0.05);
            int maxZoom = Geom.Geom.InchToUnit(30);

            double zoomFactor = 0.618;

            Pnt dist = pnt - ZoomCenter;

            // Zooming out uses a factor of up to 1/0.618, and the centre moves away from the
            // pointer by factor - 1 times its offset.
            if (e.Delta < 0 && ZoomRadius < maxZoom)
            {
                // zoom out
                double factor = Math.Min(1 / zoomFactor, 1.0 * maxZoom / ZoomRadius);
                Pnt newCenter = ZoomCenter - (dist * (factor - 1));
                int newRadius = (int)(ZoomRadius * factor);
                ZoomTo(newCenter, newRadius);
            }

            if (e.Delta > 0 && ZoomRadius > minZoom)
            {
                // Example of zooming in: radius 10000 becomes 6180. A pointer 1000 units right of
                // the centre moves the centre 382 units toward it; the pointer's offset becomes
                // 618 units, which at 0.618 times the old scale is the same number of pixels.
                double  factor = Math.Max(zoomFactor, 1.0 * minZoom / ZoomRadius);
                Pnt newCenter = ZoomCenter + (dist * (1 - factor));
                int newRadius = (int)(ZoomRadius * factor);
                ZoomTo(newCenter, newRadius);
            }


        }

        /// <summary>
        /// Union of the world bounds of the displayed objects. When the union is still
        /// Rct.InvalidRect, as with an empty list, a 1-inch square centred on the origin is
        /// returned instead.
        /// </summary>
        Rct GetExtents()
        {
            Rct boundingRect = new Rct(Rct.InvalidRect);

            foreach (DbBase dbObj in this._objectList)
            {
                boundingRect.Union(dbObj.WorldBounds);
            }

            if (boundingRect == Rct.InvalidRect)
            {
                int inch = Geom.Geom.InchToUnit(0.5);
                boundingRect = new Rct(-inch, -inch, inch, inch);
            }
            return boundingRect;
        }

        /// <summary>
        /// Computes _unitsPerPix and the world rectangle from ZoomCenter, ZoomRadius and the canvas
        /// size, clips the canvas to its own bounds and updates the scrollbars. It does nothing
        /// while the canvas has no size.
        /// </summary>
        public void CalcViewport(bool fireRepaint = true)
        {
            if (canvas1.ActualWidth <= 0 ||
                canvas1.ActualHeight <= 0)
            {
                return;
            }

            // The clip stops shapes outside the view from painting beyond the canvas.
            Rect dataClip = new Rect(0, 0, canvas1.ActualWidth, canvas1.ActualHeight);
            System.Windows.Media.RectangleGeometry rg = new System.Windows.Media.RectangleGeometry();
            rg.Rect = dataClip;
            canvas1.Clip = rg;


            if (ZoomRadius >= Geom.Geom.InchToUnit(30))
            {
                ZoomRadius = Geom.Geom.InchToUnit(30);
            }
            if (ZoomRadius < Geom.Geom.InchToUnit(0.01))
            {
                ZoomRadius = Geom.Geom.InchToUnit(0.01);
            }

            // The radius spans half the smaller canvas side. Example: radius 10000 on an 800 x 500
            // canvas gives 20000 / 500 = 40 units per pixel, and the radius is rebuilt as 250 * 40
            // = 10000; the world rectangle is then 32000 x 20000 units.
            if (canvas1.ActualWidth > canvas1.ActualHeight)
            {
                _unitsPerPix = ZoomRadius * 2 / canvas1.ActualHeight;// assume ZoomRadius based on Height;
                ZoomRadius = (int)(canvas1.ActualHeight / 2 * _unitsPerPix);
            }
            else
            {
                _unitsPerPix = ZoomRadius * 2 / canvas1.ActualWidth;// assume ZoomRadius based on Width;
                ZoomRadius = (int)(canvas1.ActualWidth / 2 * _unitsPerPix);
            }

            int width = (int)(_unitsPerPix * canvas1.ActualWidth);
            int height = (int)(_unitsPerPix * canvas1.ActualHeight);
            _worldRect = new Rct(
                ZoomCenter.X - width / 2, ZoomCenter.Y - height / 2,
                ZoomCenter.X + width / 2, ZoomCenter.Y + height / 2);


            Rct extents = GetExtents();

            // update scrollbars
            if (ScrollablePartWizView != null && ScrollablePartWizView._HScroll != null && ScrollablePartWizView._VScroll != null)
            {
                // Scroll ranges only grow to take in the extents and are never narrowed. The
                // viewport size is the full view diameter, a large change is a little over one
                // view, and a small change is a tenth of one.
                if (extents.Left < (int)ScrollablePartWizView._HScroll.Minimum)
                    ScrollablePartWizView._HScroll.Minimum = extents.Left;
                if (extents.Right > (int)ScrollablePartWizView._HScroll.Maximum)
                    ScrollablePartWizView._HScroll.Maximum = extents.Right;

                this.ScrollablePartWizView._HScroll.ViewportSize = ZoomRadius * 2;
                this.ScrollablePartWizView._HScroll.LargeChange = ZoomRadius * 2 * 10.0 / 9.0;
                this.ScrollablePartWizView._HScroll.SmallChange = ZoomRadius * 2 / 10.0;
                this.ScrollablePartWizView._HScroll.Value = ZoomCenter.X;


                if (extents.Bottom < ScrollablePartWizView._VScroll.Minimum)
                    ScrollablePartWizView._VScroll.Minimum = extents.Bottom;
                if (extents.Top > ScrollablePartWizView._VScroll.Maximum)
                    ScrollablePartWizView._VScroll.Maximum = extents.Top;

                this.ScrollablePartWizView._VScroll.ViewportSize = this.ZoomRadius * 2;
                this.ScrollablePartWizView._VScroll.LargeChange = this.ZoomRadius * 2 * 10.0 / 9.0;
                this.ScrollablePartWizView._VScroll.SmallChange = this.ZoomRadius * 2 / 10.0;
                // Vertical scroll values grow downward while world Y grows upward, so the value is
                // Maximum minus the centre Y. _VScroll_Scroll undoes this the same way.
                this.ScrollablePartWizView._VScroll.Value = this.ScrollablePartWizView._VScroll.Maximum - this.ZoomCenter.Y;
            }
        }

        /// <summary>
        /// The radius is the full larger side of the extents, not half, so a full fit leaves a
        /// margin. Example: extents of 4000 x 2000 give radius 4000, so at least 8000 units show
        /// across the shorter canvas side.
        /// </summary>
        public void CalcPageCenter()
        {
            Rct extents = GetExtents();
            CurrentPageCenteredPoint = extents.Center;
            CurrentPageCenteredRadius = extents.Width > extents.Height ? extents.Width : extents.Height;
        }

        /// <summary>
        /// Only page steps and thumb dragging pan the view; arrow-button small steps and
        /// end-of-scroll events are ignored.
        /// </summary>
        void _HScroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollEventType == ScrollEventType.LargeDecrement ||
                e.ScrollEventType == ScrollEventType.LargeIncrement ||
                e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                int val = (int)e.NewValue;
                Pnt newZoomCenter = new Pnt(val, ZoomCenter.Y);
                ZoomTo(newZoomCenter, ZoomRadius);
            }
        }

        /// <summary>
        /// Turns the inverted vertical value back into a world Y before panning.
        /// </summary>
        void _VScroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollEventType == ScrollEventType.LargeDecrement ||
                e.ScrollEventType == ScrollEventType.LargeIncrement ||
                e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                int val = (int)e.NewValue;
                Pnt newZoomCenter = new Pnt(ZoomCenter.X, (int)ScrollablePartWizView._VScroll.Maximum - val);
                ZoomTo(newZoomCenter, ZoomRadius);
            }

        }

        /// <summary>
        /// Zooms to the extents and marks ViewZoomAll "Centered" directly.
        /// </summary>
        public void ZoomFullFit()
        {
            CalcPageCenter();

            ZoomTo(CurrentPageCenteredPoint, CurrentPageCenteredRadius);

            ScrollablePartWizView.ViewZoomAll.Tag = "Centered";
        }

        /// <summary>
        /// Erases the grid with the old view before changing it, then recomputes the viewport.
        /// ViewZoomAll is tagged by comparing the requested centre and radius with the last
        /// page-centred pair, using the requested radius before any clamping in CalcViewport. Then
        /// the grid and the scene are painted again.
        /// </summary>
        public void ZoomTo(Pnt center, int radius)
        {
            EraseGrid();
            ZoomCenter = center;
            ZoomRadius = radius;
            CalcViewport(false);

            if (CurrentPageCenteredPoint != center || CurrentPageCenteredRadius != radius)
            {
                ScrollablePartWizView.ViewZoomAll.Tag = "NotCentered";
            }
            else
            {
                ScrollablePartWizView.ViewZoomAll.Tag = "Centered";
            }

            PaintGrid();

            Repaint();    // Recalc and repaint the page at the new zoom level
        }
        #endregion COMMON LOGIC: INIT AND VIEWPORT MANAGEMENT

        #region COMMON LOGIC: COORDINATE CONTROL
        /// <summary>
        /// Converts a length, not a position, from pixels to units, truncating toward zero.
        /// </summary>
        public int ScreenToUnits(double pixels)
        {
            return (int)(pixels * _unitsPerPix);
        }
        /// <summary>
        /// Screen to world: x is measured from the canvas centre, and y is flipped because screen Y
        /// runs down. Example: on an 800 x 500 canvas at 40 units per pixel with centre (0, 0),
        /// point (500, 100) gives x = 100 * 40 = 4000 and y = (400 - 250) * 40 = 6000.
        /// </summary>
        public Pnt ScreenToUnits(Point screen)
        {
            int x = (int)(ZoomCenter.X + (screen.X - (canvas1.ActualWidth / 2)) * _unitsPerPix);
            int y = (int)(ZoomCenter.Y + (((canvas1.ActualHeight) - screen.Y) - (canvas1.ActualHeight / 2)) * _unitsPerPix);
            return new Pnt(x, y);
        }

        /// <summary>
        /// Converts a length in units to pixels. Stroke widths, radii and font sizes go through it,
        /// so they scale with zoom.
        /// </summary>
        public double UnitsToScreen(int val)
        {
            return ((double)val) / _unitsPerPix;
        }
        /// <summary>
        /// Inverse of ScreenToUnits, without truncation. Example with the same view: world (4000,
        /// 6000) gives x = 100 + 400 = 500 and y = 500 - (150 + 250) = 100.
        /// </summary>
        public Point UnitsToScreen(Pnt uPnt)
        {
            double x = (uPnt.X - ZoomCenter.X) / _unitsPerPix + (canvas1.ActualWidth / 2);
            double y = (canvas1.ActualHeight) - (((uPnt.Y - ZoomCenter.Y) / _unitsPerPix + (canvas1.ActualHeight / 2)));
            return new Point(x, y);
        }
        /// <summary>
        /// Maps the left-top and right-bottom corners and builds a Rect from the smaller
        /// coordinates and absolute sizes, so the result holds whichever corner lands higher on
        /// screen.
        /// </summary>
        public Rect UnitsToScreen(Rct uRct)
        {
            Pnt upperLeft = uRct.GetSpecialPoint(OutCode.LeftTop, 0);
            Pnt lowerRight = uRct.GetSpecialPoint(OutCode.RightBottom, 0);
            Point sp0 = UnitsToScreen(upperLeft);
            Point sp1 = UnitsToScreen(lowerRight);
            return new Rect(sp0.X < sp1.X ? sp0.X : sp1.X, sp0.Y < sp1.Y ? sp0.Y : sp1.Y, Math.Abs(sp0.X - sp1.X), Math.Abs(sp0.Y - sp1.Y));
        }

        #endregion COMMON LOGIC: COORDINATE CONTROL
        #region COMMON LOGIC: DISPLAY AND WIDGET CONTROL

        /// <summary>
        /// Replaces the tool cursor with a new instance of the named type, placed beside the
        /// pointer, and shows the fade tip with the given text. Repaint calls this again with the
        /// stored name and the tip's current text, to restore both after clearing the canvas.
        /// </summary>
        public void SetToolCursor(string cursorTypeName, string fadeText = "")
        {
            if (_cursorCtrl != null)
            {
                canvas1.Children.Remove(_cursorCtrl);
                _cursorCtrl = null;
            }

            _cursorTypeName = cursorTypeName;
            if (_cursorTypeName.Length > 0)
            {
                // The cursor type is looked up by its simple name inside MelriRex.Cursors. An empty
                // name, or one that does not resolve to a type, leaves no tool cursor, and the
                // fade tip is then hidden.
                Type type = Type.GetType("MelriRex.Cursors." + _cursorTypeName);
                if (type != null)
                {
                    // The type found must be a UserControl with a parameterless constructor;
                    // otherwise the creation or the cast throws.
                    _cursorCtrl = (UserControl)Activator.CreateInstance(type);
                }
            }

            if (_cursorCtrl != null)
            {
                canvas1.Children.Add(_cursorCtrl);
                Canvas.SetLeft(_cursorCtrl, WindowPos.X + 15);
                Canvas.SetTop(_cursorCtrl, WindowPos.Y - 15);
            } else
            {
                // With no tool cursor, the tip is hidden whatever text was passed.
                fadeText = "";
                fadeTip.Opacity = 0;
            }

            // Non-empty text resets the tip to full opacity, and MoveCursor then fades it. Empty
            // text with a cursor leaves the tip's opacity as it was.
            if (fadeText.Length > 0)
            {
                fadeTip.Opacity = 1;
                fadeTip.FadeText.Text = fadeText;
                Canvas.SetLeft(fadeTip, WindowPos.X + 50);
                Canvas.SetTop(fadeTip, WindowPos.Y - 20);
            }

        }

        /// <summary>
        /// Keeps the crosshair, tool cursor and fade tip at the pointer. Each call lowers the tip's
        /// opacity by 0.008, so from 1 it fades over about 124 moves and then stays faint.
        /// </summary>
        public void MoveCursor(Point loc)
        {
            Canvas.SetLeft(crosshairCursor1, loc.X);
            Canvas.SetTop(crosshairCursor1, loc.Y);

            if (_cursorCtrl != null)
            {
                Canvas.SetLeft(_cursorCtrl, loc.X + 15);
                Canvas.SetTop(_cursorCtrl, loc.Y - 15);
            }

            Canvas.SetLeft(fadeTip, loc.X + 50);
            Canvas.SetTop(fadeTip, loc.Y - 20);
            if (fadeTip.Opacity > 0.008)
                fadeTip.Opacity -= 0.008;
        }

        /// <summary>
        /// Shows the selection rectangle for a world rectangle. The shape is created once and added
        /// again whenever it is missing, since Repaint clears the canvas children. A screen
        /// rectangle with every edge at 0 hides it.
        /// </summary>
        public void SetSelectRect(Rct r)
        {
            Rect screenR = UnitsToScreen(r);
            if (_dragRect == null)
            {
                _dragRect = new Rectangle();
                _dragRect.Fill = new SolidColorBrush(Color.FromArgb(80, 255, 80, 255));
            }

            if (!canvas1.Children.Contains(_dragRect))
                canvas1.Children.Add(_dragRect);

            if (screenR.Left == 0 && screenR.Top == 0 && screenR.Right == 0 && screenR.Bottom == 0)
            {
                _dragRect.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            else
                _dragRect.Visibility = System.Windows.Visibility.Visible;

            _dragRect.Width = screenR.Width;
            _dragRect.Height = screenR.Height;
            // UnitsToScreen already returns a normalized Rect, so these picks give its Left and
            // Top.
            Canvas.SetLeft(_dragRect, screenR.Left < screenR.Right ? screenR.Left : screenR.Right);
            Canvas.SetTop(_dragRect, screenR.Bottom < screenR.Top ? screenR.Bottom : screenR.Top);
        }

        /// <summary>
        /// Hides rather than removes the shape, so SetSelectRect can show it again.
        /// </summary>
        public void ClearSelectRect()
        {
            if (_dragRect != null)
                _dragRect.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion COMMON LOGIC: DISPLAY AND WIDGET CONTROL
        #endregion COMMON LOGIC

        #region PCB LOGIC
        #region PCB LOGIC: DISPLAY OF SCHEMATIC OBJECTS
        /// <summary>
        /// Styles a schematic shape. The stroke is the selection brush when hovered or selected,
        /// otherwise SchLineColor when set, else blue. Fill is applied only when asked for, and is
        /// transparent when hovered, selected or without SchFillColor. Width and dash come from
        /// SchLineWidth and SchLineStyle, defaulting to 0.01 inch and solid.
        /// </summary>
        void PrepShape(System.Windows.Shapes.Shape shape, DbBase obj, bool fill = false)
        {
            SolidColorBrush brush = _blueBrush;
            if (obj.Hovered || obj.Selected)
            {
                brush = _schSelectedBrush;
            }
            else
            {
                // The as-cast gives null when the property is missing or is not a CadColor, which
                // leaves the default brush.
                CadColor? color = obj[SysPropId.SchLineColor] as CadColor?;
                if (color.HasValue)
                {
                    CadColor CColor = (CadColor)color;
                    brush = CColor.ToSolidBrush();
                }
            }
            shape.Stroke = brush;
            if (fill)
            {
                brush = _invisBrush;
                if (obj.Hovered || obj.Selected)
                {
                    brush = _invisBrush;
                }
                else
                {
                    CadColor? color = (CadColor?)obj[SysPropId.SchFillColor];
                    if (color.HasValue)
                    {
                        brush = color.Value.ToSolidBrush();
                    }
                }
                shape.Fill = brush;
            }

            int? w = (int?)obj[SysPropId.SchLineWidth];
            if (w == null)
                w = Geom.Geom.InchToUnit(0.01);
            // Converted at the current zoom, so the stroke scales with the view and is rebuilt on
            // every repaint.
            shape.StrokeThickness = UnitsToScreen((int)w);

            SchLineStyle? lineStyle = (SchLineStyle?)obj[SysPropId.SchLineStyle];
            if (lineStyle == null)
                lineStyle = SchLineStyle.Solid;

            // WPF dash lengths are multiples of the stroke thickness, so Dash is 3 thicknesses on
            // and 2 off. Only Solid gets round caps and joins; the dashed styles keep the default
            // caps.
            switch (lineStyle)
            {
                case SchLineStyle.Solid:

                    shape.StrokeStartLineCap = PenLineCap.Round;
                    shape.StrokeEndLineCap = PenLineCap.Round;
                    shape.StrokeLineJoin = PenLineJoin.Round;
                    break;
                case SchLineStyle.Dot:
                    shape.StrokeDashArray.Add(1);
                    shape.StrokeDashArray.Add(1);
                    break;
                case SchLineStyle.Dash:
                    shape.StrokeDashArray.Add(3);
                    shape.StrokeDashArray.Add(2);
                    break;
                case SchLineStyle.DotDash:
                    shape.StrokeDashArray.Add(3);
                    shape.StrokeDashArray.Add(2);
                    shape.StrokeDashArray.Add(1);
                    shape.StrokeDashArray.Add(2);
                    break;
            }
        }

        /// <summary>
        /// Approximates the arc by a polyline within SchToUnit(0.02). When flattening yields null,
        /// nothing is drawn and no entry is stored. Like every builder here, it records its shapes
        /// in _objPrims under the object so RemoveObjectFromScene can find them.
        /// </summary>
        void AddSchArcToScene(SchArc arc)
        {
            Poly ft = arc.Arc.FlattenArc(DbBase.SchToUnit(0.02));

            if (Object.ReferenceEquals(ft, null))
                return;

            Polyline poly = new Polyline();
            // With hit testing off, the mouse handlers' OriginalSource is never one of these
            // shapes.
            poly.IsHitTestVisible = false;

            for (int i = 0; i < ft.Count; i++)
            {
                poly.Points.Add(UnitsToScreen(ft[i].Pnt));
            }

            PrepShape(poly, arc, true);

            Prim[] prims = new Prim[1];
            prims[0]._shape = poly;
            _objPrims[arc] = prims;

            canvas1.Children.Add(poly);
        }

        /// <summary>
        /// Draws the poly's corners as an open polyline. A fill, when set, covers the area WPF
        /// closes implicitly for a Polyline.
        /// </summary>
        void AddSchPolyToScene(SchPoly poly)
        {
            Polyline screenShape = new Polyline();
            screenShape.IsHitTestVisible = false;

            PrepShape(screenShape, poly, true);

            Poly worldPoly = poly.Poly;
            for (int i = 0; i < worldPoly.Count; i++)
            {
                screenShape.Points.Add(UnitsToScreen(worldPoly[i].Pnt));
            }

            Prim[] prims = new Prim[1];
            prims[0]._shape = screenShape;
            _objPrims[poly] = prims;

            canvas1.Children.Add(screenShape);
        }

        /// <summary>
        /// WPF places an Ellipse by its top-left corner, so left and top are the centre minus the
        /// radius in pixels.
        /// </summary>
        void AddSchCircleToScene(SchCircle circle)
        {
            Ellipse screenShape = new Ellipse();
            screenShape.IsHitTestVisible = false;

            PrepShape(screenShape, circle, true);

            Point screenLoc = UnitsToScreen(circle.Circle.Center);

            double screenRadius = UnitsToScreen(circle.Circle.Radius);
            screenShape.Width = screenRadius * 2;
            screenShape.Height = screenRadius * 2;

            Canvas.SetLeft(screenShape, screenLoc.X - screenRadius);
            Canvas.SetTop(screenShape, screenLoc.Y - screenRadius);

            Prim[] prims = new Prim[1];
            prims[0]._shape = screenShape;
            _objPrims[circle] = prims;

            canvas1.Children.Add(screenShape);
        }

        /// <summary>
        /// WPF pixels are 1/96 inch and points are 1/72 inch, so one pixel is 0.75 point.
        /// </summary>
        double PixelsToPts(double px)
        {
            return px * 0.75;
        }

        /// <summary>
        /// One point is 1/72 inch; the 5 pt pin text below comes to about 0.069 inch.
        /// </summary>
        double PtsToInches(double pt)
        {
            return pt * 0.0138888888888;
        }

        /// <summary>
        /// Builds one child canvas for the whole pin: its line, a bubble for inverted shapes, a
        /// wedge for clock shapes, name and number text, and a red square when SubNet is null. The
        /// canvas is stored as the pin's only shape. The pin number is added to the current
        /// PartEditorController's PinNumbers when absent, so that controller must be current.
        /// </summary>
        void AddSchPinToScene(SchPin pin)
        {
            Canvas pinCanvas = new Canvas();

            Seg pinSeg = pin.PinSeg;
            string pinName = pin.PinName;
            PartEditorController controller= Framework.CadFramework.CurrentController as PartEditorController;
            if(controller.PinNumbers.Contains(pin.PinNum)==false)
                controller.PinNumbers.Add(pin.PinNum);

            SolidColorBrush brush = _blueBrush;
            if (pin.Hovered || pin.Selected)
            {
                brush = _schSelectedBrush;
            }

            Point screenP0 = UnitsToScreen(pinSeg.P1);
            Point screenP1 = UnitsToScreen(pinSeg.P2);

            Ellipse markerCircle = null;
            // The bubble radius equals the pin height used below, so a bubble takes up the last
            // two pin heights of the line.
            double screenCircleRadius = UnitsToScreen(DbBase.SchToUnit(0.25));
            if (pin.PinShape == PinShape.Inverted ||
                pin.PinShape == PinShape.InvertedClock)
            {
                markerCircle = new Ellipse();
                markerCircle.IsHitTestVisible = false;
                markerCircle.Width = screenCircleRadius * 2;
                markerCircle.Height = screenCircleRadius * 2;
                markerCircle.StrokeThickness = UnitsToScreen(DbBase.SchToUnit(0.1));
                markerCircle.Stroke = brush;
                markerCircle.StrokeStartLineCap = PenLineCap.Round;
                markerCircle.StrokeEndLineCap = PenLineCap.Round;

                Panel.SetZIndex(markerCircle, 21);

                pinCanvas.Children.Add(markerCircle);
            }
            Line screenLine = new Line();
            pinCanvas.Children.Add(screenLine);
            screenLine.IsHitTestVisible = false;

            screenLine.X1 = screenP0.X;
            screenLine.Y1 = screenP0.Y;

            Polyline linePolyline = null;
            // The wedge apex sits 0.5 schematic units beyond P2 in the direction from P1 to P2,
            // and its two base corners sit 0.1 units beyond P2 and 0.4 to either side. A pin whose
            // P1 equals P2 throws.
            if (pin.PinShape == PinShape.Clock ||
                pin.PinShape == PinShape.InvertedClock)
            {
                Pnt nameP0;
                Pnt nameP1;
                Pnt nameP2;
                Point p;

                if (pinSeg.P1.X > pinSeg.P2.X)
                {
                    nameP0 = new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1), pinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    nameP1 = new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.5), pinSeg.P2.Y);
                    nameP2 = new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1), pinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pinSeg.P1.X < pinSeg.P2.X)
                {
                    nameP0 = new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.1), pinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    nameP1 = new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.5), pinSeg.P2.Y);
                    nameP2 = new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.1), pinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pinSeg.P1.Y < pinSeg.P2.Y)
                {
                    nameP0 = new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.4), pinSeg.P2.Y + DbBase.SchToUnit(0.1));
                    nameP1 = new Pnt(pinSeg.P2.X, pinSeg.P2.Y + DbBase.SchToUnit(0.5));
                    nameP2 = new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.4), pinSeg.P2.Y + DbBase.SchToUnit(0.1));
                }
                else if (pinSeg.P1.Y > pinSeg.P2.Y)
                {
                    nameP0 = new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.4), pinSeg.P2.Y - DbBase.SchToUnit(0.1));
                    nameP1 = new Pnt(pinSeg.P2.X, pinSeg.P2.Y - DbBase.SchToUnit(0.5));
                    nameP2 = new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.4), pinSeg.P2.Y - DbBase.SchToUnit(0.1));
                }
                else
                    throw new Exception("Bogus sch pin side.");

                linePolyline = new Polyline();
                linePolyline.IsHitTestVisible = false;
                p = UnitsToScreen(nameP0);
                linePolyline.Points.Add(p);
                p = UnitsToScreen(nameP1);
                linePolyline.Points.Add(p);
                p = UnitsToScreen(nameP2);
                linePolyline.Points.Add(p);
                linePolyline.StrokeThickness = UnitsToScreen(DbBase.SchToUnit(0.1));
                linePolyline.Stroke = brush;
                linePolyline.StrokeStartLineCap = PenLineCap.Round;
                linePolyline.StrokeEndLineCap = PenLineCap.Round;

                pinCanvas.Children.Add(linePolyline);
            }

            screenLine.X2 = screenP1.X;
            screenLine.Y2 = screenP1.Y;

            screenLine.StrokeStartLineCap = PenLineCap.Round;
            int arrowW = DbBase.SchToUnit(0.1);
            screenLine.StrokeThickness = UnitsToScreen(arrowW);
            screenLine.Stroke = brush;

            // Inside the pin canvas the line lies below the bubble, which has z-index 21.
            Panel.SetZIndex(screenLine, 20);

            // SchPinNameColor colours the name through backgroundBrush, and SchPinNumColor colours
            // the number through foregroundBrush; both have the same default.
            CadColor? backgroundColor = pin[SysPropId.SchPinNameColor] as CadColor?;
            if (!backgroundColor.HasValue)
            {
                backgroundColor = new CadColor(255, 32, 32, 32);// default to black
            }

            CadColor? foregroundColor = pin[SysPropId.SchPinNumColor] as CadColor?;
            if (!foregroundColor.HasValue)
            {
                foregroundColor = new CadColor(255, 32, 32, 32);// default to black
            }

            SolidColorBrush backgroundBrush = new SolidColorBrush(backgroundColor.Value.ToSilverlightColor());
            SolidColorBrush foregroundBrush = new SolidColorBrush(foregroundColor.Value.ToSilverlightColor());

            // pin name and pin num position and justification depend on which side of schematic the pin is on

            int pinHeight = DbBase.SchToUnit(0.25);// matched to size of dot and triangle
            double screenPinHeight = UnitsToScreen(pinHeight);// matched to size of dot and triangle

            Canvas nameTextCanvas = null;
            Canvas numTextCanvas = null;

            // The side is chosen from screen positions. Vertical pins get text rotated 90 degrees,
            // horizontal pins unrotated text. The name sits 0.5 units beyond P2, away from the
            // pin; the number sits 0.3 units back along it; each is moved by its stored offset.
            // With a bubble, the line end is pulled back two pin heights and the bubble is centred
            // one pin height back from P2, so they meet.
            if (screenP1.X == screenP0.X)
            {
                if (screenP1.Y > screenP0.Y)
                {
                    if (markerCircle != null)
                    {
                        Canvas.SetLeft(markerCircle, screenP1.X - screenCircleRadius);
                        Canvas.SetTop(markerCircle, screenP1.Y - screenPinHeight - screenCircleRadius);
                        screenLine.Y2 -= (screenPinHeight * 2);
                    }

                    nameTextCanvas = CreateSchTextDisplay(pinName, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1) + pin.NameOffset.X, pinSeg.P2.Y - DbBase.SchToUnit(0.5) + pin.NameOffset.Y),
90, Framework.CadObject.Sch.TextJust.CenterRight, backgroundBrush);

                    numTextCanvas = CreateSchTextDisplay(pin.PinNum, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1) + pin.NumOffset.X, pinSeg.P2.Y + DbBase.SchToUnit(0.3) + pin.NumOffset.Y),
90, Framework.CadObject.Sch.TextJust.UpperLeft, foregroundBrush);

                }
                else
                {
                    if (markerCircle != null)
                    {
                        Canvas.SetLeft(markerCircle, screenP1.X - screenCircleRadius);
                        Canvas.SetTop(markerCircle, screenP1.Y + screenPinHeight - screenCircleRadius);
                        screenLine.Y2 += (screenPinHeight * 2);
                    }

                    nameTextCanvas = CreateSchTextDisplay(pinName, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1) + pin.NameOffset.X, pinSeg.P2.Y + DbBase.SchToUnit(0.5) + pin.NameOffset.Y),
90, Framework.CadObject.Sch.TextJust.CenterLeft, backgroundBrush);

                    numTextCanvas = CreateSchTextDisplay(pin.PinNum, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.1) + pin.NumOffset.X, pinSeg.P2.Y - DbBase.SchToUnit(0.3) + pin.NumOffset.Y), 90, Framework.CadObject.Sch.TextJust.UpperRight, foregroundBrush);
                }
            }
            else if (screenP1.X > screenP0.X)
            {
                // P2 lies right of P1 on screen. The name goes to the right, left-justified; the
                // number goes to the left, right-justified; both are 0.1 units up.
                if (markerCircle != null)
                {
                    Canvas.SetLeft(markerCircle, screenP1.X - screenPinHeight - screenCircleRadius);
                    Canvas.SetTop(markerCircle, screenP1.Y - screenCircleRadius);
                    screenLine.X2 -= (screenPinHeight * 2);
                }

                nameTextCanvas = CreateSchTextDisplay(pinName, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.5) + pin.NameOffset.X, pinSeg.P2.Y + DbBase.SchToUnit(0.1) + pin.NameOffset.Y),
0, Framework.CadObject.Sch.TextJust.CenterLeft, backgroundBrush);

                numTextCanvas = CreateSchTextDisplay(pin.PinNum, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.3) + pin.NumOffset.X, pinSeg.P2.Y + DbBase.SchToUnit(0.1) + pin.NumOffset.Y),
0, Framework.CadObject.Sch.TextJust.UpperRight, foregroundBrush);

            }
            else
            {
                // Mirror of the case above: the name goes to the left with right justification.
                if (markerCircle != null)
                {
                    Canvas.SetLeft(markerCircle, screenP1.X + screenPinHeight - screenCircleRadius);
                    Canvas.SetTop(markerCircle, screenP1.Y - screenCircleRadius);
                    screenLine.X2 += (screenPinHeight * 2);
                }

                nameTextCanvas = CreateSchTextDisplay(pinName, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X - DbBase.SchToUnit(0.5) + pin.NameOffset.X, pinSeg.P2.Y + DbBase.SchToUnit(0.1) + pin.NameOffset.Y),
0, Framework.CadObject.Sch.TextJust.CenterRight, backgroundBrush);

                numTextCanvas = CreateSchTextDisplay(pin.PinNum, Geom.Geom.InchToUnit(PtsToInches(5)), new Pnt(pinSeg.P2.X + DbBase.SchToUnit(0.3) + pin.NumOffset.X, pinSeg.P1.Y + DbBase.SchToUnit(0.1) + pin.NumOffset.Y),
0, Framework.CadObject.Sch.TextJust.UpperLeft, foregroundBrush);
            }

            pinCanvas.Children.Add(nameTextCanvas);
            pinCanvas.Children.Add(numTextCanvas);

            // The square is 0.5 schematic units wide, centred on the pin's WorldLocation, with a
            // 0.01 inch outline in _redBrush.
            if (pin.SubNet == null)
            {
                int w = DbBase.SchToUnit(0.25);
                Pnt loc = pin.WorldLocation;
                Rct r = new Rct(loc.X - w, loc.Y - w, loc.X + w, loc.Y + w);
                r.Sanitize();
                Rectangle rectHilite = new Rectangle();
                rectHilite.IsHitTestVisible = false;
                double x = UnitsToScreen(r.Width);
                double y = UnitsToScreen(r.Height);
                rectHilite.Width = x;
                rectHilite.Height = y;
                Point screenPnt = UnitsToScreen(r.Center);
                Canvas.SetLeft(rectHilite, screenPnt.X - x / 2);
                Canvas.SetTop(rectHilite, screenPnt.Y - y / 2);
                w = Geom.Geom.InchToUnit(0.01);
                rectHilite.StrokeThickness = UnitsToScreen(w);
                rectHilite.Stroke = _redBrush;
                pinCanvas.Children.Add(rectHilite);
            }

            Prim[] prims = new Prim[1];
            prims[0]._shape = pinCanvas;
            _objPrims[pin] = prims;

            canvas1.Children.Add(pinCanvas);
        }


        /// <summary>
        /// Builds a read-only TextBox in a zero-size canvas at loc. The OutCode picks the anchor
        /// offset, and the cached flip or flip-and-rotate group is applied. It returns an empty
        /// canvas when the font would exceed 1000 pixels. OutCode values not listed leave the text
        /// left-aligned at the anchor.
        /// </summary>
        Canvas CreateSchTextDisplay(string str, int fontHeight, Pnt loc, bool rotated, Geom.OutCode locOrg, Brush textBrush)
        {
            TextBox textBox = new System.Windows.Controls.TextBox();
            TextBlock tmpTextBlock = new TextBlock();
            Canvas canvas = new Canvas();

            textBox.Style = (Style)Application.Current.Resources["SchTextStyle"];
            textBox.IsReadOnly = true;


            textBox.IsHitTestVisible = false;

            if (fontHeight <= 0)
            {
                fontHeight = Geom.Geom.InchToUnit(0.1); // default font height = 0.1 inch
            }


            double incrementalFontHeight = UnitsToScreen(fontHeight);
            if (incrementalFontHeight > 1000)
            {
                return canvas; // may recursively call to here before zoomed in far enough, so don't display yet...
            }

            tmpTextBlock.Text = str;
            tmpTextBlock.FontSize = UnitsToScreen(fontHeight);
            double textBlockWidth = tmpTextBlock.ActualWidth;

            textBox.Text = str;
            textBox.FontSize = UnitsToScreen(fontHeight);
            textBox.Foreground = textBrush;

            canvas.Children.Add(textBox);

            double xp = 0;
            double yp = 0;
            System.Windows.TextAlignment align = TextAlignment.Left;
            switch (locOrg)
            {
                case Geom.OutCode.LeftBottom:
                    align = TextAlignment.Left;
                    xp = 0;
                    yp = 0;
                    break;
                case Geom.OutCode.Left:
                    align = TextAlignment.Left;
                    xp = 0;
                    yp = -(textBox.FontSize / 2);
                    break;
                case Geom.OutCode.LeftTop:
                    align = TextAlignment.Left;
                    xp = 0;
                    yp = -(textBox.FontSize);
                    break;
                case Geom.OutCode.Bottom:
                    align = TextAlignment.Center;
                    xp = -(textBlockWidth / 2);
                    yp = 0;
                    break;
                case Geom.OutCode.DirNone:
                    align = TextAlignment.Center;
                    xp = -(textBlockWidth / 2);
                    yp = -(textBox.FontSize / 2);
                    break;
                case Geom.OutCode.Top:
                    align = TextAlignment.Center;
                    xp = -(textBlockWidth / 2);
                    yp = -(textBox.FontSize);
                    break;
                case Geom.OutCode.RightBottom:
                    align = TextAlignment.Right;
                    xp = -(textBlockWidth);
                    yp = 0;
                    break;
                case Geom.OutCode.Right:
                    align = TextAlignment.Right;
                    xp = -(textBlockWidth);
                    yp = -(textBox.FontSize / 2);
                    break;
                case Geom.OutCode.RightTop:
                    align = TextAlignment.Right;
                    xp = -(textBlockWidth);
                    yp = -(textBox.FontSize);
                    break;
            }
            textBox.Width = textBlockWidth;
            textBox.TextAlignment = align;
            Canvas.SetLeft(textBox, xp);
            Canvas.SetTop(textBox, yp);

            Point insertP = UnitsToScreen(loc);

            Canvas.SetLeft(canvas, insertP.X);
            Canvas.SetTop(canvas, insertP.Y);


            TransformGroup tg;
            // Keyed by font size in pixels, so each new zoom or font adds entries; the maps are
            // never cleared here.
            if (!_schTextXFormMap.ContainsKey(textBox.FontSize))
            {
                tg = new TransformGroup();
                tg.Children.Add(_flipYTransform);

                _schTextXFormMap[textBox.FontSize] = tg;

                // redundant.. just to save some CPU cycles....
                tg = new TransformGroup();
                tg.Children.Add(_flipYTransform);
                tg.Children.Add(_rotTransform);

                _schTextXFormMap90[textBox.FontSize] = tg;
            }

            tg = rotated ? _schTextXFormMap90[textBox.FontSize] : _schTextXFormMap[textBox.FontSize];
            canvas.RenderTransform = tg;

            return canvas;
        }

        /// <summary>
        /// Splits on '~' and overlines every second piece, starting with plain text. Example:
        /// "A~B~C" gives A, then an overlined B, then C; "~RST" gives an empty run and then an
        /// overlined RST.
        /// </summary>
        TextBlock CreateSchTextBlock(string str)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.IsHitTestVisible = false;

            string[] strs = str.Split(new char[] { '~' });

            bool toggle = false;
            foreach (string s in strs)
            {
                Run inl = new Run(s);

                if (toggle)
                {
                    inl.TextDecorations = TextDecorations.OverLine;
                }
                textBlock.Inlines.Add(inl);

                toggle = !toggle;
            }

            return textBlock;
        }

        /// <summary>
        /// Draws schematic text at loc with rotation rot and justification just. The block is
        /// measured and arranged first, so ActualWidth is known for centre and right justification.
        /// Above 10000 pixels nothing is drawn.
        /// </summary>
        Canvas CreateSchTextDisplay(string str, int fontHeight, Pnt loc, double rot, TextJust just, Brush textBrush)
        {
            TextBlock tmpTextBlock = CreateSchTextBlock(str);

            if (fontHeight <= 0)
            {
                fontHeight = Geom.Geom.InchToUnit(0.1); // default font height = 0.1 inch
            }


            double incrementalFontHeight = UnitsToScreen(fontHeight);
            if (incrementalFontHeight > 10000)
            {
                return new Canvas(); // may recursively call to here before zoomed in far enough, so don't display yet...
            }

            tmpTextBlock.FontSize = incrementalFontHeight;
            tmpTextBlock.Foreground = textBrush;
            tmpTextBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            tmpTextBlock.Arrange(new Rect(0, 0, tmpTextBlock.DesiredSize.Width, tmpTextBlock.DesiredSize.Height));

            // The translation moves the chosen anchor of the text to the origin. Example:
            // CenterRight shifts left by the full width and up by half the font size, so loc marks
            // the right end of the text's middle line.
            TranslateTransform transTransform = new TranslateTransform(0, 0);

            // WPF turns positive angles clockwise on screen because its Y runs down. Negating rot
            // makes a positive world angle turn the text counter-clockwise as seen.
            RotateTransform rotTransform = new RotateTransform(-rot);

            // Display the text in the textblock at the calculated location, transformed for rotation and y inversion
            switch (just)
            {
                case TextJust.LowerLeft:
                    {
                        transTransform = new TranslateTransform(0, 0);
                        break;
                    }
                case TextJust.CenterLeft:
                    {
                        transTransform = new TranslateTransform(0, -tmpTextBlock.FontSize / 2);
                        break;
                    }
                case TextJust.UpperLeft:
                    {
                        transTransform = new TranslateTransform(0, -tmpTextBlock.FontSize);
                        break;
                    }
                case TextJust.LowerCenter:
                    {
                        transTransform = new TranslateTransform(-tmpTextBlock.ActualWidth / 2, 0);
                        break;
                    }
                case TextJust.CenterCenter:
                    {
                        transTransform = new TranslateTransform(-tmpTextBlock.ActualWidth / 2, -tmpTextBlock.FontSize / 2);
                        break;
                    }
                case TextJust.UpperCenter:
                    {
                        transTransform = new TranslateTransform(-tmpTextBlock.ActualWidth / 2, -tmpTextBlock.FontSize);
                        break;
                    }
                case TextJust.LowerRight:
                    {
                        transTransform = new TranslateTransform(-tmpTextBlock.ActualWidth, 0);
                        break;
                    }
                case TextJust.CenterRight:
                    {
                        transTransform = new TranslateTransform(-(tmpTextBlock.ActualWidth), -tmpTextBlock.FontSize / 2);
                        break;
                    }
                case TextJust.UpperRight:
                    {
                        transTransform = new TranslateTransform(-tmpTextBlock.ActualWidth, -tmpTextBlock.FontSize);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Children apply in order: the text is shifted to its anchor, rotated about the canvas
            // origin, which is that anchor, and then flipped.
            TransformGroup tmpTransformGroup = new TransformGroup();

            tmpTransformGroup.Children.Add(transTransform);
            tmpTransformGroup.Children.Add(rotTransform);
            tmpTransformGroup.Children.Add(_flipYTransform);

            tmpTextBlock.RenderTransform = tmpTransformGroup;

            // The canvas has no size and only fixes the anchor's screen position; the text block
            // draws around it through its transforms.
            Canvas displayCanvas = new Canvas();
            displayCanvas.Children.Add(tmpTextBlock);

            Point insertP = UnitsToScreen(loc);
            Canvas.SetLeft(displayCanvas, insertP.X);
            Canvas.SetTop(displayCanvas, insertP.Y);

            return displayCanvas;
        }

        /// <summary>
        /// Skipped only when both Hidden and Invisible are set. The size goes from points to inches
        /// to units. The colour is SchTextColor or blue, replaced by the selection brush when
        /// hovered or selected.
        /// </summary>
        void AddSchTextToScene(SchText schText)
        {
            if (schText.Hidden && schText.Invisible)
                return;

            Pnt textLoc;
            double textRot;
            schText.GetWorldTransform(out textLoc, out textRot);

            string outString = schText.CookedString;

            SolidColorBrush brush = _blueBrush;
            CadColor? frameColor = schText[SysPropId.SchTextColor] as CadColor?;
            if (frameColor.HasValue)
            {
                brush = new SolidColorBrush(frameColor.Value.ToSilverlightColor());
            }

            if (schText.Hovered || schText.Selected)
            {
                brush = _schSelectedBrush;
            }

            Canvas displayCanvas = CreateSchTextDisplay(outString, Geom.Geom.InchToUnit(PtsToInches(schText.PointHeight)), textLoc, textRot, schText.Justify, brush);

            Prim[] prims = new Prim[1];
            prims[0]._shape = displayCanvas;
            _objPrims[schText] = prims;

            canvas1.Children.Add(displayCanvas);
            displayCanvas.UpdateLayout();// force layout so can get DesiredSize and ActualWidth/Height
        }


        /// <summary>
        /// Sanitizes a copy of the rectangle and places the shape by its screen centre. The
        /// negative z-index puts it behind lines and text.
        /// </summary>
        void AddSchRectToScene(SchRect schRect)
        {
            Rct r = new Rct(schRect.Rect);
            r.Sanitize();

            Rectangle rect = new Rectangle();
            rect.IsHitTestVisible = false;
            double w = UnitsToScreen(r.Width);
            double h = UnitsToScreen(r.Height);
            rect.Width = w;
            rect.Height = h;
            Point screenLoc = UnitsToScreen(r.Center);
            Canvas.SetLeft(rect, screenLoc.X - w / 2);
            Canvas.SetTop(rect, screenLoc.Y - h / 2);

            Panel.SetZIndex(rect, -10);// should always be drawn behind lines etc

            PrepShape(rect, schRect, true);

            Prim[] prims = new Prim[1];
            prims[0]._shape = rect;
            _objPrims[schRect] = prims;
            canvas1.Children.Add(rect);
        }

        /// <summary>
        /// Lines get no fill; colour, width and dash come from PrepShape.
        /// </summary>
        void AddSchLineToScene(SchLine schLine)
        {
            Seg schSeg = schLine.Seg;

            Line line = new Line();
            PrepShape(line, schLine, false);
            line.IsHitTestVisible = false;
            Point screenP0 = UnitsToScreen(schSeg.P1);
            Point screenP1 = UnitsToScreen(schSeg.P2);

            line.X1 = screenP0.X;
            line.Y1 = screenP0.Y;
            line.X2 = screenP1.X;
            line.Y2 = screenP1.Y;

            Prim[] prims = new Prim[1];
            prims[0]._shape = line;
            _objPrims[schLine] = prims;

            canvas1.Children.Add(line);
        }

        /// <summary>
        /// Chooses a colour from the layer. Layers outside the listed groups draw nothing and store
        /// no entry. Keepout polygons get a striped fill; other polygons take the hover brush when
        /// hovered or selected. Outline and board outline types become separate line segments, and
        /// all other types a filled Polygon.
        /// </summary>
        void AddPcbPolyToScene(PcbPoly pcbPoly)
        {
            // poly is hilited connection for example
            SolidColorBrush  brush;

            Poly flatCorers = pcbPoly.Corners.CreateFlattenedCopy();

            if (pcbPoly.Layer == Framework.CadObject.Layer.SsTop ||
                pcbPoly.Layer == Framework.CadObject.Layer.SsBot ||
                pcbPoly.Layer == Framework.CadObject.Layer.FpSilk)
            {
                brush = _whiteBrush;
            }
            else if (pcbPoly.Layer == Framework.CadObject.Layer.SpTop ||
                        pcbPoly.Layer == Framework.CadObject.Layer.SpBot ||
                        pcbPoly.Layer == Framework.CadObject.Layer.FpPaste)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));// yellow
            }
            else if ((pcbPoly.Layer >= Framework.CadObject.Layer.Top && pcbPoly.Layer <= Framework.CadObject.Layer.Bot) ||
                        pcbPoly.Layer == Framework.CadObject.Layer.FpSurface)
            {
                // The Top..Bot test depends on the declared order of Layer and includes every
                // layer declared between the two.
                brush = _redBrush;
            }
            else if (pcbPoly.Layer == Framework.CadObject.Layer.Fab1 ||
                        pcbPoly.Layer == Framework.CadObject.Layer.Fab2 ||
                        pcbPoly.Layer == Framework.CadObject.Layer.FpFab)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 0, 128, 0));// green
            }
            else if (pcbPoly.Layer == Framework.CadObject.Layer.AsTop ||
                        pcbPoly.Layer == Framework.CadObject.Layer.AsBot ||
                        pcbPoly.Layer == Framework.CadObject.Layer.FpAssy)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 148, 0, 211));// blue violet
            }
            else
            {
                return;
            }

            LinearGradientBrush hiliteBrush = null;
            // The brush ends up with two stops: the layer colour up to offset 0.1 and transparent
            // from 0.101. They run along an axis from (0,0) to (0.04,0.04) of the bounding box,
            // repeated by SpreadMethod.Repeat, so the fill is thin diagonal lines. Hovering does
            // not change keepouts.
            if (pcbPoly.Type == PcbPolyType.Keepout)
            {
                Color c = new CadColor(brush.Color).ToSilverlightColor();

                GradientStopCollection gsc = new GradientStopCollection();
                GradientStop stop = new GradientStop() { Offset=1 };
                gsc.Add(stop);
                stop = new GradientStop() { Offset = 0.923 };
                gsc.Add(stop);
                stop = new GradientStop() { Offset = 0.863 };
                gsc.Add(stop);
                stop = new GradientStop() { Offset = 0.798 };
                stop.Color = Colors.Transparent;
                gsc.Add(stop);
                hiliteBrush = new LinearGradientBrush(gsc, new Point(0, 0), new Point(0.04, 0.04));
                hiliteBrush.SpreadMethod = GradientSpreadMethod.Repeat;

                gsc = new GradientStopCollection();
                stop = new GradientStop() { Offset = 0.1, Color = c };
                gsc.Add(stop);
                stop = new GradientStop() { Offset = 0.101, Color = Colors.Transparent };
                gsc.Add(stop);

                hiliteBrush.GradientStops = gsc;
            }
            else if (pcbPoly.Hovered || pcbPoly.Selected)
            {
                brush = _hoveredCopperBrush;
            }

            // n flattened corners give n - 1 segments, each its own Line stored in one slot of the
            // prims array; no segment joins the last corner back to the first. Thickness is the
            // poly's LineWidth at the current zoom.
            if (pcbPoly.Type == PcbPolyType.Outline || pcbPoly.Type == PcbPolyType.BoardOutline)
            {
                Prim[] segPrims = new Prim[flatCorers.Count - 1];
                _objPrims[pcbPoly] = segPrims;

                for (int i = 0; i < flatCorers.Count - 1; i++)
                {
                    Line line = new Line();
                    line.IsHitTestVisible = false;

                    Point sp0 = UnitsToScreen(flatCorers[i].Pnt);
                    Point sp1 = UnitsToScreen(flatCorers[i + 1].Pnt);
                    line.X1 = sp0.X;
                    line.Y1 = sp0.Y;
                    line.X2 = sp1.X;
                    line.Y2 = sp1.Y;
                    line.StrokeThickness = UnitsToScreen(pcbPoly.LineWidth);
                    line.Stroke = brush;
                    line.StrokeStartLineCap = PenLineCap.Round;
                    line.StrokeEndLineCap = PenLineCap.Round;

                    segPrims[i]._shape = line;

                    canvas1.Children.Add(line);
                }
            }
            else
            {
                // WPF closes a Polygon itself, so every corner is used as it is.
                Polygon screenShape = new Polygon();

                for (int i = 0; i < flatCorers.Count; i++)
                {
                    screenShape.Points.Add(UnitsToScreen(flatCorers[i].Pnt));
                }
                screenShape.IsHitTestVisible = false;
                if (hiliteBrush != null)
                {
                    screenShape.Fill = hiliteBrush;
                }
                else
                {
                    screenShape.Fill = brush;
                }
                screenShape.Stroke = brush;
                Prim[] prims = new Prim[1];
                prims[0]._shape = screenShape;
                _objPrims[pcbPoly] = prims;
                canvas1.Children.Add(screenShape);
            }
        }

        /// <summary>
        /// Draws a pad as up to three shapes: a drill mark when Drill is above 0, the copper shape,
        /// and the name. A geometry other than circle, thick segment, rectangle or polygon leaves
        /// its slot null, which RemoveObjectFromScene skips. A pad with no geometry draws nothing.
        /// </summary>
        void AddPcbPadToScene(Pad pad)
        {
            // shapes may be added to or redrawn.. so save or remove prims if necc.
            Geom.Shape dbaseShape = pad.GetGeometry(0);
            if (dbaseShape == null)
                return;

            int shapeCount = pad.Drill > 0 ? 3 : 2;

            Prim[] shapes = new Prim[shapeCount];

            _objPrims[pad] = shapes;

            int shapeX = 0;

            Brush brush = _redBrush;
            // Pads on Bot are drawn blue. All other pads are red.
            if (pad.Layer == Framework.CadObject.Layer.Bot)
            {
                brush = _blueBrush;
            }

            // first draw drill hole, which may include an tooling hole if spec'ed
            if (pad.Drill > 0)
            {
                // test if drill is hollow
                bool hollow = ((bool?)pad[SysPropId.PcbPadNonPlated]).GetValueOrDefault();
                // A non-plated hole is drawn as a yellow-ringed circle with a cross, in a canvas
                // centred on the pad; a plated hole is a plain filled circle. Both use z-index
                // 899.
                if (hollow)
                {
                    Canvas toolCanvas = new Canvas();
                    Ellipse ell = null;

                    ell = new Ellipse();
                    ell.IsHitTestVisible = false;
                    // Drill is a diameter; integer halving drops an odd unit.
                    double rad = UnitsToScreen(pad.Drill / 2);
                    ell.Width = ell.Height = rad * 2;
                    Canvas.SetLeft(ell, -rad);
                    Canvas.SetTop(ell, -rad);
                    if (pad.Hovered || pad.Selected)
                    {
                        ell.Fill = _hoveredBlackBrush;
                    }
                    else
                    {
                        ell.Fill = _blackBrush;
                    }
                    ell.Stroke = _yellowBrush;
                    ell.StrokeThickness = 2;
                    toolCanvas.Children.Add(ell);

                    Line line;
                    line = new Line();
                    line.X1 = -rad;
                    line.Y1 = 0;
                    line.X2 = rad;
                    line.Y2 = 0;
                    line.Stroke = _yellowBrush;
                    line.StrokeThickness = 2;
                    toolCanvas.Children.Add(line);

                    line = new Line();
                    line.X1 = 0;
                    line.Y1 = -rad;
                    line.X2 = 0;
                    line.Y2 = rad;
                    line.Stroke = _yellowBrush;
                    line.StrokeThickness = 2;
                    toolCanvas.Children.Add(line);

                    Pnt wLoc = pad.WorldLocation;
                    Point sLoc = UnitsToScreen(wLoc);
                    Canvas.SetLeft(toolCanvas, sLoc.X);
                    Canvas.SetTop(toolCanvas, sLoc.Y);

                    Panel.SetZIndex(toolCanvas, 899);

                    canvas1.Children.Add(toolCanvas);

                    shapes[shapeX++]._shape = toolCanvas;
                }
                else
                {
                    Ellipse ell = null;

                    ell = new Ellipse();
                    ell.IsHitTestVisible = false;
                    double rad = UnitsToScreen(pad.Drill / 2);
                    ell.Width = ell.Height = rad * 2;
                    Pnt wLoc = pad.WorldLocation;
                    Point sLoc = UnitsToScreen(wLoc);
                    Canvas.SetLeft(ell, sLoc.X - rad);
                    Canvas.SetTop(ell, sLoc.Y - rad);
                    ell.Fill = _blackBrush;

                    Panel.SetZIndex(ell, 899);

                    canvas1.Children.Add(ell);

                    shapes[shapeX++]._shape = ell;
                }
            }

            // then the pad shape (which may be a circle which looks like a pad w/o a drill). It may also be undefined
            if (dbaseShape is Circle)
            {
                Circle circle = dbaseShape as Circle;
                Ellipse screenShape = new Ellipse();
                screenShape.IsHitTestVisible = false;
                double screenRadius = UnitsToScreen(circle.Radius);
                screenShape.Width = screenShape.Height = screenRadius * 2;
                Point screenPnt = UnitsToScreen(circle.Center);
                Canvas.SetLeft(screenShape, screenPnt.X - screenRadius);
                Canvas.SetTop(screenShape, screenPnt.Y - screenRadius);
                if (pad.Hovered || pad.Selected)
                {
                    screenShape.Fill = _hoveredCopperBrush;
                }
                else
                {
                    screenShape.Fill = brush;
                }
                shapes[shapeX++]._shape = screenShape;
                canvas1.Children.Add(screenShape);
            }
            else if (dbaseShape is ThickSeg)
            {
                ThickSeg seg = dbaseShape as ThickSeg;
                Line line = new Line();
                line.IsHitTestVisible = false;
                double tk = UnitsToScreen(seg.Radius * 2);
                Point sp0 = UnitsToScreen(seg.Seg.P1);
                Point sp1 = UnitsToScreen(seg.Seg.P2);
                line.X1 = sp0.X;
                line.Y1 = sp0.Y;
                line.X2 = sp1.X;
                line.Y2 = sp1.Y;
                line.StrokeThickness = tk;
                line.StrokeStartLineCap = PenLineCap.Round;
                line.StrokeEndLineCap = PenLineCap.Round;

                if (pad.Hovered || pad.Selected)
                {
                    line.Stroke = _hoveredCopperBrush;
                }
                else
                {
                    line.Stroke = brush;
                }
                shapes[shapeX++]._shape = line;
                canvas1.Children.Add(line);
            }
            else if (dbaseShape is Rct)
            {
                Rct rct = dbaseShape as Rct;
                Rectangle screenShape = new Rectangle();
                screenShape.IsHitTestVisible = false;
                double w = UnitsToScreen(rct.Width);
                double ht = UnitsToScreen(rct.Height);
                screenShape.Width = w;
                screenShape.Height = ht;
                Point sp0 = UnitsToScreen(rct.Center);
                Canvas.SetLeft(screenShape, sp0.X - w / 2);
                Canvas.SetTop(screenShape, sp0.Y - ht / 2);
                if (pad.Hovered || pad.Selected)
                {
                    screenShape.Fill = _hoveredCopperBrush;
                }
                else
                {
                    screenShape.Fill = brush;
                }
                shapes[shapeX++]._shape = screenShape;
                canvas1.Children.Add(screenShape);
            }
            else if (dbaseShape is Poly)
            {
                Poly poly = dbaseShape as Poly;
                Polygon screenShape = new Polygon();
                if (pad.Hovered || pad.Selected)
                {
                    screenShape.Fill = _hoveredCopperBrush;
                }
                else
                {
                    screenShape.Fill = brush;
                }

                for (int i = 0; i < poly.Count; i++)
                {
                    screenShape.Points.Add(UnitsToScreen(poly[i].Pnt));
                }
                screenShape.IsHitTestVisible = false;
                shapes[shapeX++]._shape = screenShape;
                canvas1.Children.Add(screenShape);
            }

            // next, draw the name, which may not do anything if we have big holes and small shapes or vice versa
            Rct bounds = dbaseShape.Bounds(0);

            double nameRotate = 0;
            int boundsMajor, boundsMinor;
            // The name runs along the longer side of the shape's bounds, turned 90 degrees when
            // the shape is taller than it is wide.
            if (bounds.Width >= bounds.Height)
            {
                boundsMajor = bounds.Width;
                boundsMinor = bounds.Height;
            }
            else
            {
                boundsMinor = bounds.Width;
                boundsMajor = bounds.Height;
                nameRotate = 90;
            }

            boundsMinor = boundsMinor * 2 / 3;// convert to ASCII height... 

            int width = 0;
            int h = boundsMinor;

            // Searches for a height that fits. It starts at two thirds of the shorter side and
            // halves until the name fits the longer side or the height reaches 100 units; after
            // halving, it steps back up in eighths. Example: shorter side 3000 starts at 2000; if
            // that is too wide, 1000 fits; 1125, 1250 and 1375 are then tried, and if 1375 is the
            // first too wide, 1250 is kept.
            for (; h > 100; h /= 2)
            {
                width = Geom.StrokedFont.GetStringWidth(pad.Name, h);
                if (width <= boundsMajor)
                {
                    if (h == boundsMinor)
                        break;

                    int limit = h * 2;

                    int inc = h / 8;// find a fraction of current height that fits

                    for (; h < limit; h = h + inc)
                    {
                        width = Geom.StrokedFont.GetStringWidth(pad.Name, h);
                        if (width > boundsMajor)
                        {
                            h = h - inc;
                            width = Geom.StrokedFont.GetStringWidth(pad.Name, h);
                            break;
                        }
                    }
                    break;
                }
            }
            // The height never exceeds the reduced shorter side. When the starting height is 100
            // units or less, the search is skipped and width stays 0.
            if (h > boundsMinor)
                h = boundsMinor;

            // Centres the text on the pad: the offset of half the width and half the height is
            // rotated with the text, then moved to the pad's world location.
            Pnt loc = new Pnt(-width / 2, -h / 2);
            if (nameRotate != 0)
            {
                loc.Rotate(nameRotate);
            }
            loc = loc + pad.WorldLocation;

            // The stroked font returns world segments, which are gathered into one geometry and
            // drawn as one Path. It has a fixed 1-pixel stroke and z-index 999, white normally and
            // black over the hover fill.
            List<Seg> list = Geom.StrokedFont.GetTextSegs(pad.Name, h, loc, nameRotate, false);

            GeometryGroup geomGroup = new GeometryGroup();

            foreach (Seg seg in list)
            {
                Point p0 = UnitsToScreen(seg.P1);
                Point p1 = UnitsToScreen(seg.P2);

                LineGeometry lineGeom = new LineGeometry();
                lineGeom.StartPoint = p0;
                lineGeom.EndPoint = p1;

                geomGroup.Children.Add(lineGeom);
            }

            Path path = new Path();
            path.Data = geomGroup;
            path.IsHitTestVisible = false;
            path.StrokeThickness = 1;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            if (pad.Hovered || pad.Selected)
            {
                path.Stroke = _blackBrush;
            }
            else
            {
                path.Stroke = _whiteBrush;
            }
            Panel.SetZIndex(path, 999);

            shapes[shapeX++]._shape = path;

            canvas1.Children.Add(path);
        }

        /// <summary>
        /// Colours text by layer and draws nothing for other layers; any hovered or selected text
        /// gets the hover brush. The stroked font's world segments, which follow the rotation and
        /// Mirrored, become one Path whose stroke is the text's LineWidth at the current zoom.
        /// </summary>
        void AddPcbTextToScene(PcbText text)  // may get called to re-display text object as graphics when not tiny..
        {
            SolidColorBrush brush;

            if (text.Layer == Framework.CadObject.Layer.SsTop ||
                text.Layer == Framework.CadObject.Layer.SsBot ||
                text.Layer == Framework.CadObject.Layer.FpSilk)
            {
                brush = _whiteBrush;
            }
            else if (text.Layer == Framework.CadObject.Layer.Fab1 ||
                        text.Layer == Framework.CadObject.Layer.Fab2 ||
                        text.Layer == Framework.CadObject.Layer.FpFab)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 0, 128, 0)); // green
            }
            else if (text.Layer == Framework.CadObject.Layer.AsTop ||
                        text.Layer == Framework.CadObject.Layer.AsBot ||
                        text.Layer == Framework.CadObject.Layer.FpAssy)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 148, 0, 211)); // blue-violet
            }
            else if (text.Layer == Framework.CadObject.Layer.SpTop ||
                        text.Layer == Framework.CadObject.Layer.SpBot ||
                        text.Layer == Framework.CadObject.Layer.FpPaste)
            {
                brush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0)); // yellow
            }
            else if ((text.Layer >= Framework.CadObject.Layer.Top && text.Layer <= Framework.CadObject.Layer.Bot) ||
                        text.Layer == Framework.CadObject.Layer.FpSurface)
            {
                if (text.Hovered || text.Selected)
                {
                    brush = _hoveredCopperBrush;
                }
                else
                {
                    brush = _redBrush;
                }
            }
            else
            {
                return;
            }

            if (text.Hovered || text.Selected)
            {
                brush = _hoveredCopperBrush;
            }

            Pnt loc;
            double rot;
            text.GetWorldTransform(out loc, out rot);
            List<Seg> list = Geom.StrokedFont.GetTextSegs(text.CookedString, text.TextHeight, loc, rot, text.Mirrored);

            GeometryGroup textGeomGroup = new GeometryGroup();

            foreach (Seg seg in list)
            {
                Point p0 = UnitsToScreen(seg.P1);
                Point p1 = UnitsToScreen(seg.P2);

                LineGeometry lineGeom = new LineGeometry();
                lineGeom.StartPoint = p0;
                lineGeom.EndPoint = p1;

                textGeomGroup.Children.Add(lineGeom);
            }

            Path textPath = new Path();
            textPath.Data = textGeomGroup;
            textPath.IsHitTestVisible = false;
            textPath.StrokeThickness = UnitsToScreen(text.LineWidth);
            textPath.Stroke = brush;
            textPath.StrokeStartLineCap = PenLineCap.Round;
            textPath.StrokeEndLineCap = PenLineCap.Round;

            Prim[] prims = new Prim[1];
            prims[0]._shape = textPath;
            _objPrims[text] = prims;

            canvas1.Children.Add(textPath);
        }
        #endregion PCB LOGIC: DISPLAY OF SCHEMATIC OBJECTS
        #region PCB LOGIC: SCENE MANAGEMENT
        /// <summary>
        /// Removes every stored shape of the object from the canvas and drops its entry. Objects
        /// that were never added are ignored.
        /// </summary>
        public void RemoveObjectFromScene(DbBase obj)
        {
            if (_objPrims.ContainsKey(obj))
            {
                Prim[] prims = _objPrims[obj];
                for (int i = 0; i < prims.Length; ++i)
                {
                    if (prims[i]._shape != null)
                    {
                        canvas1.Children.Remove(prims[i]._shape);
                    }
                }
                _objPrims.Remove(obj);
            }
        }


        /// <summary>
        /// Builds shapes for one object by class id. An object already in _objPrims is skipped, so
        /// no shape is drawn twice. Containers recurse into their children and get no entry of
        /// their own, so adding one again walks its children again and draws only new ones. A part
        /// shows only section 0, symbol children skip Invisible text, and other class ids draw
        /// nothing.
        /// </summary>
        public void AddObjectToScene(DbBase obj)
        {
            if (_objPrims.ContainsKey(obj))
            {
                return;
            }


            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                {
                    AddPcbPadToScene(obj as Pad);
                    break;
                }
                case DbClassId.PcbPoly:
                {
                    AddPcbPolyToScene(obj as PcbPoly);
                    break;
                }
                case DbClassId.PcbText:
                {
                    AddPcbTextToScene(obj as PcbText);
                    break;
                }
                case DbClassId.SchRect:
                {
                    AddSchRectToScene(obj as SchRect);
                    break;
                }
                case DbClassId.SchLine:
                {
                    AddSchLineToScene(obj as SchLine);
                    break;
                }
                case DbClassId.SchArc:
                    {
                        AddSchArcToScene(obj as SchArc);
                        break;
                    }
                case DbClassId.SchPoly:
                    {
                        AddSchPolyToScene(obj as SchPoly);
                        break;
                    }
                case DbClassId.SchCircle:
                    {
                        AddSchCircleToScene(obj as SchCircle);
                        break;
                    }
                case DbClassId.SchText:
                {
                    AddSchTextToScene(obj as SchText);
                    break;
                }
                case DbClassId.SchPin:
                {
                    AddSchPinToScene(obj as SchPin);
                    break;
                }
                case DbClassId.SchPart:
                {
                    // draw displayed section only
                    SchPart schPart = obj as SchPart;

                    AddObjectToScene(schPart.GetSection(0));

                    break;
                }
                case DbClassId.SchSection:
                case DbClassId.PowerSchSection:
                case DbClassId.PcbBoard:
                    {
                        foreach (DbBase child in obj.ChildList)
                        {
                            AddObjectToScene(child);
                        }

                        break;
                    }

                case DbClassId.SchSymbol:
                {
                    SchText schText;
                    foreach (DbBase child in obj.ChildList)
                    {
                        if (child is SchText)
                        {
                            schText = child as SchText;
                            if (schText.Invisible)
                                continue;
                        }
                        AddObjectToScene(child);
                    }

                    break;
                }
                case DbClassId.DbDesign:
                case DbClassId.SchPage:
                case DbClassId.LayerProperties:
                case DbClassId.Colorset:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the whole scene from _objectList. It clears the canvas and the shape map, adds
        /// a new datum at the world origin, then the objects, then the crosshair, fade tip and tool
        /// cursor, and broadcasts "ViewportRepainted". Shapes hold pixel positions, so this must
        /// run after any change of centre, scale or canvas size.
        /// </summary>
        public void Repaint()
        {
            canvas1.Children.Clear();
            _objPrims.Clear();

            _datum = new PSDatum();
            _datum.Foreground = _datumBrush;

            Point bl = UnitsToScreen(new Pnt(0, 0));

            Canvas.SetLeft(_datum, bl.X);
            Canvas.SetTop(_datum, bl.Y);

            Canvas.SetZIndex(_datum, 999);

            canvas1.Children.Add(_datum);

            foreach (DbBase dbObj in this._objectList)
            {
                AddObjectToScene(dbObj);
            }

            canvas1.Children.Add(_crossHairCursor);
            canvas1.Children.Add(_fadeText);

            // standalone need to restore these....
            if (_cursorCtrl != null)
            {
                canvas1.Children.Add(_cursorCtrl);
            }
            // Recreates the tool cursor from its stored name. When the tip text is not empty, this
            // also resets the tip to full opacity.
            if (fadeTip != null && fadeTip.FadeText != null)
            {
                SetToolCursor(_cursorTypeName, fadeTip.FadeText.Text);
            }


            if(Framework.CadFramework.Mapper != null)
                Framework.CadFramework.Mapper.SendMessage("ViewportRepainted", null);

        }


        #endregion PCB LOGIC: SCENE MANAGEMENT

        #region PCB: COMMON LOGIC: SCHEMATIC DISPLAY
        /// <summary>
        /// Lays the control out first so the canvas size is known, then copies the list. It centres
        /// on the objects' bounds with a radius of half the larger side, at least 1.5 inches, and
        /// sets up the viewport, grid bitmap, scene and grid. The closing ZoomFullFit then zooms to
        /// the CalcPageCenter values, replacing that first centre and radius.
        /// </summary>
        void DisplayObjects(List<DbBase> objList)
        {
            this.UpdateLayout();

            this._objectList.Clear();
            this._objectList.AddRange(objList);

            Rct boundRct = new Rct(Rct.InvalidRect);

            foreach (DbBase dbObj in this._objectList)
            {
                boundRct.Union(dbObj.WorldBounds);
            }

            if (boundRct.Width > boundRct.Height)
            {
                ZoomRadius = boundRct.Width / 2;
            }
            else
            {
                ZoomRadius = boundRct.Height / 2;
            }
            if (ZoomRadius < Geom.Geom.InchToUnit(1.5))
            {
                ZoomRadius = Geom.Geom.InchToUnit(1.5);
            }
            ZoomCenter = boundRct.Center;

            CalcViewport(true);

            ResetGrid();

            Repaint();

            PaintGrid();


            ZoomFullFit();
        }

        /// <summary>
        /// PCB setup: the canvas and background use _pcbBrush, the datum and crosshair are white,
        /// and the shared display path follows.
        /// </summary>
        public void DisplayPcbObjects(List<DbBase> objList)
        {
            canvas1.Background = _pcbBrush;
            _backgroundBrush = _pcbBrush;
            // PCB:
            _gridColor = new CadColor(200, 255, 255, 255);
            _datumBrush = _whiteBrush;
            crosshairCursor1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

            DisplayObjects(objList);
        }

        /// <summary>
        /// Schematic setup: the canvas is white, the datum and crosshair are black, and the shared
        /// display path follows.
        /// </summary>
        public void DisplaySchObjects(List<DbBase> objList)
        {
            canvas1.Background = _whiteBrush;
            _backgroundBrush = _whiteBrush;
            // needs to be different for sch vs pcb:
            _gridColor = new CadColor(200, 0, 0, 0);
            _datumBrush = _blackBrush;
            crosshairCursor1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));

            DisplayObjects(objList);
        }

        /// <summary>
        /// Wraps one object in a list. Null draws nothing and leaves the current display as it is.
        /// </summary>
        public void DisplaySchObject(DbBase obj)
        {
            if (obj != null)
            {
                List<DbBase> objList = new List<DbBase>();
                objList.Add(obj);

                DisplaySchObjects(objList);
            }
        }
        public void DisplayPcbObject(DbBase obj)
        {
            if (obj != null)
            {
                List<DbBase> objList = new List<DbBase>();
                objList.Add(obj);

                DisplayPcbObjects(objList);
            }
        }
        #endregion PCB: COMMON LOGIC: SCHEMATIC DISPLAY
        #endregion PCB LOGIC

        /// <summary>
        /// Dims the canvas to 0.33 opacity while the control is disabled, and restores full opacity
        /// when it is enabled again.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (canvas1 != null)
            {
                bool newE = (bool)e.NewValue;
                if (newE)
                {
                    canvas1.Opacity = 1.0;
                }
                else
                {
                    canvas1.Opacity = 0.33;
                }
            }
        }
    }
}
