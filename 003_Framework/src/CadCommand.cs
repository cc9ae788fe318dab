using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// A named command of the MessageMapper: the message it sends, the "Can_" message that asks
    /// whether it may run, and the accelerators that trigger it.
    /// </summary>
    public class CadCommand
    {
        public string MsgName { get; private set; }

        public string FriendlyName { get; private set; }

        /// <summary>
        /// Commands added by code rather than found from controls; they survive a remap.
        /// </summary>
        public bool ManuallyAdded { get; internal set; }

        /// <summary>
        /// Null until the command gets its first accelerator.
        /// </summary>
        public List<Accel> Accels { get; private set; }

        public string CanMsgName
        {
            get { return "Can_" + MsgName; }
        }

        public CadCommand(string msgName, string friendlyName, Accel accel, bool manuallyAdded = false)
        {
            MsgName = msgName;
            FriendlyName = friendlyName;
            ManuallyAdded = manuallyAdded;
            AddAccel(accel);
        }

        /// <summary>
        /// A null accelerator, or one the command already has, is ignored.
        /// </summary>
        public void AddAccel(Accel accel)
        {
            if (accel == null)
                return;
            if (Accels == null)
                Accels = new List<Accel>();
            if (!Accels.Contains(accel))
                Accels.Add(accel);
        }
    }
}
