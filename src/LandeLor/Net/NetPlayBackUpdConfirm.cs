/*
 * Builds the playback/updConfirm request. Callers queue (cut scene type, id) pairs through
 * AddUpdateCutScene before sending, and DoRequest writes them out as one array parameter.
 */
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// カットシーン確認済み更新

	/// <summary>playback/updConfirm: params the cut scenes seen, a list of [cutSceneType, cutSceneID]; common reply only.</summary>
	public class NetPlayBackUpdConfirm : NetBase
	{
		/** 確認済みにするカットシーン */
		private readonly List<KeyValuePair<CutSceneType, int>> mCutSceneList = new List<KeyValuePair<CutSceneType, int>>();

		public NetPlayBackUpdConfirm() : base( "playback/updConfirm" )
		{
		}

		/** 確認済みにするカットシーンを追加する */
		public void AddUpdateCutScene( CutSceneType cutSceneType, int cutSceneID )
		{
			mCutSceneList.Add( new KeyValuePair<CutSceneType, int>( cutSceneType, cutSceneID ) );
		}

		protected override void DoRequest()
		{
			// AddArray runs even when no pair was queued.
			List<object> aryCutScene = AddArray();
			for( int i = 0; i < mCutSceneList.Count; ++i ){
				List<object> elem = AddArrayElement( aryCutScene );
				// Each pair becomes a two-item element: the type cast to its int value first, then
				// the id.
				elem.Add( (int)mCutSceneList[i].Key );
				elem.Add( mCutSceneList[i].Value );
			}

			base.DoRequest(	);
		}
	}
}
