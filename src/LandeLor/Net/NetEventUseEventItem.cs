// --------------------------------------------------
// イベントアイテム使用
// --------------------------------------------------

using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// Uses an event item, with or without full recovery, and reads back the max and current AP
	/// plus an item ID and quantity.
	/// </summary>
	public class NetEventUseEventItem : NetBase
	{
		public class useItemResponse
		{
			public int retMaxAp {
				get;
				set;
			}

			public int retNowAp {
				get;
				set;
			}

            public int retItemID
            {
                get;
                set;
            }

            public int retItemQuantity
            {
                get;
                set;
            }
        }

		/// <summary>
		/// Starts at -1, but the constructor always overwrites it with the given item ID.
		/// </summary>
		int m_req_item_id = -1;	// 使用するアイテムID
		/// <summary>
		/// Holds 1 for full recovery and 0 otherwise, converted from the bool in the constructor.
		/// </summary>
		int m_req_flag_full;	// 全回復するか

		/// <summary>
		/// Stays null after a common-only response.
		/// </summary>
		public useItemResponse retData = null;

		/// コンストラクタ.
		public NetEventUseEventItem ( int _itemID, bool _b_full )
		: base( "event/useEventItem" )
		{
			m_req_item_id = _itemID;
			m_req_flag_full = _b_full ? 1 : 0;
		}

		/// リクエスト.
		override protected void DoRequest()
		{
			AddParam( m_req_item_id );
			// Parameter order is item ID, then the full-recovery flag.
			AddParam( m_req_flag_full );
			base.DoRequest();
		}

		/// 結果解析を行い、Databaseに反映する.
		override protected bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse){
				return true;
			}

			// response
			retData = new useItemResponse();
			retData.retMaxAp = ( int )NextResultValue ( (long)0 );
			retData.retNowAp = ( int )NextResultValue ( (long)0 );
            retData.retItemID = ( int )NextResultValue( (long)0 );
            retData.retItemQuantity = ( int )NextResultValue( (long)0 );

            // 所持数反映
            ApplyToDatabase( retData.retItemID, retData.retItemQuantity );

			return true;
		}

		private void ApplyToDatabase ( int itemID_, int itemQuantity_ )
		{
			// 所持数反映
			UserData userData = Database.Instance.user;
			// Uses the item ID and quantity returned in the reply, not the requested item ID.
			userData.SetOwnDataQuantity(itemID_, itemQuantity_);
		}

		/// 戻り値によって処理を分ける.
		override protected bool IsExceptionFail()
		{
			switch ( NetState.returnCode )
			{
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
					return true;

				// EVENT_NONEED_RECOVER_AP is answered true like EVENT_OUT_PERIOD; other codes fall
				// to the base handling.
				case NetConst.ReturnCode.EVENT_NONEED_RECOVER_AP:
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
