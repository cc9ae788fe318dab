/*
 * Hosts the 3D board view inside a WPF control by placing one shared rendering element in this
 * view's LayoutRoot. The DX3DScene and its DXElement are static, so the first view creates them
 * and every later view reuses them. CreateScene runs after InitializeComponent, because it needs
 * LayoutRoot to exist. It takes the element away from whichever Grid held it, puts it behind this
 * view's other content and moves the resize subscription to this view. Each resize then sends a
 * "RefreshScene" message through CadFramework.Mapper.
 */
using System;
using SharpDX.WPF;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;
using static Framework.CadFramework;
using Framework;
using System.Collections.Generic;

using Geom;
using System.ComponentModel;

namespace MelriRex.DXView.Pcb3DView
{
    /// <summary>
    /// Interaction logic for DXPcb3DView.xaml
    /// </summary>
    public partial class DXPcb3DView : UserControl
    {
        static SharpDX.WPF.DXElement dxElement;
        static DXPcb3DView dxElementOwner;

        public SharpDX.WPF.DXElement DxElement
        {
            get
            {
                return dxElement;
            }
        }

        public static DX3DScene dxscene = null;
        void CreateScene()
        {
            // create the scene and render it
            if (ReferenceEquals(dxscene, null))
            {
                // Created only when no scene exists yet; because both fields are static, later
                // views skip this and reuse the same scene and element.
                dxscene = new DX3DScene
                {
                    Renderer = new D3D11_MSAA(),
                };

                dxElement = new DXElement()
                {
                    IsHighQuality = true,
                    Renderer = dxscene,
                };
            }

            // A WPF element can have only one parent, so the shared element must leave the
            // previous view's Grid before LayoutRoot can take it.
            if (dxElement.Parent != null && dxElement.Parent is Grid)
            {
                ((Grid)(dxElement.Parent)).Children.Remove(dxElement);
            }
            dxElement.SetValue(Grid.ZIndexProperty, -1);
            // Moving the handler from the previous owner to this view keeps a single subscription,
            // so a resize sends RefreshScene once rather than once per view ever created.
            if (dxElementOwner != null)
            {
                dxElement.SizeChanged -= dxElementOwner.dxelem_SizeChanged;
            }
            dxElementOwner = this;
            dxElement.SizeChanged += dxelem_SizeChanged;

            this.LayoutRoot.Children.Add(dxElement);

            dxscene.ResetScene();
        }

        public DXPcb3DView()
        {
            this.InitializeComponent();

            this.CreateScene();
        }

        void FPS_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Convert.ToInt32 rounds the FPS value to the nearest whole number, with halves going
            // to the even neighbour, so 59.5 shows as 60.
            _FPS.Text = "FPS: " + Convert.ToInt32(dxscene.FPS.Value);
        }

        private void dxelem_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            CadFramework.Mapper.SendMessage("RefreshScene", null);
        }

    }
}
