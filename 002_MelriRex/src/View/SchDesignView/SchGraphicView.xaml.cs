/*
 * Runs the schematic drawing surface. Context-menu and resize events are passed to the framework
 * mapper as "ContextMenu" and "RepaintGrid" messages. A tool cursor control is found by type name
 * and placed on the Overlay canvas, with a fade tip that dims a little on each mouse move.
 * PaintGrid and EraseGrid both call DrawGrid, which draws grid lines into a WriteableBitmap held
 * in _bm and shown by GridImage, limited to the active page inset by 0.2 inch. Hover and click
 * handlers on cached-part and port grids send AddPart or AddVoltagePort with the grid's Name.
 */
using Framework;
using MelriRex.Controllers;
using MelriRex.Widgets;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Framework.CadObject;

namespace MelriRex.View.SchDesignView
{
    public partial class SchGraphicView : UserControl
    {
        /// <summary>
        /// Type name of the current tool cursor; an empty string means no tool cursor is shown.
        /// </summary>
        private String _cursorTypeName = "";
        /// <summary>
        /// Control created for _cursorTypeName and placed on Overlay; it is null when the name is
        /// empty or no type matched.
        /// </summary>
        private UserControl _cursorCtrl = null;
        /// <summary>
        /// Grid bitmap, reused between draws and recreated only when its pixel size no longer
        /// matches the control.
        /// </summary>
        private WriteableBitmap _bm = null;

        public SchGraphicView()
        {
            InitializeComponent();
            ContextMenuOpening += new ContextMenuEventHandler(SchGraphicView_ContextMenuOpening);
        }

        private void SchGraphicView_ContextMenuOpening(object sender,
                                                       ContextMenuEventArgs e)
        {
            // The event args are passed on unchanged, so the handler of the "ContextMenu" message
            // decides what the menu does.
            Framework.CadFramework.Mapper.SendMessage("ContextMenu", e);
        }

        private void SchGraphicView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // On the next draw, DrawGrid sees the new ActualWidth and ActualHeight, so it
            // recreates and clears _bm.
            Framework.CadFramework.Mapper.SendMessage("RepaintGrid", null);
        }

        // Sets the crosshair cursor to be the one specified.
        public void SetToolCursor(String cursorTypeName, String fadeText, Point p)
        {
            // Asking for the same cursor again returns before the fade tip is touched, so the
            // tip's text and opacity stay as they are.
            if (cursorTypeName == _cursorTypeName)
            {
                return;
            }
            if (_cursorCtrl != null)
            {
                Overlay.Children.Remove(_cursorCtrl);
                _cursorCtrl = null;
            }

            _cursorTypeName = cursorTypeName;
            if (_cursorTypeName.Length > 0)
            {
                // Only types in the MelriRex.Cursors namespace are looked up, by plain name; an
                // unknown name gives null and no cursor control.
                Type type = Type.GetType("MelriRex.Cursors." + _cursorTypeName);
                if (type != null)
                {
                    // The found type needs a parameterless constructor and must be a UserControl,
                    // or this line throws.
                    _cursorCtrl = (UserControl)Activator.CreateInstance(type);
                }
            }

            if (_cursorCtrl != null)
            {
                Overlay.Children.Add(_cursorCtrl);
                // Offset of 15 right and 15 up from the point; MoveCursor uses the same offset, so
                // the two must change together.
                Canvas.SetLeft(_cursorCtrl, p.X + 15);
                Canvas.SetTop(_cursorCtrl, p.Y - 15);
            }
            else
            {
                // With no cursor control, the tip is hidden and the text is emptied, so the block
                // below is skipped.
                fadeText = "";
                fadeTip.Opacity = 0;
            }
            // If a cursor exists but fadeText is empty, the tip keeps whatever opacity and text it
            // had before.
            if (fadeText.Length > 0)
            {
                fadeTip.Opacity = 1;
                fadeTip.FadeText.Text = fadeText;
                Canvas.SetLeft(fadeTip, p.X + 50);
                Canvas.SetTop(fadeTip, p.Y - 20);
            }
        }

