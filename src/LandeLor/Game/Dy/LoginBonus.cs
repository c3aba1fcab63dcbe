/*
 * Runs the login bonus menu from entry to exit. The entry transition takes up to three server
 * results as positional arguments, rebuilds the view with the regular bonus calendar, and starts
 * Co_Execute without waiting for it. Co_Execute plays the introduction and opens one campaign
 * window per campaign bonus in turn. If a regular bonus exists, it then shows the greeting and
 * repeats rock-paper-scissors rounds until one is not a draw, and finally moves the menu on. The
 * view's select callbacks turn touch input on while the choice buttons are shown and off as they
 * leave.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Menu;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// ログインボーナスメニュー.
    /// </summary>
    public class LoginBonus : MenuBase
    {
        /// <summary>
        /// Filled on first use by casting the base menu's view.
        /// </summary>
        private LgnBnsView m_myView;

        private LgnBnsView myView
        {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as LgnBnsView;
                }
                return m_myView;
            }
        }
 
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );

            myView.onCallbackSelectAppear = OnCallback_SelectAppear;
            myView.onCallbackSelectAppeared = OnCallback_SelectAppeared;
            myView.onCallbackSelectLeave = OnCallback_SelectLeave;
            myView.onCallbackSelectLeaved = OnCallback_SelectLeaved;
		}

		NetLoginBonusExist m_netExist = null;
		NetLoginBonusCampaignLoginBonusExist m_netExistCampaign = null;
		NetLoginBonusNewLoginBonusExist m_netExistNew = null;

		protected override IEnumerator ExecuteEntryTransition()
		{
			m_netExist = null;
			m_netExistCampaign = null;
			m_netExistNew = null;
			if (TransitionArgs != null)
			{
				int argIdx = 0;
				// Arguments are read by position: the regular bonus, then the campaign bonus, then
				// the new bonus; any position that is missing stays null.
				m_netExist = (argIdx < TransitionArgs.Length) ? ((NetLoginBonusExist)TransitionArgs[argIdx]) : null;
				argIdx++;

				m_netExistCampaign = (argIdx < TransitionArgs.Length) ? ((NetLoginBonusCampaignLoginBonusExist)TransitionArgs[argIdx]) : null;
				argIdx++;
				m_netExistNew = (argIdx < TransitionArgs.Length) ? ((NetLoginBonusNewLoginBonusExist)TransitionArgs[argIdx]) : null;
				argIdx++;
			}
			myView.Rebuild( m_netExist.retLoginCount, m_netExist.retLoginBonusList );
			while(myView.isRefreshing){ yield return null; }

			// Started but not awaited, so the entry transition finishes while the sequence keeps
			// running.
			StartCoroutine( Co_Execute() );
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}

		IEnumerator Co_Execute()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// 次へボタンで始めて次へ行ける.
			myView.StartIntroduction();
			while(myView.isExecuting){ yield return null; }

			// キャンペーンログインボーナス.
			if (m_netExistCampaign != null && m_netExistCampaign.retIsExist)
			{
				int camIdx = 0;
				while(camIdx < m_netExistCampaign.retBonusList.Count)
				{
					var bonusData = m_netExistCampaign.retBonusList[camIdx];
					bool isFinish = false;
					// A fresh bonusData and isFinish are captured on each pass, so each window
					// ends only its own wait.
					SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.CampaignLoginBonusWindow, (_window) =>
					{
						CampaignLoginBonusWindow myWindow = _window as CampaignLoginBonusWindow;
						myWindow.SetCampaignData( bonusData );
						// The handler removes itself before setting the flag, so a later close of
						// the same window does not run it again.
						myWindow.onClosed = () => { myWindow.onClosed = null; isFinish = true; };
					});

					while(!isFinish){ yield return null; }
					camIdx++;
				}
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			if(m_netExist.retIsExist)
			{
				// 次へボタンで始めて次へ行ける.
				myView.StartGreeting();
				while(myView.isExecuting){ yield return null; }
				
				// じゃんけん選択.
				while(true)
				{	
					// 選択ボタン表示.
					myView.StartSelect();
					while(myView.isExecuting){ yield return null; }

					// じゃんけん結果.
					NetLoginBonusJanken net = new NetLoginBonusJanken();
					net.reqJankenType = myView.selectedJanken;
					yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
					// Only a draw repeats the round; any other result refreshes the user status
					// before the result is shown.
					bool isSettled = net.retResultType != JankenResultType.Draw;

					if(isSettled)
					{
						yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetUserStatus() ));
					}

					// 結果表示.
					myView.StartResult(net.retResultType, net.reqJankenType);
					while (myView.isExecuting){ yield return null; }

					if(isSettled) { break; }
				}
			}

			DyScene.Instance.MenuTransitionProgressTime(false, false);
		}

        public void OnCallback_SelectAppear()
        {
        }

        public void OnCallback_SelectAppeared()
        {
			// Touch input is accepted only while the choice buttons are fully shown.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }

        public void OnCallback_SelectLeave()
        {
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
        }



        public void OnCallback_SelectLeaved()
        {
        }
    }
}
