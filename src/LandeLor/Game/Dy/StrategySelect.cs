/*
 * Runs the strategy selection menu. It wires StrgSelView's three button events to scene
 * transitions, plays the view's main and sub entry animations in order, then rebuilds the view.
 * Each button handler sets m_TipsShowFlag before requesting a transition, and
 * ExecuteExitTransition uses that flag to call ShowTips(-1) once and reset it. Both enhance
 * buttons open the same Enhance menu, passing EnhSelView.UseType.Costume or Weapon as the
 * transition argument.
 */
namespace LandeLor.Game.Dy
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using LandeLor.Game.Common;

	public class StrategySelect : MenuBase
	{
		/// <summary>
		/// Set when leaving through any button and cleared by ExecuteExitTransition.
		/// </summary>
		bool m_TipsShowFlag = false;
		
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			myView.onClickFormation = OnClick_Formation;
			myView.onClickEnhanceCostume = OnClick_EnhanceCostume;
			myView.onClickEnhanceWeapon = OnClick_EnhanceWeapon;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyUtility.PlaySequenceVoice(transitionName);

			//. コモンメニュー.
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.slideMgr.Appear(null);

			//. UI.
			myView.AppearMain();
			// Main and sub animations run one after the other; each loop waits one frame at a time
			// until isPlayTransition clears.
			while(myView.isPlayTransition)
			{
				yield return null;
			}

			//. サブUI.
			myView.AppearSub();
			while(myView.isPlayTransition)
			{
				yield return null;
			}

			// Rebuild runs only after both appear animations finish.
			myView.Rebuild();

			//. チップスを非表示.
			IndicatorController indicatorCtrl = IndicatorController.Instance;
			indicatorCtrl.HideTips();
		}
		
		protected override IEnumerator ExecuteExitTransition()
		{
			yield return StartCoroutine(base.ExecuteExitTransition());

			if(m_TipsShowFlag)
			{
				//. チップスを抹消する
				IndicatorController indicatorCtrl = IndicatorController.Instance;
				indicatorCtrl.ShowTips(-1);
				m_TipsShowFlag = false;
			}


			//. アニメータ解放
			DyScene.Instance.PlayerManager.UnloadAnimator(6);
		}

		//. 3Dオブジェクトアップデート中にシーン遷移した時に、3DオブジェクトがUI上に表示されてきてしまう現象のため、強制的に3Dオブジェクトのロードを終了させる.
		protected override IEnumerator Co_CallbackComMenuTransitionMenu()
		{
			// The load task is stopped before the base transition runs.
			myView.ForceKillLoadModelTask();
			yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
		}

		private StrgSelView m_myView = null;
		private StrgSelView myView
		{
			get
			{
				if(m_myView == null)
				{
					// Cast lazily and cached; it stays null if m_menuView is not a StrgSelView,
					// and the cast is retried on each access while null.
					m_myView = m_menuView as StrgSelView;
				}
				return m_myView;
			}
		}

		// Formationシーンへ遷移する.
		public void OnClick_Formation()
		{
			m_TipsShowFlag = true;
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation2, false, null);
		}

		// 衣装ストアシーン.
		public void OnClick_EnhanceCostume()
		{
			m_TipsShowFlag = true;
			// The UseType is passed inside an object array as the Enhance menu's transition
			// argument.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Enhance, false, new object[] { EnhSelView.UseType.Costume });
		}

		// 武器ストアシーン.
		public void OnClick_EnhanceWeapon()
		{
			m_TipsShowFlag = true;
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Enhance, false, new object[] { EnhSelView.UseType.Weapon });
		}

	}
}
