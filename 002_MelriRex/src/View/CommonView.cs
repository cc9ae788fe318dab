/*
 * Holds the state common to the program's CAD views: zoom limits, the view center and half-side
 * radius, grid size, the units-per-pixel scale, full-fit extents, the last cursor location in raw,
 * gridded and pixel form, drag start points, and keyboard and mouse modifier flags. Nearly all
 * members are plain get/set pairs over protected fields, so subclasses can write the fields
 * directly while callers such as DragPasteTool read properties like CurrentGriddedLoc. The base
 * overrides of PropChanged and of the debug-rectangle methods do nothing. GetRepeatButton searches
 * a visual tree for a repeat button bound to a named routed command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Framework;
using Geom;
using CadCore;

namespace MelriRex.View
{
   public class CommonView : CadView
   {
      // dynamic zoom parameters
      public readonly int MaxRadius = Geom.Geom.InchToUnit(16.0);
      /// <summary>
      /// MaxRadius and MinRadius are 16 and 0.005 inches, converted to world units by InchToUnit.
      /// </summary>
      public readonly int MinRadius = Geom.Geom.InchToUnit(0.005);
      public bool SuspendGraphicsUpdates { get; set; }

      protected UserControl _graphicView;
      //user view params

      protected Pnt _viewCenter = new Pnt(); //center of world display 
      /// <summary>
      /// The default half-side is 2 inches in world units, so the initial view spans 4 inches
      /// across.
      /// </summary>
      protected int _viewRadius = Geom.Geom.InchToUnit(2.0); //world view half-side 
      /// <summary>
      /// The default grid pitch is 0.1 inch on both axes.
      /// </summary>
      protected Pnt _gridSize = new Pnt(Geom.Geom.InchToUnit(0.1), Geom.Geom.InchToUnit(0.1));
      protected Pnt _datumLoc = new Pnt();

      protected bool _showGrid;
      protected bool _showDatum;

      /// <summary>
      /// Starts at 1.0, one world unit per pixel, until it is set.
      /// </summary>
      protected double _unitsPerPix = 1.0; //units-per-pixel scale factor

      //view update params
      protected Pnt _fullFitCenter = new Pnt();
      /// <summary>
      /// The default full-fit radius matches the default view radius of 2 inches.
      /// </summary>
      protected int _fullFitRadius = Geom.Geom.InchToUnit(2.0);
      protected Rct _worldRect;
      protected Size _windowSize;

      //editing state variables
      protected Pnt _currentLoc = new Pnt(); //last known cursor location
      /// <summary>
      /// The cursor location after grid snapping; DragPasteTool reads it through CurrentGriddedLoc
      /// both to center pasted objects and to measure each move.
      /// </summary>
      protected Pnt _currentGriddedLoc = new Pnt();
      protected Point _currentScreenLoc = new Point(); //last known pixel location
      protected Pnt _griddedDragStartLoc = new Pnt();
      protected Pnt _dragStartLoc = new Pnt();
      protected Point _dragStartScreenLoc = new Point();
      protected bool _mouseLocked;

      //flags
      protected bool _draggingAllowed = true;
      /// <summary>
      /// Modifier and button state is set from outside through the properties below; this class
      /// does not read the keyboard or mouse itself.
      /// </summary>
      protected bool _ctrlDown;
      protected bool _shiftDown;
      protected bool _altDown;
      protected bool _rightButtonDown;
      protected bool _onlyGridMoves;

      protected CadColor _gridColor = new CadColor(255, 255, 255, 255);

      public UserControl GraphicView
      {
         get { return _graphicView; }
         set { _graphicView = value; }
      }

      //user view params
      public virtual Pnt ViewCenter
      {
         get { return _viewCenter; }
         set { _viewCenter = value; }
      }

      public virtual int ViewRadius
      {
         get { return _viewRadius; }
         // The base setter stores the value unchecked, even when it lies outside MinRadius to
         // MaxRadius.
         set { _viewRadius = value; }
      } //world view half-side

      public virtual CadColor GridColor
      {
         get { return _gridColor; }
         set { _gridColor = value; }
      }

      public bool OnlyGridMoves
      {
         get { return _onlyGridMoves; }
         set { _onlyGridMoves = value; }
      }

      public bool DraggingAllowed
      {
         get { return _draggingAllowed; }
         set { _draggingAllowed = value; }
      }

      public bool MouseLocked
      {
         get { return _mouseLocked; }
         set { _mouseLocked = value; }
      }

      public Size WindowSize
      {
         get { return _windowSize; }
         set { _windowSize = value; }
      }

      //overridable datum loc
      public virtual Pnt DatumLoc
      {
         // Returns a new default Pnt on every get and discards every set, ignoring _datumLoc, so
         // changing the returned point affects nothing stored.
         get { return new Pnt(); }
         set { }
      }

      public Pnt GridSize
      {
         get { return _gridSize; }
         set { _gridSize = value; }
      }

      //view update params
      public Rct WorldRect
      {
         get { return _worldRect; }
         set { _worldRect = value; }
      }

      public Pnt FullFitCenter
      {
         get { return _fullFitCenter; }
         set { _fullFitCenter = value; }
      } //center of full fit

      public int FullFitRadius
      {
         get { return _fullFitRadius; }
         set { _fullFitRadius = value; }
      } //zoom radius to fit all

      public double UnitsPerPix
      {
         get { return _unitsPerPix; }
         set { _unitsPerPix = value; }
      } //units-per-pixel scale factor

      //editing state variables
      public virtual Pnt CurrentLoc
      {
         get { return _currentLoc; }
         set { _currentLoc = value; }
      } //last known cursor location

      public virtual Pnt CurrentGriddedLoc
      {
         get { return _currentGriddedLoc; }
         set { _currentGriddedLoc = value; }
      } //last known cursor location

      public virtual Point CurrentScreenLoc
      {
         get { return _currentScreenLoc; }
         set { _currentScreenLoc = value; }
      } //last known pixel location

      public Pnt DragStartLoc
      {
         get { return _dragStartLoc; }
         set { _dragStartLoc = value; }
      }

      public Pnt GriddedDragStartLoc
      {
         get { return _griddedDragStartLoc; }
         set { _griddedDragStartLoc = value; }
      }

      public Point DragStartScreenLoc
      {
         get { return _dragStartScreenLoc; }
         set { _dragStartScreenLoc = value; }
      }

      // Keyboard Modifiers

      public bool CtrlDown
      {
         get { return _ctrlDown; }
         set { _ctrlDown = value; }
      }

      public bool ShiftDown
      {
         get { return _shiftDown; }
         set { _shiftDown = value; }
      }

      public bool AltDown
      {
         get { return _altDown; }
         set { _altDown = value; }
      }

      public bool RightButtonDown
      {
         get { return _rightButtonDown; }
         set { _rightButtonDown = value; }
      }
      
      /// <summary>
      /// Property-change notifications are ignored at this level.
      /// </summary>
      public override void PropChanged(ICadObject obj, int propId, object oldVal)
      {
      }

      /// <summary>
      /// allows downstream debugging
      /// </summary>
      public override void AddDebugRect(Rct r, CadColor color) { }

      /// <summary>
      /// AddDebugRect stores nothing here, so there is nothing to clear.
      /// </summary>
      public override void ClearDebugRects() { }

      /// <summary>
      /// Depth-first search in child index order that returns the first RepeatButton whose Command
      /// is a RoutedCommand with a Name exactly equal to command (ordinal, case-sensitive), for
      /// example a button bound to a command named ZoomIn when command is ZoomIn; returns null if
      /// none matches.
      /// </summary>
      public RepeatButton GetRepeatButton(DependencyObject parent, string command)
      {
         // Before the visual tree has been built the count is zero, so nothing is found.
         int count = VisualTreeHelper.GetChildrenCount(parent);

         for (int i = 0; i < count; i++)
         {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            var result = child as RepeatButton;
            // Only children that are not RepeatButtons are descended into, so a RepeatButton
            // nested inside another RepeatButton is never found.
            if (result == null)
            {
               // A subtree with no match returns null, and the loop moves on to the next sibling.
               result = GetRepeatButton(child, command);
               if (result != null) return result;
            }
            else
            {
               // Only a RepeatButton bound to a RoutedCommand can match; any other is skipped.
               var routed = result.Command as RoutedCommand;
               if (routed != null && routed.Name == command)
                  return result;
            }
         }
         // Also reached for a parent that has no children.
         return null;
      }
   }
}
