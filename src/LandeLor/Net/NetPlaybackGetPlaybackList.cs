/*
 * Reads the playback/getPlaybackList reply into three lists. The quest, event and princess cut
 * scenes come from consecutive result arrays, in that order. The lists are created once in the
 * constructor and cleared on each read.
 */
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// 再生リスト取得

	/// <summary>
	/// playback/getPlaybackList: reply the cut scenes of the quests, of the events and of the princesses, each a list of
	/// [cutSceneType, cutSceneID, isNew].
	/// </summary>
	public class NetPlaybackGetPlaybackList : NetBase
	{
		public NetPlaybackGetPlaybackList() : base( "playback/getPlaybackList" )
		{
			retQuestList = new List<NetCutSceneData>();
			retEventList = new List<NetCutSceneData>();
			retPrincessList = new List<NetCutSceneData>();
		}

		/** クエストのカットシーン */
		public List<NetCutSceneData> retQuestList { get; private set; }

		/** イベントのカットシーン */
		public List<NetCutSceneData> retEventList { get; private set; }

		/** プリンセスのカットシーン */
		public List<NetCutSceneData> retPrincessList { get; private set; }

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// A common-only reply leaves the lists as they were, without clearing them.
			if( onlyCommonResponse ){
				return true;
			}

			ReadList( retQuestList );
			ReadList( retEventList );
			ReadList( retPrincessList );

			return true;
		}

		private void ReadList( List<NetCutSceneData> list )
		{
			list.Clear();
			Dictionary<object, object> aryList = NextResultArray();
			// A missing array leaves this list empty, because it was cleared just above.
			if( aryList == null ){
				return;
			}
			for( int i = 0; i < aryList.Count; ++i ){
				Dictionary<object, object> elem = GetArrayElement( aryList, i );
				NetCutSceneData data = new NetCutSceneData();
				data.cutSceneType	= (int)GetElementValue<long>( elem, 0 );
				data.cutSceneID		= (int)GetElementValue<long>( elem, 1 );
				// A missing third item defaults to 0 and so reads as not new; any nonzero value
				// reads as new.
				data.isNew			= ( GetElementValue<long>( elem, 2, 0L ) != 0 );
				list.Add( data );
			}
		}
	}
}
