// Stand-in for the Direct3D renderers of WpfDX (DXRenderer and the per-shape renderers with their
// HLSL shaders), which are not part of the sources. A renderer takes the calls of the views and
// neither keeps nor draws anything.
using System;
using System.Collections.Generic;
using SharpDX.Direct3D11;
using WpfDX.Shapes;

namespace WpfDX.Renderers
{
    public class DXRenderer : IDisposable
    {
        public void Init(Device device) { }
        public void MapObjects(IEnumerable<DXObject> objects) { }
        public void UnmapObjects(IEnumerable<DXObject> objects) { }
        public void RefreshObjects(IEnumerable<DXObject> objects) { }
        public void ClearObjects() { }
        public void Render(RenderState state) { }
        public void Dispose() { }
    }

    /// <summary>
    /// The renderer of the shapes of type T.
    /// </summary>
    public class DXRenderer<T> : DXRenderer where T : DXObject { }

    public class DXPolyRenderer : DXRenderer<DXPoly> { }
    public class DXPolylineRenderer : DXRenderer<DXPolyline> { }
    public class DXCubeRenderer : DXRenderer<DXCube> { }
    public class DXPrismRenderer : DXRenderer<DXPrism> { }
    public class DXOpenPrismRenderer : DXRenderer<DXOpenPrism> { }
    public class DXCylinderRenderer : DXRenderer<DXCylinder> { }
    public class DXOpenCylinderRenderer : DXRenderer<DXOpenCylinder> { }
    public class DXPCircleRenderer : DXRenderer<DXPCircle> { }
    public class DXPLineRenderer : DXRenderer<DXPLine> { }
    public class DXPRectRenderer : DXRenderer<DXPRect> { }
}
