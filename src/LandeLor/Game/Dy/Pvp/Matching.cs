/*
 * Runs the PvP opponent-matching menu: on start it prepares each party member's status, fetches
 * character conditions and asks the server for a matching list, which it hands to MatchingView for
 * display. A reload confirmed through a popup repeats that request with the reload flag set.
 * Tapping an opponent requests that opponent's entry, copies the result into the shared
 * PvpPlayData enemy fields, opens the versus window, and moves to the formation menu when the
 * window closes. The back button is set from the transition arguments and turned back on when the
 * menu ends.
 */
namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>matching</summary>
	public class Matching : BaseMenu
	{
		/// <summary>matchingCount</summary>
		private int m_matchingCount = 0;

		/// <summary>isVisibleView</summary>
		private bool m_isVisibleView = false;

		/// <summary>isValidBackButton</summary>
		private bool m_isValidBackButton = false;

		/// <summary>statusMaking</summary>
		private LandeLor.Game.Common.PvpCharacterStatusMaking m_statusMaking;

		/// <summary>myView</summary>
		private MatchingView myView { get { return m_menuView as MatchingView; } }

		/// <summary>joinedEventID</summary>
		private int joinedEventID { get { return LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.pvp.joinedEventID; } }

		// State
		///<summary>
		///セットアップ.
		///</summary>
		protected override System.Collections.IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			// Connects the view's reload button and opponent taps to this menu's handlers, so view
			// input ends up in OnClick_Reload and OnClick_Player.
			myView.onClickReload	= OnClick_Reload;
			myView.onClickPlayer	= OnClick_Player;
		}
		
		///<summary>
		///開始.
		///</summary>
		protected override System.Collections.IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			// Without arguments the flag keeps its previous value, which starts as false.
			if (TransitionArgs != null && (0 < TransitionArgs.Length))
			{
				m_isValidBackButton	= (bool)TransitionArgs[0];
			}

			m_isVisibleView	= false;

			m_statusMaking	= new LandeLor.Game.Common.PvpCharacterStatusMaking();
			// Must run before Co_RefreshPlayer, which looks up every party member's data here.
			m_statusMaking.Create(false);
	
			if (null != DyScene.Instance && null != DyScene.Instance.CameraControl)
			{
				DyScene.Instance.CameraControl.SetEmptyCamera();
			}

			// Resetting to 0 makes the first request below go out with reqIsReload false (count 1,
			// and 1 < 1 is false); a later reload raises it to 2, so the flag becomes true.
			m_matchingCount	= 0;

			if (null != DyScene.Instance.CommonMenu4Menu)
			{
				DyScene.Instance.CommonMenu4Menu.isEnableBackButton	= m_isValidBackButton;
			}

			// Condition data is fetched before matching; a failure here is not checked, and
			// isLatestRequestNetSuccess ends up reflecting whichever request in Co_RefreshPlayer
			// ran last.
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterConditionList()));

			// Passes false because the start sequence does not lock touch input; only a user
			// reload does.
			yield return StartCoroutine(Co_RefreshPlayer(false));
		}

		///<summary>
		///終了.
		///</summary>
		protected override System.Collections.IEnumerator ExecuteEnd()
		{
			if (null != DyScene.Instance.CommonMenu4Menu)
			{
				// Puts the shared back button back on, since ExecuteStart may have disabled it.
				DyScene.Instance.CommonMenu4Menu.isEnableBackButton	= true;
			}

			yield return StartCoroutine(base.ExecuteEnd());
		}

		///<summary>
		///開始時전환.
		///</summary>
		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// If the last start request failed, the view is not shown and m_isVisibleView stays
			// false, so ExecuteExitTransition also skips its animation. Tips are still hidden on
			// this path.
			if (false == isLatestRequestNetSuccess)
			{
				LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.HideTips();
				yield break;
			}
				
			yield return StartCoroutine(base.ExecuteEntryTransition());

			m_isVisibleView	= true;

			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.HideTips();
		}

		///<summary>
		///終了時전환.
		///</summary>
		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			if (false == m_isVisibleView)
			{
				yield break;
			}
			
			yield return StartCoroutine(base.ExecuteExitTransition());
		}

		///<summary>
		///플레이어를 갱신한다.
		///</summary>
		private System.Collections.IEnumerator Co_RefreshPlayer(bool _doTouch)
		{
			// With _doTouch set, touch slot 1 is locked for each network step and unlocked after
			// it, so a failed matching request returns with touch already restored.
			if (_doTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			}
			
			m_matchingCount++;

			LandeLor.Game.Common.PvpDatabase pdb	= LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.pvp;
			LandeLor.Game.Common.PvpPlayData playData	= pdb.playData;

			LandeLor.Net.NetPvpMatching			net		= new LandeLor.Net.NetPvpMatching();
			net.reqEventID		= joinedEventID;
			net.reqLeaderCharaID= playData.playerLeaderCharaID;
			// False on the first request after a start, true for every reload after that.
			net.reqIsReload		= (1 < m_matchingCount);

			// Each member is sent with its character id and its total status without skills, taken
			// from m_statusMaking.
			for (int i = 0; i < playData.playerMemberList.Count; i++)
			{
				LandeLor.Game.Common.CharacterData charaData	= playData.playerMemberList[i];
				LandeLor.Game.Common.PvpCharacterData	data	= m_statusMaking.GetCharacterData(charaData.id);
				net.AddCharacter(data.characterId, data.totalStatusNoSkill);
			}
			yield return StartCoroutine(Co_RequestNet(net));

			if (_doTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			// Any failure stops the refresh here, so the view keeps its previous list.
			if (false == isLatestRequestNetSuccess)
			{
				yield break;
			}

			// User status is refreshed after matching so the common menu's user info can be
			// redrawn.
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetUserStatus()));

			if (_doTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			}
			if (null != DyScene.Instance && null != DyScene.Instance.CommonMenu4Menu)
			{
				DyScene.Instance.CommonMenu4Menu.UpdateUserInfo();
			}

			// The view keeps its own copy of the list; Co_DecideEnemy later looks up the tapped
			// opponent in that copy.
			myView.SetMatchingData(net.retMatchingList);
			myView.Refresh();
			// Co_Refresh has no yield, so it finishes inside Refresh and this loop ends at once;
			// the wait still applies if the refresh ever yields.
			while (myView.isRefreshing_)
			{
				yield return null;
			}

			if (_doTouch)
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
		}

		///<summary>
		///리로드Player.
		///</summary>
		private System.Collections.IEnumerator Co_ReloadPlayer()
		{
			// The indicator covers the whole refresh, from the network requests to the redraw.
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

			yield return StartCoroutine(Co_RefreshPlayer(true));

			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
		}

		///<summary>
		///적의決め전환.
		///</summary>
		private System.Collections.IEnumerator Co_DecideEnemy(bool _isNPC, int _userID)
		{
			// Requests the entry of the one opponent that was tapped; its data is read from
			// retEntryList[0].
			LandeLor.Net.NetPvpGetEntry netEntry	= new LandeLor.Net.NetPvpGetEntry(joinedEventID);
			netEntry.AddUser(_userID, _isNPC);
			yield return StartCoroutine(Co_RequestNet(netEntry));
	
			if (false == isLatestRequestNetSuccess)
			{
				yield break;
			}

			LandeLor.Game.Common.PvpPlayData playData	= LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.pvp.playData;
			
			// The nickname and leader come from the matching list entry, while status, formation
			// and members come from the entry response.
			LandeLor.Net.NetPvpMatchingData matchingData	= myView.GetMatchingData(_isNPC, _userID);
			LandeLor.Net.NetPvpEntryData    entryData		= netEntry.retEntryList[0];

			entryData.userStatus.CopyTo(playData.enemyStatus);
			playData.enemyStatus.nickName	= matchingData.nickName;

			entryData.formationData.CopyTo(playData.enemyFormation);
			
			playData.enemyLeaderCharaID		= matchingData.leaderCharaID;
			// Appends to enemyMemberList, so any members already in it stay in front of the new
			// ones.
			playData.enemyMemberList.AddRange(entryData.memberList);

			// Fills both sides of the versus window from playData: the player's members give their
			// status objects, and the enemy members are passed as stored.
			LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.PvpVs, (LandeLor.Game.Common.WindowBase _window) =>
			{
				VersusWindow window	= _window as VersusWindow;
				window.SetPlayerManager(DyScene.Instance.PlayerManager);

				window.userSortieData.Clear();
				window.userSortieData.userName		= playData.playerStatus.nickName;
				window.userSortieData.leaderCharaID	= playData.playerLeaderCharaID;
				for (int i = 0; i < playData.playerMemberList.Count; i++)
				{
					window.userSortieData.AddMember(playData.playerMemberList[i].status);
				}

				window.enemySortieData.Clear();
				window.enemySortieData.userName		= playData.enemyStatus.nickName;
				window.enemySortieData.leaderCharaID= playData.enemyLeaderCharaID;
				for (int i = 0; i < playData.enemyMemberList.Count; i++)
				{
					window.enemySortieData.AddMember(playData.enemyMemberList[i]);
				}

				window.onClosed	= delegate()
				{
					// Closing the versus window is what moves play on to the PvP formation menu.
					DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PvpFormation, true, null);
				};
			});
		}

		/// <summary>
		/// 리로드플레이어을 누른 경우.
		/// </summary>
		public void OnClick_Reload()
		{
			// Touch is locked while the confirmation popup is open and unlocked again in onClosed.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			
			LanbeTix.MessageBank mb	= LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("pvp");

			string message	= mb.GetMessageByLabel("pvp_matching_reload_confirm", 0);
			bool isOK		= false;

			LandeLor.Game.Common.PopupWindow sysPop	= GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Double);
			// Buttons are laid out as No then Yes, so index 1 is Yes and sets isOK.
			sysPop.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, message);
			// Both handlers share the captured isOK, and each one clears itself so it runs once
			// for this popup; the reload starts only after the popup has closed.
			sysPop.onClick	= delegate(int _idx)
			{
				sysPop.onClick	= null;
				isOK	= (1==_idx);
			};
			sysPop.onClosed	= delegate()
			{
				sysPop.onClosed	= null;
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				if(isOK)
				{
					StartCoroutine(Co_ReloadPlayer());
				}
			};
			sysPop.Open();
		}

		/// <summary>
		/// 플레이어를 누른 경우.
		/// </summary>
		public void OnClick_Player(bool _isNPC, int _userID)
		{
			// Repeated taps are blocked in MatchingView, which forwards only the first selection.
			StartCoroutine(Co_DecideEnemy(_isNPC, _userID));
		}

		///<summary>
		///ネット예외 처리.
		///</summary>
		protected override System.Collections.IEnumerator Co_CatchNetExceptionError(
			LandeLor.Net.NetConst.ReturnCode _returnCode,
			LandeLor.Net.NetBase _net)
		{
			// Base handling runs first; after that, this menu adds a popup for USER_SHORT_MC
			// alone, and any other return code ends here.
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
	
			string message				= null;
			System.Action callback		= null;
			if (LandeLor.Net.NetConst.ReturnCode.USER_SHORT_MC == _returnCode)
			{
				message		= LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("pvp", "matching_error_short_cost");
				callback	= delegate()
				{
					LandeLor.Game.Common.SchoolDatabase sdb	= LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
					sdb.ClearReturnMenuFromShooter();
					DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Home, true, null);
				};
			}
			if (null != message)
			{
				LandeLor.Game.Common.PopupWindow sysPop	= GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.OK);
				sysPop.SetupText(string.Empty, message);
				sysPop.Open();
				// Waits until the OK popup has closed before running the callback, which clears
				// the school database's return menu and moves to Home.
				while (sysPop.visible)
				{
					yield return null;
				}
				if (null != callback)
				{
					callback();
				}
			}
		}
	}
}
