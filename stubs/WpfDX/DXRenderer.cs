// Stand-in for the Direct3D renderers of WpfDX (DXRenderer and the per-shape renderers with their
// HLSL shaders), which are not part of the sources. Each renderer takes the objects of its one
// shape type and keeps them, grouped by owner ID, so the views can map, refresh and unmap them;
// it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.Direct3D11;
using WpfDX.Shapes;

namespace WpfDX.Renderers
{
    public abstract class DXRenderer : IDisposable
    {
        protected Device Device { get; private set; }

        public virtual void Init(Device device)
        {
            Device = device;
        }

        public abstract void MapObjects(IEnumerable<DXObject> objects);
        public abstract void UnmapObjects(IEnumerable<DXObject> objects);
        public abstract void RefreshObjects(IEnumerable<DXObject> objects);
        public abstract void ClearObjects();

        public virtual void Render(RenderState state)
        {
        }

        public virtual void Dispose()
        {
            ClearObjects();
            Device = null;
        }
    }

    /// <summary>
    /// Takes the objects whose type is exactly T (a DXPLine is no DXPoly here: each shape type has
    /// its own renderer). An object is known by its ID and IDX.
    /// </summary>
    public class DXRenderer<T> : DXRenderer where T : DXObject
    {
        private readonly Dictionary<int, List<T>> objects = new Dictionary<int, List<T>>();

        public override void MapObjects(IEnumerable<DXObject> list)
        {
            foreach (T obj in Own(list))
            {
                List<T> owned;
                if (!objects.TryGetValue(obj.ID, out owned))
                    objects[obj.ID] = owned = new List<T>();
                owned.Add(obj);
            }
        }

        public override void UnmapObjects(IEnumerable<DXObject> list)
        {
            foreach (T obj in Own(list))
            {
                List<T> owned;
                if (objects.TryGetValue(obj.ID, out owned))
                {
                    owned.RemoveAll(o => o.IDX == obj.IDX);
                    if (owned.Count == 0)
                        objects.Remove(obj.ID);
                }
            }
        }

        public override void RefreshObjects(IEnumerable<DXObject> list)
        {
            var own = Own(list);
            UnmapObjects(own);
            MapObjects(own);
        }

        public override void ClearObjects()
        {
            objects.Clear();
        }

        private static List<T> Own(IEnumerable<DXObject> list)
        {
            return list.Where(o => o != null && o.GetType() == typeof(T)).Cast<T>().ToList();
        }
    }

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
