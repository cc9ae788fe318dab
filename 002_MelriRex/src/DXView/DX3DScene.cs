/*
 * Builds a Direct3D 11 scene of a printed circuit board from its database objects and draws it
 * through a fixed list of shape renderers. Attach sets up the rasterizer and blend state, creates
 * the renderers and starts an empty color palette. Create3DBoard then works in passes. It collects
 * drill circles from pads and route vias, builds pads, tracks, polygons and text with those drills
 * as holes, adds drill cylinders and the board prism, and maps everything to every renderer.
 * Colors are shared through the objColors palette, whose indices objects store and RenderScene
 * passes on. Create3DBoardAsync runs the build on a worker thread with progress text and
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Geom;
using CadCore;
using SharpDX;
using SharpDX.Direct3D11;
using WpfDX;
using WpfDX.Exceptions;
using WpfDX.Renderers;
using WpfDX.Shapes;
using SharpDX.WPF;
using MelriRex.Controllers;

namespace MelriRex.DXView
{
    /// <summary>
    /// Specialized DX scene for 3D viewer of PCB board model.
    /// </summary>
    public class DX3DScene : DX3DSceneBase<D3D11_MSAA>
    {
        /// <summary>
        /// Renderers in the order InitRenderers adds them; RenderScene, MapObjects and ResetScene
        /// all walk this same list, so its order is the draw order.
        /// </summary>
        private List<DXRenderer> dxRenderers;

        /// <summary>
        /// Palette of every color any object has asked for; an object's color index is its position
        /// in this set, and RenderScene copies the set in the same enumeration order.
        /// </summary>
        private HashSet<Color4> objColors;

        /// <summary>
        /// Via pad and drill radii, written by AddTrackDrillToScene and read by AddTrackToScene, so
        /// the drill pass must run before the object pass, as Create3DBoard does.
        /// </summary>
        private int viaRad;
        private int drillRad;

        protected override void Attach()
        {
            // With no device yet, nothing is set up and the renderer list and palette stay unset.
            Device device = Renderer.Device;
            if (device == null)
                return;

            InitDevice(device);
            InitRenderers(device);
            InitCamera();

            objColors = new HashSet<Color4>();
        }

        /// <summary>
        /// Releases every renderer created in InitRenderers.
        /// </summary>
        protected override void Detach()
        {
            foreach (var r in dxRenderers)
                r.Dispose();
        }

        public override void RenderScene(DrawEventArgs args)
        {
            // Counts this frame for the frame-rate meter when one is present.
            FPS?.AddFrame(args.TotalTime);

            Device device = Renderer.Device;
            if (device == null)
                return;

            device.ImmediateContext.ClearRenderTargetView(Renderer.RenderTargetView, BackColor);

            // The palette is copied to an array on every frame, so colors added by a later build
            // show up on the next frame without extra work.
            RenderState state = new RenderState
            {
                Context = device.ImmediateContext,
                Device = device,
                ProjectionMatrix = WorldViewProjection,
                LOD = 0.8f,
                PixelSize = PixelSize,
                RenderView = Renderer.RenderTargetView,
                Colors = objColors.ToArray()
            };

            // Each renderer draws its own mapped objects with the shared state, in list order.
            foreach (var r in dxRenderers)
                r.Render(state);
        }

        /// <summary>
        /// Drops all mapped objects from every renderer so a new board can be built; the renderers
        /// and device state are kept.
        /// </summary>
        internal void ResetScene()
        {
            foreach (var r in dxRenderers)
                r.ClearObjects();
        }

        /// <summary>
        /// Sets device-wide state once: solid fill with culling off, so both faces of prisms and
        /// open cylinders are visible, and depth clipping off. Blending is standard alpha over:
        /// color = src * srcAlpha + dst * (1 - srcAlpha). The output alpha is the source alpha.
        /// </summary>
        private void InitDevice(Device device)
        {
            try
            {
                var rasterizerDesc = new RasterizerStateDescription
                {
                    FillMode = FillMode.Solid,
                    CullMode = CullMode.None,
                    IsFrontCounterClockwise = false,
                    DepthBias = 0,
                    DepthBiasClamp = 0,
                    SlopeScaledDepthBias = 0,
                    IsDepthClipEnabled = false,
                    IsScissorEnabled = false,
                    IsMultisampleEnabled = false,
                    IsAntialiasedLineEnabled = false
                };

                using (var rasterizerState = new RasterizerState(device, rasterizerDesc))
                    device.ImmediateContext.Rasterizer.State = rasterizerState;

                var blendDesc = new BlendStateDescription();
                blendDesc.AlphaToCoverageEnable = true;
                blendDesc.IndependentBlendEnable = false;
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
                // Any failure is logged and rethrown with the device's removal reason as the
                // message.
                DXDiag.WriteComment("Device rasterization or blending configuration problem in 3D viewer.");
                throw new DXDeviceInitializationException(device.DeviceRemovedReason.ToString(), e);
            }
        }

        /// <summary>
        /// Creates and initialises one renderer per shape kind. While they initialise, the working
        /// directory is switched to the executing assembly's folder, so relative paths opened there
        /// resolve beside the assembly.
        /// </summary>
        private void InitRenderers(Device device)
        {
            try
            {
                string currentPath = Directory.GetCurrentDirectory();
                string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Directory.SetCurrentDirectory(assemblyPath);

                dxRenderers = new List<DXRenderer>();

                DXRenderer renderer = null;

                renderer = new DXPolyRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXPolylineRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXCubeRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXPrismRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXOpenPrismRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXCylinderRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);
                
                renderer = new DXOpenCylinderRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXPCircleRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXPLineRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                renderer = new DXPRectRenderer();
                renderer.Init(device);
                dxRenderers.Add(renderer);

                // Puts back the working directory saved before renderer setup.
                Directory.SetCurrentDirectory(currentPath);
            }
            catch (Exception e)
            {
                // The first renderer that fails stops the setup; the error is logged and wrapped
                // in a DXRendererInitializationException.
                DXDiag.WriteComment("One of the renderers is not initialized in 3D viewer.");
                throw new DXRendererInitializationException(e.Message, e);
            }
        }

        /// <summary>
        /// Signals the token of the build started by the latest Create3DBoardAsync call;
        /// Create3DBoard sees it after its current child object.
        /// </summary>
        public void StopBoardCreation()
        {
            StopWorkingCts.Cancel();
        }

        /// <summary>
        /// Status text is kept as a bold label followed by one percent inline. Each report swaps
        /// the last inline for the new percent, and 100 or more clears the text. The work is posted
        /// to the text block's dispatcher because reports can arrive from any thread.
        /// </summary>
        private void UpdateStatus(TextBlock status, int value)
        {
            status.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (value < 100)
                {
                    status.Inlines.Remove(status.Inlines.LastInline);
                    status.Inlines.Add(value + "%");
                }
                else
                {
                    status.Inlines.Clear();
                }
            }));
        }

        public async Task Create3DBoardAsync(PcbBoard pcbBoard, TextBlock status)
        {
            // A fresh token source per build, so cancelling an earlier build does not affect this
            // one.
            StopWorkingCts = new CancellationTokenSource();

            await status.Dispatcher.BeginInvoke((Action)(() =>
            {
                status.Inlines.Add(new Bold(new Run("Status: ")));
                status.Inlines.Add("0%");
            }));

            // Progress<int> is created here, on the calling thread, so reports are posted back to
            // that thread's context before UpdateStatus runs.
            var progress = new Progress<int>(percent => UpdateStatus(status, percent));

            try
            {
                // A cancelled build ends here without error, and no objects from it reach the
                // renderers, because MapObjects is only called at the end of Create3DBoard.
                await Task.Run(() => Create3DBoard(pcbBoard, progress, StopWorkingCts.Token));
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }

        /// <summary>
        /// The whole board is shifted so the center of its outline bounds sits at the origin.
        /// Drills are gathered from all children first, because later passes cut every drill out of
        /// pads, tracks and the board. For example, a board with 12 children reports 8, 16, 25 and
        /// so on, up to 100 on the last child; with no children the object loop never runs, so
        /// there is no division by zero.
        /// </summary>
        public void Create3DBoard(PcbBoard pcbBoard, IProgress<int> progress,  CancellationToken cancellationToken)
        {

            List<DXObject> dxObjects = new List<DXObject>();

            List<Shape> objectsInScene = new List<Shape>();

            PcbPoly pcbBoardOutline = pcbBoard.BoardOutline;
            Poly poly = pcbBoardOutline.Corners.CreateFlattenedCopy();

            Pnt delta = -pcbBoard.BoardOutline.WorldBounds.Center;
            poly.Translate(delta);

            int objCount = pcbBoard.ChildList.Count;

            int idx = 0;

            foreach (var obj in pcbBoard.ChildList)
            {
                // Each call returns an empty list rather than null, so AddRange is always safe
                // here.
                objectsInScene.AddRange(AddDrillToScene(obj, delta, pcbBoard.BoardOutline));
            }

            //Remove duplicate drills
            objectsInScene = RemoveDuplicates(objectsInScene);

            foreach (var obj in pcbBoard.ChildList)
            {
                idx++;
                // Integer percent: with objCount 12, the third child reports 3 * 100 / 12 = 25.
                progress?.Report(idx * 100 / objCount);
                //objects in scene should serve as list of drills when holes are cut into copers and traces
                dxObjects.AddRange(AddObjectToScene(obj, delta, objectsInScene, pcbBoard.BoardOutline));

                // Checked after each top-level child, so a component with many children is
                // finished before cancellation takes effect.
                cancellationToken.ThrowIfCancellationRequested();
            }

            // Adds a hollow cylinder for each collected drill through the board's thickness.
            dxObjects.AddRange(AddDrillsToBoard(objectsInScene));


            try
            {
                // The board prism is the flattened outline with every drill as a hole; if it
                // cannot be created, the board body is simply left out of the scene.
                var boardPoly = new PolyEx(poly, objectsInScene);
                dxObjects.Add(new DXPrism(pcbBoard.Uid, boardPoly, pcbBoardThickness, GetColorIdx(pcbBoardColor)));
            }
            catch (DXObjectCreationException e)
            {

            }

            // Hands the complete object list to every renderer in one call.
            MapObjects(dxObjects);
        }

        /// <summary>
        /// Gathers drill circles for one object. Pads, polys, routes and text count only when
        /// renderable. Components and footprints are not checked themselves; they recurse into
        /// their children, which are each checked. Any case without drills yields an empty list.
        /// </summary>
        private List<Shape> AddDrillToScene(DbBase obj, Pnt delta, PcbPoly board)
        {
            List<Shape> result = null;
            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                   
                    if (isRenderable(obj, board))
                        result = AddPadDrillToScene(obj as Pad, delta);
                    break;
                case DbClassId.PcbPoly:
                    if (isRenderable(obj, board))
                        result = AddPolyDrillToScene(obj as PcbPoly, delta);
                    break;
                case DbClassId.PcbRoute:
                    if (isRenderable(obj, board))
                        result = AddTrackDrillToScene(obj as Route, delta);
                    break;
                case DbClassId.PcbText:
                    if (isRenderable(obj, board))
                        result = AddTextDrillToScene(obj as PcbText, delta);
                    break;
                case DbClassId.PcbComp:
                case DbClassId.PcbFootprint:
                    result = new List<Shape>();

                    foreach (var child in obj.ChildList)
                    {
                        result.AddRange(AddDrillToScene(child, delta, board));
                    }

                    break;
            }
            return result ?? new List<Shape>();
        }

        List<Shape> AddTextDrillToScene(PcbText pcbText, Pnt delta)
        {
            return null;
        }



        /// <summary>
        /// Produces one drill circle per via on the route. A via is where two adjacent corners are
        /// on different layers, neither being Rats, or where the next corner is marked as a fanout
        /// via. The via sits at that next corner.
        /// </summary>
        List<Shape> AddTrackDrillToScene(Route route, Pnt delta)
        {

            PcbController pcbController = CadFramework.CurrentController as PcbController;
            if (pcbController == null)
                return null;
            // The net's connectivity is rebuilt when it is marked invalid, before the corner
            // layers and fanout flags are read.
            if (route.Net != null)
                if (!route.Net.ConnectivityValid)
                    route.Net.BuildConnectivity();


            // Pad radius is the board default drill plus two annular rings, halved: drill 12 and
            // annular 6 give (12 + 12) / 2 = 12, with drillRad 12 / 2 = 6. Both fields stay set
            // for AddTrackToScene.
            viaRad = ((int)pcbController.PcbBoard[SysPropId.PcbDefaultViaDrill]
                                         + (int)pcbController.PcbBoard[SysPropId.PcbDefaultViaAnnular] * 2) / 2;


            drillRad = (int)pcbController.PcbBoard[SysPropId.PcbDefaultViaDrill] / 2;

            List<Shape> drills = new List<Shape>();
            
            for (int i = 0; i < route.Count - 1; i++)
            {
                if (route.GetCornerLayer(i) != route.GetCornerLayer(i + 1))
                {
                    if ((route.GetCornerLayer(i) != Layer.Rats && route.GetCornerLayer(i + 1) != Layer.Rats) || route.IsCornerFanoutVia(i + 1))
                    {
                        Circle viaPad = new Circle(route.GetCornerLoc(i + 1), viaRad);
                        viaPad.Translate(delta);

                        // The hole reuses the pad center, which is already shifted by delta.
                        var viaHole = new Circle(viaPad.Center, drillRad);

                        drills.Add(viaHole);
                    }

                }
            }

            return drills;
        }

        private List<Shape> AddPolyDrillToScene(PcbPoly pcbPoly, Pnt delta)
        {
            return null;
        }
        /// <summary>
        /// A drilled pad gives one circle of half its drill size at its shifted world location; an
        /// undrilled pad gives null, which the caller turns into an empty list.
        /// </summary>
        private List<Shape> AddPadDrillToScene(Pad pad, Pnt delta)
        {
            Geom.Pnt loc = new Geom.Pnt(pad.WorldLocation);
            loc.Translate(delta);



            if (pad.Drill > 0)
            {
                int holeRadius = (pad.Drill / 2);

                int lineWidth = GetLineWidth(pad);
                return new List<Shape> { new Circle(loc, holeRadius) };

            }
            return null;
        }

        /// <summary>
        /// Builds scene objects for one database object with the same renderability rules as
        /// AddDrillToScene. An object creation failure in one child of a component drops only that
        /// child. A failure in a leaf object leaves result null, so an empty list is returned.
        /// </summary>
        private List<DXObject> AddObjectToScene(DbBase obj, Pnt delta, IEnumerable<Shape> drills, PcbPoly board)
        {
            List<DXObject> result = null;
            try
            {
                switch (obj.ClassId)
                {
                    case DbClassId.PcbPad:
                        if (isRenderable(obj, board))
                            result = AddPadToScene(obj as Pad, delta, drills);
                        break;
                    case DbClassId.PcbPoly:
                        if (isRenderable(obj, board))
                            result = AddPolyToScene(obj as PcbPoly, delta, drills);
                        break;
                    case DbClassId.PcbRoute:
                        if (isRenderable(obj, board))
                            result = AddTrackToScene(obj as Route, delta, drills);
                        break;
                    case DbClassId.PcbText:
                        if (isRenderable(obj, board))
                            result = AddTextToScene(obj as PcbText, delta, drills);
                        break;
                    case DbClassId.PcbComp:
                    case DbClassId.PcbFootprint:
                        result = new List<DXObject>();

                        foreach (var child in obj.ChildList)
                        {
                            try
                            {
                                result.AddRange(AddObjectToScene(child, delta, drills, board));
                            }
                            catch (DXObjectCreationException e)
                            {

                            }
                        }

                        break;
                }
            }
            catch (DXObjectCreationException e)
            {

            }

            return result ?? new List<DXObject>();
        }

        /// <summary>
        /// Converts text to stroked font line segments at the text's world offset and angle,
        /// honouring mirroring. Each segment becomes a white line with its own segment id, placed
        /// at the text layer's depth with a delta of 4.
        /// </summary>
        private List<DXObject> AddTextToScene(PcbText pcbText, Pnt delta, IEnumerable<Shape> drills)
        {
            Pnt offset;
            double angle;
            pcbText.GetWorldTransform(out offset, out angle);
            offset.Translate(delta);
            var segs = StrokedFont.GetTextSegs(pcbText.CookedString, pcbText.TextHeight, offset, angle, pcbText.Mirrored);
            List<DXObject> dxObjects = new List<DXObject>(2 * segs.Count);

            int segId = 0;
            int lineWidth = GetLineWidth(pcbText);
            int zIndex = GetZIndex(pcbText, 4);

            int zIndexBack = GetZIndex(pcbText, Layer.Bot, 4);

            foreach (var seg in segs)
            {
                dxObjects.Add(new DXPLine(pcbText.Uid, segId++, seg, lineWidth, GetColorIdx(Color4.White), zIndex));
            }

            return dxObjects;
        }

        /// <summary>
        /// Builds a polygon's scene objects by type. Outline polygons become white edge lines, and
        /// filled polygons become solid surfaces. Board outline and other types return null, which
        /// callers treat as nothing.
        /// </summary>
        private List<DXObject> AddPolyToScene(PcbPoly pcbPoly, Pnt delta, IEnumerable<Shape> drills)
        {
            PcbController pcbController = CadFramework.CurrentController as PcbController;
            if (pcbController == null)
                return null;

            Layer currentLayer;
            currentLayer = (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer];

            Poly poly = pcbPoly.Corners.CreateFlattenedCopy();

            // The corner list is reduced and then moved into scene space with the same delta as
            // the board.
            poly.Reduce(0, false);

            //Construct final poly
            poly.Translate(delta);
            
            Layer layer = pcbPoly.Layer;
            PcbPolyType type = pcbPoly.Type;

            // Board outline polys produce no objects here.
            if (type == PcbPolyType.BoardOutline)
            {
                return null;
            }
            else if (type == PcbPolyType.Outline)
            {

                // One line per edge, from point i to point i + 1, with ids 2 * i. An open polygon
                // with n points gives n - 1 lines.
                List<DXObject> dxObjects = new List<DXObject>(2 * (poly.Count - 1));
                int zIndex = GetZIndex(pcbPoly, 3);
                int lineWidth = GetLineWidth(pcbPoly);
                int idColor = GetColorIdx(Color4.White);
                for (int i = 0; i < poly.Count - 1; i++)
                {
                    dxObjects.Add(new DXPLine(pcbPoly.Uid, 2 * i, poly[i].Pnt,
                        poly[i + 1].Pnt, lineWidth, idColor, zIndex));
                }

                return dxObjects;

            }
            else if (type == PcbPolyType.Filled)
            {

                List<DXObject> dxObjects = new List<DXObject>();

                int zIndex = GetZIndex(pcbPoly);

                int polyColor = GetColorIdx(pcbPoly);

                poly.Closed = true;

                // Arc-based filled polygons are drawn directly as their flattened, closed outline
                // without pour processing.
                if (pcbPoly.Corners.IsArc)
                {
                    dxObjects.Add(new DXPoly(pcbPoly.Uid, poly, polyColor, zIndex));
                }
                else
                {



                    // A filled polygon with no children is poured first, so its fill, erase and
                    // spoke children exist before they are read below.
                    if (pcbPoly.ChildCount == 0)
                        pcbPoly.PourFill(pcbController.PcbBoard);

                    // Outside components, the surface is built from the poured children. PourFill
                    // areas are added as fills and PourErase areas as holes, and the spokes of
                    // each fill are drawn as lines. zIndex is reassigned for each poly child, so
                    // the final surface takes the depth of the last one.
                    if (!(pcbPoly.Parent is Comp))
                    {
                        PolyEx polyEx = new PolyEx();
                        foreach (var child in pcbPoly.ChildList)
                        {
                            PcbPoly childPoly;
                            if (child is PcbPoly)
                                childPoly = child as PcbPoly;
                            else
                                continue;

                            zIndex = GetZIndex(childPoly);
                            if (childPoly.Type == PcbPolyType.PourFill)
                            {

                                polyEx.AddFills(childPoly.Corners);

                                dxObjects.AddRange(DrawSpokes(childPoly, zIndex, delta));
                            }
                            else if (childPoly.Type == PcbPolyType.PourErase)
                            {
                                polyEx.AddHoles(childPoly.Corners);
                            }
                        }

                        // Child corners are collected in board coordinates and shifted once here
                        // as a whole.
                        polyEx.Translate(delta);
                        dxObjects.Add(new DXPoly(pcbPoly.Uid, polyEx, polyColor, zIndex));
                    }
                    else
                    {
                        dxObjects.Add(new DXPoly(pcbPoly.Uid, poly, polyColor, zIndex));
                    }
                }

                return dxObjects;
            }
            return null;
        }

        /// <summary>
        /// Draws every PourSpoke child of a pour fill as a chain of lines between consecutive
        /// points, shifted by delta. Each line is numbered by its end point index, starting at 1,
        /// and uses the spoke's own line width.
        /// </summary>
        List<DXObject> DrawSpokes(PcbPoly parent, int zIndex, Pnt delta)
        {
            List<DXObject> dxObjects = new List<DXObject>();
            foreach (PcbPoly child in parent.ChildList)
            {
                if (child.Type == PcbPolyType.PourSpoke)
                {
                    Geom.Poly spokePoly = child.Corners.CreateFlattenedCopy();
                    spokePoly.Translate(delta);
                    int lineWidth = child.LineWidth;

                    for (int i = 1; i < child.Count; i++)
                    {
                        dxObjects.Add(new DXPLine(child.Uid, i, (Pnt)spokePoly[i - 1],
                            (Pnt)spokePoly[i], lineWidth, GetColorIdx(pcbPolyColor), zIndex));
                    }
                }
            }
            return dxObjects;
        }

        /// <summary>
        /// Turns each drill circle into an open cylinder the board's thickness high, with ids
        /// counting up from 1. Every drill is read as a Circle, which matches what the pad and via
        /// drill code produces. A cylinder that cannot be created is skipped and the rest continue.
        /// </summary>
        private List<DXObject> AddDrillsToBoard(List<Geom.Shape> drills)
        {
            List<DXObject> dxObjects = new List<DXObject>();
            int idx = 0;

            foreach (var drill in drills)
            { 
            
                try
                {
                    //request for area which is not larger than pad in case of extremely hight quality
                    dxObjects.Add(new DXOpenCylinder(++idx, ((Circle)drill).Center, ((Circle)drill).Radius / 100 * 98, pcbBoardThickness, GetColorIdx(pcbDrillColor)));
                }
                catch (DXObjectCreationException e)
                {


                }
            } 
            return dxObjects;
        }

        /// <summary>
        /// Draws a pad as a surface with every collected drill cut out of it. A drilled pad gets
        /// two copies: the first at its own layer's depth and the second at the opposite copper
        /// side's depth. A pad whose drill is not smaller than both its width and height yields no
        /// objects.
        /// </summary>
        private List<DXObject> AddPadToScene(Pad pad, Pnt delta, IEnumerable<Shape> drills)
        {
            PcbController pcbController = CadFramework.CurrentController as PcbController;
            if (pcbController == null)
                return null;

            var editView = pcbController.CurrentView;

            Shape shape = pad.GetGeometry(0);

            if (shape == null)
                return null;


            shape.Translate(delta);


            Layer currentLayer;
            currentLayer = (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer];


            pad.GetFinalLayer(currentLayer);
            List<DXObject> dxObjects = new List<DXObject>();
            int pad1ZIndex = GetZIndex(pad, 2);
            // The far side is Bot for a Top pad and Top for any other layer.
            int pad2ZIndex = GetZIndex(pad, pad.Layer == Layer.Top ? Layer.Bot : Layer.Top, 2);

            int colorIdx = GetColorIdx(pcbPadColor);
            
            int layerCount = (pad.Drill > 0) ? 2 : 1;

            if (pad.Drill < pad.Width && pad.Drill < pad.Height)
            {

                var padPoly = new PolyEx(shape.GetPath());

                padPoly.AddHoles(drills);


                for (int i = 0; i < layerCount; i++)
                {
                    dxObjects.Add(new DXPoly(pad.Uid, i, padPoly, colorIdx, pad1ZIndex));
                    pad1ZIndex = pad2ZIndex;
                }

            }
            return dxObjects;
        }

        /// <summary>
        /// Draws vias and track segments for a route. Each via found by the same rule as
        /// AddTrackDrillToScene is drawn as a ring, using viaRad and drillRad from that earlier
        /// pass. It is drawn twice, at the depths of the corners on both sides, with ids 2 * i and
        /// 2 * i + 1.
        /// </summary>
        private List<DXObject> AddTrackToScene(Route route, Pnt delta, IEnumerable<Shape> drills)
        {
            PcbController pcbController = CadFramework.CurrentController as PcbController;
            if (pcbController == null)
                return null;

            List<DXObject> dxObjects = new List<DXObject>();

            int numberOfSegments = 15;
            int maxSegments = Math.Max(numberOfSegments, route.Count);

            Layer currentLayer;
            currentLayer = (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer];

            for (int i = 0; i < route.Count - 1; i++)
            {
                int pad1Layer = GetZIndex(route, i, 1);
                int pad2Layer = GetZIndex(route, i + 1, 1);
                if (route.GetCornerLayer(i) != route.GetCornerLayer(i + 1))
                {
                    if ((route.GetCornerLayer(i) != Layer.Rats && route.GetCornerLayer(i + 1) != Layer.Rats) || route.IsCornerFanoutVia(i + 1))
                    {
                        Circle viaPad = new Circle(route.GetCornerLoc(i + 1), viaRad);
                        viaPad.Translate(delta);

                        var viaHole = new Circle(viaPad.Center, drillRad);
                        var viaPoly = new PolyEx(viaPad.GetPath());
                        viaPoly.AddHoles(viaHole);

                        dxObjects.Add(new DXPoly(route.Uid, 2 * i, viaPoly, GetColorIdx(pcbRouteColor), pad1Layer));
                        dxObjects.Add(new DXPoly(route.Uid, 2 * i + 1, viaPoly, GetColorIdx(pcbRouteColor), pad2Layer));

                    }

                }
            }


            int routeColorIdx = GetColorIdx(pcbRouteColor);
            // Each drawn segment is a thick segment with every collected drill cut from it,
            // numbered by its start corner and placed at that corner's layer depth.
            for (int i = 0; i < route.Count - 1; i++)
            {
                // Segments that start on a corner in Layer.Rats are not drawn.
                if (route.GetCornerLayer(i) != Layer.Rats)
                {
                    int zIndex = GetZIndex(route, i, 1);
                    var seg = route.GetThickSegment(i);
                    seg.Translate(delta);
                    foreach (Circle drill in drills)
                        seg.Cut(drill);
                    dxObjects.Add(new DXPLine(route.Uid, i, seg, routeColorIdx, zIndex));
                }
            }
                      
            return dxObjects;
        }

        /// <summary>
        /// Every renderer receives the full list of objects.
        /// </summary>
        private void MapObjects(List<DXObject> objects)
        {
            foreach (var r in dxRenderers)
                r.MapObjects(objects);
        }

        private void UnmapObjects(List<DXObject> objects)
        {
            foreach (var r in dxRenderers)
                r.UnmapObjects(objects);
        }

        private void RefreshObjects(List<DXObject> objects)
        {
            foreach (var r in dxRenderers)
                r.RefreshObjects(objects);
        }

        /// <summary>
        /// Converts the CAD color and returns its palette index, adding it to the palette first if
        /// it is new.
        /// </summary>
        int GetColorIdx(CadColor cadColor)
        {
            var idx = cadColor.ToDXColor();
            objColors.Add(idx);
            return objColors.ToList().IndexOf(idx);
        }

        /// <summary>
        /// Silkscreen polygons on either side are white; all other polygons use the shared polygon
        /// color.
        /// </summary>
        int GetColorIdx(PcbPoly pcbPoly)
        {
            if (pcbPoly.Layer == Layer.SsTop || pcbPoly.Layer == Layer.SsBot)
            {
                return GetColorIdx(Color4.White);
            }
            else
            {
                return GetColorIdx(pcbPolyColor);
            }
        }

        /// <summary>
        /// Adding an existing color leaves the set unchanged, so the same color always maps to one
        /// entry; the index is its position in the set's enumeration.
        /// </summary>
        int GetColorIdx(Color4 color)
        {
            objColors.Add(color);
            return objColors.ToList().IndexOf(color);
        }

        int GetLineWidth(PcbPoly pcbPoly)
        {
            return pcbPoly.LineWidth;
        }

        

        int GetLineWidth(PcbText pcbText)
        {
            return pcbText.LineWidth;
        }

        /// <summary>
        /// Pads use a fixed width of 0.0005 inch converted to internal units.
        /// </summary>
        int GetLineWidth(Pad pad)
        {
            return Geom.Geom.InchToUnit(0.0005);
        }

        /// <summary>
        /// Depth for an object's layer; for a route the layer of corner idx is used instead of the
        /// object's layer.
        /// </summary>
        int GetZIndex(DbBase obj, int idx = 0, int delta = 0)
        {
            Layer layer = obj is Route ? ((Route)obj).GetCornerLayer(idx) : obj.Layer;
            return GetZIndex(obj, layer, delta);

        }

        /// <summary>
        /// Called as GetZIndex(obj, 4), this overload is chosen over the optional-parameter one, so
        /// 4 is the delta and corner 0 or the object's layer is used.
        /// </summary>
        int GetZIndex(DbBase obj, int delta)
        {
            return GetZIndex(obj, 0, delta);
        }

        private bool isTopLayer(Layer layer)
        {
            return (layer == Layer.Top ||
                layer == Layer.SsTop ||
                layer == Layer.AsTop ||
                    layer == Layer.SmTop ||
                    layer == Layer.SpTop);
        }

        private bool isBottomLayer(Layer layer)
        {
            return (layer == Layer.Bot ||
                        layer == Layer.SsBot ||
                    layer == Layer.AsBot ||
                        layer == Layer.SmBot ||
                        layer == Layer.SpBot);
        }

        private bool isVisibleLayer(Layer layer)
        {
            // AllLayers and Rats count as visible, along with all top and bottom layers.
            return (layer == Layer.AllLayers ||
                layer == Layer.Rats ||
                isTopLayer(layer) ||
                isBottomLayer(layer));
        }



        /// <summary>
        /// The object must lie fully inside the board outline's geometry; objects that only overlap
        /// it are left out.
        /// </summary>
        private bool isOnBoard(DbBase obj, PcbPoly board)
        {
            return board.GetGeometry(0).Contains(obj.GetGeometry(0));

        }

        private bool isRenderable(DbBase obj, PcbPoly board)
        {
            return isVisibleLayer(obj.Layer) && isOnBoard(obj, board);
        }


        /// <summary>
        /// Depth is sign * (ZIndex * 10 + zShift), where zShift = (dt + 1) * 100, plus the board
        /// thickness in Z units for top-side layers. Top layers are negative and everything else
        /// positive. For example, a bottom pad with ZIndex 5 and dt 2 gives 5 * 10 + 300 = 350.
        /// Classes not listed get 0.
        /// </summary>
        int GetZIndex(DbBase obj, Layer layer, int dt = 0)
        {
            int zShift = (isTopLayer(layer) ? pcbBoardThickness.ToDXCoord().ToZCoord() : 0) + ((dt + 1) * 100);
            int sign = isTopLayer(layer) ? -1 : 1;

            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                case DbClassId.PcbRoute:
                case DbClassId.SchShape:
                case DbClassId.PcbText:
                case DbClassId.PcbPoly:
                    return sign * (obj.ZIndex * 10 + zShift);
            }

            return 0;
        }

        /// <summary>
        /// Duplicates are decided by Shape's equality and hash code; the result follows the set's
        /// enumeration order, not the input order.
        /// </summary>
        private List<Shape> RemoveDuplicates(List<Shape> drills)
        {
            HashSet<Shape> hashList = new HashSet<Shape>();
            foreach (Shape drill in drills)
            {
                hashList.Add(drill);
            }
            return hashList.ToList();
        }
        /// <summary>
        /// Replaced by each Create3DBoardAsync call and signalled by StopBoardCreation.
        /// </summary>
        CancellationTokenSource StopWorkingCts = new CancellationTokenSource();

        readonly CadColor blackColor = new CadColor(255, 0, 0, 0);
        readonly CadColor transparentColor = new CadColor(0, 0, 0, 0);
        readonly Color4 BackColor = Color4.White;
        readonly CadColor pcbBoardColor = new CadColor(255, 50, 150, 0);
        readonly CadColor pcbRouteColor = new CadColor(255, 80, 250, 0);
        readonly CadColor pcbPolyColor = new CadColor(255, 50, 200, 0);
        readonly CadColor pcbPadColor = new CadColor(255, 212, 175, 55);
        readonly CadColor pcbDrillColor = new CadColor(255, 58, 110, 52);
        /// <summary>
        /// Board thickness of 0.025 inch in internal units. It is the height of the board prism and
        /// the drill cylinders and the depth offset for top-side layers.
        /// </summary>
        readonly int pcbBoardThickness = Geom.Geom.InchToUnit(0.025);
    }
}
