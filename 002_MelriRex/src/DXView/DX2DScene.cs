using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using CadCore;
using SharpDX;
using SharpDX.Direct3D11;
using WpfDX;
using WpfDX.Exceptions;
using WpfDX.Renderers;
using WpfDX.Shapes;
using WpfDX.Texts;
using SharpDX.WPF;
using MelriRex.Controllers;

namespace MelriRex.DXView
{
    /// <summary>
    /// Specialized DX scene for the 2D PCB and schematic views. Each design object the view maps
    /// becomes a list of DX shapes kept per object, so it can be removed or redrawn on its own.
    /// </summary>
    public class DX2DScene : DX2DSceneBase<D3D11_MSAA>
    {
        private List<DXRenderer> dxRenderers;

        /// <summary>
        /// Palette of RenderState.Colors; a shape holds the index of its colour in this list.
        /// </summary>
        private readonly List<Color4> objColors = new List<Color4>();

        private readonly Dictionary<DbBase, Prims> sceneObjects = new Dictionary<DbBase, Prims>();

        /// <summary>
        /// Shapes get a fresh ID per mapping, not the object's Uid: copies (drag previews) share the
        /// Uid of their source, and the renderers tell shapes apart by ID and IDX.
        /// </summary>
        private int lastId;

        private const int GridId = -1, SelectRectId = -2, DebugRectId = -3;

        private DXObject grid;
        private DXObject selectRect;
        private readonly List<DXObject> debugRects = new List<DXObject>();

        private int queueDepth;
        private List<DXObject> toMap = new List<DXObject>();
        private List<DXObject> toUnmap = new List<DXObject>();

        private Layer currentLayer = Layer.Top;

        /// <summary>
        /// The window size the projection was last made for.
        /// </summary>
        private float zoomedWidth, zoomedHeight;

        /// <summary>
        /// The schematic grid covers the page, so the grid settings are kept until a page is
        /// mapped.
        /// </summary>
        private Rct pageBounds;
        private int schGridSize;
        private CadColor schGridColor;

        /// <summary>
        /// Depths run from 0 (front) back to -99; ToDXLayer scales them into the projection's depth
        /// range. The current PCB layer is drawn in front of the other layers, holes in front of all
        /// copper.
        /// </summary>
        private const int zFront = 0, zRats = -1, zHoles = -2, zCurrent = -3,
            zSchText = -40, zSchLine = -50, zSchFill = -60, zGrid = -99;

        protected override void Attach()
        {
            Device device = Renderer.Device;
            if (device == null)
                return;

            InitDevice(device);
            InitRenderers(device);

            // New renderers (after RecreateDevice) start empty; everything the scene holds goes
            // back onto them.
            var all = sceneObjects.Values.SelectMany(p => p.Shapes).Concat(debugRects).ToList();
            if (grid != null) all.Add(grid);
            if (selectRect != null) all.Add(selectRect);
            MapObjects(all);
        }

        protected override void Detach()
        {
            if (dxRenderers == null)
                return;
            foreach (var r in dxRenderers)
                r.Dispose();
            dxRenderers = null;
        }

        public override void RenderScene(DrawEventArgs args)
        {
            FPS?.AddFrame(args.TotalTime);

            // ZoomTo works from the window size, which only a frame brings: the view zooms before
            // its first frame and on resizes, so the projection and the screen-to-design scale are
            // made again when a frame comes with another size.
            if (WindowWidth != zoomedWidth || WindowHeight != zoomedHeight)
            {
                zoomedWidth = WindowWidth;
                zoomedHeight = WindowHeight;
                ZoomTo(ViewCenter, ViewRadius);
            }

            Device device = Renderer.Device;
            if (device == null || dxRenderers == null)
                return;

            // Schematics are drawn on white paper, boards on black.
            device.ImmediateContext.ClearRenderTargetView(Renderer.RenderTargetView,
                CadFramework.CurrentController is SchController ? Color4.White : Color4.Black);

            RenderState state = new RenderState
            {
                Context = device.ImmediateContext,
                Device = device,
                ProjectionMatrix = Projection,
                LOD = LOD,
                PixelSize = PixelSize,
                RenderView = Renderer.RenderTargetView,
                Colors = objColors.ToArray()
            };

            foreach (var r in dxRenderers)
                r.Render(state);
        }

