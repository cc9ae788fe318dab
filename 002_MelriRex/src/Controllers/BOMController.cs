/*
 * Drives a schematic's bill-of-materials document. On activation it shows a BOMView of the
 * schematic, and on deactivation it empties the spatial map. SetActivePage and RemapData switch to
 * a design view of one page: they rebuild the spatial map around that page and restore the page's
 * saved view centre and radius. The PCBDesignTab message syncs the schematic to the PCB design
 * with background mapping suspended. Object adds and removals are mirrored into the spatial map,
 * and any message not handled here goes to CommonController.
 */
using System.Collections.Generic;
using System.Windows;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;
using MelriRex.View.BOMView;
using MelriRex.Widgets;


namespace MelriRex.Controllers
{
  public class BOMController : CommonController
    {
        private Schematic _schematic;
        public Schematic Schematic { get { return _schematic; } set { _schematic = value; } }

       public BOMController(PcbAppClass app, Schematic schematic)
            : base(app)
        {
            _schematic = schematic;
            // The schematic is also the base controller's root object, and each controller
            // instance is given a new UndoManager of its own.
            RootObj = _schematic;
            Undo = new UndoManager();
        }

        public void SetActivePage(SchPage page)
        {
            var bounds = page.WorldBounds;
            // The page bounds are padded by 4 inches before the spatial map is sized, which leaves
            // a margin around the sheet.
            bounds.Expand(Geom.Geom.InchToUnit(4d));
            SpatialMap.Init(bounds);

            var view = new View.SchDesignView.SchDesignView(Schematic);
            view.ResetViewport();
            // The active page and CurrentView must be set before RemapData runs, because RemapData
            // reads Schematic.ActivePage and does nothing while CurrentView is null.
            Schematic.ActivePage = page;
            CurrentView = view;
            RemapData();

            var center = (Geom.Pnt)page[SysPropId.SchPageViewCenter];
            // A page with no stored radius yields 0 through GetValueOrDefault.
            var radius = ((int?)page[SysPropId.SchPageViewRadius]).GetValueOrDefault();
            view.ZoomTo(center, radius);
        }

        public override void RemapData()
        {
            if (CurrentView != null)
            {
                var view = CurrentView as View.SchDesignView.SchDesignView;
                view.ResetViewport();

                // setup initial spatial map
                var bounds = Schematic.ActivePage.WorldBounds;
                // RemapData sizes the map again with a wider 6-inch margin, which replaces the map
                // that SetActivePage created.
                bounds.Expand(Geom.Geom.InchToUnit(6d));
                SpatialMap.Init(bounds);

                // The page is unmapped first and then mapped again, so its objects are re-entered
                // into the freshly initialised map.
                UnmapObject(Schematic.ActivePage);
                MapObject(Schematic.ActivePage);

                var center = (Geom.Pnt)Schematic.ActivePage[SysPropId.SchPageViewCenter];
                var radius = ((int?)Schematic.ActivePage[SysPropId.SchPageViewRadius]).GetValueOrDefault();
                view.ZoomTo(center, radius);
            }
        }

        public override bool HandleMessage(CadMsg msg)
        {
            var cmd = msg.Message;
            switch (cmd)
            {
                case "DocDeactivate":
                    // The view is told it is deactivated, and the spatial map is cleared while
                    // this document is not active.
                    Mapper.SendMessage("ViewDeactivate");
                    SpatialMap.Clear();
                    return true;
                case "DocActivate":
                    {
                        var window = Application.Current.MainWindow as MainWindow;
                        window.BOMDisplayState(msg);
                        // Each activation builds a new BOMView over the same schematic.
                        var view = new BOMView(Schematic);
                        CurrentView = view;
                    }
                    return true;
                case "Can_Edit":
                case "Can_View":
                case "Can_Design":
                case "Can_Help":
                case "Can_PartSearchPane":
                    // These capability queries are answered true for this document.
                    return true;
                case "PCBDesignTab":
                    // cancel SchLabelTool or other pushed tools
                    Mapper.SendMessage("Cancel");
                    Mapper.SendMessage("Cancel");
                    // suspend background mapping to speed up the sync
                    CurrentController.SuspendMapping = true;
                    // create the translation object
                    var sch2pcb = new SchToPcb();
                    // perform the sync
                    sch2pcb.Sync((DbDesign)CurrentDesign.Design);
                    // diplay any errors/warnings
                    if (sch2pcb.ErrorList.Count > 0)
                    {
                        // Errors or warnings gathered during the sync are listed in a modal log
                        // window owned by the main window.
                        var window = new ErrorLogWindow();
                        foreach (var error in sch2pcb.ErrorList)
                            window.AddMessage(error);
                        window.Owner = Application.Current.MainWindow as MainWindow;
                        window.ShowDialog();
                    }
                    // This is the only case that breaks instead of returning, so only the sync
                    // path reaches the code below that resumes background mapping.
                    break;
                default:
                    return base.HandleMessage(msg);
            }
            // resume background mapping
            CurrentController.SuspendMapping = false;
            // After a sync the message is reported as not handled.
            return false;
        }

        public override void ObjectAdded(Framework.ICadObject obj)
        {
            // Added objects are mapped at once so the spatial map stays in step with the document.
            MapObject(obj);
        }

        public override void ObjectRemoved(Framework.ICadObject obj)
        {
            // Removed objects are taken out of the spatial map.
            UnmapObject(obj);
        }

        public override void UnmapObject(Framework.ICadObject obj, int fieldId = -1)
        {
            base.UnmapObject(obj, fieldId);
        }

        public override void MapObject(Framework.ICadObject obj, int fieldId = -1, bool performDRC = false)
        {
            base.MapObject(obj, fieldId, performDRC);
        }
    }
}