        /// <summary>
        /// Moves the crosshair to loc and moves the tool cursor and tip with it at fixed offsets.
        /// Each call lowers the tip's opacity by 0.008, so from 1 it fades out after about 124
        /// moves.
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
            // Stopping at 0.008 keeps the opacity from going below zero.
            if (fadeTip.Opacity > 0.008)
            {
                fadeTip.Opacity -= 0.008;
            }
        }

        public void DrawDatum(Point org)
        {
        }

        /// <summary>
        /// Clears or recreates the bitmap when needed, works out grid spacing and the visible world
        /// range, then writes full rows and columns of pixels. These are limited to the inset page
        /// rectangle, and each written line is marked dirty.
        /// </summary>
        private unsafe void DrawGrid(int gridSize, Geom.Pnt viewCenter,
                                     double unitsPerPix, CadCore.CadColor gridColor,
                                     bool gridChanged = false)
        {
            // Only a SchController has the Schematic page that is read below; for any other
            // controller nothing is drawn.
            if (Framework.CadFramework.CurrentController == null ||
                !(Framework.CadFramework.CurrentController is SchController))
            {
                return;
            }
            // Clips Overlay to the control's bounds, so cursor controls placed near an edge do not
            // draw outside it.
            Rect r = new Rect(0, 0, ActualWidth, ActualHeight);
            RectangleGeometry rg = new RectangleGeometry();
            rg.Rect = r;
            Overlay.Clip = rg;
            uint color = gridColor.ToUInt32();
            // A zero or negative size cannot make a bitmap, so nothing more is done.
            if (ActualHeight <= 0 || ActualWidth <= 0)
            {
                return;
            }
            if (_bm == null || _bm.PixelWidth != (int)ActualWidth ||
                _bm.PixelHeight != (int)ActualHeight)
            {
                try
                {
                    // Bgra32 at 96 DPI makes one bitmap pixel match one device-independent unit.
                    // If creation fails, the method returns without drawing.
                    _bm = new WriteableBitmap((int)ActualWidth,
                        (int)ActualHeight, 96, 96, PixelFormats.Bgra32, null);
                }
                catch (Exception)
                {
                    return;
                }
                GridImage.Source = _bm;
                // The back buffer may only be written between Lock and Unlock; AddDirtyRect marks
                // what WPF must redraw.
                _bm.Lock();

                // Erase previous frame.
                uint blackColor = 0xffffffff;
                unsafe
                {
                    // Sets each pixel to 0xffffffff, which is opaque white in Bgra32. The address
                    // is row times stride plus column times 4, because the stride may be wider
                    // than width times 4.
                    for (int rows = 0; rows < _bm.PixelHeight; ++rows)
                    {
                        for (int cols = 0; cols < _bm.PixelWidth; ++cols)
                        {
                            IntPtr pa = _bm.BackBuffer;
                            pa += (rows * _bm.BackBufferStride);

                            pa += (cols * 4);
                            (*((int*)(void*)(pa))) = (int)blackColor;
                        }
                    }
                }
                _bm.AddDirtyRect(new Int32Rect(0, 0, _bm.PixelWidth, _bm.PixelHeight));
                _bm.Unlock();
            }
            else if (gridChanged)
            {
                // When the grid has changed, the bitmap is wiped so lines from the old spacing or
                // position do not remain.
                _bm.Lock();

                // Erase previous frame.
                uint blackColor = 0xffffffff;
                unsafe
                {
                    for (int rows = 0; rows < _bm.PixelHeight; ++rows)
                    {
                        for (int cols = 0; cols < _bm.PixelWidth; ++cols)
                        {
                            IntPtr pa = _bm.BackBuffer;
                            pa += (rows * _bm.BackBufferStride);
                            pa += (cols * 4);
                            (*((int*)(void*)(pa))) = (int)blackColor;
                        }
                    }
                }
                _bm.AddDirtyRect(new Int32Rect(0, 0, _bm.PixelWidth, _bm.PixelHeight));
                _bm.Unlock();
            }

            double g;
            // Doubles gridSize until lines are at least 12 pixels apart. Example: gridSize 100 and
            // unitsPerPix 20 give 5 px, then 200 gives 10 px, then 400 gives 20 px, so lines fall
            // every 400 units.
            while ((g = gridSize / unitsPerPix) < 12)
            {
                gridSize *= 2;
            }
            // Half the bitmap size in pixels; viewCenter maps to pixel (w, h).
            int w = _bm.PixelWidth / 2;
            int h = _bm.PixelHeight / 2;
            // World range covered by the bitmap, widened by one step and cut to a multiple of
            // gridSize by integer division. Example: X 1000, unitsPerPix 2, w 300, gridSize 100
            // gives left (1000-600-100)/100*100 = 300 and right 1700.
            int left = (viewCenter.X - (int)(unitsPerPix * w) - gridSize) / gridSize * gridSize;
            int right = (viewCenter.X + (int)(unitsPerPix * w) + gridSize) / gridSize * gridSize;
            int bottom = (viewCenter.Y - (int)(unitsPerPix * h) - gridSize) / gridSize * gridSize;
            int top = (viewCenter.Y + (int)(unitsPerPix * h) + gridSize) / gridSize * gridSize;

            // World coordinates of the bitmap's left and bottom edges, which the line loops use to
            // turn world positions into pixels.
            int baseLeft = viewCenter.X - (int)(unitsPerPix * w);
            int baseBottom = viewCenter.Y - (int)(unitsPerPix * h);
            SchController mc = Framework.CadFramework.CurrentController as SchController;
            Geom.Rct r0 = ((DbBase)mc.Schematic.ActivePage).WorldBounds;

            // Page edges in pixels. The y values are flipped, because pixel y grows downward while
            // world y grows upward.
            double xllOverlayGrid = w - (viewCenter.X - r0.Left) / unitsPerPix;
            double xrlOverlayGrid = w + (r0.Right - viewCenter.X) / unitsPerPix;
            double yllOverlayGrid = h + (viewCenter.Y - r0.Bottom) / unitsPerPix;
            double yrlOverlayGrid = h - (r0.Top - viewCenter.Y) / unitsPerPix;
            // After the 0.2-inch inset, left1, right1, bottom1 and top1 hold the pixel rectangle
            // that lines are drawn in.
            r0.Expand(-Geom.Geom.InchToUnit(0.2));
            double left1 = w - (viewCenter.X - r0.Left) / unitsPerPix;
            double right1 = w + (r0.Right - viewCenter.X) / unitsPerPix;
            double bottom1 = h + (viewCenter.Y - r0.Bottom) / unitsPerPix;
            double top1 = h - (r0.Top - viewCenter.Y) / unitsPerPix;

            // A page too narrow for the inset leaves the bitmap as it is and GridImage's clip
            // unchanged.
            if (left1 > right1)
            {
                return;
            }

            RectangleGeometry rg1 = new RectangleGeometry();
            // The clip uses the full page rectangle, not the inset one. Math.Abs keeps the width
            // and height from going negative.
            rg1.Rect = new Rect(xllOverlayGrid, yrlOverlayGrid, Math.Abs(xrlOverlayGrid - xllOverlayGrid), Math.Abs(yllOverlayGrid - yrlOverlayGrid));
            GridImage.Clip = rg1;

            _bm.Lock();
            for (int yg = bottom; yg <= top; yg += gridSize)
            {
                // Flips to pixel rows counted from the top. A row is written only if it lies
                // inside both the inset page and the bitmap.
                int yp = _bm.PixelHeight - (int)((yg - baseBottom) / unitsPerPix);
                if (yp >= top1 && yp <= bottom1 && yp >= 0 && yp < _bm.PixelHeight)
                {
                    for (int i = 0; i < _bm.PixelWidth; ++i)
                    {
                        if (i >= left1 && i <= right1)
                        {
                            IntPtr pa = _bm.BackBuffer;
                            pa += (yp * _bm.BackBufferStride);
                            pa += (i * 4);
                            (*((int*)(void*)(pa))) = (int)color;
                        }
                    }
                    _bm.AddDirtyRect(new Int32Rect(0, yp, _bm.PixelWidth, 1));
                }
            }
            for (int xg = left; xg <= right; xg += gridSize)
            {
                // Columns are checked against the inset page and the bitmap in the same way as
                // rows; y needs no flip here because x grows the same way in both.
                int x = (int)((xg - baseLeft) / unitsPerPix);
                if (x >= left1 && x <= right1 && x >= 0 && x < _bm.PixelWidth)
                {
                    for (int yp = 0; yp < _bm.PixelHeight; ++yp)
                    {
                        if (yp >= top1 && yp <= bottom1)
                        {
                            IntPtr pa = _bm.BackBuffer;
                            pa += (yp * _bm.BackBufferStride);
                            pa += (x * 4);
                            (*((int*)(void*)(pa))) = (int)color;
                        }
                    }
                    _bm.AddDirtyRect(new Int32Rect(x, 0, 1, _bm.PixelHeight));
                }
            }
            _bm.Unlock();
        }

        public void EraseGrid(int gridSize, Geom.Pnt viewCenter, double unitsPerPix,
                              bool gridChanged=false)
        {
            // Draws the same lines as PaintGrid, but in CadColor(255, 255, 255, 255). With
            // gridChanged true, the whole bitmap is also wiped first.
            DrawGrid(gridSize, viewCenter, unitsPerPix, new CadCore.CadColor(255, 255, 255, 255),
                     gridChanged);
        }

        public void PaintGrid(int gridSize, Geom.Pnt viewCenter, double unitsPerPix)
        {
            // Never forces a wipe; the bitmap is cleared here only when the control's size has
            // changed.
            DrawGrid(gridSize, viewCenter, unitsPerPix, new CadCore.CadColor(255, 224, 224, 224), false);
        }

        private void CachedPartMouseEnter(object sender, MouseEventArgs e)
        {
            // Assumes the sender is a Grid; hovering tints it red at alpha 50, and leaving resets
            // it to fully transparent.
            Grid g = sender as Grid;
            g.Background = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0));
        }

        private void CachedPartMouseLeave(object sender, MouseEventArgs e)
        {
            Grid g = sender as Grid;
            g.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        }

        private void CachedPartMouseClick(object sender, MouseButtonEventArgs e)
        {
            Grid g = sender as Grid;
            // The grid's Name is passed as the last argument to AddPart to say which cached part
            // to add.
            Framework.CadFramework.Mapper.SendMessage("AddPart", 0, (Control)null, "", g.Name);
        }

        private void PortMouseEnter(object sender, MouseEventArgs e)
        {
            Grid g = sender as Grid;
            g.Background = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0));
        }

        private void PortMouseLeave(object sender, MouseEventArgs e)
        {
            Grid g = sender as Grid;
            g.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        }

        private void PortMouseClick(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Grid whose Name is the net name of the power port passed to
            // AddVoltagePort.
            Grid g = sender as Grid;
            Framework.CadFramework.Mapper.SendMessage("AddVoltagePort", 0, (Control)null, "", g.Name);
        }
    }
}
