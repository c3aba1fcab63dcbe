/*
 * Runs the PvP battle screen. ExecuteStart starts the entry request and loads the "pvp" message
 * bank, the event sound settings and the GameSetting asset. ExecuteEntryTransition waits for that
 * request, loads talk characters and the finisher cutscene, fetches battle info, plays the intro
 * and builds the view. Commands from the view go to Co_RequestBattle, which either hands the turn
 * data to the view or, on a loss, plays a jingle and opens the result menu. The request coroutines
 * share m_net_result, which the transitions poll, and m_charaList, the talk cast of team-offset
 * character IDs with -1 for defeated members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	//バトル画面
	public class Game : MenuBase
	{
		//--------------------------------
		//定数
		private enum ENetResult
		{
			/// <summary>
			/// None before any request and after exit; Working while a request coroutine runs;
			/// Success or Failed once it ends. Only ExecuteExitTransition resets it to None.
			/// </summary>
			None,
			Working,
			Success,
			Failed,
		}

		/// <summary>
		/// Set in ExecuteStart from the joined event's setting assets. PlayBGM, PlaySEInner and
		/// PlayJingle dereference it without a null check, so they are only called after that load.
		/// </summary>
		public OpenEventSoundSetting m_sound_settings
		{
			get; private set;
		}

		//--------------------------------
		//メンバ
		private ENetResult						m_net_result		= ENetResult.None;
		/// <summary>
		/// Reused across requests. Index 0 of retEntryList is read as the leader's team by
		/// GetLeaderCharacter and is passed to the result menu.
		/// </summary>
		private LandeLor.Net.NetPvpGetEntry		m_entryData			= null;
		/// <summary>
		/// Holds characterId + 100 × team index, in entry order. Defeated members are overwritten
		/// with -1 rather than removed, so positions keep lining up with the server's member order.
		/// </summary>
		private List<int>						m_charaList			= null;
		
		private GameView m_myView = null;
		/// <summary>
		/// Returned by Load in Co_LoadSettingAsset and passed back to Unload in ExecuteEnd.
		/// </summary>
		private int m_loadassetHash;									//アセットマネージャから返ってきたHash値保存用
		/// <summary>
		/// Null means a load is still pending, and Co_LoadSettingAsset polls on that.
		/// </summary>
		private Dictionary<string, Object> m_loadedAssets;				//アセットマネージャから受け取ったAssetsのリスト

		private GameSetting						m_gameSetting = null;					//バトル設定
		
		//--------------------------------	
		//プロパティ
		private GameView myView { get
		{ 
			// Cast once from the base class's view and cached; stays null if the view is not a
			// GameView.
			if( null == m_myView )
			{ m_myView = m_menuView as GameView; }
			return m_myView;
		}}

		//--------------------------------
		//private メソッド
		protected override IEnumerator ExecuteSetup()
		{
			// Base setup must finish before the view's callbacks are wired.
			yield return StartCoroutine( base.ExecuteSetup() );	//base method call

			myView.onClickCommand		= this.OnClickCommand;
			myView.onGotoResult			= this.OnGotoResult;
		}
		
		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine( base.ExecuteStart() );
			
			//サーバリクエスト：出撃情報取得
			StartCoroutine( Co_RequestGetEntry() );
			
			//メッセージデータと設定データのロード
			LandeLor.Game.Common.PvpDatabase pdb = Common.Database.Instance.pvp;
			// The message sheet is requested only if the bank is not already loaded; the loop then
			// waits until loading ends.
			if( !LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "pvp" ) )
			{
				Common.MessageLoader.Instance.Request( Common.MessageLoader.eSheet.pvp );
				while( Common.MessageLoader.Instance.IsLoading )
				{
					yield return null;
				}
			}
			
			//設定ファイルのロード
			Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;		//アセットマネージャから受け取ったAssetsのリスト
			// The callback fills assets, and the loop below polls until it is non-null.
			Common.OpenEventSettingAssetManager.Instance.LoadStart(pdb.joinedEventID, (s) => {
				assets = s;
			});
			while( null == assets )
			{
				yield return null;
			}
			m_sound_settings = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;
			
			// Runs last, so the GameSetting asset is on the view before the entry transition.
			yield return StartCoroutine( Co_LoadSettingAsset() );
		}
		 

		//アセットマネージャが返ってきたら
		private IEnumerator Co_AssetloadCallback(UnityEngine.Object[] _loaded)
		{
			// Builds a name-to-object map; two loaded objects with the same name would make Add
			// throw.
			m_loadedAssets = new Dictionary<string, Object>();
			foreach( Object loadObj in _loaded )
			{
				m_loadedAssets.Add( loadObj.name, loadObj );
			}
			yield break;
		}

		//設定ファイルの読み込み開始
		private IEnumerator Co_LoadSettingAsset()
		{
			//アセットマネージャに設定ファイルがあるか問い合わせてリクエスト発行
			while( Common.GameAssetManager.Instance.isLoading )
			{
				yield return null;
			}
			// Cleared so the wait below sees this load's callback and not an earlier map. The
			// callback is assigned before Load so it is in place when loading finishes.
			m_loadedAssets = null;
			Common.GameAssetManager.Instance.loadedCallback = Co_AssetloadCallback;
			m_loadassetHash = Common.GameAssetManager.Instance.Load( Common.GameAssetManager.FileType.MenuSetting, (int)Common.GameAssetManager.MenuSetting.PvP );
			while( null == m_loadedAssets )
			{
				yield return null;
			}
			// If the asset has no "GameSetting" entry, the view receives null.
			if ( ( m_loadedAssets !=null ) && ( m_loadedAssets.ContainsKey("GameSetting") ) )
			{
				m_gameSetting = m_loadedAssets["GameSetting"] as GameSetting;
			}
			myView.gameSetting = m_gameSetting;
		}

		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine( base.ExecuteEnd() );
			m_gameSetting = null;	//クリア
			// The assets being non-null means a load completed, so m_loadassetHash refers to it.
			if ( m_loadedAssets != null )
			{
				m_loadedAssets.Clear();
				Common.GameAssetManager.Instance.Unload(m_loadassetHash,true);
			}
		}
		
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Waits for the entry request from ExecuteStart; both Success and Failed end the wait.
			while( m_net_result == ENetResult.Working )
			{ yield return null; }
			
			// Both short-event characters and the finisher cutscene are loaded before battle info
			// is fetched.
			yield return StartCoroutine( Co_SetupShortEvent() );
			yield return StartCoroutine( Co_SetupFinishEvent() );
			
			
			// Paired with UnRegisterExtraSe in ExecuteExitTransition.
			if( null != m_sound_settings )
			{ OpenEventSoundSetting.RegisterExtraSe( m_sound_settings ); }
			
			LandeLor.Net.NetPvpGetBattleInfo netBattleInfo = null;
			// The callback gets null when the request fails.
			StartCoroutine( Co_RequestGetBattleInfo( (ret) => {
					netBattleInfo = ret;
				} ));
			
			PlayBGM();
			
			GameManager.FadeIn( 0.4f );
			
			// Co_RequestGetBattleInfo sets Working before its first yield, so this loop waits for
			// it.
			while( m_net_result == ENetResult.Working )
			{ yield return null; }
			
			Common.IndicatorController.Instance.HideTips();
			
			// Without battle info the transition ends here and the UI is never built.
			if( netBattleInfo == null )
			{ yield break; }
			
			//開始前の演出とボイス再生。再生終わるまで待ち
			yield return StartCoroutine( Co_StartDefaultEventNoWait() );
			PlaySE( PvpSeID.BattleStart );
			PlayStartVoice( myView.GetVoiceCharaID(netBattleInfo) );
			yield return StartCoroutine( myView.Co_PlayMovie( GameMovieView.MovieId.BattleStart, -1 ) );
			while( IsPlayingVoice(0) )
			{ yield return null; }
			yield return StartCoroutine( Co_CheckEventStop() );
			
			//UI生成開始
			myView.Rebuild( netBattleInfo );
			while( myView.isRebuilding )
			{ yield return null; }
			myView.AppearMain();
			while( m_menuView.isPlayTransition )
			{ yield return null; }
			myView.AppearSub();
			while( m_menuView.isPlayTransition )
			{ yield return null; }
			myView.Refresh( netBattleInfo );
			while( myView.isRefreshing_ )
			{ yield return null; }
		}
		
		protected override IEnumerator ExecuteExitTransition()
		{
			// Leave animations run only if the last request succeeded.
			if( m_net_result == ENetResult.Success )
			{
				myView.LeaveSub();
				while( myView.isPlayTransition ) { yield return null; }
				myView.LeaveMain();
				while( myView.isPlayTransition ) { yield return null; }
			}
			
			if( null != m_sound_settings )
			{ OpenEventSoundSetting.UnRegisterExtraSe( m_sound_settings ); }
			
			m_net_result = ENetResult.None;
			
			// The talk event is finished and awaited before duplicate players and the cutscene
			// instance are unloaded.
			var talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while( talkMgr.IsInFinishShortEvent ) { yield return null; }
			DyScene.Instance.PlayerManager.UnloadDuplicate();

			yield return ShCutSceneEmu.UnloadInstance();
		}


		//--------------------------------
		//public メソッド

		public int GetLeaderCharacter()
		{
			// Requires a successful entry request with at least one entry.
			return m_entryData.retEntryList[ 0 ].formationData.leaderCharaID;
		}


		//--------------------------------
		//コルーチン

		private void SetupCharacterList()
		{
			var talkMgr = DyScene.Instance.TalkManager;
			// Resets the talk cast to the current m_charaList, including its -1 slots.
			talkMgr.Scheduler.ResetCast( m_charaList );
		}

		public IEnumerator Co_StartDefaultEventNoWait()
		{
			var talkMgr = DyScene.Instance.TalkManager;
			SetupCharacterList();
			talkMgr.StartShortEvent();
			yield return null;
		}

		public IEnumerator Co_CheckEventStop()
		{
			var talkMgr = DyScene.Instance.TalkManager;
			// Returns when the short event ends or on the first tap; a tap only stops waiting and
			// does not cancel the event.
			while( talkMgr.IsInShortEvent )
			{
				var ti = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				if( null != ti && DyConst.IsTap( ti ) )
				{
					break;
				}
				yield return null;
			}
		}

		private IEnumerator Co_SetupShortEvent()
		{
			if( m_entryData == null )
			{ yield break; }

			if( 0 >= m_entryData.retEntryList.Count )
			{ yield break; }

			var dd = Common.Database.Instance.dress;

			// Each team fills five slots in charaList, padded with -1. Example: team 0 with
			// members 5 and 7 gives 5, 7, -1, -1, -1; team 1's member 5 becomes 105. charaInfo is
			// not padded. A team with more than five members gets no padding.
			List<int> charaList = new List<int>(10);
			List<DyPlayerManager.CharaLoadInfo> charaInfo = new List<DyPlayerManager.CharaLoadInfo>(10);
			for( int i=0; i<m_entryData.retEntryList.Count; ++i)
			{
				var data = m_entryData.retEntryList[ i ];
				int ofs = 100;
				ofs *= i;
				// Only team 0's characters get the high model.
				bool isHigh = i == 0;
				for( int k=0; k<data.memberList.Count; ++k)
				{
					var chara = data.memberList[ k ];
					// The dress record supplies the owner ID for the load info.
					var cos = dd.GetDbData(chara.wearingDressId);
					DyPlayerManager.CharaLoadInfo ci = new DyPlayerManager.CharaLoadInfo();
					ci.charaId = chara.characterId + ofs;
					ci.ownerId = cos.owner_id;
					ci.weaponId = chara.equipmentWeaponId;
					ci.weaponLv = chara.equipmentWeaponLv;
					ci.costumeId = chara.wearingDressId;
					ci.costumeLv = chara.wearingDressLv;
					ci.isHighModel = isHigh;
					charaInfo.Add( ci );
					charaList.Add( ci.charaId );
				}
				for( int k=data.memberList.Count; k<5; ++k)
				{ charaList.Add( -1 ); }
			}

			var talkMgr = DyScene.Instance.TalkManager;
			talkMgr.LoadShortEvent_PvP( charaList, charaInfo );
			while( talkMgr.IsLoadingShortEvent )
			{ yield return null; }
			yield break;
		}

		public IEnumerator Co_StartEvent( string _sectionName )
		{
			var talkMgr = DyScene.Instance.TalkManager;
			SetupCharacterList();
			talkMgr.SetShortEventSection( _sectionName );
			yield break;
		}

		public IEnumerator Co_StartEventForStop( string _sectionName )
		{
			var talkMgr = DyScene.Instance.TalkManager;
			SetupCharacterList();
			talkMgr.SetShortEventSection( _sectionName );
			yield return StartCoroutine( Co_CheckEventStop() );
		}

		public IEnumerator Co_StartDefeatEvent( string _sectionName, int _team, int _charaID )
		{
			// Example: team 1 and character 12 give ID 112. The cast is reset to that one
			// character, and its first match in m_charaList becomes -1.
			int ofs = 100;
			ofs *= _team;
			int charaID = _charaID + ofs;
			List<int> charaList = new List<int>();
			charaList.Add( charaID );
			//charaListから死亡したキャラを削除しておく
			if( 0 < m_charaList.Count )
			{
				for( int i=0; i<m_charaList.Count; ++i )
				{
					if( charaID == m_charaList[ i ] )
					{
						m_charaList[ i ] = -1;
						break;
					}
				}
			}

			var talkMgr = DyScene.Instance.TalkManager;
			// The voice label uses the raw character ID, without the team offset.
			PlayDeadVoice( _charaID );
			talkMgr.Scheduler.ResetCast( charaList );
			talkMgr.SetShortEventSection( _sectionName );
			yield return StartCoroutine( Co_CheckEventStop() );
		}

		public void CancelEvent()
		{
			var talkMgr = DyScene.Instance.TalkManager;
			talkMgr.CancelShortEvent();
		}

		private IEnumerator Co_SetupFinishEvent()
		{
			yield return ShCutSceneEmu.CoroutineLoadInstance();
		}

		public IEnumerator Co_LoadFinisherEvent( int _charaID )
		{
			var playerMgr = DyScene.Instance.PlayerManager;
			// Loads the cutscene for that player's weapon index.
			var player = playerMgr.GetPlayerScript( _charaID );
			ShCutSceneEmu.Instance.Load( player.WeaponIndex, player );
			while( ShCutSceneEmu.Instance.IsLoading )
			{ yield return null; }
		}

		public IEnumerator Co_PlayFinisherEvent()
		{
			ShCutSceneEmu.Instance.Play();
			while( ShCutSceneEmu.Instance.IsPlaying )
			{ 
				// A skip clears the view's flag and stops waiting; the cutscene is not stopped
				// here.
				if( myView.IsSkip() )
				{ 
					myView.ClearSkipFlag();
					yield break;
				}
				yield return null; 
			}
		}

		public IEnumerator Co_UnloadFinisherEvent()
		{
			ShCutSceneEmu.Instance.Unload();
			yield break;
		}


		//--------------------------------
		//Net
		private IEnumerator Co_RequestGetEntry()
		{
			// Touch group 1 is disabled for the request and re-enabled on both the failure and
			// success paths.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			var pdb = Common.Database.Instance.pvp;
			m_net_result = ENetResult.Working;

			if ( m_entryData == null )
			{ m_entryData = new LandeLor.Net.NetPvpGetEntry( pdb.joinedEventID ); }
			// Users are cleared and re-added each time, player first and enemy second.
			m_entryData.ClearUser();
			m_entryData.AddUser( pdb.playData.playerUserID, false );
			m_entryData.AddUser( pdb.playData.enemyUserID, pdb.playData.enemyIsNPC );

			yield return StartCoroutine( Co_RequestNet( m_entryData ) );

			if( !isLatestRequestNetSuccess )
			{
				m_net_result = ENetResult.Failed;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				yield break;
			}

			// Rebuilt from scratch so a repeated request does not append duplicates.
			if( m_charaList == null )
			{ m_charaList = new List<int>(); }
			m_charaList.Clear();
			if( m_entryData.retEntryList != null )
			{
				for( int i=0; i<m_entryData.retEntryList.Count; ++i )
				{
					// Same offset as Co_SetupShortEvent but without -1 padding, so this list has
					// only real members.
					int ofs = 100;
					ofs *= i;
					var data = m_entryData.retEntryList[i];
					for( int k=0; k<data.memberList.Count; ++k)
					{ m_charaList.Add( data.memberList[k].characterId + ofs ); }
				}
			}
			
			m_net_result = ENetResult.Success;
			myView.SetEntryData( m_entryData.retEntryList );
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}
		

		public IEnumerator Co_RequestGetBattleInfo( System.Action<LandeLor.Net.NetPvpGetBattleInfo> _callback )
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			var pdb = Common.Database.Instance.pvp;
			m_net_result = ENetResult.Working;

			LandeLor.Net.NetPvpGetBattleInfo netGetBattleInfo = new LandeLor.Net.NetPvpGetBattleInfo(pdb.joinedEventID);
			
			yield return StartCoroutine( Co_RequestNet( netGetBattleInfo ) );
			
			if(!isLatestRequestNetSuccess)
			{
				m_net_result = ENetResult.Failed;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				_callback( null );
				yield break;
			}

			if( m_charaList != null )
			{
				// The flat index walks players and members in the same order as m_charaList.
				// Example: if team 0 has 3 members, team 1's first member is index 3. The break
				// leaves only the inner loop.
				int index = 0;
				for( int i=0; i<netGetBattleInfo.retPlayerList.Count; ++i )
				{
					var player = netGetBattleInfo.retPlayerList[i];
					for( int k=0; k<player.memberList.Count; ++k )
					{
						var chara = player.memberList[k];
						if( 0 >= chara.nowHp )
						{ m_charaList[index] = -1; }
						++index;
						if( index >= m_charaList.Count )
						{ break; }
					}
				}
			}
			
			m_net_result = ENetResult.Success;
			_callback( netGetBattleInfo );
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		private IEnumerator Co_RequestBattle(int _command)
		{
			// The indicator is shown and one frame passes before touch is disabled and the request
			// is sent.
			Common.IndicatorController.Instance.Show();

			yield return null;

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			var pdb = Common.Database.Instance.pvp;
			m_net_result = ENetResult.Working;

			LandeLor.Net.NetPvpBattle netBattle = new LandeLor.Net.NetPvpBattle(pdb.joinedEventID);
			netBattle.AddCommand( _command );
			yield return StartCoroutine( Co_RequestNet( netBattle ) );
			
			Common.IndicatorController.Instance.Hide();
			
			if(!isLatestRequestNetSuccess)
			{
				m_net_result = ENetResult.Failed;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				yield break;
			}

			if( netBattle == null )
			{ yield return StartCoroutine( Co_ErrorGotoRoot() ); }

			// On a loss, BGM fades, the lose jingle plays (a tap can stop it) and the result menu
			// opens. Any other result is passed to the view to play the turn.
			if( netBattle.retResult == LandeLor.Net.NetConst.ePvpSideResult.eL )
			{
				//全滅戦は負けになったらここから戻す
				DyScene.Instance.StopBGM( 0.5f );
				PlayJingle( JingleID.Lose );
				yield return StartCoroutine( Co_waitPlayingJingle() );
				OnGotoResult();
			}
			else
			{
				myView.SetNetBattleData( netBattle );
				myView.SetBattleDirUI();
				myView.Battle();
			}
			
			m_net_result = ENetResult.Success;
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}


		//--------------------------------
		//サウンド

		public enum JingleID
		{
			Win,
			Lose,
			Draw,
		}

		public enum PvpSeID
		{
			BattleStart,
			TurnStart,
			Hit,
			Defeat,
			Move,
			Inpact,
			vsBattle,
		}
		
		/// <summary>
		/// Order must match PvpSeID, since PlaySE indexes this array by the enum value.
		/// </summary>
		private static string[] cSE_OTHER_LIST = new string[]
		{
			"SE_BattleStart",
			"SE_Turn",
			"SE_Hit",
			"SE_Defeat",
			"SE_FormationMove",
			"SE_FormationInpact",
			"SE_VS_Battle",
		};
		
		/// <summary>
		/// Indexed directly by weapon type in PlayShotSE; types past the end are ignored.
		/// </summary>
		private static string[] cSE_WEAPON_SHOOT_LIST = new string[]
		{
			"None",
			"SE_ShotRevolver",
			"SE_Shot_Automatic",
			"SE_Shot_AssaultRifle",
			"SE_Shot_SniperRifle",
			"SE_Shot_Laser",
			"SE_Shot_HeavyGun",
			"SE_Shot_Funnel",
			"SE_Shot_Sword",
		};


		/// <summary>
		/// Order must match JingleID; PlayJingle indexes it with no bounds check.
		/// </summary>
		private static string[] cJINGLE_SETTING_STRING_LIST = new string[]
		{
			"Jingle_Win",
			"Jingle_Lose",
			"Jingle_Draw",
		};

		/// <summary>
		/// Result voice numbers; one is picked at random per call.
		/// </summary>
		private static string[] s_resultTable = new string[]
		{
			"0_0081",
			"0_0082",
			"0_0083",
			"0_0084",
		};
		
		/// <summary>
		/// Turn-start voice numbers; one is picked at random per call.
		/// </summary>
		private static string[] s_turnVoiceTable = new string[]
		{
			"0_0003",
			"0_0004",
			"0_0005",
		};

		private void PlayBGM()
		{
			// If the settings have no "BGM_Battle" entry, no BGM is started.
			var data = m_sound_settings.GetSoundSetting( "BGM_Battle" );
			if( null != data )
			{ DyScene.Instance.PlayBGM( data.BgmID, false ); }
		}

		private void PlaySEInner( string _str )
		{
			var data = m_sound_settings.GetSoundSetting( _str );
			// Plays only when the key exists and has a clip.
			if( null != data && null != data.SeClip )
			{ OpenEventSoundSetting.PlaySimple( m_sound_settings, data ); }
		}
		
		public void PlayShotSE( int _wepType )
		{
			int index = _wepType;
			if( index >= cSE_WEAPON_SHOOT_LIST.Length )
			{ return; }
			PlaySEInner( cSE_WEAPON_SHOOT_LIST[index] );
		}
		
		public void PlaySE( PvpSeID _id )
		{
			int index = (int)_id;
			if( index >= cSE_OTHER_LIST.Length )
			{ return; }
			PlaySEInner( cSE_OTHER_LIST[index] );
		}
		
		public void PlayJingle( JingleID jingleId )
		{
			string settingKey = cJINGLE_SETTING_STRING_LIST[(int)jingleId];
			var data = m_sound_settings.GetSoundSetting( settingKey );
			if( null != data )
			{ Common.GameSound.PlayJingle( data.JingleID ); }
		}

		private void StopJingle()
		{
			Common.GameSound.StopJingle();
		}

		private bool IsPlayingJingle()
		{
			return Common.GameSound.IsPlayingJingle();
		}

		/// <summary>
		/// Waits until the first touch counts as a tap.
		/// </summary>
		private IEnumerator CoroutineWaitTap()
		{
			while( true )
			{
				var ti = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				if ( ti != null && DyConst.IsTap( ti ) )
				{ break; }
				yield return null;
			}
		}

		public IEnumerator Co_waitPlayingJingle()
		{
			// A tap stops the jingle early and ends the wait.
			while( IsPlayingJingle() )
			{
				var ti = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				if ( ti != null && DyConst.IsTap( ti ) )
				{ 
					StopJingle(); 
					break;
				}
				yield return null;
			}
		}
		
		
		public void PlayStartVoice( int _charaID )
		{
			//開始2
			PlayVoiceInner( 0, Common.GameSound.MakeCharacterLabel( _charaID, "0_0045" ) );
		}
		public void PlayDeadVoice( int _charaID )
		{
			//戦闘不能
			PlayVoiceInner( 0, Common.GameSound.MakeCharacterLabel( _charaID, "0_0021" ) );
		}
		public void PlayTurnStartVoice( int _charaID )
		{
			//ターン開始
			string voiceNo = s_turnVoiceTable[ Random.Range( 0, s_turnVoiceTable.Length ) ];
			PlayVoiceInner( 0, Common.GameSound.MakeCharacterLabel( _charaID, voiceNo ) );
		}
		public void PlayResultVoice( int _charaID, int _rank )
		{
			//戦闘終了
			string voiceNo = s_resultTable[ Random.Range( 0, s_resultTable.Length ) ];
			PlayVoiceInner( 0, Common.GameSound.MakeCharacterLabel( _charaID, voiceNo ) );
		}

		private void PlayVoiceInner( 
			int _index, 
			string _label )
		{
			Common.GameSound.PlayVoice( _index, Common.GameSound.VoiceGroupID.Battle, _label, 1.0f );
		}
		
		public bool IsPlayingVoice( int _index )
		{
			return Common.GameSound.IsPlayingVoice( _index );
		}


		//--------------------------------
		//コールバック
		public void OnClickCommand( int _command )
		{
			// Each command starts a separate request coroutine, which sets m_net_result while it
			// runs.
			StartCoroutine( Co_RequestBattle( _command ) );
		}

		public void OnGotoLockerRoom()
		{
			DyScene.Instance.MenuTransition( Common.UIAssetManager.Type.PvpRootMenu, true, null );
		}

		public void OnGotoResult()
		{
			LandeLor.Net.NetPvpEntryData netPvpEntryData = null;
			// With no entries, the result menu receives an array holding null.
			if( m_entryData != null && 0 < m_entryData.retEntryList.Count )
			{
				netPvpEntryData = m_entryData.retEntryList[ 0 ];
			}
			DyScene.Instance.MenuTransition( Common.UIAssetManager.Type.PvpResult, true, new object[]{ netPvpEntryData } );
		}


		/// <summary>
		/// バトル情報不正エラー時のゲーム終了処理
		/// ※結果画面へ遷移する時NET/ResultExecutorでチェックしている内容なので合わせて変更すること
		/// </summary>
		private IEnumerator Co_ErrorGotoRoot()
		{
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "pvp" );
			string message = string.Empty;
			// If the bank is missing, the popup shows an empty message.
			if( msgBank != null ) message = msgBank.GetMessageByLabel( "pvp_battle_terminate_error" );
			var popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle( Common.PopupWindow.WindowType.Body, Common.PopupWindow.ButtonType.Single );
			popup.SetupButtonText( Common.PopupWindow.ButtonTextType.Yes );
			popup.SetupText( string.Empty, message );
			// The handler clears itself when the popup closes.
			popup.onClosed = () => {
				popup.onClosed = null;
			};
			popup.Open();
			while( popup.visible ) yield return null;

			LandeLor.Game.Common.PvpDatabase pdb = Common.Database.Instance.pvp;
			// 途中離脱を申請(結果を受け取らなかった場合にサーバー側でPVP戦闘後データの消去をする為)
			yield return StartCoroutine( Co_RequestNet( new LandeLor.Net.NetPvpBattleEnd( pdb.joinedEventID ) ) );

			OnGotoLockerRoom();
		}

		/// <summary>
		/// 通信例外エラーの場合に呼び出される
		/// ※エラーハンドリング処理のため必要以上にコードを長くしないこと
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError( LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net )
		{
			// 現在 Indicator とかかぶらせない
			while( !LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.isCompleted ) yield return null;

			// Only these two codes are handled; any other code does nothing here.
			switch( _returnCode )
			{
				case LandeLor.Net.NetConst.ReturnCode.PVP_BATTLE_END_WAIT_RESULT: // バトル終了申請中は結果画面へ
					OnGotoResult();
					break;
				case LandeLor.Net.NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
					yield return StartCoroutine( Co_ErrorGotoRoot() );
					break;
			}
		}
	}

	//バトル設定のアセット（ゲームバランスに掛かわる部分のみ）
	//テーブルで設定している項目はスクリプタブルオブジェクトに不要！
	public class GameSetting : ScriptableObject
	{
		/// <summary>
		/// HP bar colour thresholds, as percentages; both default to 0.
		/// </summary>
		public int 		hpBarGreenPer					= 0;		//緑の割合
		public int 		hpBarOrengePer					= 0;		//橙の割合
		/// <summary>
		/// Wait after a dodge when an animation is playing; skipWait is used in every other case.
		/// </summary>
		public float    animationSkipWait				= 0.7f;		//アニメ再生時の振動→回避後の猶予時間
		public float    skipWait						= 0.1f;		//上記以外の場合の回避後の猶予時間
		/// <summary>
		/// These lists of int IDs are empty by default and are filled in the asset.
		/// </summary>
		public List<int> frontBattleEffectList			= new List<int>();		//正面通常弾の端末依存エフェクトリスト
		public List<int> sideAttackBattleEffectList		= new List<int>();		//側面攻撃弾の端末依存エフェクトリスト
		public List<int> concurrentBattleEffectList		= new List<int>();		//並攻撃弾の端末依存エフェクトリスト
		public List<int> sideDefenseBattleEffectList	= new List<int>();		//側面防御弾の端末依存エフェクトリスト
		public List<int> backBattkeEffectList			= new List<int>();		//背後防御弾の端末依存エフェクトリスト
		public List<int> finisherEffectList				= new List<int>();		//撃墜の端末依存エフェクトリスト
	}
}
