/*
 * Hosts the PCB drawing surface: a grid of single-pixel dots is written into a cached
 * WriteableBitmap shown by GridImage, and the tool cursor, crosshair and fading tip sit on the
 * Overlay canvas. Resizing and context-menu requests are forwarded through Mapper.SendMessage, so
 * redrawing is driven from outside. DrawGrid, EraseGrid and PaintGrid share the one bitmap, which
 * is cleared only when it is rebuilt for a new size. Erasing therefore redraws the same dots
 * transparent and must get the gridSize, viewCenter and unitsPerPix used to paint them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CadCore;
using Geom;
using Framework;
using static Framework.CadFramework;

namespace MelriRex.View.PcbDesignView
{
    public partial class GraphicView : UserControl
    {
        /// <summary>
        /// Starts empty, so a first SetToolCursor call with an empty name returns at once and
        /// changes nothing.
        /// </summary>
        string _cursorTypeName = "";
        UserControl _cursorCtrl = null;
        /// <summary>
        /// Grid bitmap, passed by ref to the private DrawGrid so a rebuilt bitmap replaces this
        /// cached one.
        /// </summary>
        System.Windows.Media.Imaging.WriteableBitmap _bm = null;

        public GraphicView()
        {
            InitializeComponent();

            Loaded += new System.Windows.RoutedEventHandler(GraphicView_Loaded);
            Unloaded += new System.Windows.RoutedEventHandler(GraphicView_Unloaded);
            // A new size makes the cached bitmap stale, so a grid repaint is requested here rather
            // than drawn directly.
            this.SizeChanged += new SizeChangedEventHandler(GraphicView_SizeChanged);
            this.ContextMenuOpening += new ContextMenuEventHandler(GraphicView_ContextMenuOpening);
        }
        private void GraphicView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Mapper.SendMessage("ContextMenu", e);
        }
        private void GraphicView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Mapper.SendMessage("RepaintGrid", null);
        }
        private void GraphicView_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        private void GraphicView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
       
        }

        unsafe private void DrawGrid(Image gridImage, ref System.Windows.Media.Imaging.WriteableBitmap bm, int bmWidth, int bmHeight,
                    int gridSize, Pnt viewCenter, double unitsPerPix, CadColor ccolor)
        {
            // The bitmap is rebuilt only when missing or when its pixel size no longer matches the
            // control; otherwise old dots stay in place.
            if (bm == null || bm.PixelWidth != bmWidth || bm.PixelHeight != bmHeight)
            {
                // Clips the overlay to the control's current bounds so cursor graphics cannot be
                // drawn outside the view.
                if (Overlay != null)
                {
                    var rc = new System.Windows.Rect(0, 0, ActualWidth, ActualHeight);
                    var cg = new System.Windows.Media.RectangleGeometry();
                    cg.Rect = rc;
                    Overlay.Clip = cg;
                }
                bm = new System.Windows.Media.Imaging.WriteableBitmap(bmWidth, bmHeight, 96.0, 96.0,
                           System.Windows.Media.PixelFormats.Bgra32, null);

                gridImage.Source = bm;
                bm.Lock();
                // Zero in Bgra32 is fully transparent, so a new bitmap starts empty and only the
                // dots drawn later are visible.
                uint clearColor = 0x0;
                for (int row = 0; row < bm.PixelHeight; row++)
                    for (int col = 0; col < bm.PixelWidth; col++)
                    {
                        IntPtr p = bm.BackBuffer;
                        // Byte offset of a pixel is row times stride plus column times 4, since
                        // Bgra32 uses 4 bytes per pixel.
                        p += row * bm.BackBufferStride;
                        p += col * 4;
                        *((int*)p) = (int)clearColor;
                    }

                bm.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bmWidth, bmHeight));
                bm.Unlock();
            }
            double screenGridSize;
            // Doubles the grid step until dots are at least 12 pixels apart, e.g. gridSize 100 at
            // 20 units per pixel gives 5, then 10, then 20 pixels, so 400 is used.
            while (true)
            {
                screenGridSize = gridSize / unitsPerPix;
                if (screenGridSize >= 12)
                    break;
                gridSize *= 2;
            }

            int halfWidthPix = bm.PixelWidth / 2;
            int halfHeightPix = bm.PixelHeight / 2;

            // Bounds reach one grid step past each view edge and snap to a multiple of gridSize,
            // e.g. center X 1000, unitsPerPix 2, half width 300, gridSize 100 gives minx 300 and
            // maxx 1700.
            int minx = (viewCenter.X - (int)(unitsPerPix * halfWidthPix) - gridSize) / gridSize * gridSize;
            int maxx = (viewCenter.X + (int)(unitsPerPix * halfWidthPix) + gridSize) / gridSize * gridSize;
            int miny = (viewCenter.Y - (int)(unitsPerPix * halfHeightPix) - gridSize) / gridSize * gridSize;
            int maxy = (viewCenter.Y + (int)(unitsPerPix * halfHeightPix) + gridSize) / gridSize * gridSize;

            int viewLeftX = viewCenter.X - (int)(unitsPerPix * halfWidthPix);
            int viewBottomY = viewCenter.Y - (int)(unitsPerPix * halfHeightPix);
            bm.Lock();
            uint clearColorInt = ccolor.ToUInt32();
            for (int y = miny; y < maxy; y += gridSize)
                for (int x = minx; x < maxx; x += gridSize)
                {
                    int screenX = (int)((x - viewLeftX) / unitsPerPix);
                    // Screen Y is flipped so that larger world Y appears higher on screen.
                    int screenY = bm.PixelHeight - (int)((y - viewBottomY) / unitsPerPix);
                    // Grid points that fall outside the bitmap after rounding are skipped, so the
                    // padded bounds never write past the buffer.
                    if (screenX >= 0 && screenY >= 0 && screenX < bm.PixelWidth && screenY < bm.PixelHeight)
                    {
                        IntPtr p = bm.BackBuffer;
                        p += screenY * bm.BackBufferStride;
                        p += screenX * 4;
                        *((int*)p) = (int)clearColorInt;
                        // Each dot marks only its own pixel as changed so WPF refreshes it after
                        // Unlock.
                        bm.AddDirtyRect(new System.Windows.Int32Rect(screenX, screenY, 1, 1));
                    }
                }
            bm.Unlock();
        }
        /// <summary>
        /// Master Grid drawing function
        /// </summary>
        /// <param name="ccolor">The grid color</param>
        public void DrawGrid(int gridSize, Pnt viewCenter, double unitsPerPix, CadColor ccolor)
        {
            // Skips drawing until the control has a real size, since a bitmap cannot be made with
            // zero width or height.
            if (this.ActualHeight <= 0 || this.ActualWidth <= 0)
                return;
            DrawGrid(GridImage, ref _bm, (int)ActualWidth, (int)ActualHeight, gridSize, viewCenter, unitsPerPix, ccolor);
        }
        public void EraseGrid(int gridSize, Pnt viewCenter, double unitsPerPix)
        {
            // Draws the same dots in a fully transparent color, which hides them only if the
            // arguments match the earlier paint.
            DrawGrid(gridSize, viewCenter, unitsPerPix, new CadColor(0x00, 0x00, 0x00, 0x00));
        }
        public void PaintGrid(int gridSize, Pnt viewCenter, double unitsPerPix, CadColor gridColor)
        {
            var ccolor = new CadColor(gridColor.ToSilverlightColor());
            DrawGrid(gridSize, viewCenter, unitsPerPix, ccolor);
        }
        public void SetToolCursor(string cursorTypeName, string fadeText, System.Windows.Point p)
        {
            // Repeating the current cursor name does nothing, including leaving the fade text
            // unchanged.
            if (cursorTypeName == _cursorTypeName)
                return;
            if (_cursorCtrl != null)
            {
                Overlay.Children.Remove(_cursorCtrl);
                _cursorCtrl = null;
            }
            _cursorTypeName = cursorTypeName;
            if (_cursorTypeName.Length > 0)
            {
                // The cursor control is made by reflection from a type name in the
                // MelriRex.Cursors namespace; an unknown name leaves no tool cursor.
                Type type = Type.GetType("MelriRex.Cursors." + _cursorTypeName);
                if (type != null)
                {
                    _cursorCtrl = (UserControl)Activator.CreateInstance(type);
                }
            }
            if (_cursorCtrl != null)
            {
                Overlay.Children.Add(_cursorCtrl);
                // must set location here in first setup because animation is not called
                Canvas.SetLeft(_cursorCtrl, p.X + 15);
                Canvas.SetTop(_cursorCtrl, p.Y - 15);
            }
            else
            {
                // With no tool cursor the tip is hidden and its text ignored.
                fadeText = "";
                fadeTip.Opacity = 0;
            }
            if (fadeText.Length > 0)
            {
                fadeTip.Opacity = 1;
                fadeTip.FadeText.Text = fadeText;
                // Tip offsets match those in MoveCursor so the tip does not jump on the next move.
                Canvas.SetLeft(fadeTip, p.X + 50);
                Canvas.SetTop(fadeTip, p.Y - 20);
            }
        }
        public void MoveCursor(System.Windows.Point loc)
        {
            Canvas.SetLeft(crosshairCursor1, loc.X);
            Canvas.SetTop(crosshairCursor1, loc.Y);
            if (_cursorCtrl != null)
            {
                Canvas.SetLeft(_cursorCtrl, loc.X + 15);
                Canvas.SetTop(_cursorCtrl, loc.Y - 15);
            }
                // The tip follows the pointer even when it is invisible.
                Canvas.SetLeft(fadeTip, loc.X + 50);
                Canvas.SetTop(fadeTip, loc.Y - 20);
            // Each move lowers the tip's opacity by 0.008, so a tip shown at 1 fades out over
            // about 125 moves.
            if (fadeTip.Opacity > 0.008)
                fadeTip.Opacity -= 0.008;
        }
        public void DrawDatum(System.Windows.Point org)
        {
        }
    }
}
