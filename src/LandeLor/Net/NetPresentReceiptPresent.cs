using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// プレゼント受け取り

	/// <summary>
	/// present/receiptPresent: params the present id (0: all); common reply only (the caller reads the status and the
	/// list again). PRESENT_NOT_FOUND goes to the caller's exception handling.
	/// </summary>
	public class NetPresentReceiptPresent : NetBase
	{
		public NetPresentReceiptPresent() : base( "present/receiptPresent" )
		{
		}

		/** 受け取るプレゼントID（0ならすべて） */
		public int reqPresentID { get; set; }

		protected override void DoRequest()
		{
			AddParam( reqPresentID );

			base.DoRequest(	);
		}

		protected override bool IsExceptionFail()
		{
			switch( NetState.returnCode ){
				case NetConst.ReturnCode.PRESENT_NOT_FOUND:		// プレゼントがない
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
