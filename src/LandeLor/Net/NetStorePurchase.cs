/*
 * Submits an Android purchase to store/androidPurchase, sending the purchase info string and its
 * signature in that order. On a full response it overwrites the paid and free MC balances in
 * Database.Instance.user. It records the granted items in resultAddtionItemList and the pack type
 * in resultPackType.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 購入(Android)

	public class NetStorePurchase : NetBase {

		public NetStorePurchase() : this( string.Empty, string.Empty )
		{
		}

		public NetStorePurchase( string _purchaseInfo, string _signature ) : base( "store/androidPurchase" ) 
		{
			reqPurchaseInfo = _purchaseInfo;
			reqSignature	= _signature;
		}

		public string			reqPurchaseInfo	{ get; set; }
		public string			reqSignature	{ get; set; }

		public List<NetProductAdditionData>	resultAddtionItemList	{ get; set; }

		public ProductPack		resultPackType	{ get; set; }

		protected override void DoRequest()
		{
			AddParam( reqPurchaseInfo );
			AddParam( reqSignature );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			// The returned item entries are only collected into resultAddtionItemList, and this
			// method does not add them to owned quantities.
			UserData userData	= Database.Instance.user;

			userData.payMC		= NextResultValue<long>( 0 );
			userData.freeMC		= NextResultValue<long>( 0 );

			Dictionary<object, object> aryResult = NextResultArray();

			resultAddtionItemList	= new List<NetProductAdditionData>( aryResult.Count );

			for( int i = 0; i < aryResult.Count; ++ i ) {
				Dictionary<object, object> aryData	= GetArrayElement( aryResult, i );

				NetProductAdditionData item	= new NetProductAdditionData();

				item.itemID   				= (int)GetElementValue<long>( aryData, 0 );
				item.quantity 				= (int)GetElementValue<long>( aryData, 1 );
				resultAddtionItemList.Add( item );
			}

			// The pack type is read after the item array, so it must stay after that loop.
			resultPackType		= (ProductPack)(int)NextResultValue<long>( 0 );
            
			return true;
		}
	}
}
