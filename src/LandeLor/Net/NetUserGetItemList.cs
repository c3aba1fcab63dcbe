/*
 * Rebuilds the owned-item table from user/getItemList. It clears the user's items first, so
 * anything absent from the response is dropped, then sets each returned item's quantity and
 * visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 所持アイテム取得

	public class NetUserGetItemList : NetBase {

		public NetUserGetItemList() : base( "user/getItemList" ) 
		{
		}
		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			UserData userData	= Database.Instance.user;

			userData.ClearOwnItem();

			Dictionary<object, object> aryItemList	= NextResultArray();
            for ( int i = 0; i < aryItemList.Count; ++ i ) {
                Dictionary<object, object> aryItemData   = GetArrayElement( aryItemList, i );
                int itemID							= (int)GetElementValue<long>( aryItemData, 0 );
                int itemQuantity					= (int)GetElementValue<long>( aryItemData, 1 );
                // This flag is inverted: the item is shown when the value is 0 and hidden
                // otherwise.
                bool isShow							= ( GetElementValue<long>( aryItemData, 2 ) == 0 );
				userData.SetOwnDataQuantity( itemID, itemQuantity, isShow );
            }

			return true;
		}
	}
}
