/*
 * Runs the startup and transitions of one event picture menu. ExecuteStart fills the event's fixed
 * quest position into the sortie data, starts the network chain without waiting, and loads the
 * settings. It then polls until the chain reports, and skips the base start on failure. The entry
 * transition fills the view with the active-event remaining value and its format text, rebuilds
 * it, and starts the menu's background music. Using the event item asks for confirmation, then
 * either shows a warning or moves to the active event. Leaving toward that transition fades the
 * screen first.
 */
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventPic.P3004
{
	public class RootMenu : global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu
	{
		/// <summary>
		/// None until the network chain's callback runs. The transitions check it to skip work
		/// after a failed start.
		/// </summary>
		private global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult m_net_resut_on_execute_start;

		private RootMenuView m_myView;

		private RootMenuView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = (m_menuView as RootMenuView);
				}
				return m_myView;
			}
		}

		protected override System.Collections.IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = global::LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;
			sortieData.playAreaID.questType = 5;
			sortieData.playAreaID.eventID = eventID;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;
			m_net_resut_on_execute_start = global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
			// The network chain is started but not waited on here, so it runs alongside the
			// settings load. The loop below waits for its result.
			StartCoroutine(co_networking_on_execute_start(sortieData.playAreaID.stageID, delegate(global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult e)
			{
				m_net_resut_on_execute_start = e;
			}));
			yield return StartCoroutine(co_loadinfo_on_execute_start());
			while (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None)
			{
				yield return null;
			}
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail)
			{
				yield break;
			}
			// The base start runs only after both the network chain and the settings load have
			// succeeded.
			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail)
			{
				yield break;
			}
			// m_net_activeEvInfo is non-null here because a failed start returns above and success
			// implies the info was stored.
			myView.ActiveEventCondValue = m_net_activeEvInfo.retActiveEventRemVal;
			myView.StrFmtActiveEventCond = string.Empty;
			MessageBank msgBank = global::LanbeTix.Singleton<MessageManager>.Instance.GetBank(MessageBankName);
			if (msgBank != null)
			{
				myView.StrFmtActiveEventCond = msgBank.GetMessageByLabel("info_active_event_value");
			}
			myView.Rebuild();
			// The music starts only after the view's refresh has finished.
			while (myView.isRefreshing_)
			{
				yield return null;
			}
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_RootMenu");
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			// The base exit transition runs only after a successful start. The fade check below
			// runs in every case.
			if (m_net_resut_on_execute_start == global::LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Success)
			{
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the current transition so it can be compared with the
			// active-event transition.
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// The screen fades out before the next menu only when the next menu is the active
			// event, and the coroutine waits until the fade ends.
			if (m_activeEventTransition == nxtTrans)
			{
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading())
				{
					yield return null;
				}
			}
		}

		private System.Collections.IEnumerator Co_TryGoToActiveEvent()
		{
			if (m_net_activeEvInfo != null && null != m_picSetting)
			{
				int charaID = m_net_activeEvInfo.retActiveEventCharacterID;
				// A negative character ID means the active event is unavailable, and a warning is
				// shown instead of a transition.
				if (charaID < 0)
				{
					OpenSystemPopup("warning_active_event_disable");
				}
				else
				{
					DyScene.Instance.IsNeedGenerateGroup = true;
					DyScene.Instance.MenuTransition(m_activeEventTransition, true, new object[1]
					{
						charaID
					});
				}
			}
			yield break;
		}

		public override void OnClick_UseEventItem()
		{
			OpenSystemConfirmPopup("confirm_active_event", delegate(bool _ret)
			{
				if (_ret)
				{
					StartCoroutine(Co_TryGoToActiveEvent());
				}
			});
		}
	}
}
