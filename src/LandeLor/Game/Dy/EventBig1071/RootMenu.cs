/*
 * Drives the top screen of an event menu. When it starts, a background coroutine fetches event,
 * progress and character-condition data from the server while the event's text bank and
 * sound-setting assets load. The entry transition waits for that request chain before filling the
 * view. The shared state m_e_netresult_on_menu_start gates both transitions, so on failure no view
 * content, back-button binding or panel slide-in happens. Button handlers open sub-menus,
 * description popups, or a character-select then confirm flow that starts the active event. Exit
 * clears the back handler, slides panels out according to the destination and unregisters the
 * extra sound effects.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LandeLor.Game.Dy.EventCommon;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class RootMenu : BaseMenu
	{
		//-----------------------------------------------------------------------------------------
		//	Constants/enums/const-classes:

		private enum eNetResult
		{
			None	= 0,
			Working	= 1,
			Success	= 2,
			Fail	= 3,
		}

		//-----------------------------------------------------------------------------------------
		//	Members:

		private OpenEventSoundSetting	m_sound_settings	 = null;
		/// <summary>
		/// Progress of the startup request chain. It stays None until ExecuteStart launches the
		/// chain, is Working while requests run, then ends as Success or Fail.
		/// </summary>
		private eNetResult 				m_e_netresult_on_menu_start = eNetResult.None;

		/// <summary>
		/// Assigned only after every startup request has succeeded, so it is non-null whenever the
		/// state is Success.
		/// </summary>
		private NetEventGetSengokuInfo	m_netSengokuInfo	= null;

		//-----------------------------------------------------------------------------------------
		//	Implements:

		public RootMenu()
			: base()
		{
			;
		}

		/// <summary>
		/// Casts the base view to RootMenuView on first use and caches it; it is null if the base
		/// view is of another type.
		/// </summary>
		private RootMenuView	myView	 { 
			get { 
				if (m_myView == null) { 
					m_myView = m_menuView as RootMenuView; 
				} 
				return m_myView; 
			} 
		}
		private RootMenuView	m_myView	 = null;

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );
		}

		protected override IEnumerator ExecuteStart()
		{
			// Not awaited. Unity runs the coroutine up to its first yield right away, so the state
			// is already Working before the base start continues, and ExecuteEntryTransition waits
			// for it to settle.
			base.StartCoroutine(this.co_networking_on_menu_startup());

			yield return base.StartCoroutine( base.ExecuteStart() );

			SchoolDatabase		sdb		 = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData	joinEvData = sdb.joinOpenEventData;

			// The confirmation text in co_confirm_active_event reads this bank, so it is loaded
			// here if it is not already present.
			if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1071") == false)
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1071);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}

			{
				OpenEventSettingAssetManager.openEventSettingAssets assets = null;

				// The loader reports through a callback, and polling the captured local each frame
				// turns that into a wait. If the callback never delivers a non-null value, this
				// coroutine keeps waiting.
				SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(joinEvData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s) => {
					assets = s;
				});

				while (assets == null)
				{
					yield return null;
				}

				// Kept for the BGM and encounter sound lookups in ExecuteEntryTransition. The
				// extra sound effects registered here are unregistered in ExecuteExitTransition.
				m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

				OpenEventSoundSetting.RegisterExtraSe (m_sound_settings);
			}
		}


		protected override IEnumerator ExecuteEntryTransition()
		{
			SchoolDatabase		sdb		 = SingletonBehaviour<Database>.Instance.school;
			SortieData			sortie	 = sdb.sortieData;

			// The fade-in happens whatever the outcome, but view content is set up only on
			// Success.
			while (m_e_netresult_on_menu_start == eNetResult.Working)
			{
				yield return null;
			}

			GameManager.FadeIn(0.4f);

			if (m_e_netresult_on_menu_start == eNetResult.Success)
			{
				this.myView.SetSengokuInfo (m_netSengokuInfo);
				this.myView.Refresh ();

				while (this.myView.isRefreshing_ != false)
				{
					yield return null;
				}

				// The rare-boss encounter animation plays only when the boss area id is non-empty
				// and retFlagRareBossFirst equals 1; for example, area "x" with flag 0 skips it.
				bool			bPlayEncount	= false;

				if (m_netSengokuInfo.retBossArea.Length > 0 && m_netSengokuInfo.retFlagRareBossFirst == 1)
				{
					bPlayEncount	= true;
				}

				CommonMenu2	comMenu	 = DyScene.Instance.CommonMenu4Menu;

				comMenu.onClickBack = this.OnClick_Back;

				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");

				// Without the encounter, the common menu slides in and BGM starts before the main
				// view appears. With it, both wait until the animation's completion callback
				// fires.
				if (bPlayEncount == false)
				{
					if (comMenu != null)
					{
						comMenu.slideMgr.Appear();
					}

					// BGM
					if (bgmSetting != null)
					{
						DyScene.Instance.PlayBGM (bgmSetting.BgmID);
					}
				}

				if (m_menuView != null)
				{
					m_menuView.AppearMain();
					while (m_menuView.isPlayTransition == true)
					{
						yield return null;
					}
				}

				if (bPlayEncount == true)
				{
					bool	bEndPlay	= false;

					m_myView.PlayEncountBoss (() => {
						bEndPlay	 = true;
					});

					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
					OpenEventSoundSetting.PlaySimple(m_sound_settings, seSetting);

					while (bEndPlay == false)
					{
						yield return null;
					}

					if (comMenu != null)
					{
						comMenu.slideMgr.Appear();
					}

					// BGM
					if (bgmSetting != null)
					{
						DyScene.Instance.PlayBGM (bgmSetting.BgmID);
					}
				}

				// Started only on Success, after the entry animations have finished.
				base.StartCoroutine(this.co_worker_try_notify());
			}
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// Cleared first so a back press during the exit animation no longer reaches
			// OnClick_Back.
			CommonMenu2	comMenu	 = DyScene.Instance.CommonMenu4Menu;
			comMenu.onClickBack = null;

			UIAssetManager.Type	nxtTrans	 = nextTransition;
			// PREV is resolved to the concrete destination so the switch below can match it.
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans	 = TransitionRoot.GetCrntTransition();
			}

			if (m_e_netresult_on_menu_start == eNetResult.Success)
			{
				bool	bLeaveCommenu	= false;

				// Only these three destinations slide the shared common menu out; for any other
				// destination it stays shown. The battle menu additionally fades the screen out.
				switch (nxtTrans)
				{
				case UIAssetManager.Type.EvCmnApBattleMenu:
					GameManager.FadeOut (0.4f);
					bLeaveCommenu	 = true;
					break;
					
				case UIAssetManager.Type.QuestSelect:
				case UIAssetManager.Type.EventBigDetail:
					bLeaveCommenu	 = true;
					break;
				}

				if (bLeaveCommenu == true)
				{
					DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
				}

				// The sub and main leave animations run in sequence, each awaited, and only while
				// this menu is visible.
				if (this.IsVisible == true && m_menuView != null)
				{
					m_menuView.LeaveSub();
					while (m_menuView.isPlayTransition == true)
					{
						yield return null;
					}

					m_menuView.LeaveMain();

					while (m_menuView.isPlayTransition == true)
					{
						yield return null;
					}
				}

				if (bLeaveCommenu == true)
				{
					while (DyScene.Instance.CommonMenu4Menu.slideMgr.isShow == true)
					{
						yield return null;
					}
				}
			}

			// Runs on both success and failure, pairing with the registration in ExecuteStart.
			if (null != m_sound_settings)
			{
				OpenEventSoundSetting.UnRegisterExtraSe (m_sound_settings);
			}
		}

		/**
		* 通信(メニュー起動時)
		*/
		private IEnumerator co_networking_on_menu_startup()
		{
			m_netSengokuInfo	= null;

			SchoolDatabase		sdb				 = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData	joinEvData		 = sdb.joinOpenEventData;
			m_e_netresult_on_menu_start			 = eNetResult.Working;

			int	evId	 = joinEvData.EventID;
			{
				// The three requests run in sequence, and any failure stops the chain with Fail.
				// The sengoku info is stored only after the last request succeeds, and Success is
				// set after that, so waiters never see Success with a null field.
				NetEventGetEvent	static_net_getEvent = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
				yield return StartCoroutine( Co_RequestNet( static_net_getEvent ) );

				if (false == this.isLatestRequestNetSuccess)
				{
					m_e_netresult_on_menu_start			 = eNetResult.Fail;
					yield break;
				}
			}

			NetEventGetSengokuInfo	netSengokuInfo = new NetEventGetSengokuInfo(evId, 1);
			yield return StartCoroutine( Co_RequestNet( netSengokuInfo ) );

			if (false == this.isLatestRequestNetSuccess)
			{
				m_e_netresult_on_menu_start			 = eNetResult.Fail;
				yield break;
			}

			{
				NetClosetGetCharacterConditionList	netGCCList = new NetClosetGetCharacterConditionList();
				yield return StartCoroutine( Co_RequestNet( netGCCList ) );

				if (!this.isLatestRequestNetSuccess)
				{
					m_e_netresult_on_menu_start = eNetResult.Fail;
					yield break;
				}
			}

			m_netSengokuInfo				= netSengokuInfo;
			m_e_netresult_on_menu_start 	= eNetResult.Success;
		}

		private IEnumerator co_worker_try_notify()
		{
			// Input through MenuTouchManager is switched off while notifications show and switched
			// back on once TryNotify reports completion.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			bool	doneNotifyInfo	 = false;
			NotifyInfoWindow.TryNotify(()=>{doneNotifyInfo=true;});

			while (doneNotifyInfo == false)
			{
				yield return null;
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		private IEnumerator co_confirm_active_event(int _chara_id)
		{
			bool	bEnd		= false;
			bool	bResult		= false;
			string	strText 	= string.Empty;

			string	msg			 = null;
			// If the bank or the label text is missing, the coroutine ends without opening a
			// popup.
			MessageBank msgBank	 = Singleton<MessageManager>.Instance.GetBank ("big_event_1071");
			if (msgBank != null)
			{
				msg = msgBank.GetMessageByLabel ("confirm_active_event", 0);
			}

			if (msg == null)
			{
				yield break;
			}
			// The character's first name fills the message's format placeholder.
			strText	= string.Format(msg, SingletonBehaviour<Database>.Instance.chara.GetFirstName(_chara_id));

			open_event_confirm_popup_direct(strText, (bool b)=>{bResult=b;bEnd=true;});
			while (bEnd == false)
			{
				yield return null;
			}

			if (bResult == true)
			{
				// Item ids from retNabeObjList fill the array in order, and slots beyond the list
				// length stay 0; for example, ids 10 and 20 give {10, 20, 0, 0, 0}.
				int[]	guzais	= new int[5];
				{
					int	i;
					for (i = 0; i < m_netSengokuInfo.retNabeObjList.Count; ++i)
					{
						guzais[i]	= m_netSengokuInfo.retNabeObjList[i].itemID;
					}
				}

				DyScene.Instance.IsNeedGenerateGroup = true;
				// The next menu receives the chosen character id and the item array as its
				// arguments.
				MenuTransition(UIAssetManager.Type.ActiveSengokuNabe, true, new object[]{_chara_id, guzais});
			}
			else
			{
				// Cancelling the popup restores the input that OnClick_Execute switched off.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
		}

		//-----------------------------------------------------------------------------------------
		//	Delegate-methods:
		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			// Clicks are ignored once a transition has been requested, so repeated taps are
			// dropped; the other click handlers use the same guard.
			if (this.IsCallNextTransition == true)
			{
				return;
			}

			switch (_cat)
			{
			case BaseMenuBtnParts.CategoryType.Patrol:
				MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, false, null);
				break;

			case BaseMenuBtnParts.CategoryType.StageNml:
				MenuTransition(UIAssetManager.Type.EvBig1071StageMenu, false, null);
				break;

			case BaseMenuBtnParts.CategoryType.Boss:
				SchoolDatabase		sdb		 = SingletonBehaviour<Database>.Instance.school;
				// Records this menu as the return target after battle. The battle menu then
				// receives the rare-boss flag and the boss area id.
				sdb.SetReturnMenuFromShooter(transitionName, null);

				string	area_id		= string.Copy(m_netSengokuInfo.retBossArea);
				int		flagCharm	= m_netSengokuInfo.retFlagExistRareBoss;

				MenuTransition(UIAssetManager.Type.EvCmnApBattleMenu, false, new object[]{flagCharm, area_id});
				break;

			case BaseMenuBtnParts.CategoryType.Shop:
				MenuTransition(UIAssetManager.Type.Shop, true, null);
				break;

			case BaseMenuBtnParts.CategoryType.Exchange:
				MenuTransition(
					  UIAssetManager.Type.ShopPtRoot
					, true
					, new object[]{
						  ExchangeShopType.Event										// 交換所種別
						, SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID	// 開催イベントID
						, 0															// 予約システムID
					}
				);
				break;

			case BaseMenuBtnParts.CategoryType.Detail:
				MenuTransition(
					UIAssetManager.Type.EventBigDetail
					, true
					, new object[]{
					  1071	// イベントID
					, 0L	// 開始cut_ID
					, 0L	// 終了cut_ID
					});
				break;
			}
		}

		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			if (this.IsCallNextTransition == true)
			{
				return;
			}

			switch (_cate)
			{
			case BaseMenuBtnParts.CategoryType.ActiveEvent:
				// Input stays off until the flow ends, whether by cancelling the select window,
				// cancelling the confirm popup, or the transition.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

				List<EvCmnCharaSelectWindow.CharaItemInfo>	infoList	 = new List<EvCmnCharaSelectWindow.CharaItemInfo>();
				{
					// Every character in the database is listed and selectable. Those in
					// retCharaList get the "on" marker for the first task, and the rest get "off".
					List<int>			katsudouMember	 = m_netSengokuInfo.retCharaList;
					CharacterDatabase	charaDb			 = SingletonBehaviour<Database>.Instance.chara;
					int					i;

					for (i = 0; i < charaDb.GetDataNum_(); ++i)
					{
						CharacterData	chara	 = charaDb.GetDataByIndex_(i);

						EvCmnCharaSelectWindow.CharaItemInfo	item	 = new EvCmnCharaSelectWindow.CharaItemInfo();
						item.chara_id		 = chara.id;
						item.is_enable		 = true;

						bool	isSend	= katsudouMember.Contains (chara.id);
						item.name_task1	 = isSend ? "chara_sel_task1_on" : "chara_sel_task1_off";
						item.name_task2	 = null;
						infoList.Add(item);
					}
				}

				EvCmnCharaSelectWindow.ViewSetting vr_setting	 = new EvCmnCharaSelectWindow.ViewSetting();

				EvCmnCharaSelectWindow.OpenOnWindowManager (vr_setting, infoList, (EvCmnCharaSelectWindow w) => {
					// A negative SelectCharaId means the window closed without a choice.
					if (w.SelectCharaId >= 0)
					{
						this.StartCoroutine(this.co_confirm_active_event(w.SelectCharaId));
					}
					else
					{
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
					}
				});
				break;
			}
		}

		public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat)
		{
			if (this.IsCallNextTransition == true)
			{
				return;
			}

			switch (_cat)
			{
			// Each category opens its own description popup; any other category does nothing.
			case BaseMenuBtnParts.CategoryType.Patrol:
				open_evnet_system_popup("Detail_Patrol");
				break;
				
			case BaseMenuBtnParts.CategoryType.StageNml:
				open_evnet_system_popup("Detail_Normal");
				break;

			case BaseMenuBtnParts.CategoryType.Boss:
				open_evnet_system_popup("Detail_Boss");
				break;
			}
		}
	}
}
