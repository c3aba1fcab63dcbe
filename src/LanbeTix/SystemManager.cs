using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// The screen the game is laid out for (the base size, portrait 720 x 1280) against the engine's real screen,
	/// and the group that keeps the framework's system objects across scenes.
	/// </summary>
	public class SystemManager : SingletonMonoBehaviour<SystemManager>
	{
		static readonly Vector2 s_baseScreenSize = new Vector2(720f, 1280f);

		/// <summary>The size the layouts are made for, in base pixels.</summary>
		public static Vector2 BaseScreenSize
		{
			get { return s_baseScreenSize; }
		}

		/// <summary>Half the base size.</summary>
		public static Vector2 BaseScreenHalfSize
		{
			get { return s_baseScreenSize * 0.5f; }
		}

		/// <summary>Width over height of the base size.</summary>
		public static float BaseAspect
		{
			get { return s_baseScreenSize.x / s_baseScreenSize.y; }
		}

		/// <summary>The engine's screen size in pixels.</summary>
		public static Vector2 ScreenSize
		{
			get { return new Vector2(Screen.width, Screen.height); }
		}

		/// <summary>Width over height of the screen.</summary>
		public static float ScreenAspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>Screen pixels per base pixel, per axis.</summary>
		public static Vector2 AdjustScale
		{
			get { return new Vector2(Screen.width / s_baseScreenSize.x, Screen.height / s_baseScreenSize.y); }
		}

		/// <summary>Screen pixels per base pixel when the base screen is fitted whole into the screen.</summary>
		public static float AdjustScaleValue
		{
			get
			{
				Vector2 scale = AdjustScale;
				return Mathf.Min(scale.x, scale.y);
			}
		}

		/// <summary>Puts the object under the system group (kept across scenes).</summary>
		public void AddToSystemGroup(GameObject go)
		{
			go.transform.SetParent(transform, false);
		}
	}
}
