/*
 * Drives the salary direction screen. On entry it runs a talk script through the shared scheduler
 * and waits for it to end, shows the place model, plays the view's demo and then opens the salary
 * confirm menu. The exit transition plays the demo's closing animation and waits for it. The OK
 * button jumps to the enhance select menu.
 */
using UnityEngine;
using System.Collections;

namespace LandeLor.Game.Dy
{
	public class SalaryDirection : SalaryChild , LanbeTix.Gfx.ILayoutUGUIPaste
	{
		/// <summary>
		/// 自身のコンポーネント.
		/// </summary>
		SlryDirView		m_myView;

		// ----------------------------------------------
		// property methods

		/// <summary>
		/// 自身のコンポーネントの参照.
		/// </summary>
		SlryDirView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as SlryDirView;
				}
				return m_myView;
			}
		}

		// ----------------------------------------------
		// MenuBase methods

		/// <summary>
		/// 親メニューの開始遷移.
		/// </summary>
		/// <returns>The entry transition.</returns>
		protected override IEnumerator ExecuteEntryTransition()
		{
			DyScene.Instance.TalkManager.Scheduler.Reset();
			DyScene.Instance.TalkManager.Scheduler.Setting(new DyGroupSetting.GroupState(), null, true);
			DyScene.Instance.TalkManager.Scheduler.Execute( 30999900, true, null );
			// Blocks the entry one frame at a time until the talk ends, so the demo starts only
			// after it.
			while ( DyScene.Instance.TalkManager.Scheduler.IsExecuting )
			{
				yield return null;
			}
			DyScene.Instance.TalkManager.Scheduler.Finish();

			DyScene.Instance.SetActivePlaceModel( true );

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			myView.BeginDemo();

			while (myView.isPlayingDemo)
			{
				yield return null;
			}

			// Finish was requested before the demo, so the confirm menu opens only once the
			// scheduler has also left its finishing state.
			while ( DyScene.Instance.TalkManager.Scheduler.IsFinishing )
			{
				yield return null;
			}

			DyScene.Instance.MenuTransition( Common.UIAssetManager.Type.SalaryConfirm, true, null );
		}

		/// <summary>
		/// 親メニューの終了遷移.
		/// </summary>
		/// <returns>The exit transition.</returns>
		protected override IEnumerator ExecuteExitTransition()
		{
			// Touch apply is switched off here as well as on entry, before the closing animation.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			myView.EndDemo();

			while (myView.isPlayingDemo)
			{
				yield return null;
			}
		}

		public void OnClick_OK()
		{
			DyScene.Instance.MenuTransition( Common.UIAssetManager.Type.EnhanceSelect, true, null );
		}
	}
}
