/*
 * Integer pin-pattern codes: Unknown is the zero default; BGA is the other value.
 */
namespace Router {
    enum PinPattern : int { Unknown = 0, BGA = 1 }
}
