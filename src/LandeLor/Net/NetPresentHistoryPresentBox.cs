/*
 * Asks for one page of the present history. The reply is read in order: the returned page, the
 * page count, a text for the period covered, then the history entries into retHistoryList.
 */
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// プレゼント履歴取得

	/// <summary>
	/// present/historyPresentBox: params the page; reply page, maxPage, the period text (how many days the history
	/// covers), then the history [historyDate, historyType, presentDate, presentMessage, itemID, quantity].
	/// </summary>
	public class NetPresentHistoryPresentBox : NetBase
	{
		/// <summary>
		/// The page is kept in reqPage, which DoRequest sends as the only parameter. The list is
		/// allocated once here and refilled by each reply.
		/// </summary>
		public NetPresentHistoryPresentBox( int page ) : base( "present/historyPresentBox" )
		{
			reqPage = page;
			retHistoryList = new List<NetPresentHistoryData>();
			retHistoryPeriodDayText = string.Empty;
		}

		/** ページ */
		public int reqPage { get; set; }

		/** ページ */
		public int retPage { get; private set; }

		/** 最大ページ */
		public int retMaxPage { get; private set; }

		/** 履歴の期間（日数の表示） */
		public string retHistoryPeriodDayText { get; private set; }

		/** 履歴 */
		public List<NetPresentHistoryData> retHistoryList { get; private set; }

		protected override void DoRequest()
		{
			AddParam( reqPage );

			base.DoRequest(	);
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// A common-only reply keeps the previous page values and entries.
			if( onlyCommonResponse ){
				return true;
			}

			// Missing page values default to 0, and a missing period text to empty.
			retPage = (int)NextResultValue<long>( 0L );
			retMaxPage = (int)NextResultValue<long>( 0L );
			retHistoryPeriodDayText = NextResultValue<string>( string.Empty );

			retHistoryList.Clear();
			Dictionary<object, object> aryHistoryList = NextResultArray();
			for( int i = 0; i < aryHistoryList.Count; ++i ){
				Dictionary<object, object> elem = GetArrayElement( aryHistoryList, i );
				NetPresentHistoryData data = new NetPresentHistoryData();
				data.historyDate	= GetElementValue<long>( elem, 0 );
				// Item 1 becomes PresentHistoryType by a plain cast; item 5, the quantity, is
				// stored in itamQuantity.
				data.historyType	= (PresentHistoryType)GetElementValue<long>( elem, 1 );
				data.presentDate	= GetElementValue<long>( elem, 2 );
				data.presentMessage	= GetElementValue<string>( elem, 3 );
				data.itemID			= (int)GetElementValue<long>( elem, 4 );
				data.itamQuantity	= (int)GetElementValue<long>( elem, 5 );
				retHistoryList.Add( data );
			}

			return true;
		}
	}
}