        /// <summary>
        /// Drops the design objects, the selection and the debug rectangles. The grid stays until
        /// the view draws it again.
        /// </summary>
        public void ResetScene()
        {
            sceneObjects.Clear();
            debugRects.Clear();
            selectRect = null;
            toMap.Clear();
            toUnmap.Clear();
            if (dxRenderers == null)
                return;
            foreach (var r in dxRenderers)
                r.ClearObjects();
            if (grid != null)
                MapObjects(new List<DXObject> { grid });
        }

        private void InitDevice(Device device)
        {
            try
            {
                // Polygons come in either winding, so nothing is culled; layer colours are
                // translucent, so colour is blended source-over.
                var rasterizerDesc = new RasterizerStateDescription
                {
                    FillMode = FillMode.Solid,
                    CullMode = CullMode.None,
                    IsMultisampleEnabled = true,
                    IsAntialiasedLineEnabled = true
                };
                using (var rasterizerState = new RasterizerState(device, rasterizerDesc))
                    device.ImmediateContext.Rasterizer.State = rasterizerState;

                var blendDesc = new BlendStateDescription();
                blendDesc.RenderTarget[0].IsBlendEnabled = true;
                blendDesc.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
                blendDesc.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
                blendDesc.RenderTarget[0].BlendOperation = BlendOperation.Add;
                blendDesc.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
                blendDesc.RenderTarget[0].DestinationAlphaBlend = BlendOption.Zero;
                blendDesc.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
                blendDesc.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
                using (var blendState = new BlendState(device, blendDesc))
                    device.ImmediateContext.OutputMerger.SetBlendState(blendState);
            }
            catch (Exception e)
            {
                DXDiag.WriteComment("Device rasterization or blending configuration problem in 2D viewer.");
                throw new DXDeviceInitializationException(device.DeviceRemovedReason.ToString(), e);
            }
        }

        private void InitRenderers(Device device)
        {
            try
            {
                // Textures are loaded relative to this assembly's folder.
                string currentPath = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                // Renderers draw in this order: grid, fills, lines, texts, rectangles.
                dxRenderers = new List<DXRenderer>
                {
                    new DXRenderer<DXGrid>(),
                    new DXRenderer<DXPointGrid>(),
                    new DXPolyRenderer(),
                    new DXRenderer<DXLinesFilledPoly>(),
                    new DXPCircleRenderer(),
                    new DXPRectRenderer(),
                    new DXPLineRenderer(),
                    new DXPolylineRenderer(),
                    new DXRenderer<DXLine>(),
                    new DXRenderer<DXThinLine>(),
                    new DXRenderer<DXText>(),
                    new DXRenderer<DXRect>(),
                };
                foreach (var r in dxRenderers)
                    r.Init(device);
                DXLinesFilledPoly.Init(device);

                Directory.SetCurrentDirectory(currentPath);
            }
            catch (Exception e)
            {
                DXDiag.WriteComment("One of the renderers is not initialized in 2D viewer.");
                throw new DXRendererInitializationException(e.Message, e);
            }
        }

        #region Render queue

        /// <summary>
        /// Between StartRenderQueue and EndRenderQueue, scene changes are collected and handed to
        /// the renderers in one go. Calls may nest; the outermost End flushes.
        /// </summary>
        public void StartRenderQueue()
        {
            queueDepth++;
        }

        public void EndRenderQueue()
        {
            if (queueDepth == 0 || --queueDepth > 0)
                return;
            var unmap = toUnmap;
            var map = toMap;
            toUnmap = new List<DXObject>();
            toMap = new List<DXObject>();
            // Old shapes go first: a refreshed object's new shapes may carry the same IDX.
            UnmapObjects(unmap);
            MapObjects(map);
        }

        private void MapObjects(List<DXObject> objects)
        {
            if (queueDepth > 0)
            {
                toMap.AddRange(objects);
                return;
            }
            if (dxRenderers != null)
                foreach (var r in dxRenderers)
                    r.MapObjects(objects);
        }

        private void UnmapObjects(List<DXObject> objects)
        {
            if (queueDepth > 0)
            {
                // Shapes still waiting to be mapped are just dropped.
                toMap.RemoveAll(objects.Contains);
                toUnmap.AddRange(objects);
                return;
            }
            if (dxRenderers != null)
                foreach (var r in dxRenderers)
                    r.UnmapObjects(objects);
        }

