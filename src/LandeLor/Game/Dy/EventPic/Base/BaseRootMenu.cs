/*
 * Holds the state shared by event picture menus. A subclass's ExecuteStart runs
 * co_networking_on_execute_start, which fetches event, active-event, stage, item and character
 * data and reports the outcome through a callback. It also runs co_loadinfo_on_execute_start,
 * which loads the event's setting assets and message sheet. Settings still at their sentinel
 * values (Illegal, empty bank name, -1 item ID, UNDEFINED transition) are then filled from
 * EventPicSetting, so values set earlier through setMessageBank or setActiveEventItemID take
 * priority. m_areaDataList feeds the list items, and OnClick_Area turns a chosen index into sortie
 * data before moving to Formation. The popup helpers disable menu touch while a message from the
 * active bank is shown.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventPic.Base
{
	public class BaseRootMenu : QuestMenuBase
	{
		/// <summary>
		/// Result of the startup network chain. None means the chain has not reported yet, and
		/// subclasses poll until it changes.
		/// </summary>
		protected enum eNetResult
		{
			None,
			Success,
			Fail
		}

		protected OpenEventSoundSetting m_soundSetting;

		protected EventPicSetting m_picSetting;

		/// <summary>
		/// An empty name means no bank has been chosen yet; co_loadinfo_on_execute_start then takes
		/// the sheet name from EventPicSetting.
		/// </summary>
		private string m_messageBankName = string.Empty;

		private MessageLoader.eSheet m_messageSheet = MessageLoader.eSheet.common;

		protected EventPicCommon.eActiveEventCond m_activeEventCond = EventPicCommon.eActiveEventCond.Illegal;

		/// <summary>
		/// Stays null until every request in the startup chain succeeds, so a non-null value
		/// implies the active-event info is complete.
		/// </summary>
		protected NetEventGetActiveEventInfo m_net_activeEvInfo;

		/// <summary>
		/// -1 means unset. activeEventItemOwnQuantity returns 0 for any negative ID.
		/// </summary>
		private int m_activeEventItemID = -1;

		protected List<NetBattleGetStage.AreaData> m_areaDataList = new List<NetBattleGetStage.AreaData>();

		protected UIAssetManager.Type m_activeEventTransition = UIAssetManager.Type.UNDEFINED;

		public string MessageBankName => m_messageBankName;

		public MessageLoader.eSheet MessageSheet => m_messageSheet;

		public EventPicCommon.eActiveEventCond ActiveEventCond => m_activeEventCond;

		public int ActiveEventItemID => m_activeEventItemID;

		public OpenEventSoundSetting SoundSetting => m_soundSetting;

		public EventPicSetting PicSetting => m_picSetting;

		public List<NetBattleGetStage.AreaData> AreaDataList => m_areaDataList;

		public NetEventGetActiveEventInfo NetActiveEvInfo => m_net_activeEvInfo;

		public UIAssetManager.Type ActiveEventTransition => m_activeEventTransition;

		/// <summary>
		/// Read from the database on every access, not cached, so it follows whichever event the
		/// school data currently joins.
		/// </summary>
		public int eventID
		{
			get
			{
				SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
				return school.joinOpenEventData.EventID;
			}
		}

		public int activeEventItemOwnQuantity
		{
			get
			{
				if (m_activeEventItemID >= 0)
				{
					return SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(m_activeEventItemID);
				}
				return 0;
			}
		}

		/// <summary>
		/// The bank name doubles as the key later passed to MessageManager.IsExistBank and GetBank.
		/// </summary>
		protected void setMessageBank(string _bankName, MessageLoader.eSheet _eSheet)
		{
			m_messageBankName = string.Copy(_bankName);
			m_messageSheet = _eSheet;
		}

		protected void setActiveEventItemID(int _activeEventItemID)
		{
			m_activeEventItemID = _activeEventItemID;
		}

		/// <summary>
		/// Runs five requests in order and stops at the first failure. The callback fires exactly
		/// once on every path, with Fail or Success. The stage request needs no active-event data,
		/// but the requests still run one after another.
		/// </summary>
		protected virtual System.Collections.IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<eNetResult> _callback)
		{
			m_net_activeEvInfo = null;
			NetEventGetEvent netEvent = new NetEventGetEvent(NetEventGetEvent.SceneType.None);
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if (!isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
				yield break;
			}
			NetEventGetActiveEventInfo netInfo = new NetEventGetActiveEventInfo(eventID);
			yield return StartCoroutine(Co_RequestNet(netInfo));
			if (!isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
				yield break;
			}
			NetBattleGetStage netGetStage = new NetBattleGetStage(_battleStage, false);
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if (!isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
				yield break;
			}
			NetBattleGetStage.StageData stgData = null;
			// When no stage comes back, m_areaDataList keeps its previous contents. Only the
			// Normal difficulty's areas are kept.
			if (netGetStage.retStageList != null && netGetStage.retStageList.Count > 0)
			{
				stgData = netGetStage.retStageList[0];
				m_areaDataList.Clear();
				m_areaDataList.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);
			}
			yield return StartCoroutine(Co_RequestNet(new NetUserGetItemList()));
			if (!isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
				yield break;
			}
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			if (!isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
			}
			else
			{
				// The active-event info is published only after the last request succeeds,
				// together with the Success callback.
				m_net_activeEvInfo = netInfo;
				_callback(eNetResult.Success);
			}
		}

		/// <summary>
		/// The asset loader reports through a callback, so the coroutine polls once per frame until
		/// the assets variable is set.
		/// </summary>
		protected virtual System.Collections.IEnumerator co_loadinfo_on_execute_start()
		{
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(eventID, delegate(OpenEventSettingAssetManager.openEventSettingAssets s)
			{
				assets = s;
			});
			while (assets == null)
			{
				yield return null;
			}
			m_soundSetting = (assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting);
			m_picSetting = (assets.GetAssetObject("EventPicSetting") as EventPicSetting);
			// Each field is taken from the asset only while it still holds its sentinel. A
			// subclass that set a value before this runs keeps its own value.
			if (null != m_picSetting)
			{
				if (m_activeEventCond == EventPicCommon.eActiveEventCond.Illegal)
				{
					m_activeEventCond = m_picSetting.ActiveEventCond;
				}
				if (m_messageBankName != null && m_messageBankName.Length == 0)
				{
					MessageLoader.eSheet eMsgSheet = EventPicCommon.ToMsgSheet(m_picSetting.MessageSheetName);
					setMessageBank(m_picSetting.MessageSheetName, eMsgSheet);
				}
				if (m_activeEventItemID == -1)
				{
					m_activeEventItemID = m_picSetting.ActiveEventItemID;
				}
				if (m_activeEventTransition == UIAssetManager.Type.UNDEFINED)
				{
					m_activeEventTransition = EventPicCommon.ToUIAssetType(m_picSetting.ActiveEventAssetName);
				}
			}
			// The message sheet is requested only when the bank is not already loaded. The
			// coroutine then waits until the loader is idle.
			if (!Singleton<MessageManager>.Instance.IsExistBank(MessageBankName))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageSheet);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
		}

		public virtual void OnClick_HowToPlay()
		{
			string bigEventManualURL = DyUtility.GetBigEventManualURL(eventID);
			// An empty URL means the event has no manual, and nothing opens.
			if (string.Empty != bigEventManualURL)
			{
				DyUtility.ExecuteWebView(bigEventManualURL, null);
			}
		}

		/// <summary>
		/// Does nothing here; subclasses that have an active-event item override it.
		/// </summary>
		public virtual void OnClick_UseEventItem()
		{
		}

		public void OnClick_Exchange()
		{
			// Opens the point exchange shop, passing the shop type, the current event ID and 0 as
			// transition arguments.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ShopPtRoot, true, new object[3]
			{
				ExchangeShopType.Event,
				eventID,
				0
			});
		}

		/// <summary>
		/// _areaIndex is the list item's index, so it must fall within m_areaDataList. The chosen
		/// area's identity and records are copied into the shared sortie data before the Formation
		/// screen reads them.
		/// </summary>
		public virtual void OnClick_Area(int _areaIndex)
		{
			NetBattleGetStage.AreaData areaData = m_areaDataList[_areaIndex];
			SortieData sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;
			sortieData.playAreaID.stageIndex = areaData.stageIndex;
			sortieData.playAreaID.areaIndex = areaData.index;
			sortieData.playAreaID.difficulty = (int)areaData.difficulty;
			sortieData.areaHighScore = areaData.highScore;
			sortieData.areaBestTime = areaData.bestTime;
			sortieData.areaBestRank = (int)areaData.rank;
			sortieData.beginEventID = areaData.beginCutSceneID;
			sortieData.endEventID = areaData.endCutSceneID;
			// This menu's transition name is stored as the menu to return to after play.
			SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(transitionName, null);
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true, null);
		}

		protected void OpenSystemPopup(string _text_id)
		{
			// Touch is disabled while the popup is up and re-enabled in onClosed. Each handler
			// clears itself so it does not fire on a later reuse of the shared popup.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			string text = null;
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank(MessageBankName);
			if (bank != null && _text_id != null)
			{
				text = bank.GetMessageByLabel(_text_id);
			}
			if (text != null)
			{
				PopupWindow systemPopup = GameManager.Instance.systemPopup;
				systemPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				systemPopup.SetupButtonText(PopupWindow.ButtonTextType.Close);
				systemPopup.SetupText(string.Empty, text);
				systemPopup.onClosed = delegate
				{
					systemPopup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				};
				systemPopup.Open();
			}
		}

		protected void OpenSystemConfirmPopup(string _text_id, System.Action<bool> _callback)
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			string text = null;
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank(MessageBankName);
			if (bank != null && _text_id != null)
			{
				text = bank.GetMessageByLabel(_text_id);
			}
			if (text != null)
			{
				// Buttons are set up as No then Yes, so index 1 is Yes. Closing without a button
				// click leaves isYes false, and the callback then gets false.
				bool isYes = false;
				PopupWindow systemPopup = GameManager.Instance.systemPopup;
				systemPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
				systemPopup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				systemPopup.SetupText(string.Empty, text);
				systemPopup.onClick = delegate(int _idx)
				{
					systemPopup.onClick = null;
					isYes = (_idx == 1);
				};
				systemPopup.onClosed = delegate
				{
					systemPopup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
					_callback?.Invoke(isYes);
				};
				systemPopup.Open();
			}
		}
	}
}
