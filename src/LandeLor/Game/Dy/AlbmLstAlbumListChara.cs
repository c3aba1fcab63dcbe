/*
 * Screen flow of the album list for one character. On entry it fetches the album state from the
 * server only when tempDatabase.doRequest is set, and turns the reply into AlbumData entries. It
 * then rebuilds the AlbmLstView and plays its main and then sub appear animations, waiting for
 * each. On exit it plays the leave animations in reverse order. The list is built by merging the
 * server entries for the character with the special event table, so each Friend album lists every
 * episode of its album, marked unlocked or locked.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public partial class AlbumList : AlbumChild
	{
		private AlbmLstView						m_myView;
		private LandeLor.Net.NetSchoolGetAlbum		mNet;
		private int								mCharacterID = -1;
		private List<AlbumData>					albumList = new List<AlbumData>();

		private AlbmLstView myView
		{
			get
			{
				if( m_myView == null ){
					// Cached on first use; m_menuView is expected to be an AlbmLstView.
					m_myView = m_menuView as AlbmLstView;
				}
				return m_myView;
			}
		}

		protected override System.Collections.IEnumerator	ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );
			// The view's close and album callbacks are wired here, after the base setup, so they
			// route to this screen.
			myView.onClickClose		= OnClick_Back;
			myView.onClickAlbum		= OnClick_Album;
		}

		protected override System.Collections.IEnumerator	ExecuteEntryTransition()
		{
			if( tempDatabase.doRequest ) {
				// The flag is cleared before the request, so later entries reuse the last
				// albumList without a new request.
				tempDatabase.doRequest = false;

				if( mNet == null ){
					// The request object is created once and reused for later requests.
					mNet = new LandeLor.Net.NetSchoolGetAlbum();
				}
				yield return StartCoroutine( LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest( mNet ) );
				SetupAlbumList( mNet, albumList );
			}
			// Rebuild starts a coroutine and returns at once, so the loop below waits on isRebuild
			// before any animation starts.
			myView.Rebuild( tempDatabase.characterID, albumList );
			mCharacterID		= tempDatabase.characterID;
			while( myView.isRebuild ){
				yield return null;
			}

			// 表示開始
			myView.AppearMain();
			while( myView.isPlayTransition ){
				yield return null;
			}
			myView.AppearSub();
			while( myView.isPlayTransition ){
				yield return null;
			}

			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.HideTips();
		}

		protected override System.Collections.IEnumerator	ExecuteExitTransition()
		{
			if( IsVisible ){
				// Leaving mirrors the entry: sub first, then main, and nothing is played when the
				// screen is not visible.
				myView.LeaveSub();
				while( myView.isPlayTransition ){
					yield return null;
				}
				myView.LeaveMain();
				while( myView.isPlayTransition ){
					yield return null;
				}
			}
		}

		//-----------------------------------------------------
		// アルバムリストのセットアップ
		//-----------------------------------------------------
		private void			SetupAlbumList( LandeLor.Net.NetSchoolGetAlbum net, List<AlbumData> _albumList )
		{
			var schoolDb = ( LanbeTix.SingletonBehaviour<Database>.Instance ).school;

			// キャラクター関連のイベント抽出
			List<LandeLor.Net.NetAlbumData> eventList = new List<LandeLor.Net.NetAlbumData>();
			// eventList comes back sorted by eventID and limited to entries tied to this
			// character.
			ExtractCharaEvent( net, tempDatabase.characterID, eventList );

			//==========================================================================
			_albumList.Clear();

			//--------------------------------------------------------------------------
			// キャラ作成
			for( int i = 0; i < eventList.Count; i++ ){
				LandeLor.Net.NetAlbumData evt = eventList[i];
				if( evt.mode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
					EpisodeData	epsd		= new EpisodeData( evt.eventID );
					// That album's single episode carries the entry's eventID, which for
					// InCharacter entries equals the character ID.
					epsd.isUnlocked			= true;

					AlbumData album			= new AlbumData();
					album.albumMode			= LandeLor.Net.NetAlbumData.Mode.InCharacter;
					album.episodeList.Add( epsd );

					_albumList.Add( album );
					break;
				}
			}

			//--------------------------------------------------------------------------
			// 思い出作成
			for( int cdbID = 0; cdbID < schoolDb.specialEventData.Length; cdbID++ ){
				SchoolEventData schEvt = schoolDb.specialEventData[cdbID];

				// 解放チェック付き思い出追加
				for( int netID = 0; netID < eventList.Count; netID++ ){
					LandeLor.Net.NetAlbumData evt = eventList[netID];
					if( evt.mode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
						continue;
					}
					if( schEvt.ID == evt.eventID ){
						// アルバム取得
						AlbumData targetAlbum = null;
						for( int id = 0; id < _albumList.Count; id++ ){
							if( _albumList[id].albumMode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
								continue;
							}
							// Matching is by albumID; InCharacter albums are skipped because they
							// have no table album.
							if( _albumList[id].albumID == schEvt.albumID ){
								targetAlbum = _albumList[id];
								break;
							}
						}

						// アルバムが無ければ追加する
						if( targetAlbum == null ){
							// Album created the first time one of its events is found unlocked.
							targetAlbum = new AlbumData();
							targetAlbum.albumMode = LandeLor.Net.NetAlbumData.Mode.Friend;
							targetAlbum.albumID = schEvt.albumID;
							_albumList.Add( targetAlbum );
						}

						// エピソードを追加
						EpisodeData epsd			= new EpisodeData( schEvt.ID );
						epsd.isUnlocked				= true;
						epsd.albumID				= schEvt.albumID;
						epsd.episodeID				= schEvt.episodeID;
						targetAlbum.episodeList.Add( epsd );
					}
				}
			}

			// album テーブルチェック
			for( int alb = 0; alb < _albumList.Count; alb++ ){
				AlbumData album = _albumList[alb];
				if( album.albumMode == LandeLor.Net.NetAlbumData.Mode.InCharacter ){
					continue;
				}
				for( int cdbID = 0; cdbID < schoolDb.specialEventData.Length; cdbID++ ){
					var evt = schoolDb.specialEventData[cdbID];
					if( evt.albumID == album.albumID ){
						EpisodeData ep = null;
						for( int epIdx = 0; epIdx < album.episodeList.Count; epIdx++ ){
							// Presence is checked by episodeID, not event ID.
							if( album.episodeList[epIdx].episodeID == evt.episodeID ){
								ep = album.episodeList[epIdx];
								break;
							}
						}
						if( ep == null ){
							EpisodeData epsd			= new EpisodeData( evt.ID );
							epsd.isUnlocked				= false;
							epsd.albumID				= evt.albumID;
							epsd.episodeID				= evt.episodeID;
							album.episodeList.Add( epsd );
						}
					}
				}

				// リスト並び順
				album.episodeList.Sort( (_x,_y)=>
				{
					// Ascending by episodeID, for example unlocked 2 with locked 1 and 3 becomes
					// 1, 2, 3.
					return	_x.episodeID - _y.episodeID;
				} );
			}
		}
		
		// キャラクタに絡むイベントリスト抽出
		private void			ExtractCharaEvent( LandeLor.Net.NetSchoolGetAlbum _net, int _charaID, List<LandeLor.Net.NetAlbumData> _list )
		{
			_list.Clear();
			var schoolDb = ( LanbeTix.SingletonBehaviour<Database>.Instance ).school;

			for( int i = 0; i < _net.retAlbumList.Count; i++ ){
				LandeLor.Net.NetAlbumData infos = _net.retAlbumList[i];
				// For InCharacter entries eventID is compared with the character ID itself.
				if( ( infos.mode == LandeLor.Net.NetAlbumData.Mode.InCharacter ) && ( infos.eventID == _charaID ) ){
					_list.Add( infos );
				}
				// Any entry whose eventID is a special event is kept only if that event's main
				// character list contains the character; the loop stops at the first table event
				// with that ID.
				for( int j = 0; j < schoolDb.specialEventData.Length; j++ ){
					SchoolEventData evt = schoolDb.specialEventData[j];
					if( evt.ID == infos.eventID ){
						bool flag = false;
						// A missing main character list logs a warning and leaves the entry out.
						if( evt.mainCharacterList == null ){
							UnityEngine.Debug.LogWarning( "not exist event main character list. event id = " + evt.ID );
						}else{
							for( int cid = 0; cid < evt.mainCharacterList.Length; cid++ ){
								if( (int)evt.mainCharacterList[cid] == _charaID ){
									flag = true;
									break;
								}
							}
						}
						if( flag ){
							_list.Add( infos );
						}
						break;
					}
				}
			}

			// 並び順を調整
			_list.Sort( (LandeLor.Net.NetAlbumData _x, LandeLor.Net.NetAlbumData _y)=>
			{
				// Ascending eventID, which decides which InCharacter entry SetupAlbumList meets
				// first.
				return	_x.eventID - _y.eventID;
			} );
		}
	}
}
