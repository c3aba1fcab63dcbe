//----------------------------------------------------------------------
// 制服図鑑アルバム再生
//----------------------------------------------------------------------
using System.Collections;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	//----------------------------------------------------------------------
	// 制服図鑑アルバム再生
	//----------------------------------------------------------------------
	public class AlbmRplyView : UIObject
	{
		//------------------------------------------------
		// メンバー
		//------------------------------------------------
		bool				m_isSkipDemo;
		/// <summary>
		/// True while Co_EventDemo runs; read through isPlayingDemo.
		/// </summary>
		bool				m_isExecuteDemo;
		NetAlbumData.Mode	m_albumMode = NetAlbumData.Mode.Friend;
		int					m_eventID = -1;

		//--------------------------------------------------------------
		// プロパティ
		//--------------------------------------------------------------
		public	bool					isPlayingDemo { get { return m_isExecuteDemo; } }

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			var talkMgr		= DyScene.Instance.TalkManager;
			// Clearing finishes any running short event and keeps the refresh count raised until
			// it has fully finished.
			talkMgr.FinishShortEvent();
			while( talkMgr.IsInFinishShortEvent ) {
				yield return null;
			}
			SubRefreshCount();
		}

		/// <summary>
		/// Must be called before Rebuild, which reads the mode and ID.
		/// </summary>
		public void SetEventID( NetAlbumData.Mode _albumMode, int _eventID )
		{
			m_albumMode			= _albumMode;
			m_eventID			= _eventID;
		}

		//--------------------------------------------------------------
		// ビュー操作
		//--------------------------------------------------------------
		public	void	Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}

		private IEnumerator			Co_Rebuild()
		{
			// isRefreshing_ stays true until the short event has loaded; the skip flag is reset so
			// a skip from an earlier demo does not carry over.
			isRefreshing_		= true;
			m_isSkipDemo		= false;

			var talkMgr		= DyScene.Instance.TalkManager;
			if( m_albumMode == NetAlbumData.Mode.InCharacter ) {
				// キャラクタトーク系
				var charaList	= new System.Collections.Generic.List<int>();
				// In character mode the event ID is used as the character ID in a one-element list
				// for the Entrance short event.
				charaList.Add( m_eventID );
				talkMgr.LoadShortEvent( DyTalkManager.eShortEvent.Entrance, charaList, 0, 0 );
			} else if( m_albumMode == NetAlbumData.Mode.Friend ) {
				// 思い出
				talkMgr.LoadShortEvent_SpecialEvent( m_eventID );
			}
			while( talkMgr.IsLoadingShortEvent ) {
				yield return null;
			}

			isRefreshing_		= false;
		}

		//--------------------------------------------------------------
		// 演出系
		//--------------------------------------------------------------
		public	void	EventDemo()
		{
			StartCoroutine( Co_EventDemo() );
		}
		private IEnumerator	Co_EventDemo()
		{
			// The skip flag is not reset here, so NotifySkip called after Rebuild but before
			// EventDemo makes the demo skip at once.
			m_isExecuteDemo		= true;

			var talkMgr		= DyScene.Instance.TalkManager;
			talkMgr.StartShortEvent();
			while( !m_isSkipDemo && talkMgr.IsInShortEvent ) {
				yield return null;
			}

			// The skip is passed on only if the event is still running; the loop below then waits
			// for the event to end in either case.
			if( m_isSkipDemo && talkMgr.IsInShortEvent ) {
				talkMgr.SkipSpecialEvent();
			}

			// 演出終わるの待つ
			while( talkMgr.IsInShortEvent  ) {
				yield return null;
			}

			m_isExecuteDemo		= false;
		}

		public void NotifySkip()
		{
			// Only sets the flag; Co_EventDemo acts on it on its next frame.
			m_isSkipDemo		= true;
		}
	}
}
