/*
 * Runs the quest selection menu. ExecuteStart starts two coroutines. One sends the startup
 * requests in sequence: quest list, event quest list, event banner list. The other loads a button
 * texture for each entry that the first puts on a shared queue. ExecuteEntryTransition polls the
 * network state, then rebuilds the view from both quest lists and plays the appear transitions.
 * ExecuteEnd signals the texture loader and waits for it to dispose its handles. A tapped quest is
 * stored in the school database's sortie data and routed by quest type and event ID to the next
 * menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using UnityEngine;
using UnityEngine.Events;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class QuestSelect : QuestMenuBase
	{
		/// <summary>
		/// One queued texture request; the type, event ID and enable flag go to GetQuestButtonResNo
		/// to choose the resource number.
		/// </summary>
		public class loadQuestButtonTex
		{
			public DyConst.QuestType m_questType;
			public int m_subVal1;
			public bool m_enable;

			public loadQuestButtonTex( DyConst.QuestType _questType, int _val, bool _enable )
			{
				m_questType = _questType;
				m_subVal1 = _val;
				m_enable = _enable;
			}
		}

		// クエスト画面全体の制御
		QstSelView 						m_myView;
		/// <summary>
		/// The cast is retried on each access for as long as it yields null, which happens while
		/// m_menuView is not a QstSelView.
		/// </summary>
		QstSelView						myView			{
			get
			{
				if (m_myView == null) {
					m_myView = m_menuView as QstSelView;
				}
				return m_myView;
			}
		}

		/// <summary>
		/// These three are set only after all startup requests succeed, so they stay null after a
		/// failure and must not be read then.
		/// </summary>
		NetEventGetEventQuest   		m_net_getEventQuest;
		NetEventGetEventList    		m_net_getEventList;
		NetBattleGetQuest				m_net_getQuest;
		/// <summary>
		/// Filled by co_networking_on_menu_startup and drained by co_load_quest_btn_tex, at most
		/// one entry per frame.
		/// </summary>
		Queue<loadQuestButtonTex> m_queueLoadQuestButton = new Queue<loadQuestButtonTex>();
		List<TexHandle> 				m_loadedQuestBtnTexHandles;

		/// <summary>
		/// Handle of the running loader; the loader sets it to null once its textures are disposed,
		/// and ExecuteEnd waits for that.
		/// </summary>
		IEnumerator						m_task_load_quest_btn_tex = null;
		/// <summary>
		/// Stop request for the loader, set by ExecuteEnd.
		/// </summary>
		bool							m_b_signal_end_task_load_quest_btn_tex = false;


		enum eNetResult
		{
			None,
			Working,
			Success,
			Fail,
		};

		/// <summary>
		/// Polled by ExecuteEntryTransition: Working while the requests run, then Success or Fail.
		/// </summary>
		eNetResult						m_e_netresult_on_menu_start = eNetResult.None;


		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			
			myView.touchQuest = OnClick_Quest;
		}
		
		protected override IEnumerator ExecutePreTransition()
		{
			yield break;
		}
		
		protected override IEnumerator ExecutePostTransition()
		{
			yield break;
		}
		
		protected override IEnumerator ExecuteStart()
		{
			// Resetting the stop flag keeps the new loader from exiting at once after an earlier
			// ExecuteEnd set it. The loader starts before the network coroutine so it can take
			// queue entries as soon as they appear.
			m_b_signal_end_task_load_quest_btn_tex  = false;
			m_task_load_quest_btn_tex = co_load_quest_btn_tex();
			StartCoroutine( m_task_load_quest_btn_tex );
			// Set before the network coroutine starts, so the entry transition never reads a
			// Success or Fail left from an earlier visit.
			m_e_netresult_on_menu_start = eNetResult.Working;
			StartCoroutine(co_networking_on_menu_startup());
			// Menu遷移が死んだ後のクリア処理
			SingletonBehaviour<Database>.Instance.school.ClearReturnMenuFromShooter();
			SingletonBehaviour<Database>.Instance.school.sortieData.ClearAll();
			SingletonBehaviour<Database>.Instance.school.joinOpenEventData.Clear();
			
			// 戻るボタンを有効に
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.isEnableBackButton = true;
			
			yield return StartCoroutine(base.ExecuteStart());
		}
		
		protected override IEnumerator ExecuteEntryTransition()
		{
			// ネット通信が終わるまで停止
			while (m_e_netresult_on_menu_start == eNetResult.Working)
			{
				yield return null;
			}

			// 失敗した場合
			if( m_e_netresult_on_menu_start != eNetResult.Success )
			{
				// On failure the menu is left without a rebuild or appear transitions.
				yield break;
			}
			
			// Main quests come from the first request and event quests from the second;
			// transitions wait until the view finishes rebuilding.
			myView.Rebuild(m_net_getQuest.retQuestList, m_net_getEventQuest.retQuestList);
			
			while (myView.isRebuilding) {
				yield return null;
			}
			
			// トランジション開始
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.slideMgr.Appear();

			myView.AppearMain();
			while (myView.isPlayTransition) {
				yield return null;
			}
			
			// The voice plays between the main and sub appear animations, once the main one has
			// ended.
			DyUtility.PlaySequenceVoice(transitionName);
			
			myView.AppearSub();
			while (myView.isPlayTransition) {
				yield return null;
			}
			
			// トランジション終了
		}
		
		protected override IEnumerator ExecuteEnd()
		{
			m_b_signal_end_task_load_quest_btn_tex = true;

			// The base end runs only after the loader has finished its in-flight loads and
			// disposed every handle. If no loader is running, this loop passes at once.
			while( m_task_load_quest_btn_tex != null )
			{
				yield return null;
			}

			yield return StartCoroutine(base.ExecuteEnd());
		}
		
		/// <summary>
		/// クエスト画面用の通信
		/// </summary>
		IEnumerator co_networking_on_menu_startup()
		{
			// Each request runs only if the previous one succeeded; any failure stops the chain
			// and marks Fail.
			m_e_netresult_on_menu_start = eNetResult.Working;
			m_net_getQuest         = null;
			m_net_getEventQuest    = null;
			m_net_getEventList     = null;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// クエストバナーリストへの通信
			NetBattleGetQuest net_getQuest = new NetBattleGetQuest();
			yield return StartCoroutine(Co_RequestNet(net_getQuest));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// クエスト画像リストを登録
			foreach( var qd in net_getQuest.retQuestList  ){

				// Regular quests pass their unlocked flag, while event quests below are always
				// enabled. Entries are queued right away, so textures can start loading even if a
				// later request fails.
				loadQuestButtonTex loadQBtn = new loadQuestButtonTex( qd.questType, qd.eventID, qd.UnlockedFlag );
				m_queueLoadQuestButton.Enqueue(loadQBtn);
			}

			// イベントクエストリストへの通信
			NetEventGetEventQuest net_getEvQuest = new NetEventGetEventQuest();
			yield return StartCoroutine(Co_RequestNet(net_getEvQuest));	// 通信終了を待つ
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// クエスト画像リストを登録(イベント)
			foreach (var qd in net_getEvQuest.retQuestList)
			{
				loadQuestButtonTex loadQBtn = new loadQuestButtonTex(qd.questType, qd.eventID, true);
				m_queueLoadQuestButton.Enqueue(loadQBtn);
			}

			// イベントバナーリストへの通信
			NetEventGetEventList net_getEventList = new NetEventGetEventList();
			net_getEventList.reqSceneType = BannerSceneType.Battle;	// クエスト画面
			yield return StartCoroutine(Co_RequestNet(net_getEventList));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			m_net_getEventList  = net_getEventList;
			m_net_getEventQuest = net_getEvQuest;
			m_net_getQuest      = net_getQuest;

			m_e_netresult_on_menu_start = eNetResult.Success;
		}

		/// <summary>
		/// クエストボタンイメージの読み込みタスク
		/// </summary>
		IEnumerator co_load_quest_btn_tex()
		{
			m_loadedQuestBtnTexHandles = new List<TexHandle>();

			while( m_b_signal_end_task_load_quest_btn_tex == false )
			{
				// Only one request is dequeued per frame. Entries still queued when the stop
				// signal arrives are not loaded.
				if( m_queueLoadQuestButton.Count > 0 ){

					loadQuestButtonTex ldBtn = m_queueLoadQuestButton.Dequeue();

					int resNo = DyUtility.GetQuestButtonResNo( ldBtn.m_questType, ldBtn.m_subVal1, ldBtn.m_enable );
					TexHandle texHandle = SingletonBehaviour<TextureLoader>.Instance.Load( TextureLoader.TextureType.QuestButton,(int)( ldBtn.m_questType ), resNo );
					m_loadedQuestBtnTexHandles.Add(texHandle);
				}
				yield return null;
			}


			bool bEndLoading = false;

			// ロード完了まで待つ
			while(!bEndLoading )
			{
				bEndLoading = true;

				for( int i = 0 ; i < m_loadedQuestBtnTexHandles.Count ; i++ )
				{
					TexHandle texHandle = m_loadedQuestBtnTexHandles[i];
					if (texHandle.isLoading) {
						yield return null;
						bEndLoading = false;
						break;
					}
				}
			}

			// ロード済み分も解放
			for (int i = 0; i < m_loadedQuestBtnTexHandles.Count; ++i) {
				TexHandle texHandle = m_loadedQuestBtnTexHandles[i];
				texHandle.Dispose();
			}

			// Clearing this releases the wait in ExecuteEnd.
			m_task_load_quest_btn_tex = null;

			yield break;
		}
		
		void OnClick_Event(int questType, int eventID)
		{

		}

		/// <summary>
		/// クエスト選択
		/// </summary>
		void OnClick_Quest(int questType, int eventID)
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			DyConst.QuestType qt = (DyConst.QuestType)questType;

			// PvPだけEventIDを入れない
			if( qt != DyConst.QuestType.VS )
			{
				sdb.joinOpenEventData.EventID = eventID;
			}

			// Every type except VS writes questType and eventID into sortie data before its
			// transition; VS passes eventID as a transition argument instead.
			switch (qt) {
				// 大型イベント
				case DyConst.QuestType.BigEvent:
				{
					sdb.sortieData.playAreaID.questType = questType;
					sdb.sortieData.playAreaID.eventID = eventID;

					// An event ID not listed here causes no transition, although sortie data has
					// already been written.
					switch (eventID) {
						case 1001:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1001AreaSelect);
							break;
						}
						case 1011:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1011Select);
							break;
						}
						case 1021:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1021RootMenu);
							break;
						}
						case 1041:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1041RootMenu);
							break;
						}
						case 1051:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1051RootMenu);
							break;
						}
						case 1061:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1061RootMenu);
							break;
						}
						case 1071:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1071RootMenu);
							break;
						}
						case 1081:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1081RootMenu);
							break;
						}			
						case 1091:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1091RootMenu);
							break;
						}
						case 1101:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1101RootMenu);
							break;
						}
						case 1111:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1111RootMenu);
							break;
						}
						case 1121:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1121RootMenu);
							break;
						}
						case 1131:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1131RootMenu);
							break;
						}
						case 1141:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1141RootMenu);
							break;
						}
						case 1151:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1151RootMenu);
							break;
						}
						case 1161:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1161RootMenu);
							break;
						}
					}
					break;
				}
				// ピックアップガチャ
				case DyConst.QuestType.PickUp:
				{
					sdb.sortieData.playAreaID.questType = questType;
					sdb.sortieData.playAreaID.eventID = eventID;

					switch (eventID) {
						case 3001:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvPic3001RootMenu, false);
							break;
						}
						case 3002:
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.EvPic3002RootMenu, false);
							break;
						}
						default:
							// Other pickup IDs get their next menu from the event's setting asset,
							// which loads asynchronously.
							StartCoroutine(co_evpic_next_transition(eventID));
							break;
					}
					break;
				}
				// キャラクター専用クエスト
				case DyConst.QuestType.Chara:
				{					
					sdb.sortieData.playAreaID.questType = questType;		// クエストタイプ
					sdb.sortieData.playAreaID.eventID = eventID;			// 章
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ChrQstSelect, false);
					break;
				}
				case DyConst.QuestType.VS:
				{
					Singleton<IndicatorController>.Instance.ShowTips(-1);
					DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpRootMenu, true, eventID);
					break;
				}
				default:
				{
					sdb.sortieData.playAreaID.questType = questType;		// クエストタイプ
					sdb.sortieData.playAreaID.eventID = eventID;			// 章
					DyScene.Instance.MenuTransition(UIAssetManager.Type.StageSelect, false);
					break;
				}
			}
		}

		IEnumerator co_evpic_next_transition(int _eventId)
		{
			// Touch stays disabled while the asset loads and is re-enabled afterwards, whether or
			// not a transition happened.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			bool bEnd = false;
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;

			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(_eventId
				, (OpenEventSettingAssetManager.openEventSettingAssets s)=>
				{
					assets = s;
					bEnd = true;
				});

			while( bEnd == false ) yield return null;

			// There is no transition when no asset came back or when the setting's main menu name
			// maps to UNDEFINED.
			if( assets != null )
			{
				EventPic.EventPicSetting picSetting = assets.GetAssetObject("EventPicSetting") as EventPic.EventPicSetting;
				UIAssetManager.Type nextMenu = EventPic.EventPicCommon.ToUIAssetType(picSetting.MainMenuAssetName);
				if( nextMenu != UIAssetManager.Type.UNDEFINED )
				{
					DyScene.Instance.MenuTransition(nextMenu, false);
				}
			}
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}
	}
}
