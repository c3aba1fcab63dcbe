/*
 * Fetches one page of acquired titles from user/getTitleList. Each title entry becomes a
 * NetTitleData with acquisition date, title ID, character, rarity and event name. After the list,
 * the response gives the page number, page size and total count, from which the last page number
 * is derived.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using System;

namespace LandeLor.Net {
	public class NetTitleData {
		public long			getDate					= 0;	//取得日
		public int			titleID					= -1;	//称号ID
		public int			charaID					= -1;	//育成時のキャラクター(ポートレート用)
		public Game.Dy.DyConst.Rarity	rarity;					//育成時のレアリティ(エフェクト分け用)
		public string		eventName				= string.Empty;	//育成時のイベント名
	};

	// ---------------------------------------------
	// 称号一覧

	public class NetUserGetTitleList : NetBase {

		/// <summary>
		/// Without an argument, the first page is requested.
		/// </summary>
		public NetUserGetTitleList() : this( 1 )
		{
		}

		public NetUserGetTitleList( int _page ) : base( "user/getTitleList" ) 
		{
			reqPage		= _page;
		}

		public int				reqPage			{ get; set; }
		public int				retMaxPage		{ get; private set; }

		public List<NetTitleData>	retTitleList	{ get; private set; }
		public int				retPage			{ get; private set; }
		public int				retNumPerPage	{ get; private set; }
		public int				retTotalNum		{ get; private set; }

		protected override void DoRequest()
		{
			AddParam( reqPage );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult() 
		{
			base.AnalyzeResult();

			if( onlyCommonResponse ){
				return true;
			}

			// retTitleList stays null when only the common response arrives.
			Dictionary<object, object> aryTitleList		= NextResultArray();

			retTitleList	= new List<NetTitleData>( aryTitleList.Count );

			for( int count = 0; count < aryTitleList.Count; ++ count ) {
				Dictionary<object, object> aryItemData				= GetArrayElement( aryTitleList, count );

				NetTitleData data	= new NetTitleData();
				data.getDate					= GetElementValue<long>( aryItemData, 0 );
				data.titleID					= (int)GetElementValue<long>( aryItemData, 1 );
				data.charaID					= (int)GetElementValue<long>( aryItemData, 2 );
				data.rarity						= (Game.Dy.DyConst.Rarity)(int)GetElementValue<long>( aryItemData, 3 );
				data.eventName					= GetElementValue<string>( aryItemData, 4 );

				retTitleList.Add( data );
			}

			// These paging values follow the title array in the response, so they must be read
			// after the loop.
			retPage						= (int)NextResultValue<long>( 1 );
			retNumPerPage				= (int)NextResultValue<long>( 0 );
			retTotalNum					= (int)NextResultValue<long>( 0 );
			// This is ceiling division: 25 titles at 10 per page gives (25 + 9) / 10 = 3 pages,
			// and 0 titles gives 0.
			retMaxPage					= (retTotalNum + retNumPerPage -1 ) / retNumPerPage;

			return true;
		}
	}
}
