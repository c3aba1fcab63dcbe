/*
 * Touch phases BEGAN, ENDED and MOVED, numbered 0, 1 and 2 in declaration order.
 */
namespace LanbeTix {
    public enum TouchState
    {
        BEGAN,
        ENDED,
        MOVED
    }
}
