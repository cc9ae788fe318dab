using System.Windows;
using System.Windows.Controls.Primitives;
namespace MelriRex.Widgets {
    /// <summary>
    /// The type of database object this button is
    /// operation on. For example, when clicking the
    /// library option (and only the library options)
    /// should a symbol or footprint viewer be opened.
    /// </summary>
    public enum LibObjectType {
        /// <summary>
        /// Only the library option checks this value; SymObjects and FpObjects choose whether a
        /// symbol or a footprint viewer opens.
        /// </summary>
        PartObjects,
        SymObjects,
        FpObjects,
    }
}
