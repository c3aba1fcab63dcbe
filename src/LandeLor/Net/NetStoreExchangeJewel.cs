/*
 * Follows the same flow as the MC exchange but against store/exchangeJewel. It sends the store
 * item ID and quantity, stores the returned jewel balance on Database.Instance.user, and passes
 * the returned item ID and quantity to AddOwnDataQuantity. The limit, deadline and short-jewel
 * codes count as exception failures.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 交換所：ジュエル交換

	public class NetStoreExchangeJewel : NetBase {

		public NetStoreExchangeJewel() : this( string.Empty, 0 )
		{
		}

		public NetStoreExchangeJewel( string _storeItemID, int _storeItemQuantity ) : base( "store/exchangeJewel" ) 
		{
			reqStoreItemID		 = _storeItemID;
			reqStoreItemQuantity = _storeItemQuantity;
		}

		public string	reqStoreItemID		{ get; set; }
		public int		reqStoreItemQuantity{ get; set; }

		protected override void DoRequest()
		{
			AddParam( reqStoreItemID );
			AddParam( reqStoreItemQuantity );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			UserData userData	= Database.Instance.user;

			// Only one balance comes back here, unlike the two MC values in the MC exchange, so
			// the item ID and quantity follow directly after it.
			userData.jewel		= NextResultValue<long>( 0 );

			int itemID			= (int)NextResultValue<long>( 1 );
			int itemQuantity	= (int)NextResultValue<long>( 2 );

			userData.AddOwnDataQuantity( itemID, itemQuantity );

			return true;
		}

		protected override bool IsExceptionFail() 
		{
			// Every other code returns false without deferring to the base.
			switch( NetState.returnCode ){
				case NetConst.ReturnCode.STORE_PURCHASE_PURCHASE_LIMIT_OVER:	// 購入制限枚数超え
				case NetConst.ReturnCode.STORE_PURCHASE_DEADLINE_OVER:			// 交換所販売期間外
				case NetConst.ReturnCode.USER_SHORT_JEWEL:						// 所持数少ない
					return true;
			}
			return false;
		}
	}

}
