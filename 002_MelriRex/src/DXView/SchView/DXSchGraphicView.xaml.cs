/*
 * Hosts one DirectX-rendered 2D scene that is shared by every instance through static fields. Each
 * new view takes the shared element over: it moves the element into its own LayoutRoot and rewires
 * the size-change handler, so only the latest owner reacts to resizes. Resize and context-menu
 * events are not handled here; they are forwarded as named messages through CadFramework.Mapper.
 * Over the scene sit a crosshair, an optional tool-cursor control built by reflection from a type
 * name, and a fading tip, all placed in LayoutRoot coordinates translated from the element. Grid
 * painting is passed to the scene only while a schematic controller is current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Framework;
using CadCore;
using Geom;
using Framework.CadObject;
using MelriRex.Widgets;
using MelriRex.Controllers;

namespace MelriRex.DXView.SchView
{
	public partial class DXSchGraphicView : UserControl
	{
        /// <summary>
        /// These three are static, so all views share one scene and one rendering element; the
        /// owner field records which view hosts the element now.
        /// </summary>
        private static DX2DScene dxscene = null;
        private static SharpDX.WPF.DXElement dxElement = null;
        private static DXSchGraphicView dxElementOwner = null;

        public SharpDX.WPF.DXElement DxElement {
            get { return dxElement; }
        }


        private void CreateScene()
        {
            // The scene, renderer and element are built only on the first call; later views reuse
            // them.
            if (object.ReferenceEquals(dxscene, null)) {
                dxscene = new DX2DScene();
                dxscene.Renderer = new SharpDX.WPF.D3D11_MSAA();
                dxElement = new SharpDX.WPF.DXElement();
                dxElement.IsHighQuality = true;
                dxElement.Renderer = dxscene;
            }

            // A WPF element can have only one parent, so it must leave the previous view's Grid
            // before it is added to this view's LayoutRoot below.
            if (dxElement.Parent != null && dxElement.Parent is Grid) {
                ((Grid)dxElement.Parent).Children.Remove(dxElement);
            }
            // A z-index of -1 keeps the rendered scene behind LayoutRoot's other children, such as
            // the cursor overlays.
            dxElement.SetValue(Canvas.ZIndexProperty, -1);
            // Unhooking the previous owner's handler keeps a resize from firing once for every
            // view that ever hosted the element.
            if (dxElementOwner != null) {
                dxElement.SizeChanged -= new SizeChangedEventHandler(dxElementOwner.dxelem_SizeChanged);
            }
            dxElementOwner = this;
            dxElement.SizeChanged += new SizeChangedEventHandler(dxelem_SizeChanged);
            this.LayoutRoot.Children.Add(dxElement);
            dxscene.ResetScene();
        }

  
        /// <summary>
        /// Empty means no tool cursor. SetToolCursor compares against it to skip rebuilding the
        /// same cursor.
        /// </summary>
        string _cursorTypeName = "";

        public DXSchGraphicView()
		{
			// Required to initialize variables
			InitializeComponent();

           this.ContextMenuOpening += new ContextMenuEventHandler(SchGraphicView_ContextMenuOpening);

           CreateScene();
		}


        void dxelem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CadFramework.Mapper.SendMessage("RefreshScene", null);
        }

        private void FPS_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Convert.ToInt32 rounds the value rather than truncating it, so 59.6 is shown as 60.
            this._FPS.Content = "FPS: " + Convert.ToInt32(dxscene.FPS.Value).ToString();
        }

        void SchGraphicView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CadFramework.Mapper.SendMessage("ContextMenu", e);
        }


		void SchGraphicView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
            CadFramework.Mapper.SendMessage("RepaintGrid", null);
		}

        UserControl _cursorCtrl;

        public void SetToolCursor(string cursorTypeName, string fadeText, Point p)
        {
            // The point is translated before the early return, but it is only used when the cursor
            // type changes.
            p = dxElement.TranslatePoint(p, LayoutRoot);

            // If the same cursor is requested again, nothing changes, including the tip text.
            if (cursorTypeName == _cursorTypeName)
                return;

            if (_cursorCtrl != null) {
                Overlay.Children.Remove(_cursorCtrl);
                _cursorCtrl = null;
            }

            _cursorTypeName = cursorTypeName;
            if (_cursorTypeName.Length > 0) {
                // A name qualified only by namespace is looked up in the calling assembly and
                // mscorlib. An unknown name gives null, so no cursor is shown.
                Type t = Type.GetType("MelriRex.Cursors." + _cursorTypeName);
                if (t != null) {
                    _cursorCtrl = (UserControl)Activator.CreateInstance(t);
                }
            }

            if (_cursorCtrl != null) {
                Overlay.Children.Add(_cursorCtrl);
                // For example, with p at (100,200) the cursor goes to (115,185) and the tip to
                // (150,180).
                Canvas.SetLeft(_cursorCtrl, p.X + 15);
                Canvas.SetTop(_cursorCtrl, p.Y - 15);
            } else {
                // Without a cursor control the tip is hidden, so a tip never shows on its own.
                fadeText = "";
                this.fadeTip.Opacity = 0;
            }

            if (fadeText.Length > 0) {
                this.fadeTip.Opacity = 1;
                this.fadeTip.FadeText.Text = fadeText;
                Canvas.SetLeft(this.fadeTip, p.X + 50);
                Canvas.SetTop(this.fadeTip, p.Y - 20);
            }
        }

		public void MoveCursor(Point loc)
		{
            loc = dxElement.TranslatePoint(loc, LayoutRoot);

            Canvas.SetLeft(this.crosshairCursor1, loc.X);
            Canvas.SetTop(this.crosshairCursor1, loc.Y);

            if (_cursorCtrl != null) {
                Canvas.SetLeft(_cursorCtrl, loc.X + 15);
                Canvas.SetTop(_cursorCtrl, loc.Y - 15);
            }

            Canvas.SetLeft(this.fadeTip, loc.X + 50);
            Canvas.SetTop(this.fadeTip, loc.Y - 20);
            // Each move fades the tip by 0.008, so from full opacity it is gone after about 125
            // moves. The threshold keeps the opacity from going negative.
            if (this.fadeTip.Opacity > 0.008) {
                this.fadeTip.Opacity -= 0.008;
            }
		}

        //	paint grid at specified spacing and unit distance per pixel
        private void DrawGrid(int gridSize, Pnt viewCenter, double unitsPerPix, CadColor gridColor)
        {
            // The grid is drawn only while the current controller is a schematic controller.
            if (CadFramework.CurrentController == null || !(CadFramework.CurrentController is SchController)) {
                return;
            }
            if (dxscene != null) {
                dxscene.DrawSchGrid(gridSize, gridColor);
            }
        }


        public void EraseGrid(int gridSize, Pnt viewCenter, double unitsPerPix)
        {
        }

        //	paint grid at specified spacing and unit distance per pixel
        public void PaintGrid(int gridSize, Pnt viewCenter, double unitsPerPix)
        {
            CadColor color = new CadColor(255,240,240,240);
            DrawGrid(gridSize, viewCenter, unitsPerPix, color);
        }
	}
}
