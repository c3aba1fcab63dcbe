/*
 * Controller for the enhancement confirm menu. Setup wires the view's callbacks, and start sets
 * the title from the enhance type and event ID. On entry it refreshes the view and waits for that
 * to finish. It disables the decide button when materials are short, the equipment is at max
 * level, or no executor is set. After the base transition, CheckVersionUP shows a warning popup
 * for the same conditions. Execute runs that check again and moves to EnhanceResult only when none
 * of the conditions apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class EnhanceConfirm : MenuBase
	{
		private EnhCfrmView m_myView;

		/// <summary>
		/// Casts m_menuView lazily and caches it. The result is null if the menu view is not an
		/// EnhCfrmView.
		/// </summary>
		private EnhCfrmView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as EnhCfrmView;
				}
				return m_myView;
			}
		}

		/// <summary>
		/// Returns null when the Database singleton or its school part is absent.
		/// </summary>
		private EnhTempDatabase tempDatabase
		{
			get
			{
				if (SingletonBehaviour<Database>.Instance != null
				 && SingletonBehaviour<Database>.Instance.school != null)
				{
					return SingletonBehaviour<Database>.Instance.school.enhTempDatabase;
				}
				return null;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			myView.onClickExecute = OnClick_Execute;
			myView.onClickDetailFinisher = OnClick_DetailSkill;
			myView.onClickDetailTraining = OnClick_DetailTraining;
		}

		protected override IEnumerator ExecuteStart()
		{
			Singleton<IndicatorController>.Instance.Show();
			yield return StartCoroutine(base.ExecuteStart());
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			if (comMenu != null)
			{
				// The title gets 0 for Costume and 1 for any other type, followed by the event ID.
				int type = (tempDatabase.enhanceType == EnhSelView.UseType.Costume) ? 0 : 1;
				int loginEventID = tempDatabase.eventID;
				comMenu.titleSetter.SetTitle(transitionName, new int[] { type, loginEventID });
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			Singleton<IndicatorController>.Instance.Show();

			myView.Refresh(tempDatabase);
			// Waits frames until the view reports its refresh has finished.
			while (myView.isRefreshing)
			{ yield return null; }

			NetOwnEquipData targetData = tempDatabase.GetSelectOwnEquipData();
			int executorCharaID = tempDatabase.executorCharaID;
			// These are the same three conditions CheckVersionUP warns about, so the button state
			// matches the popup.
			bool isImp = (targetData.versionUpState == NetOwnEquipData.VersionUpState.Short
					 || targetData.versionUpState == NetOwnEquipData.VersionUpState.MaxLv
					 || executorCharaID == -1);
			myView.SetImpossibleDecideButton(isImp);

			yield return StartCoroutine(base.ExecuteEntryTransition());

			// Runs after the base entry transition with no callback, so it only shows a warning
			// popup when a condition applies.
			CheckVersionUP();

			Singleton<IndicatorController>.Instance.Hide();
		}

		private void CheckVersionUP(Action _callback = null)
		{
			NetOwnEquipData targetData = tempDatabase.GetSelectOwnEquipData();
			int executorCharaID = tempDatabase.executorCharaID;
			string executorMessage = tempDatabase.executorMessage;
			if (targetData.versionUpState == NetOwnEquipData.VersionUpState.Short
			 || targetData.versionUpState == NetOwnEquipData.VersionUpState.MaxLv
			 || executorCharaID == -1)
			{
				string message = string.Empty;
				// When several conditions hold, the message is chosen in order: short materials,
				// then max version, then the executor message.
				if (targetData.versionUpState == NetOwnEquipData.VersionUpState.Short)
				{ message = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "enhance_warning_short_material"); }
				else if (targetData.versionUpState == NetOwnEquipData.VersionUpState.MaxLv)
				{ message = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", "enhance_warning_max_version"); }
				else if (executorCharaID == -1)
				{ message = executorMessage; }

				// Disables touch group 1 while the popup is open. The onClosed handler below
				// enables it again.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.onClosed = () =>
				{
					// Clears itself so the handler runs only once for this opening.
					popup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				};
				popup.Open();
			}
			else if (_callback != null)
			{
				_callback();
			}
		}

		public void OnClick_Execute()
		{
			// Checks again at click time and moves to the result menu only when no blocking
			// condition applies.
			CheckVersionUP(() =>
				DyScene.Instance.MenuTransition(UIAssetManager.Type.EnhanceResult));
		}
	}
}
