using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// Debug scene.
	/// </summary>
	public class DebugScene : LandeLor.Core.MainSceneBase
	{
		/// <summary>
		/// The scene selector.
		/// </summary>
		[SerializeField]
		private DebugSceneSelector m_sceneSelector;

		protected override void DoOnGUI()
		{
			if (m_sceneSelector.OnGUI() == DebugSceneSelector.State.Next)
			{
				NextScene(m_sceneSelector.selectedSceneName);
			}
		}
	}
}