        private void Replace(ref DXObject old, DXObject now)
        {
            if (old != null)
                UnmapObjects(new List<DXObject> { old });
            old = now;
            if (now != null)
                MapObjects(new List<DXObject> { now });
        }

        #endregion

        #region Scene objects

        public void AddObjectToScene(DbBase obj)
        {
            if (obj == null)
                return;
            // An object mapped twice keeps only its latest shapes.
            RemoveObjectFromScene(obj);
            var prims = new Prims { Shapes = CreateShapes(obj) };
            sceneObjects[obj] = prims;
            MapObjects(prims.Shapes);
        }

        public void RemoveObjectFromScene(DbBase obj)
        {
            Prims prims;
            if (obj == null || !sceneObjects.TryGetValue(obj, out prims))
                return;
            sceneObjects.Remove(obj);
            UnmapObjects(prims.Shapes);
        }

        /// <summary>
        /// Only objects already on the scene are redrawn, so a refresh never brings back one that
        /// was removed or hidden.
        /// </summary>
        public void RefreshObjectOnScene(DbBase obj)
        {
            if (obj != null && sceneObjects.ContainsKey(obj))
                AddObjectToScene(obj);
        }

        /// <summary>
        /// Drilled pads and vias take the current layer's colour, and the current layer is drawn in
        /// front, so every object is drawn again.
        /// </summary>
        public void ChangeCurrentLayer(int layer)
        {
            currentLayer = (Layer)layer;
            StartRenderQueue();
            foreach (var obj in sceneObjects.Keys.ToList())
                RefreshObjectOnScene(obj);
            EndRenderQueue();
        }

        /// <summary>
        /// Containers (components, nets, footprints, sections, ports, parts) draw nothing
        /// themselves; the view maps their children one by one.
        /// </summary>
        private List<DXObject> CreateShapes(DbBase obj)
        {
            var list = new List<DXObject>();
            int id = ++lastId;
            try
            {
                switch (obj.ClassId)
                {
                    case DbClassId.PcbPad:
                        AddPad(list, id, (Pad)obj);
                        break;
                    case DbClassId.PcbRoute:
                        AddRoute(list, id, (Route)obj);
                        break;
                    case DbClassId.PcbTie:
                        // A tie joining tracks on different layers is a via.
                        if (((Tie)obj).IsVia)
                            AddVia(list, id, obj, obj.WorldLocation);
                        break;
                    case DbClassId.PcbPoly:
                        AddPcbPoly(list, id, (PcbPoly)obj);
                        break;
                    case DbClassId.PcbText:
                        AddPcbText(list, id, (PcbText)obj);
                        break;
                    case DbClassId.PcbViolation:
                        list.Add(Fill(id, 0, obj.GetGeometry(0), GetColorIdx(violationColor), zFront));
                        break;
                    case DbClassId.SchPage:
                        pageBounds = obj.WorldBounds;
                        if (schGridSize > 0)
                            DrawSchGrid(schGridSize, schGridColor);
                        break;
                    case DbClassId.SchWire:
                        Stroke(list, id, ((SchWire)obj).Corners, wireWidth, LineColor(obj, SysPropId.SchWireColor, schWireColor), zSchLine);
                        break;
                    case DbClassId.SchTie:
                        // Wire ties are dots as wide as the tie's bounds, in the wire colour.
                        list.Add(new DXPCircle(id, 0, obj.WorldLocation, obj.WorldBounds.Width / 2, ObjColor(obj, schWireColor), zSchLine));
                        break;
                    case DbClassId.SchPin:
                        AddSchPin(list, id, (SchPin)obj);
                        break;
                    case DbClassId.SchText:
                        SchText text = (SchText)obj;
                        if (text.Invisible)
                            break;
                        Pnt loc;
                        double rot;
                        text.GetWorldTransform(out loc, out rot);
                        // Point height is 1/72 inch per point, as in SchText.LocalBounds.
                        list.Add(new DXText(id, 0, text.CookedString, loc, rot, Geom.Geom.InchToUnit(text.PointHeight / 72.0),
                            LineColor(obj, SysPropId.SchTextColor, schTextColor), text.Justify, zSchText));
                        break;
                    case DbClassId.SchLine:
                        Stroke(list, id, new Poly(((SchLine)obj).Seg), LineWidth(obj), LineColor(obj, SysPropId.SchLineColor, schLineColor), zSchLine);
                        break;
                    case DbClassId.SchArc:
                        Stroke(list, id, ((SchArc)obj).Arc.GetPath(), LineWidth(obj), LineColor(obj, SysPropId.SchLineColor, schLineColor), zSchLine);
                        break;
                    case DbClassId.SchCircle:
                        Circle circle = ((SchCircle)obj).Circle;
                        if (FillColor(obj).A != 0)
                            list.Add(new DXPCircle(id, list.Count, circle, GetColorIdx(FillColor(obj)), zSchFill));
                        Poly path = circle.GetPath();
                        path.Closed = true;
                        Stroke(list, id, path, LineWidth(obj), LineColor(obj, SysPropId.SchLineColor, schLineColor), zSchLine);
                        break;
                    case DbClassId.SchRect:
                        SchRect rect = (SchRect)obj;
                        list.Add(new DXRect(id, 0, rect.Rect, LineWidth(obj), LineColor(obj, SysPropId.SchLineColor, schLineColor),
                            GetColorIdx(rect.IsFilled() ? FillColor(obj) : transparentColor), zSchFill));
                        break;
                    case DbClassId.SchPoly:
                        SchPoly schPoly = (SchPoly)obj;
                        Poly poly = schPoly.Poly.CreateFlattenedCopy();
                        poly.Closed = schPoly.Closed;
                        if (schPoly.IsFilled())
                            list.Add(new DXPoly(id, list.Count, poly, GetColorIdx(FillColor(obj)), zSchFill));
                        Stroke(list, id, poly, LineWidth(obj), LineColor(obj, SysPropId.SchLineColor, schLineColor), zSchLine);
                        break;
                }
            }
            catch (DXObjectCreationException)
            {
                // A shape the renderers cannot take (e.g. a polygon without area) is left out; the
                // shapes made before it are kept.
            }
            return list;
        }

