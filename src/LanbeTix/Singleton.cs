using System;

namespace LanbeTix
{
	/// <summary>
	/// One shared instance of a plain class: Create makes it, Instance returns it (making it on first use),
	/// Release lets it go (disposing it when it is IDisposable).
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		static T s_instance;

		/// <summary>The shared instance (made on first use if Create was not called).</summary>
		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new T();
				}
				return s_instance;
			}
		}

		/// <summary>Makes the shared instance if there is none yet.</summary>
		public static void Create()
		{
			if (s_instance == null)
			{
				s_instance = new T();
			}
		}

		/// <summary>Lets the shared instance go; the next Create or Instance makes a new one.</summary>
		public static void Release()
		{
			IDisposable disposable = s_instance as IDisposable;
			s_instance = null;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}
}
