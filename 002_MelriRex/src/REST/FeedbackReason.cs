namespace MelriRex.REST {
    /// <summary>
    /// The reason of the current feedback.
    /// </summary>
    public enum FeedbackReason {
        /// <summary>
        /// Declaration order sets the underlying values, so inserting or reordering members changes
        /// any stored reason.
        /// </summary>
        Bug,
        Feature,
        Crash
    }
}
