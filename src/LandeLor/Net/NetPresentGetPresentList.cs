using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// プレゼント一覧取得

	/// <summary>
	/// present/getPresentList: reply presentMax, then the presents [presentID, itemID, itemNum, presentDate, limitDate,
	/// presentContent]. Keeps when it was received (server time and game time) for the remaining time display, and the
	/// count as the user's present notice count.
	/// </summary>
	public class NetPresentGetPresentList : NetBase
	{
		public NetPresentGetPresentList() : base( "present/getPresentList" )
		{
			retPresentList = new List<NetPresentData>();
		}

		/** プレゼント一覧 */
		public List<NetPresentData> retPresentList { get; private set; }

		/** 所持できるプレゼントの上限 */
		public int retPresentMax { get; private set; }

		/** 受信時のサーバ時刻（UNIX時間） */
		public long retReceiveServerTime { get; private set; }

		/** 受信時のゲーム時間 */
		public float retReceiveGameTime { get; private set; }

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			retReceiveServerTime = NetState.serverTime;
			retReceiveGameTime = TimeWrapper.time;

			if( onlyCommonResponse ){
				return true;
			}

			retPresentMax = (int)NextResultValue<long>( 0L );

			retPresentList.Clear();
			Dictionary<object, object> aryPresentList = NextResultArray();
			for( int i = 0; i < aryPresentList.Count; ++i ){
				Dictionary<object, object> elem = GetArrayElement( aryPresentList, i );
				NetPresentData data = new NetPresentData();
				data.presentID		= (int)GetElementValue<long>( elem, 0 );
				data.itemID			= (int)GetElementValue<long>( elem, 1 );
				data.itemNum		= (int)GetElementValue<long>( elem, 2 );
				data.presentDate	= GetElementValue<long>( elem, 3 );
				data.limitDate		= GetElementValue<long>( elem, 4 );
				data.presentContent	= GetElementValue<string>( elem, 5, string.Empty );
				retPresentList.Add( data );
			}

			Database.Instance.user.presentNoticeCount = retPresentList.Count;

			return true;
		}
	}
}
