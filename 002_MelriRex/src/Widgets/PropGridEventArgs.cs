namespace MelriRex.Widgets
{
    /// <summary>
    /// Event arguments for notify prop changing and notify prop changed events
    /// </summary>
    public class PropGridEventArgs : System.EventArgs
    {
        public PropGridEventArgs(string propName, object oldVal, object newVal)
        {
            PropName = propName;
            OldValue = oldVal;
            NewValue = newVal;
            // A new event always starts uncancelled; a handler sets Cancel to true to refuse the
            // change in a changing event.
            Cancel = false;
        }

        /// <summary>
        /// All properties have setters, so a handler can rewrite the name or values that later
        /// handlers see.
        /// </summary>
        public string PropName { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }

        public bool Cancel { get; set; }
    }
}
