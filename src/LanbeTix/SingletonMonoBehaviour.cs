using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// A component of which one instance lives at a time and that makes itself on first use: Instance returns the
	/// registered one, else the one in the scene, else a new game object (kept across scenes) carrying it.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_instance;

		/// <summary>The live instance, made when there is none.</summary>
		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
					if (s_instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						s_instance = go.AddComponent<T>();
					}
				}
				return s_instance;
			}
		}

		/// <summary>Registers this component as the instance; a second live one removes itself.</summary>
		protected virtual void Awake()
		{
			if (s_instance != null && s_instance != this)
			{
				Destroy(this);
				return;
			}
			s_instance = this as T;
		}
	}
}
