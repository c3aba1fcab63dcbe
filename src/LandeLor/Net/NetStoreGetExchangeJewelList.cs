/*
 * Fetches the jewel exchange catalogue from store/getExchangeJewelList. The response holds a sale
 * window and sale flag for the whole list, then an array of items, each read by position into a
 * NetExchangeItemData. The parsing is identical to NetStoreGetExchangeList, and only the endpoint
 * differs.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 交換所アイテム一覧

	public class NetStoreGetExchangeJewelList : NetBase {

		public NetStoreGetExchangeJewelList() : base( "store/getExchangeJewelList" )
		{
		}

		public long					retBeginDate	{ get; set; }
		public long					retEndDate		{ get; set; }
		public bool					retIsSale		{ get; set; }
		public List<NetExchangeItemData>	retExchangeList	{ get; protected set; }

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			// retExchangeList stays null in this case, so callers must check it before use when no
			// payload is returned.
			if( onlyCommonResponse ){
				return true;
			}

			retBeginDate		= NextResultValue<long>( 0 );
			retEndDate			= NextResultValue<long>( 0 );
			// Any positive value counts as on sale here, whereas the per-item flags below require
			// exactly 1. A value of 2 makes retIsSale true but an item's isSale false.
			retIsSale			= 0 < NextResultValue<long>( 0 );

			Dictionary<object, object>	aryItemList = NextResultArray();
			retExchangeList		= new List<NetExchangeItemData>( aryItemList.Count );

			for( int count = 0; count < aryItemList.Count; ++ count ){
				Dictionary<object, object>	aryItem = GetArrayElement( aryItemList, count );
				NetExchangeItemData item			= new NetExchangeItemData();
				// Each item has eleven fields in fixed positions 0 to 10, and the store item ID is
				// the only string among them.
				item.storeItemID	= GetElementValue<string>( aryItem, 0 );
				item.itemID     	= (int)GetElementValue<long>( aryItem, 1 );
				item.quantity   	= (int)GetElementValue<long>( aryItem, 2 );
				item.baseQuantity   = (int)GetElementValue<long>( aryItem, 3 );
				item.bonusQuantity  = (int)GetElementValue<long>( aryItem, 4 );
				item.price      	= (int)GetElementValue<long>( aryItem, 5 );
				item.isLimited  	= ( 1 == GetElementValue<long>( aryItem, 6 ) );
				item.beginDate  	= GetElementValue<long>( aryItem, 7 );
				item.endDate    	= GetElementValue<long>( aryItem, 8 );
				item.isSale     	= ( 1 == GetElementValue<long>( aryItem, 9 ) );
				item.restCount  	= (int)GetElementValue<long>( aryItem, 10 );
				retExchangeList.Add( item );
			}
			return true;
		}
	}
}
