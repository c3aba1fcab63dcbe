// Stand-in for UnityEngine.SceneManagement (Unity engine): scene loads go to the builders a host registered
// with Engine.RegisterScene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	/// <summary>A loaded scene, by name.</summary>
	public struct Scene
	{
		public string name { get; internal set; }

		/// <summary>The objects at the top of the scene's hierarchy (not those kept by DontDestroyOnLoad).</summary>
		public GameObject[] GetRootGameObjects()
		{
			return Engine.AllGameObjects().Where(go => go.transform.parent == null && !go.m_dontDestroyOnLoad).ToArray();
		}
	}

	/// <summary>Loads scenes by name at the start of the next frame.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.RequestScene(sceneName, mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName, mode);
			AsyncOperation op = new AsyncOperation();
			op.m_isDone = () => !Engine.IsScenePending(sceneName);
			return op;
		}

		public static Scene GetActiveScene()
		{
			Scene scene = new Scene();
			scene.name = Engine.activeScene;
			return scene;
		}
	}
}
