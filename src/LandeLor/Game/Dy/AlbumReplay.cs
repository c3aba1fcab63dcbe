/*
 * Plays an album event demo as a menu screen, marks it played on the server, and returns to the
 * previous screen. ExecuteEntryTransition reads the mode and ID from TransitionArgs, fades,
 * rebuilds the view and starts Co_Execute. The play-flag request runs alongside the demo, and both
 * are awaited before fading back. OnClick_OK skips a demo that is playing.
 */
using System.Collections;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 制服図鑑アルバム・閲覧
	/// </summary>
	public class AlbumReplay : MenuBase
	{
		AlbmRplyView					m_myView;

		NetAlbumData.Mode				m_albumType = NetAlbumData.Mode.Friend;
		int								m_eventID = -1;

		AlbmRplyView					myView
		{
			get
			{
				if( m_myView == null ){
					m_myView = m_menuView as AlbmRplyView;
				}
				return m_myView;
			}
		}

		protected override System.Collections.IEnumerator	ExecuteEnd()
		{
			DyScene.Instance.MenuBG.isShow		= true;
			yield return StartCoroutine( base.ExecuteEnd() );
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// TransitionArgs[0] must hold the mode as a boxed int and [1] the event or character
			// ID; any other boxed type makes these unboxing casts throw.
			m_albumType			= (NetAlbumData.Mode)(int)TransitionArgs[0];
			m_eventID			= (int)TransitionArgs[1];

			GameManager.FadeOut( 0.4f );
			while( GameManager.IsFading() ){
				yield return	null;
			}

			myView.SetEventID( m_albumType, m_eventID );
			myView.Rebuild();
			while( myView.isRefreshing_ ){
				yield return	null;
			}

			StartCoroutine( Co_Execute() );
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		IEnumerator	Co_Execute()
		{
			DyScene.Instance.MenuBG.isShow = false;

			GameManager.FadeOut( 0.4f );
			while( GameManager.IsFading() ){
				yield return null;
			}
			if( m_albumType == NetAlbumData.Mode.InCharacter ){
				GameManager.FadeIn( 0.4f );
			}

			myView.EventDemo();

			// 再生済みフラグ送信
			LandeLor.Net.NetBase reqNet = null;
			// Only InCharacter and Friend build a play-flag request; any other mode leaves reqNet
			// null when it reaches Co_RequestNet.
			if( m_albumType == NetAlbumData.Mode.InCharacter ){
				reqNet = new NetSchoolUpdCharAlbumPlayFlag() { reqCharacterID = m_eventID };
			} else if( m_albumType == NetAlbumData.Mode.Friend ){
				reqNet = new NetSchoolUpdEventAlbumPlayFlag() { reqEventID = m_eventID };
			}
			var coNet			= StartCoroutine( Co_RequestNet( reqNet ) );

			// 演出待ち
			while( myView.isPlayingDemo ){
				yield return null;
			}
			yield return coNet;

			DyScene.Instance.MenuBG.isShow = true;

			// フェード
			GameManager.FadeIn( 0.4f );
			while( GameManager.IsFading() ) {
				yield return null;
			}

			// 前の画面に戻る
			DyScene.Instance.PrevTransition( false, null );
		}

		//--------------------------------------------------------------
		// クリックイベント
		//--------------------------------------------------------------
		public void OnClick_OK()
		{
			if( myView.isPlayingDemo ){
				myView.NotifySkip();
			}
		}
	}
}
