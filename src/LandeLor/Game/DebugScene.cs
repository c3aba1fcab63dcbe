/*
 * Each GUI pass draws the serialized scene selector and acts on its result, loading the picked
 * scene by name or quitting the application on Exit.
 */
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
			DebugSceneSelector.State state = m_sceneSelector.OnGUI();
			if (state == DebugSceneSelector.State.Next)
			{
				NextScene(m_sceneSelector.selectedSceneName);
			}
			else if (state == DebugSceneSelector.State.Exit)
			{
				Application.Quit();
			}
		}
	}
}
