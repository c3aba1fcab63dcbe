/*
 * Runs the common menu's slide animations as a state machine. Each public transition disables
 * touch on the menu buttons, starts go/stop animation pairs on the main bar or on the pop and
 * slide layouts, and records an in-between state. It then hands a completion action to a single
 * watch coroutine. When the watched animations finish, that action re-enables touch, settles the
 * state and calls the caller's callback. Starting a new transition stops any pending watch, so
 * only the latest completion action runs. InitializeFromLayout must run first, because the play
 * and query helpers do nothing while the layout fields are null.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// スライドメニューマネージャクラスです。
	public class CommonMenuSlideManager : LayoutUGUIScriptBase
	{
		#region Definition enum

		/// <summary>
		/// Each phase has an in-between state, set when its animations start, and a settled Showing
		/// state, set once they finish; Hide is the only state for which isShow is false.
		/// </summary>
		private enum State
		{
			Hide = 0,
			AppearingMain,
			ShowingMain,
			LeavingMain,
			OpeningMenu,
			ShowingMenu,
			ClosingMenu,
			OpeningSubMenu,
			ShowingSubMenu,
			ClosingSubMenu,
			AppearingView,
			ShowingView,
			LeavingView,
		}

		#endregion Definition enum

		#region Field

		[SerializeField]
		private CommonMenu m_comMenu;

		[SerializeField]
		private CommonMenuSubPopButton m_subPopButton;

		/// <summary>
		/// Found by view id in InitializeFromLayout; if it is missing, main-bar animations are
		/// skipped and count as already finished.
		/// </summary>
		private AbsoluteLayout m_absMain;

		/// <summary>
		/// PlayMenu drives this layout and m_absSlide with the same animation names, but only this
		/// one is checked when waiting for animations to end.
		/// </summary>
		private AbsoluteLayout m_absPop;

		private AbsoluteLayout m_absSlide;

		/// <summary>
		/// Handle of the running watch coroutine, or null when none is running; kept so a new
		/// transition can stop it.
		/// </summary>
		private Coroutine m_coWatch;

		private State m_state;

		#endregion Field

		#region Property

		// 表示中か
		public bool isShow
		{
			get { return (m_state != State.Hide); }
		}

		// メニューが開いているか
		public bool isOpenMenu
		{
			get
			{
				// Opening and closing transitions count as open, so this is true while the menu is
				// still animating in or out.
				switch (m_state)
				{
					case State.OpeningMenu:
					case State.ShowingMenu:
					case State.ClosingMenu:
					case State.OpeningSubMenu:
					case State.ShowingSubMenu:
					case State.ClosingSubMenu:
						return true;
					default:
						return false;
				}
			}
		}

		#endregion Property

		#region Method

		// 初期化
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// レイアウトから必要なオブジェクトを取得しておく
			m_absMain = layout.FindViewById("mainbar") as AbsoluteLayout;
			m_absPop = layout.FindViewByExId("sw_menu_btn_menu") as AbsoluteLayout;
			m_absSlide = layout.FindViewByExId("sw_menu_slide") as AbsoluteLayout;

			// Run here because the layout fields are only set just above; without this call the
			// starting pose would not be applied.
			this.OnEnable();

			return true;
		}

		/// <summary>
		/// Applies the main bar's starting pose from the menu's transitionName; any other
		/// transition type leaves the bar untouched, and m_state is not changed here.
		/// </summary>
		private void OnEnable()
		{
			if (m_comMenu != null)
			{
				if (m_comMenu.transitionName == UIAssetManager.Type.None)
				{
					PlayMain("go_in", "go_in");
				}
				else if (m_comMenu.transitionName == UIAssetManager.Type.CommonMenu2)
				{
					// メインバーを閉じた状態で表示させる
					PlayMain("st_out", "st_out");
				}
			}
		}

		/// <summary>
		/// メインメニュー表示
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void Appear(System.Action callback = null)
		{
			// Touch stays off until the watch callback runs, so buttons cannot start another
			// transition halfway through an animation.
			SetEnableTouchMenu(false);

			PlayMain("go_in", "st_in");
			// Holds the pop and slide layouts in their wait pose while the bar comes in.
			PlayMenu("st_wait", "st_wait");

			m_state = State.AppearingMain;

			WatchAnimations(() =>
				{
					PlayMain("st_in", "st_in");

					// タッチを有効化
					SetEnableTouchMenu(true);

					m_state = State.ShowingMain;

					if (callback != null)
					{
						callback();
					}
				});
		}

		/// <summary>
		/// メインメニュー非表示
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void Leave(System.Action callback = null)
		{
			SetEnableTouchMenu(false);

			PlayMain("go_out", "st_out");

			m_state = State.LeavingMain;

			WatchAnimations(() =>
				{
					PlayMain("st_out", "st_out");

					// タッチを有効化
					SetEnableTouchMenu(true);

					// サブポップを待機状態に
					m_subPopButton.ForceOffIdle();

					m_state = State.Hide;

					if (callback != null)
					{
						callback();
					}
				});
		}

		/// <summary>
		/// ポップボタンの決定
		/// </summary>
		public void OnDecide_Pop()
		{
			OpenMenu();
		}

		/// <summary>
		/// サブポップボタンの決定
		/// </summary>
		/// <param name="isSlided">スライドしているか</param>
		public void OnDecide_SubPop(bool isSlided)
		{
			if (isSlided == false)
			{
				OpenSubMenu();
			}
			else
			{
				CloseSubMenu();
			}
		}

		/// <summary>
		/// 閉じるボタンの決定
		/// </summary>
		public void OnDecide_Close()
		{
			CloseMenu();
		}

		/// <summary>
		/// サブメニューメニュー表示
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void OpenMenu(System.Action callback = null)
		{
			m_comMenu.UpdateBadges();

			SetEnableTouchMenu(false);

			// The bar leaves with its _02 variant while the pop and slide layouts come in.
			PlayMain("go_out_02", "st_out_02");
			PlayMenu("go_in", "st_in");

			// トランジションを下げる
			TransitionRoot.crnt.HideTransition(false);

			m_state = State.OpeningMenu;

			WatchAnimations(() =>
				{
					// タッチを有効化
					SetEnableTouchMenu(true);

					m_state = State.ShowingMenu;

					if (callback != null)
					{
						callback();
					}

					// サブポップを表示状態に
					m_subPopButton.ForceSlided();
					// After the callback runs with the state at ShowingMenu, the sub menu opens
					// automatically, so OpenMenu finally settles in ShowingSubMenu.
					OpenSubMenu();
				});
		}

		/// <summary>
		/// メニューを閉じる
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void CloseMenu(System.Action callback = null)
		{
			SetEnableTouchMenu(false);

			PlayMain("go_in_02", "st_in_02");

			// サブメニューが開いている場合は動きを作り直す
			if (m_state == State.ShowingSubMenu || m_state == State.OpeningSubMenu)
			{
				// Open or opening sub menu uses the _02 close; ClosingSubMenu and ShowingMenu take
				// the plain go_out below.
				PlayMenu("go_out_02", "st_out_02");
			}
			else
			{
				PlayMenu("go_out", "st_out");
			}


			// 上部バーの表示
			TransitionRoot.crnt.ShowTransition(false);

			m_state = State.ClosingMenu;

			WatchAnimations(() =>
				{
					// タッチを有効化
					SetEnableTouchMenu(true);

					m_state = State.ShowingMain;
					// サブポップを待機状態に
					m_subPopButton.ForceOffIdle();

					if (callback != null)
					{
						callback();
					}
				});
		}

		/// <summary>
		/// サブポップメニュー表示
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void OpenSubMenu(System.Action callback = null)
		{
			SetEnableTouchMenu(false);

			// Only the pop and slide layouts move; the main bar keeps its pose.
			PlayMenu("go_in_01", "st_in_01");

			m_state = State.OpeningSubMenu;

			WatchAnimations(() =>
				{
					// タッチを有効化
					SetEnableTouchMenu(true);

					m_state = State.ShowingSubMenu;

					if (callback != null)
					{
						callback();
					}
				});
		}

		/// <summary>
		/// サブポップメニュー非表示
		/// </summary>
		/// <param name="callback">終了コールバック</param>
		public void CloseSubMenu(System.Action callback = null)
		{
			SetEnableTouchMenu(false);

			PlayMenu("go_out_01", "st_out_01");

			m_state = State.ClosingSubMenu;

			WatchAnimations(() =>
				{
					// タッチを有効化
					SetEnableTouchMenu(true);

					// Closing the sub menu leaves the menu itself open.
					m_state = State.ShowingMenu;

					if (callback != null)
					{
						callback();
					}
				});
		}

		// ビュー専用のアニメ表示をします。
		public void AppearForView()
		{
			SetEnableTouchMenu(false);

			// Unlike Appear, there is no caller callback, and the settled state is ShowingView
			// rather than ShowingMain.
			PlayMain("go_in_01", "st_in_01");

			// 状態をビュー表示開始へ
			m_state = State.AppearingView;

			WatchAnimations(() =>
				{
					SetEnableTouchMenu(true);

					// 状態をビュー表示中へ
					m_state = State.ShowingView;
				});
		}

		// ビュー専用のアニメ非表示をします。
		public void LeaveForView()
		{
			SetEnableTouchMenu(false);

			PlayMain("go_out_01", "st_out_01");

			// 状態をビュー非表示中へ
			m_state = State.LeavingView;

			WatchAnimations(() =>
				{
					SetEnableTouchMenu(true);

					// 状態をメイン表示中へ
					m_state = State.ShowingMain;
				});
		}

		// アニメーション終了待ちのコルーチン
		private System.Collections.IEnumerator Co_Watch(System.Action callback)
		{
			// Both checks run every frame. If nothing is playing at the first check, the callback
			// runs before StartCoroutine returns.
			while (IsPlayingMain() | IsPlayingMenu())
			{
				yield return null;
			}
			// Cleared before the callback, so a callback that starts a new transition does not
			// stop this coroutine through ForceStopPlayCoroutine.
			m_coWatch = null;

			if (callback != null)
			{
				callback();
			}
		}

		// メインメニューを再生
		private void PlayMain(string start, string end)
		{
			if (m_absMain != null)
			{
				m_absMain.StartSiblingAnimGoStop(start, end);
			}
		}

		// メニューを再生
		private void PlayMenu(string start, string end)
		{
			if (m_absPop != null)
			{
				m_absPop.StartSiblingAnimGoStop(start, end);
			}

			if (m_absSlide != null)
			{
				m_absSlide.StartSiblingAnimGoStop(start, end);
			}
		}

		// メインメニューを停止
		private void StopMain()
		{
			if (m_absMain != null)
			{
				m_absMain.StopAnim();
			}
		}

		// メニューを停止
		private void StopMenu()
		{
			if (m_absPop != null)
			{
				m_absPop.StopAnim();
			}

			if (m_absSlide != null)
			{
				m_absSlide.StopAnim();
			}
		}

		// メインメニュー再生中か
		private bool IsPlayingMain()
		{
			// A hidden main bar counts as not playing.
			if (m_absMain != null && m_absMain.IsVisible)
			{
				return m_absMain.IsPlaying();
			}
			return false;
		}

		// メニュー再生中か
		private bool IsPlayingMenu()
		{
			if (m_absPop != null)
			{
				bool isPop = true;
				// For CommonMenu2, the pop layout is waited on only when the menu is not
				// main-bar-only and its pop button is enabled; other menus wait on it whenever it
				// is visible.
				CommonMenu2 comMenu = m_comMenu as CommonMenu2;	// 2.0メニューのみフラグあり
				if (comMenu != null)
				{
					isPop = (!comMenu.isOnlyMainbar) && (comMenu.isEnablePopButton);	// pop表示
				}

				if (m_absPop.IsVisible && isPop)
				{
					return m_absPop.IsPlaying();
				}
			}
			return false;
		}

		// アニメーションの終了を待つコルーチンを停止
		private void ForceStopPlayCoroutine()
		{
			if (m_coWatch != null)
			{
				StopCoroutine(m_coWatch);
			}
			m_coWatch = null;
		}

		// アニメーションの終了を待つ
		private void WatchAnimations(System.Action callback)
		{
			// The previous completion action is dropped, so its state change and callback never
			// happen.
			ForceStopPlayCoroutine();
			m_coWatch = StartCoroutine(Co_Watch(callback));
		}

		// タッチの有効無効を設定
		private void SetEnableTouchMenu(bool _isEnable)
		{
			if (m_comMenu != null)
			{
				m_comMenu.SetEnableTouchAllButton(_isEnable);
			}
		}

		#endregion Method
	}
}
