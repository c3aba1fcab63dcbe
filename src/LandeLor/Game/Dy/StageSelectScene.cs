/*
 * Draws three quest buttons with immediate-mode GUI and marks the selected one; its handlers start
 * the shooter or return to Home.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class StageSelectScene : TransitionRoot {
		private int m_quest = 0;
		public void OnClick_GotoShooter() {
			var schoolData = Database.Instance.school;
			DyScene.Instance.GotoShooter();
		}

		public void OnClick_Back() {
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Home, true, null);
		}

		private void OnGUI() {
			GUI.skin.button.fontSize = 20;
			for (int i = 0; i < 3; ++i) {
				// A label reads, for example, "選択中:クエスト2" for the selected second button. The
				// buttons sit at 60, 66 and 72 percent down.
				if (GUI.Button(LanbeTix.GUIUtil.PercentageRect(25, 60 + 6 * i, 50, 5), string.Format("{0}クエスト{1}", i == m_quest ? "選択中:" : string.Empty, i + 1))) {
					m_quest = i;
				}
			}
			GUI.skin.button.fontSize = 0;
		}
	}
}
