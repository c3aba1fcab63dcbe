/*
 * Sends the PvP event ID to use an AP recovery item, then writes the returned maximum and current
 * AP into the PvP database and the remaining count of the returned item into user data.
 * IsExceptionFail returns true for the out-of-period and no-recovery-needed codes before deferring
 * to the base.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetPvpUseItem : NetBase
	{
		public NetPvpUseItem()
			: this(0)
		{
		}

		public NetPvpUseItem(int _eventID)
			: base("pvp/pvpUseItem")
		{
			this.reqEventID = _eventID;
		}

		public int reqEventID
		{
			get;
			set;
		}

		protected override void DoRequest()
		{
			this.AddParam(this.reqEventID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }

			// Values are taken off the result in a fixed order: max AP, current AP, item ID,
			// remaining count, each read with 0L as the fallback passed to NextResultValue.
			PvpDatabase database_ = LanbeTix.SingletonBehaviour<Database>.Instance.pvp;

			// ユーザAPの状態（最大AP＆現在のAP）
			database_.userStatus.maxAp = (int)NextResultValue(0L);
			database_.userStatus.crntAp = (int)NextResultValue(0L);

			// AP回復アイテム
			int itemId_ = (int)NextResultValue(0L);
			int remainItem_ = (int)NextResultValue(0L);
			ApplyToDatabase(itemId_, remainItem_);
			return true;
		}

		private void ApplyToDatabase(int itemID_, int itemQuantity_)
		{
			UserData userdatabase_ = LanbeTix.SingletonBehaviour<Database>.Instance.user;

			userdatabase_.SetOwnDataQuantity(itemID_, itemQuantity_);
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode resultCode_ = NetState.returnCode;
			switch (resultCode_)
			{
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:        // 期間外
				case NetConst.ReturnCode.EVENT_NONEED_RECOVER_AP: // AP回復が必要なく、回復処理が失敗
					return true;
				default:
					break;
			}
			return base.IsExceptionFail();
		}
	}
}