        private void AddPad(List<DXObject> list, int id, Pad pad)
        {
            // A drilled pad is on every copper layer and shows in the current one; a surface pad
            // stays on its own layer.
            Layer layer = pad.GetFinalLayer(currentLayer);
            list.Add(Fill(id, list.Count, pad.GetGeometry(0), ObjColor(pad, LayerColor(layer)), Z(layer)));
            if (pad.Drill > 0)
                list.Add(new DXPCircle(id, list.Count, pad.WorldLocation, pad.Drill / 2, GetColorIdx(holeColor), zHoles));
        }

        private void AddRoute(List<DXObject> list, int id, Route route)
        {
            for (int n = 0; n < route.Count - 1; n++)
            {
                Layer layer = route.GetCornerLayer(n);
                if (layer != Layer.Rats)
                    list.Add(new DXLine(id, list.Count, route.GetThickSegment(n), ObjColor(route, LayerColor(layer)), Z(layer)));
                // Unrouted connections are the ratsnest: hairlines in the rats colour, left out
                // once connected.
                else if (!route.GetCornerConnected(n))
                    list.Add(new DXThinLine(id, list.Count, route.GetSegment(n), ObjColor(route, LayerColor(layer)), zRats));
                if (route.IsVia(n))
                    AddVia(list, id, route, route.GetCornerLoc(n));
            }
        }

        private void AddVia(List<DXObject> list, int id, DbBase obj, Pnt loc)
        {
            PcbBoard board = Board;
            if (board == null)
                return;
            // Drill plus two annular rings across, as Route.Pick measures a via.
            int drill = (int)board[SysPropId.PcbDefaultViaDrill];
            int rad = (drill + (int)board[SysPropId.PcbDefaultViaAnnular] * 2) / 2;
            Layer layer = currentLayer >= Layer.Top && currentLayer <= Layer.Bot ? currentLayer : Layer.Top;
            list.Add(new DXPCircle(id, list.Count, loc, rad, ObjColor(obj, LayerColor(layer)), Z(layer)));
            list.Add(new DXPCircle(id, list.Count, loc, drill / 2, GetColorIdx(holeColor), zHoles));
        }

