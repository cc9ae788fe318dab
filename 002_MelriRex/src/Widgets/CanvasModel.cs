using MelriRex.View;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Ties a ViewportCtrl to the graphic view it draws; made when the view is hooked to the
    /// viewport.
    /// </summary>
    public class CanvasModel
    {
        public CanvasModel(IGraphicView view, ViewportCtrl viewport)
        {
            View = view;
            Viewport = viewport;
        }

        public IGraphicView View { get; private set; }
        public ViewportCtrl Viewport { get; private set; }
    }
}
