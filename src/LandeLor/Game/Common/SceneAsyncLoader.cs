/*
 * Wraps one asynchronous scene load. Load starts SceneManager.LoadSceneAsync and keeps the name,
 * and isDone and progress poll the stored operation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// シーンの非同期読み込み.
	/// </summary>
	public class SceneAsyncLoader
	{
		private AsyncOperation m_operation;

		/// <summary>読み込み中のシーン名.</summary>
		public string sceneName { get; private set; }

		/// <summary>読み込みを始める.</summary>
		public void Load(string _sceneName)
		{
			sceneName = _sceneName;
			m_operation = SceneManager.LoadSceneAsync(_sceneName);
		}

		/// <summary>読み込みが終わったかどうか.</summary>
		public bool isDone
		{
			// Before any Load call, the loader reports done with progress 1, so a polling loop on
			// an unused loader ends at once.
			get { return m_operation == null || m_operation.isDone; }
		}

		/// <summary>読み込みの進み具合(0～1).</summary>
		public float progress
		{
			get { return (m_operation != null) ? m_operation.progress : 1f; }
		}
	}
}
