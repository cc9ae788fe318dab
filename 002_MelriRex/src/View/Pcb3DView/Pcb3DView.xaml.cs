/*
 * Hosts a Direct3D scene in a window and gives callers a way to build a board model in it and to
 * rebuild its rendering device. The constructor takes the scene from the View3D element's
 * renderer, and every other method works through that one scene. InitScene passes a board to the
 * scene, and closing the window stops that build and resets the scene.
 */
using System;
using System.Windows;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

using Framework;
using Framework.CadObject;

using static Framework.CadFramework;

using System.Windows.Input;


namespace MelriRex.View.Pcb3DView
{
    /// <summary>
    /// Window showing a circuit board in 3D.
    /// </summary>
    public partial class Pcb3DView : Window
    {
        private DXView.DX3DScene scene3D = null;

        public Pcb3DView()
        {
            InitializeComponent();
            // This cast throws if View3D's renderer is not a DX3DScene.
            scene3D = (DXView.DX3DScene)View3D.DxElement.Renderer;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stops any board build still in progress before the scene is cleared.
            scene3D.StopBoardCreation();
            scene3D.ResetScene();
        }

        public void InitScene(PcbBoard board)
        {
            scene3D.Create3DBoardAsync(board, View3D.Status);
        }

        public bool RecreateDevice()
        {
            try
            {
                ((SharpDX.WPF.D3D)scene3D.Renderer).Dispose();
                scene3D.Renderer = new SharpDX.WPF.D3D11_MSAA();
                // Invalidating makes the element draw again with the newly assigned renderer.
                View3D.DxElement.InvalidateVisual();
                return true;
            }
            catch (Exception)
            {
                // Wenn was schief geht...
            }

            return false;
        }

        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
