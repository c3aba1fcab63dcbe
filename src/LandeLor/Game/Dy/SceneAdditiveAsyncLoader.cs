using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// シーンの加算非同期読み込み.
	/// </summary>
	public class SceneAdditiveAsyncLoader : MonoBehaviour
	{
		// ----------------------------------------------
		// property

		/// <summary>
		/// インスタンス.
		/// </summary>
		public static SceneAdditiveAsyncLoader Instance { get; private set; }

		/// <summary>
		/// 読み込み中.
		/// </summary>
		public bool IsLoading { get; private set; }

		// ----------------------------------------------
		// methods

		void Start()
		{
			// Instance is only assigned in Start, so it is null during other objects' Awake and
			// until this object's first frame.
			Instance = this;
		}

		/// <summary>
		/// 読み込み要求.
		/// </summary>
		/// <param name="sceneName">シーン名.</param>
		public void Request( string sceneName )
		{
			// A request made while loading is dropped, not queued. Callers must retry after
			// IsLoading is false.
			if ( IsLoading )
			{
				return;
			}

			StartCoroutine( LoadLevel( sceneName ) );
		}

		/// <summary>
		/// 読み込み (コルーチン).
		/// </summary>
		/// <returns>The level.</returns>
		/// <param name="sceneName">シーン名.</param>
		IEnumerator LoadLevel( string sceneName )
		{
			IsLoading = true;

			AsyncOperation async = SceneManager.LoadSceneAsync( sceneName, LoadSceneMode.Additive );
			yield return async;

			// IsLoading is only cleared once the async operation has completed.
			IsLoading = false;
		}
	}
}
