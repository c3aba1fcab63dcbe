/*
 * Purchase command kinds, where Illegal is -1 so valid commands start at zero.
 */
namespace LanbeTix {
	public enum PurchaseCommand {
		Illegal = -1,

		State = 0,
		Receipt,
		Product
	}
}
