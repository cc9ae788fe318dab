/*
 * Gathers the footprint page's message names as string constants whose values spell their own
 * field names, so senders and handlers share one spelling instead of repeating literals. Handlers
 * such as SchTextTool match messages with C# string switches, which compare ordinally and
 * case-sensitively, so "cancel" would not reach a "Cancel" case. Being const, each value is copied
 * into every assembly that uses it at compile time, so a changed value takes effect there only
 * after those assemblies are rebuilt.
 */
namespace MelriRex.PartWiz
{
    /// <summary>
    /// Names of the messages the footprint editor page handles (each value is the message name).
    /// </summary>
    public static class CadMessage
    {
        /// <summary>
        /// Entries are kept in ordinal order, where uppercase sorts before lowercase: ASTab
        /// precedes ActivatePage because 'S' (0x53) comes before 'c' (0x63).
        /// </summary>
        public const string ASTab = "ASTab";
        public const string ActivatePage = "ActivatePage";
        public const string BeginDrag = "BeginDrag";
        /// <summary>
        /// Each Can_ entry is another message name with a Can_ prefix; Can_GridEdit and
        /// Can_SaveAsObject are the only ones here whose unprefixed name is not listed.
        /// </summary>
        public const string Can_ASTab = "Can_ASTab";
        public const string Can_DoneFootprintButton = "Can_DoneFootprintButton";
        public const string Can_EditDelete = "Can_EditDelete";
        public const string Can_EditPaste = "Can_EditPaste";
        public const string Can_FpAddArc = "Can_FpAddArc";
        public const string Can_FpAddPad = "Can_FpAddPad";
        public const string Can_FpAddPoly = "Can_FpAddPoly";
        public const string Can_FpAddText = "Can_FpAddText";
        public const string Can_FpSelect = "Can_FpSelect";
        public const string Can_GridEdit = "Can_GridEdit";
        public const string Can_NewObject = "Can_NewObject";
        public const string Can_OpenObject = "Can_OpenObject";
        public const string Can_SMTab = "Can_SMTab";
        public const string Can_SPTab = "Can_SPTab";
        public const string Can_SSTab = "Can_SSTab";
        public const string Can_SaveAsObject = "Can_SaveAsObject";
        public const string Can_SaveObject = "Can_SaveObject";
        public const string Can_SurfaceTab = "Can_SurfaceTab";
        public const string Can_UnitsCombo = "Can_UnitsCombo";
        public const string Can_ViewZoomAll = "Can_ViewZoomAll";
        /// <summary>
        /// Cancel, Click, ContextMenu, KeyDown and MouseMove carry the same strings as the PCB
        /// MsgTypes constants, so a handler matching the literal accepts either class's field.
        /// </summary>
        public const string Cancel = "Cancel";
        public const string Click = "Click";
        public const string CompTab = "CompTab";
        public const string ContextMenu = "ContextMenu";
        public const string DeactivatePage = "DeactivatePage";
        public const string DisplayMouseCoords = "DisplayMouseCoords";
        public const string DoneFootprintButton = "DoneFootprintButton";
        public const string DoubleClick = "DoubleClick";
        public const string Down = "Down";
        public const string EditDelete = "EditDelete";
        public const string EditPaste = "EditPaste";
        public const string FpAddArc = "FpAddArc";
        public const string FpAddPad = "FpAddPad";
        public const string FpAddPoly = "FpAddPoly";
        public const string FpAddText = "FpAddText";
        public const string FpSelect = "FpSelect";
        public const string KeyDown = "KeyDown";
        public const string Left = "Left";
        public const string MapObject = "MapObject";
        public const string MouseMove = "MouseMove";
        public const string NewObject = "NewObject";
        public const string OpenObject = "OpenObject";
        public const string PopupMenuDismissed = "PopupMenuDismissed";
        public const string Properties = "Properties";
        public const string Right = "Right";
        public const string SMTab = "SMTab";
        public const string SPTab = "SPTab";
        public const string SSTab = "SSTab";
        public const string SaveObject = "SaveObject";
        public const string SetOrigin = "SetOrigin";
        public const string SurfaceTab = "SurfaceTab";
        public const string UnitsCombo = "UnitsCombo";
        public const string UnmapObject = "UnmapObject";
        public const string Up = "Up";
        public const string ViewZoomAll = "ViewZoomAll";
    }
}
