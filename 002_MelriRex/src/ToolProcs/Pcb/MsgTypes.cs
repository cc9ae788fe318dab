namespace MelriRex.ToolProcs.Pcb
{
    /// <summary>
    /// Names of the pointer and key messages the PCB tools handle (each value is the message name).
    /// </summary>
    public static class MsgTypes
    {
        public const string Cancel = "Cancel";
        public const string Click = "Click";
        public const string ContextMenu = "ContextMenu";
        public const string Drag = "Drag";
        public const string EndDrag = "EndDrag";
        public const string KeyDown = "KeyDown";
        public const string MouseMove = "MouseMove";
    }
}
