/*
 * Checks a store item ID before purchase; the ID is empty when the request is built without one.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// 購入前ストアトランザクションチェック
	/// </summary>
	public class NetStoreCheck : NetBase
	{
		public NetStoreCheck()
			: this(string.Empty)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_storeItemID">ストアアイテムID</param>
		public NetStoreCheck(string _storeItemID)
			: base("store/check")
		{
			this.reqStoreItemID = _storeItemID;
		}

		public string reqStoreItemID
		{
			get;
			set;
		}

		/// <summary>
		/// リクエスト
		/// </summary>
		protected override void DoRequest()
		{
			// An empty ID is sent as given.
			this.AddParam(this.reqStoreItemID);
			base.DoRequest();
		}

		/// <summary>
		/// 例外処理判定
		/// </summary>
		/// <returns></returns>
		protected override bool IsExceptionFail()
		{
			// The base check runs first and a true result is returned as is; otherwise the
			// sale-period, purchase-limit and unset-birthday codes return true and every other
			// code returns false.
			if (!base.IsExceptionFail())
			{
				NetConst.ReturnCode resultCode_ = NetState.returnCode;
				switch (resultCode_)
				{
					case NetConst.ReturnCode.STORE_PURCHASE_DEADLINE_OVER:// 期間外
					case NetConst.ReturnCode.STORE_AMOUNT_EXCEEDING_LIMIT:// 購入可能数限界
					case NetConst.ReturnCode.STORE_BIRTH_NOT_SET:// 誕生日未設定
						return true;

					default:
						break;
				}
				return false;
			}
			return true;
		}
	}
}
