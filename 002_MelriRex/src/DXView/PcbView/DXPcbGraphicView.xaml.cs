/*
 * Hosts the 2D board view: a static DX2DScene drawn through a static DXElement, with crosshair,
 * tool-cursor and fade-tip controls drawn over it. Scene setup works as in the 3D view: the one
 * shared element moves into the most recently constructed view, and that view alone owns the
 * resize handler. Callers push state in from outside by drawing the grid, changing layer, swapping
 * the tool cursor and moving the pointer. Context-menu and resize events go out as named messages
 * through CadFramework.Mapper.
 */
using System;
using SharpDX.WPF;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;
using static Framework.CadFramework;
using Framework;
using System.Collections.Generic;

using System.ComponentModel;
using Geom;
using CadCore;
using System.Windows.Input;

namespace MelriRex.DXView.PcbView
{
    public partial class DXPcbGraphicView : UserControl
    {
        static DX2DScene dxscene;
        static SharpDX.WPF.DXElement dxElement;
        static DXPcbGraphicView dxElementOwner;
        
        /// <summary>
        /// Holds the type name of the tool cursor now shown; an empty string means none.
        /// SetToolCursor compares against it so that a repeated request does nothing.
        /// </summary>
        string _cursorTypeName = "";
        private UserControl _cursorCtrl;


        public SharpDX.WPF.DXElement DxElement
        {
            get
            {
                return dxElement;
            }
        }

        public  DXPcbGraphicView()
        {
            this.InitializeComponent();

            this.ContextMenuOpening += GraphicView_ContextMenuOpening;
            this.CreateScene();
        }

        private void CreateScene()
        {
            // create the scene and render it
            if (ReferenceEquals(dxscene, null))
            {
                dxscene = new DX2DScene
                {
                    Renderer = new D3D11_MSAA(),
                };

                dxElement = new DXElement()
                {
                    IsHighQuality = true,
                    Renderer = dxscene,
                };
            }
       
            // Detach the shared element from the previous view's Grid first, since an element can
            // belong to only one parent.
            if (dxElement.Parent != null && dxElement.Parent is Grid)
            {
                ((Grid)(dxElement.Parent)).Children.Remove(dxElement);
            }
            // A ZIndex of -1 keeps the rendered scene beneath the other children of LayoutRoot.
            dxElement.SetValue(Grid.ZIndexProperty, -1);
            // Hand the single SizeChanged subscription to the newest view, so only one handler
            // sends RefreshScene.
            if (dxElementOwner != null)
            {
                dxElement.SizeChanged -= dxElementOwner.dxelem_SizeChanged;
            }
            dxElementOwner = this;
            dxElement.SizeChanged += dxelem_SizeChanged;

            this.LayoutRoot.Children.Add(dxElement);

            dxscene.ResetScene();
        }
     
        void FPS_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _FPS.Content = "FPS: " + Convert.ToInt32(dxscene.FPS.Value);
        }

        void dxelem_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            CadFramework.Mapper.SendMessage("RefreshScene", null);
        }

        void GraphicView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CadFramework.Mapper.SendMessage("ContextMenu", e);                    
        }

        void GraphicView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CadFramework.Mapper.SendMessage("RepaintGrid", null);
        }

        public void DrawGrid(int gridSize, Pnt viewCenter, double unitsPerPix, CadColor ccolor)
        {
            // Skipped until layout has given the control a size, because the range below comes
            // from ActualWidth and ActualHeight.
            if (this.ActualHeight <= 0 || this.ActualWidth <= 0)
                return;

            double gridPix;
            // Doubles the spacing until one cell spans at least 12 pixels. With gridSize 100 at 20
            // units per pixel, a cell is 5 px, then 10 px at 200, then 20 px at 400, where the
            // loop stops. gridSize and unitsPerPix must be positive or the loop never ends.
            while (true)
            {
                gridPix = gridSize / unitsPerPix;
                if (gridPix >= 12)
                    break;
                gridSize *= 2;
            }

            int xs = (int)this.ActualWidth / 2;
            int ys = (int)this.ActualHeight / 2;
            // Widens the visible range by two cells on each side and snaps it to a multiple of
            // gridSize by integer division. With center X 1000, width 800, 20 units per pixel and
            // grid 400: x0 = (1000-8000-800)/400*400 = -7600 and x1 = 9800/400*400 = 9600.
            // Division truncates toward zero, so negative bounds snap inward, and the two-cell
            // margin covers that.
            int x0 = (viewCenter.X - (int)(unitsPerPix * xs) - 2 * gridSize) / gridSize * gridSize;
            int x1 = (viewCenter.X + (int)(unitsPerPix * xs) + 2 * gridSize) / gridSize * gridSize;
            int y0 = (viewCenter.Y - (int)(unitsPerPix * ys) - 2 * gridSize) / gridSize * gridSize;
            int y1 = (viewCenter.Y + (int)(unitsPerPix * ys) + 2 * gridSize) / gridSize * gridSize;

            dxscene.DrawPcbGrid(new Rct(x0, y0, x1, y1), gridSize, ccolor);
        }

        public void SetToolCursor(string cursorTypeName, string fadeText, Point p)
        {
            // The same cursor requested again leaves both the cursor control and the fade tip
            // untouched.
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
                // Looks the cursor control up by class name in MelriRex.Cursors. An unknown name
                // leaves no cursor control, and a type that is found must derive from UserControl
                // or the cast throws.
                Type type = Type.GetType("MelriRex.Cursors." + _cursorTypeName);
                if (type != null)
                {
                    _cursorCtrl = (UserControl)Activator.CreateInstance(type);
                }
            }

            if (_cursorCtrl != null)
            {
                Overlay.Children.Add(_cursorCtrl);
                // Uses the same offsets as MoveCursor, so the control does not jump on the next
                // pointer move.
                Canvas.SetLeft(_cursorCtrl, p.X + 15);
                Canvas.SetTop(_cursorCtrl, p.Y - 15);
            }
            else
            {
                // Without a cursor control the fade tip is hidden and its text dropped, even if
                // the caller supplied some.
                fadeText = "";
                this.fadeTip.Opacity = 0;
            }


            if (!string.IsNullOrEmpty(fadeText))
            {
                // A new tip starts fully opaque; MoveCursor then fades it step by step.
                this.fadeTip.Opacity = 1;

                this.fadeTip.FadeText.Text = fadeText;
                Canvas.SetLeft(fadeTip, p.X + 50);
                Canvas.SetTop(fadeTip, p.Y - 20);
            }
        }

        public void MoveCursor(Point loc)
        {
            Canvas.SetLeft(this.crosshairCursor1, loc.X);
            Canvas.SetTop(this.crosshairCursor1, loc.Y);

            if (_cursorCtrl != null)
            {
                Canvas.SetLeft(_cursorCtrl, loc.X + 15);
                Canvas.SetTop(_cursorCtrl, loc.Y - 15);
            }

            Canvas.SetLeft(this.fadeTip, loc.X + 50);
            Canvas.SetTop(this.fadeTip, loc.Y - 20);
            // Each move lowers opacity by 0.008, so a tip shown at 1 fades out over about 124
            // moves and then stops at or below one step.
            if (this.fadeTip.Opacity > 0.008)
            {
                this.fadeTip.Opacity -= 0.008;
            }
        }

        public void DrawDatum(Point org)
        {
        }


        public void ChangeCurrentLayer(int layer)
        {
            dxscene.ChangeCurrentLayer(layer);
            
        }
    }
}
