/*
 * Swipe directions with None at zero, then Up, Down, Left and Right as 1 to 4.
 */
namespace LanbeTix {
	public enum TouchSwipeDirection {
		None = 0,
		Up,
		Down,
		Left,
		Right
	}
}
