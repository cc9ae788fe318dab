/*
 * Declares the contract for a graphics view that keeps a world rectangle, a scale, a grid, a
 * datum, and mouse and modifier-key state. It also converts between world units and screen
 * coordinates in both directions.
 */
using System.Windows;
using System.Windows.Controls;
using Geom;
using CadCore;

namespace MelriRex.View {
    /// <summary>
    /// A view that shows graphics in world units and maps them to the screen.
    /// </summary>
    public interface IGraphicView {
        UserControl GraphicView { get; set; }
        Pnt GridSize { get; set; }
        Pnt DatumLoc { get; set; }
        Rct WorldRect { get; set; }
        Size WindowSize { get; set; }
        double UnitsPerPix { get; set; }
        Pnt FullFitCenter { get; set; }
        int FullFitRadius { get; set; }
        Pnt CurrentLoc { get; set; }
        Pnt CurrentGriddedLoc { get; set; }
        Point CurrentScreenLoc { get; set; }
        Pnt DragStartLoc { get; set; }
        Pnt GriddedDragStartLoc { get; set; }
        Point DragStartScreenLoc { get; set; }
        bool CtrlDown { get; set; }
        bool ShiftDown { get; set; }
        bool AltDown { get; set; }
        bool RightButtonDown { get; set; }
        bool MouseLocked { get; set; }
        bool DraggingAllowed { get; set; }
        bool OnlyGridMoves { get; set; }

        void ResizeWindow(Size newSize);
        /// <summary>
        /// The parameter defaults to true when omitted, so a plain call is the repainting form;
        /// callers pass false explicitly to opt out.
        /// </summary>
        void CalcViewport(bool fireRepaint = true);
        void ZoomTo(Pnt center, int radius);
        double UnitsToScreen(int val);
        Point UnitsToScreen(Pnt uPnt);
        Rect UnitsToScreen(Rct uRct);
        Pnt ScreenToUnits(Point screen);
        /// <summary>
        /// World values are integers and screen values are doubles, so this overload returns a
        /// whole number of units and cannot carry fractions of a unit.
        /// </summary>
        int ScreenToUnits(double pixels);
        void Pan(Pnt amt);
        void Repaint();
        /// <summary>
        /// The rectangle is given in world units as a Rct and paired with a CadColor;
        /// ClearDebugRects is the matching call that removes them.
        /// </summary>
        void AddDebugRect(Rct r, CadColor color);
        void ClearDebugRects();
    }
}
