/*
 * Runs the event's root menu. ExecuteStart sets the sortie area to quest type 8, this event, world
 * 1 and stage 1, then starts a network request while a load step runs alongside it. The network
 * result is kept in a field that later decides whether the base start, the entry setup and the
 * base exit transition run. The entry transition fills the view with the active-event value, waits
 * for the view to rebuild and plays the menu BGM. Using the event item opens a character picker,
 * and a chosen character is sent to the active-event transition.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1091
{
	public class RootMenu : Dy.EventPic.Base.BaseRootMenu
	{
		/// <summary>
		/// Stays None until the network callback sets it, and is read again by both transitions.
		/// </summary>
		private Dy.EventPic.Base.BaseRootMenu.eNetResult m_net_resut_on_execute_start;

		private RootMenuView m_myView;

		/// <summary>
		/// Casts m_menuView lazily on first use; if the cast gives null it is tried again on the
		/// next access.
		/// </summary>
		private RootMenuView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as RootMenuView;
				}
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteStart() {
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;
			sortieData.playAreaID.questType = 8;
			sortieData.playAreaID.eventID = eventID;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;
			// Reset before the request so the wait loop below waits for this run's callback and
			// not an earlier result.
			m_net_resut_on_execute_start = Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
			// Started without yield, so the request runs while co_loadinfo_on_execute_start loads.
			StartCoroutine(co_networking_on_execute_start(sortieData.playAreaID.stageID, (eNetResult e) => {
				m_net_resut_on_execute_start = e;
			}));

			yield return StartCoroutine(co_loadinfo_on_execute_start());

			// Yields one frame at a time until the callback stores Success or Fail.
			while (m_net_resut_on_execute_start == eNetResult.None)
			{
				yield return null;
			}
			// On Fail the base start is skipped, and the entry transition returns early for the
			// same reason.
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}
			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEntryTransition() {
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}
			myView.ActiveEventCondValue = base.m_net_activeEvInfo.retActiveEventRemVal;
			myView.StrFmtActiveEventCond = string.Empty;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(MessageBankName);
			if (msgBank != null)
			{
				myView.StrFmtActiveEventCond = msgBank.GetMessageByLabel("info_active_event_value");
			}
			myView.Rebuild();
			while (myView.isRefreshing_)
			{
				yield return null;
			}
			OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("BGM_RootMenu");
			if (data != null)
			{
				DyScene.Instance.PlayBGM(data.BgmID);
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override IEnumerator ExecuteExitTransition() {
			// The base exit runs only on Success, so it is skipped on Fail and also if no result
			// ever arrived.
			if (m_net_resut_on_execute_start == eNetResult.Success)
			{
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the current transition before the comparison below.
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// Fades out for 0.4 s and waits for it only when the next menu is the active-event
			// transition.
			if (m_activeEventTransition == nxtTrans)
			{
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading())
				{
					yield return null;
				}
			}
		}

		private IEnumerator Co_TryGoToActiveEvent(int _chara_id)
		{
			// Does nothing when there is no picture setting or the character id is negative.
			if (null != m_picSetting && _chara_id >= 0)
			{
				Dy.DyScene.Instance.IsNeedGenerateGroup = true;
				Dy.DyScene.Instance.MenuTransition(m_activeEventTransition, true, _chara_id);
			}
			yield break;
		}

		public override void OnClick_UseEventItem()
		{
			// Touch slot 1 is turned back on only when the window closes without a selection.
			MenuTouchManager.Instance.SetEnableApply(1, false);
			List<Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo> list = new List<Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo>();
			CharacterDatabase character = Database.Instance.chara;
			for (int i = 0; i < character.GetDataNum_(); i++)
			{
				CharacterData characterData = character.GetDataByIndex_(i);
				Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo item = new Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo
				{
					chara_id = characterData.id,
					is_enable = (characterData.IsAttendance && !characterData.status.flagArousal),
					name_task1 = null,
					name_task2 = null
				};
				list.Add(item);
			}
			Dy.EventCommon.EvCmnCharaSelectWindow.ViewSetting viewSetting = new Dy.EventCommon.EvCmnCharaSelectWindow.ViewSetting();
			Dy.EventCommon.EvCmnCharaSelectWindow.OpenOnWindowManager(viewSetting, list, delegate(Dy.EventCommon.EvCmnCharaSelectWindow w)
			{
				// A negative SelectCharaId means nothing was chosen.
				if (0 <= w.SelectCharaId)
				{
					StartCoroutine(Co_TryGoToActiveEvent(w.SelectCharaId));
				}
				else
				{
					MenuTouchManager.Instance.SetEnableApply(1, true);
				}
			});
		}
	}
}