        private void AddPcbPoly(List<DXObject> list, int id, PcbPoly pcbPoly)
        {
            // Fill, erase and spoke children of a pour are drawn with the pour.
            if (pcbPoly.Parent is PcbPoly)
                return;

            Poly poly = pcbPoly.Corners.CreateFlattenedCopy();
            int color = ObjColor(pcbPoly, LayerColor(pcbPoly.Layer));
            int z = Z(pcbPoly.Layer);
            switch (pcbPoly.Type)
            {
                case PcbPolyType.BoardOutline:
                    poly.Closed = true;
                    Stroke(list, id, poly, pcbPoly.LineWidth, ObjColor(pcbPoly, boardOutlineColor), z);
                    break;
                case PcbPolyType.Keepout:
                    list.Add(new DXLinesFilledPoly(id, list.Count, poly, color, z));
                    break;
                case PcbPolyType.Filled:
                    poly.Closed = true;
                    // A poured area shows its outline and its fill with the erased areas as holes;
                    // one not poured yet (or owned by a component) is filled whole.
                    if (pcbPoly.ChildCount == 0)
                    {
                        list.Add(new DXPoly(id, list.Count, poly, color, z));
                        break;
                    }
                    Stroke(list, id, poly, 0, color, z);
                    var pour = new PolyEx();
                    foreach (var child in pcbPoly.ChildList.OfType<PcbPoly>())
                    {
                        if (child.Type == PcbPolyType.PourFill)
                        {
                            pour.AddFills(child.Corners);
                            foreach (var spoke in child.ChildList.OfType<PcbPoly>().Where(s => s.Type == PcbPolyType.PourSpoke))
                                list.Add(new DXLine(id, list.Count, spoke.Corners.GetSegment(0), spoke.LineWidth, color, z));
                        }
                        else if (child.Type == PcbPolyType.PourErase)
                            pour.AddHoles(child.Corners);
                    }
                    list.Add(new DXPoly(id, list.Count, pour, color, z));
                    break;
                default:
                    Stroke(list, id, poly, pcbPoly.LineWidth, color, z);
                    break;
            }
        }

        private void AddPcbText(List<DXObject> list, int id, PcbText text)
        {
            // A text whose own colour is transparent is hidden, as in the Gerber output.
            CadColor? own = (CadColor?)text[SysPropId.Color];
            if (own.HasValue && own.Value.A == 0)
                return;
            Pnt loc;
            double rot;
            text.GetWorldTransform(out loc, out rot);
            int color = ObjColor(text, LayerColor(text.Layer));
            foreach (Seg seg in StrokedFont.GetTextSegs(text.CookedString, text.TextHeight, loc, rot, text.Mirrored))
                list.Add(new DXLine(id, list.Count, seg, text.LineWidth, color, Z(text.Layer)));
        }

