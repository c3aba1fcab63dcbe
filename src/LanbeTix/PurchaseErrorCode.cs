/*
 * Purchase error codes with None at zero and Other as the last member.
 */
namespace LanbeTix {
	public enum PurchaseErrorCode {
		None = 0,
		Uninitialize,
		Disable,
		ServiceStart,
		ReceivedReceipt,
		IllegalProduct,
		Other
	}
}
