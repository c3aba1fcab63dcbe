/*
 * Receipt outcomes: None is zero, then Sending, Succeeded, AlreadyReceived and Error as 1 to 4.
 */
namespace LanbeTix {
	public enum PurchaseReceiptResult {
		None = 0,
		Sending,
		Succeeded,
		AlreadyReceived,
		Error
	}
}