        /// <summary>
        /// The pin line runs from the hotspot (P1) to the body (P2). Inverted pins end in a bubble,
        /// clock pins in a wedge into the body; the name reads on from the body end and the number
        /// sits over the middle of the line. An unconnected pin gets a red square on its hotspot.
        /// </summary>
        private void AddSchPin(List<DXObject> list, int id, SchPin pin)
        {
            Seg seg = pin.PinSeg;
            int dx = Math.Sign(seg.P2.X - seg.P1.X), dy = Math.Sign(seg.P2.Y - seg.P1.Y);
            int color = ObjColor(pin, pinColor);
            int r = DbBase.SchToUnit(0.25);
            bool inverted = pin.PinShape == PinShape.Inverted || pin.PinShape == PinShape.InvertedClock;

            Pnt end = inverted ? new Pnt(seg.P2.X - dx * 2 * r, seg.P2.Y - dy * 2 * r) : seg.P2;
            list.Add(new DXLine(id, list.Count, new Seg(seg.P1, end), pinWidth, color, zSchLine));
            if (inverted)
            {
                Poly bubble = new Circle(new Pnt(seg.P2.X - dx * r, seg.P2.Y - dy * r), r).GetPath();
                bubble.Closed = true;
                Stroke(list, id, bubble, pinWidth, color, zSchLine);
            }
            if (pin.PinShape == PinShape.Clock || pin.PinShape == PinShape.InvertedClock)
            {
                int a = DbBase.SchToUnit(0.1), b = DbBase.SchToUnit(0.4), c = DbBase.SchToUnit(0.5);
                var wedge = new Poly()
                    .Add(seg.P2.X + dx * a - dy * b, seg.P2.Y + dy * a + dx * b)
                    .Add(seg.P2.X + dx * c, seg.P2.Y + dy * c)
                    .Add(seg.P2.X + dx * a + dy * b, seg.P2.Y + dy * a - dx * b);
                Stroke(list, id, wedge, pinWidth, color, zSchLine);
            }

            // Labels are 68 mils high, as in the schematic SVG and PDF output; on vertical pins
            // they are turned to read upwards.
            int size = Geom.Geom.MilToUnit(68);
            bool vert = dx == 0;
            int gap = DbBase.SchToUnit(0.75);
            Pnt namePnt = new Pnt(seg.P2.X + dx * gap, seg.P2.Y + dy * gap) + pin.NameOffset;
            Pnt numPnt = new Pnt((seg.P1.X + seg.P2.X) / 2 - (vert ? r : 0), (seg.P1.Y + seg.P2.Y) / 2 + (vert ? 0 : r)) + pin.NumOffset;
            list.Add(new DXText(id, list.Count, pin.PinName, namePnt, vert ? 90 : 0, size, LineColor(pin, SysPropId.SchPinNameColor, pinTextColor),
                (vert ? dy : dx) > 0 ? TextJust.CenterLeft : TextJust.CenterRight, zSchText));
            list.Add(new DXText(id, list.Count, pin.PinNum, numPnt, vert ? 90 : 0, size, LineColor(pin, SysPropId.SchPinNumColor, pinTextColor),
                TextJust.LowerCenter, zSchText));

            if (pin.SubNet == null)
            {
                int m = DbBase.SchToUnit(0.4);
                Pnt p = pin.WorldLocation;
                list.Add(new DXPRect(id, list.Count, new Rct(p.X - m, p.Y - m, p.X + m, p.Y + m), GetColorIdx(unconnectedColor), zSchText));
            }
        }

        /// <summary>
        /// A closed outline gets its first corner again at the end, so its last side is drawn too.
        /// Zero width gives hairlines, one pixel wide at any zoom.
        /// </summary>
        private static void Stroke(List<DXObject> list, int id, Poly poly, int width, int color, int z)
        {
            if (poly.Closed && poly.Count > 2 && poly[0].Pnt != poly[poly.Count - 1].Pnt)
                poly = new Poly(poly).Add(new PolyPnt(poly[0].Pnt));
            if (width > 0)
            {
                list.Add(new DXPolyline(id, list.Count, poly, width, color, z));
                return;
            }
            for (int i = 0; i < poly.Count - 1; i++)
                list.Add(new DXThinLine(id, list.Count, poly[i].Pnt, poly[i + 1].Pnt, color, z));
        }

        private static DXObject Fill(int id, int idx, Shape shape, int color, int z)
        {
            if (shape is Circle)
                return new DXPCircle(id, idx, (Circle)shape, color, z);
            if (shape is Rct)
                return new DXPRect(id, idx, (Rct)shape, color, z);
            if (shape is ThickSeg)
                return new DXPLine(id, idx, (ThickSeg)shape, color, z);
            return new DXPoly(id, idx, shape.GetPath(), color, z);
        }

        #endregion

        #region Selection, debug rectangles and grids

        public void SetSelectRect(Rct r)
        {
            // The corners come in drag order, so the rectangle is put in order first.
            var rect = new Rct(r.Left, r.Bottom, r.Right, r.Top);
            Replace(ref selectRect, new DXRect(SelectRectId, 0, rect, PixelWidth(), GetColorIdx(selectColor), GetColorIdx(selectFillColor), zFront));
        }

        public void ClearSelectRect()
        {
            Replace(ref selectRect, null);
        }

        public void AddDebugRect(Rct r, CadColor color)
        {
            var rect = new DXRect(DebugRectId, debugRects.Count, new Rct(r.Left, r.Bottom, r.Right, r.Top), PixelWidth(),
                GetColorIdx(color), GetColorIdx(transparentColor), zFront);
            debugRects.Add(rect);
            MapObjects(new List<DXObject> { rect });
        }

        public void ClearDebugRects()
        {
            UnmapObjects(debugRects.ToList());
            debugRects.Clear();
        }

