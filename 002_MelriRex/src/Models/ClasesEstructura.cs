/*
 * Declares an internal callback type that takes one error string and returns nothing.
 */
namespace MelriRex.Models {
    internal delegate void OrderDelegate(string error);
}
