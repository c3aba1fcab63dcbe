/*
 * Purchase states from None at zero; all later values are implicit, so inserting a member
 * renumbers everything after it.
 */
namespace LanbeTix {
	public enum PurchaseState {
		None = 0,
		Initialized,
		Purchasing,
		Purchased,
		Failed,

		GettingProductList,
		GotProductList,

		Consuming,
		Consumed,
		Canceled
	}
}