        /// <summary>
        /// The board grid is dots at every grid point of bounds.
        /// </summary>
        public void DrawPcbGrid(Rct bounds, int gridSize, CadColor color)
        {
            Replace(ref grid, new DXPointGrid(GridId, 0, bounds, gridSize, GetColorIdx(color), GetColorIdx(transparentColor), zGrid));
        }

        /// <summary>
        /// The schematic grid is lines over the page; before a page is mapped, only the settings are
        /// kept.
        /// </summary>
        public void DrawSchGrid(int gridSize, CadColor color)
        {
            schGridSize = gridSize;
            schGridColor = color;
            if (pageBounds != null)
                Replace(ref grid, new DXGrid(GridId, 0, pageBounds, gridSize, GetColorIdx(color), GetColorIdx(transparentColor), zGrid));
        }

        /// <summary>
        /// One screen pixel in design units (scene units are mils), at least one unit.
        /// </summary>
        private int PixelWidth()
        {
            return Math.Max(1, Geom.Geom.MilToUnit(PixelSize));
        }

        #endregion

        #region Colours and depths

        private PcbBoard Board
        {
            get { return (CadFramework.CurrentController as PcbController)?.PcbBoard; }
        }

        /// <summary>
        /// The board's colour for the layer (the rats colour for Layer.Rats); a transparent colour
        /// hides the layer.
        /// </summary>
        private CadColor LayerColor(Layer layer)
        {
            PcbBoard board = Board;
            return board != null ? board.GetLayerColor(layer) : defaultColor;
        }

        /// <summary>
        /// Selected objects (and the children of a selected object) are drawn in the selection
        /// colour, hovered ones in the hover colour.
        /// </summary>
        private int ObjColor(DbBase obj, CadColor color)
        {
            return GetColorIdx(obj.Selected ? selectColor : obj.Hovered ? hoverColor : color);
        }

        private int LineColor(DbBase obj, SysPropId propId, CadColor dflt)
        {
            return ObjColor(obj, (CadColor?)obj[propId] ?? dflt);
        }

        private static CadColor FillColor(DbBase obj)
        {
            return ((CadColor?)obj[SysPropId.SchFillColor]).GetValueOrDefault();
        }

        private int LineWidth(DbBase obj)
        {
            return (int?)obj[SysPropId.SchLineWidth] ?? schLineWidth;
        }

        private int Z(Layer layer)
        {
            return layer == currentLayer ? zCurrent : zCurrent - 1 - (int)layer;
        }

        private int GetColorIdx(CadColor cadColor)
        {
            var color = cadColor.ToDXColor();
            int idx = objColors.IndexOf(color);
            if (idx < 0)
            {
                objColors.Add(color);
                idx = objColors.Count - 1;
            }
            return idx;
        }

        #endregion

        readonly CadColor transparentColor = new CadColor(0, 0, 0, 0);
        readonly CadColor defaultColor = new CadColor(255, 255, 255, 255);
        readonly CadColor holeColor = new CadColor(255, 0, 0, 0);
        readonly CadColor boardOutlineColor = new CadColor(255, 160, 160, 160);
        readonly CadColor violationColor = new CadColor(200, 255, 0, 0);
        readonly CadColor selectColor = new CadColor(255, 255, 0, 255);
        readonly CadColor hoverColor = new CadColor(160, 255, 0, 255);
        readonly CadColor selectFillColor = new CadColor(40, 255, 0, 255);
        readonly CadColor schLineColor = new CadColor(255, 0, 0, 255);
        readonly CadColor schWireColor = new CadColor(255, 0, 0, 255);
        readonly CadColor schTextColor = new CadColor(255, 0, 0, 0);
        readonly CadColor pinColor = new CadColor(255, 0, 0, 0);
        readonly CadColor pinTextColor = new CadColor(255, 32, 32, 32);
        readonly CadColor unconnectedColor = new CadColor(200, 200, 50, 50);
        /// <summary>
        /// Schematic shapes without a line width are 10 mils wide and wires 0.1 grid units, as in
        /// the SVG and PDF output.
        /// </summary>
        readonly int schLineWidth = Geom.Geom.MilToUnit(10);
        readonly int pinWidth = Geom.Geom.MilToUnit(10);
        readonly int wireWidth = DbBase.SchToUnit(0.1);
    }
}
