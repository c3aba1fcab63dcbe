/*
 * Reads the purchasable product catalogue from store/getProductList into one NetProductData. It
 * holds a sale window and flag for the whole catalogue, then each product with its ID, flags,
 * purchase limit, nested list of bundled items, pack type and own sale end. Nothing is sent beyond
 * what the base adds.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Net {
	// ---------------------------------------------
	// 商品一覧取得

	public class NetStoreGetProductList : NetBase {

		public NetStoreGetProductList() : base( "store/getProductList" )
		{
		}


		public NetProductData	retProductData { get; private set; }

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			// retProductData stays null in this case, because it is only created once a payload is
			// present.
			if( onlyCommonResponse ){
				return true;
			}

			retProductData	= new NetProductData();

			retProductData.beginSaleDate	= NextResultValue<long>( 0 );
			retProductData.endSaleDate		= NextResultValue<long>( 0 );
			retProductData.isSale			= 0 < NextResultValue<long>( 0 );

			Dictionary<object, object> aryProductList	= NextResultArray();

			retProductData.itemDataList	= new List<NetProductItemData>( aryProductList.Count );
			for( int index = 0; index < aryProductList.Count; ++ index ) {
				Dictionary<object, object> aryProduct	= GetArrayElement( aryProductList, index );

				NetProductItemData itemData				= new NetProductItemData();
				itemData.productID		= GetElementValue<string>( aryProduct, 0 );
				// This flag is inverted: isOnSale is true when the value is 0. isSale on the next
				// line is true for any positive value.
				itemData.isOnSale		= 0 == GetElementValue<long>( aryProduct, 1 );
				itemData.isSale			= 0 < GetElementValue<long>( aryProduct, 2 );
				itemData.limitCount		= (int)GetElementValue<long>( aryProduct, 3 );

				// Position 4 is itself an array of two-field entries, item ID then quantity. It is
				// parsed before the pack type at position 5.
				Dictionary<object, object> aryAdditionItem			= GetArrayElement( aryProduct, 4 );
				itemData.additionItemList		= new List<NetProductAdditionData>( aryAdditionItem.Count );
				for( int count = 0; count < aryAdditionItem.Count; ++ count ) {
					Dictionary<object, object> aryItem	= GetArrayElement( aryAdditionItem, count );

					NetProductAdditionData item			= new NetProductAdditionData();
					item.itemID							= (int)GetElementValue<long>( aryItem, 0 );
					item.quantity						= (int)GetElementValue<long>( aryItem, 1 );
					itemData.additionItemList.Add( item );
				}

				// The value is narrowed from long to int before the ProductPack cast.
				itemData.packType		= (ProductPack)(int)GetElementValue<long>( aryProduct, 5 );
				itemData.endSaleDate	= GetElementValue<long>( aryProduct, 6 );

				retProductData.itemDataList.Add( itemData );
			}

			return true;
		}
	}

}
