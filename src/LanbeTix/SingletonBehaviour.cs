using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// A component of which one instance lives at a time: Awake registers it, Instance returns it (or the one
	/// found in the scene), HasInstance tells whether one is alive, Release forgets it.
	/// </summary>
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_instance;

		/// <summary>The live instance (looked up in the scene when none registered yet; null if there is none).</summary>
		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
				}
				return s_instance;
			}
		}

		/// <summary>Whether an instance is registered and not destroyed.</summary>
		public static bool HasInstance
		{
			get { return s_instance != null; }
		}

		/// <summary>Forgets the registered instance.</summary>
		public static void Release()
		{
			s_instance = null;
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
