/*
 * Requests the exchange-shop list for one event from store/exchangeEventShop and turns each
 * returned entry into a NetExchangeShopData in retShopList. The event ID is the only request
 * parameter, and each entry is read by position as seven fields.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 交換所：イベントショップ一覧

	public class NetStoreExchangeEventShop : NetBase {

		public NetStoreExchangeEventShop() : this( 0 )
		{
		}

		public NetStoreExchangeEventShop( int _eventID ) : base( "store/exchangeEventShop" ) 
		{
			reqEventID		= _eventID;
		}

		public int		reqEventID		{ get; set; }

		public List<NetExchangeShopData> retShopList{ get; private set; }

        protected override void DoRequest()
        {
            AddParam(reqEventID);

            base.DoRequest(	);
        }

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			// The list is created before the onlyCommonResponse check, so once AnalyzeResult has
			// run, retShopList is an empty list rather than null even when no payload arrives.
			retShopList	= new List<NetExchangeShopData>();

			if( onlyCommonResponse ){
				return true;
			}

			Dictionary<object, object> aryResult = NextResultArray();

			for( int count = 0; count < aryResult.Count; ++ count ){
				Dictionary<object, object> aryItemData	= GetArrayElement( aryResult, count );

				// indexItem advances after every read, so the fields map to positions 0 to 6:
				// event ID, shop type, sub type, image ID, comment, begin date and end date.
				// Inserting a read here shifts every later field.
				int indexItem = 0;
				NetExchangeShopData shopData	= new NetExchangeShopData();
				shopData.eventID = (int)GetElementValue<long>( aryItemData, indexItem ++ );
				// The long is narrowed to int before the enum cast.
				shopData.shopType = (ExchangeShopType)(int)GetElementValue<long>( aryItemData, indexItem ++ );
				shopData.shopSubType = (int)GetElementValue<long>( aryItemData, indexItem ++ );
				shopData.imageID = (int)GetElementValue<long>( aryItemData, indexItem ++ );
				shopData.comment = GetElementValue<string>( aryItemData, indexItem ++ );
				shopData.beginDate = GetElementValue<long>( aryItemData, indexItem ++ );
				shopData.endDate = GetElementValue<long>( aryItemData, indexItem ++ );
				retShopList.Add( shopData );
			}
			            
			return true;
		}
	}
}
