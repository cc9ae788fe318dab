using System.Windows.Controls;

namespace Framework
{
    /// <summary>
    /// A message sent through the Dispatcher: its name, where it came from (flags and the control
    /// involved), the control's text value and an untyped extra payload.
    /// </summary>
    public class CadMsg : ICadMsg
    {
        public string Message { get; set; }
        public object Extra { get; set; }
        public MsgFlags Flags { get; set; }
        public Control Control { get; set; }

        /// <summary>
        /// Never null; "" when the sender gave no value.
        /// </summary>
        public string ControlValue { get; set; }

        public CadMsg() : this("", MsgFlags.None, null, "", null)
        {
        }

        public CadMsg(string msg) : this(msg, MsgFlags.None, null, "", null)
        {
        }

        public CadMsg(string msg, MsgFlags flags, Control ctrl, string ctrlValue, object extra)
        {
            Message = msg;
            Flags = flags;
            Control = ctrl;
            ControlValue = ctrlValue ?? "";
            Extra = extra;
        }

        /// <summary>
        /// Fills every field from the arguments and dispatches this message; returns whether it
        /// was handled.
        /// </summary>
        public bool Send(string msg, MsgFlags flags = MsgFlags.None, Control ctrl = null, string ctrlValue = "", object extra = null)
        {
            Message = msg;
            Flags = flags;
            Control = ctrl;
            ControlValue = ctrlValue ?? "";
            Extra = extra;
            return Dispatcher.DispatchMessage(this);
        }
    }
}
