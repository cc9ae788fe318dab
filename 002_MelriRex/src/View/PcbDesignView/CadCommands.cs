/*
 * Gathers the message names the PCB views send and handle as string constants, each value spelling
 * its own field name. Values, not fields, decide a match, so Cancel, KeyDown, Left,
 * PopupMenuDismissed, UnitsCombo and ViewZoomAll here equal the same-named CadMessage entries and
 * one switch case reaches both. The entries are in ordinal order: every Can_ entry leads because
 * '_' (0x5F) sorts before the 'c' of Cancel.
 */
namespace MelriRex.View.PcbDesignView
{
    /// <summary>
    /// Names of the messages the PCB views send and handle (each value is the message name).
    /// </summary>
    public static class CadCommands
    {
        /// <summary>
        /// Not every Can_ entry has an unprefixed partner here: CompsPickable, the two cursor
        /// edits, GridEdit and the five filters appear only in Can_ form.
        /// </summary>
        public const string Can_CompsPickable = "Can_CompsPickable";
        public const string Can_CursorXEdit = "Can_CursorXEdit";
        public const string Can_CursorYEdit = "Can_CursorYEdit";
        public const string Can_Down = "Can_Down";
        public const string Can_End = "Can_End";
        public const string Can_GridEdit = "Can_GridEdit";
        public const string Can_Home = "Can_Home";
        public const string Can_Left = "Can_Left";
        public const string Can_PadFilter = "Can_PadFilter";
        public const string Can_PartFilter = "Can_PartFilter";
        public const string Can_PgDn = "Can_PgDn";
        public const string Can_PgUp = "Can_PgUp";
        public const string Can_PolyFilter = "Can_PolyFilter";
        public const string Can_Right = "Can_Right";
        public const string Can_RouteFilter = "Can_RouteFilter";
        public const string Can_TextFilter = "Can_TextFilter";
        public const string Can_UnitsCombo = "Can_UnitsCombo";
        public const string Can_Up = "Can_Up";
        public const string Can_ViewRefresh = "Can_ViewRefresh";
        public const string Can_ViewZoomAll = "Can_ViewZoomAll";
        public const string Can_ViewZoomIn = "Can_ViewZoomIn";
        public const string Can_ViewZoomOut = "Can_ViewZoomOut";
        public const string Can_ViewZoomToFit = "Can_ViewZoomToFit";
        public const string Cancel = "Cancel";
        public const string Down = "Down";
        public const string End = "End";
        /// <summary>
        /// StartRenderQueue, StartResume and StartSuspend each have an End counterpart with the
        /// same suffix; the two halves of a pair are separate strings, so each needs its own
        /// handler case.
        /// </summary>
        public const string EndRenderQueue = "EndRenderQueue";
        public const string EndResume = "EndResume";
        public const string EndSuspend = "EndSuspend";
        public const string Home = "Home";
        public const string InvalidateView = "InvalidateView";
        public const string KeyDown = "KeyDown";
        public const string KeyUp = "KeyUp";
        public const string Left = "Left";
        public const string PgDn = "PgDn";
        public const string PgUp = "PgUp";
        public const string PopupMenuDismissed = "PopupMenuDismissed";
        /// <summary>
        /// Recreate3DDevice and RecreateDevice are distinct values; ordinal order puts the digit
        /// '3' (0x33) before 'D' (0x44).
        /// </summary>
        public const string Recreate3DDevice = "Recreate3DDevice";
        public const string RecreateDevice = "RecreateDevice";
        public const string RefreshScene = "RefreshScene";
        public const string RepaintGrid = "RepaintGrid";
        public const string Right = "Right";
        public const string ShowToolTip = "ShowToolTip";
        public const string StartRenderQueue = "StartRenderQueue";
        public const string StartResume = "StartResume";
        public const string StartSuspend = "StartSuspend";
        public const string StealThisFocus = "StealThisFocus";
        public const string UnitsCombo = "UnitsCombo";
        public const string Up = "Up";
        public const string ViewDeactivate = "ViewDeactivate";
        public const string ViewRefresh = "ViewRefresh";
        public const string ViewZoomAll = "ViewZoomAll";
        public const string ViewZoomIn = "ViewZoomIn";
        public const string ViewZoomOut = "ViewZoomOut";
        public const string ViewZoomToFit = "ViewZoomToFit";
    }
}
