/*
 * Fetches the version-up materials from user/getVersionupMaterialList into retMaterialList, then
 * replaces the user's owned materials with that list. Each material entry is an item ID and
 * quantity pair.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net {
	// ---------------------------------------------
	// バージョンアップ素材一覧取得

	public class NetUserGeVersionUpMaterialList : NetBase {

		public NetUserGeVersionUpMaterialList() : base( "user/getVersionupMaterialList" ) 
		{
		}

		public List<ItemOwnData>	retMaterialList	{ get; private set; }

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			Dictionary<object, object> aryDataList	= NextResultArray();

			retMaterialList		= new List<ItemOwnData>( aryDataList.Count );

            for ( int i = 0; i < aryDataList.Count; ++ i ) {
                Dictionary<object, object> aryData   = GetArrayElement( aryDataList, i );

				int itemID							= (int)GetElementValue<long>( aryData, 0 );
				int itemQuantity					= (int)GetElementValue<long>( aryData, 1 );

				ItemOwnData dataItem				= new ItemOwnData( itemID, itemQuantity );
				retMaterialList.Add( dataItem );
            }

			// This must run after retMaterialList is built, because it iterates that list.
			ApplyDatabase();

			return true;
		}

		private void ApplyDatabase()
		{
			UserData userData	= Database.Instance.user;

			// Clearing first drops any material the response no longer lists before the quantities
			// are set.
			userData.ClearOwnMaterial();

            for ( int i = 0; i < retMaterialList.Count; ++ i ) {
                ItemOwnData dataItem   = retMaterialList[i];
				// isShow is not read from the response here and comes from the ItemOwnData as
				// constructed.
				userData.SetOwnDataQuantity( dataItem.id, dataItem.quantity, dataItem.isShow  );
            }
		}
	}
}
