/*
 * Plays one cutscene as a menu screen and then returns to the playback list. The entry transition
 * reads the event ID, return tab and return index from TransitionArgs, fades, and has
 * PlybckPlyView load the scene. It then starts Co_Execute, which plays the scene and calls
 * PrevTransition with the saved tab and index. The exit transition leaves the play UI, ends the
 * short event, shows the menu background again and fades in.
 */
using System.Collections;
using LandeLor.Game.Common;
using Mode = LandeLor.Game.Dy.PlybckView.Mode;

namespace LandeLor.Game.Dy
{

	public class PlaybackPlay : MenuBase
	{
		private Mode m_returnTab;
		private int m_returnIndex;

		private PlybckPlyView m_view = null;

		private PlybckPlyView myView
		{
			get
			{
				if (m_view == null)
				{
					m_view = m_menuView as PlybckPlyView;
				}

				return m_view;
			}
		}

		#region トランジション
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Defaults used when TransitionArgs is null or shorter than three entries: event 0,
			// tab Mode.Start, index 0.
			int eventID = 0;
			m_returnTab = Mode.Start;
			m_returnIndex = 0;
			
			if(TransitionArgs != null)
			{
				// Arguments are read by position: [0] event ID, [1] return tab, [2] return index.
				// Each is read only if the array reaches it, so a one-element array keeps the tab
				// and index defaults.
				int index = 0;

				// 再生するカットシーンのID
				if(index < TransitionArgs.Length)
				{
					eventID = (int)TransitionArgs[index];
				}
				++index;

				// キャンセル時の戻りのタブ
				if(index < TransitionArgs.Length)
				{
					m_returnTab = (Mode)TransitionArgs[index];
				}
				++index;

				// キャンセル時の戻りのインデックス
				if(index < TransitionArgs.Length)
				{
					m_returnIndex = (int)TransitionArgs[index];
				}
			}

			// fade in
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}

			// 入場演出風のなにかを行う
			myView.Prepare(eventID);
			// Prepare runs as a coroutine inside the view, so this loop polls isExecuting until
			// loading finishes.
			while (myView.isExecuting)
			{
				yield return null;
			}

			// Started without being awaited, so the entry transition can finish while playback
			// goes on.
			StartCoroutine(Co_Execute());
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// fade out
			GameManager.FadeOut(0.0f);
			// End plays the play UI's leave animation, and the loops below wait for it and for the
			// fade before Finish tears down the short event.
			myView.End();
			while (myView.isExecuting)
			{
				yield return null;
			}
			while (GameManager.IsFading())
			{
				yield return null;
			}

			// Finish has the talk manager end the short event; the menu background is shown only
			// after this.
			myView.Finish();
			while (myView.isExecuting)
			{
				yield return null;
			}

			// MenuBGのセットアップ
			DyScene.Instance.MenuBG.isShow = true;


			// The fade in runs last, once the background is back, and the transition ends only
			// when it completes.
			GameManager.FadeIn(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
		}
		#endregion

		//--------------------------------------------------------------------
		#region メイン
		private IEnumerator Co_Execute()
		{

			// MenuBGのセットアップ
			if (DyScene.Instance.MenuBG.isShow)
			{
				DyScene.Instance.MenuBG.isShow = false;
			}

			// fade in
			GameManager.FadeOut(0.0f);
			// Begin starts the scene, and isExecuting stays true until playback ends, whether it
			// runs out or is skipped.
			myView.Begin();
			while (myView.isExecuting)
			{
				yield return null;
			}

			// Waits for any BGM fade to end, then returns with the saved tab and index so the list
			// can restore its tab and item index.
			while(GameSound.IsFadeBGM())
			{
				yield return null;
			}

			// 終了条件
			DyScene.Instance.PrevTransition(true, new object[] { m_returnTab, m_returnIndex });
		}
		#endregion
	}
}
