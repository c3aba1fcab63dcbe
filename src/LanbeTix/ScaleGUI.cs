/*
 * Wraps Unity's immediate-mode GUI controls so that callers give rectangles in base-screen
 * coordinates, which are scaled to the current screen before each GUI call. CreateRateRect turns
 * fractions of the base screen size into such a rectangle. Every wrapper passes its rectangle
 * through CreateRect before calling GUI, and content, style and value arguments go through
 * unchanged. Begin and End calls must still be paired as they are with GUI itself.
 */
using UnityEngine;

namespace LanbeTix
{
	public class ScaleGUI
	{
		/// <summary>
		/// Rates are fractions, not percentages: if BaseScreenSize.x is 960, xRate 0.25 gives x
		/// 240. The result is still in base coordinates, so the wrappers scale it again by
		/// AdjustScale.
		/// </summary>
		public static Rect CreateRateRect(float xRate, float yRate, float wRate, float hRate)
		{
			Rect r = new Rect(
				SystemManager.BaseScreenSize.x * xRate,
				SystemManager.BaseScreenSize.y * yRate,
				SystemManager.BaseScreenSize.x * wRate,
				SystemManager.BaseScreenSize.y * hRate
				);
			return r;
		}

		/// <summary>
		/// Each axis is scaled on its own. With AdjustScale (2, 1.5), the base rect (10, 20, 100,
		/// 40) becomes (20, 30, 200, 60), and unequal factors change the shape of controls.
		/// </summary>
		private static Rect CreateRect(Rect srcRect)
		{
			Rect r = new Rect(
				srcRect.x * SystemManager.AdjustScale.x,
				srcRect.y * SystemManager.AdjustScale.y,
				srcRect.width * SystemManager.AdjustScale.x,
				srcRect.height * SystemManager.AdjustScale.y
				);
			return r;
		}

		/// <summary>
		/// Returns true on the frame the scaled button is clicked, as GUI.Button does.
		/// </summary>
		public static bool Button(Rect rect, string text)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), text);
		}
		
		public static bool Button(Rect rect, Texture image)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), image);
		}

		public static bool Button(Rect rect, GUIContent content)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), content);
		}

		public static bool Button(Rect rect, string text, GUIStyle style)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), text, style);
		}

		public static bool Button(Rect rect, Texture image, GUIStyle style)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), image, style);
		}
		
		public static bool Button(Rect rect, GUIContent content, GUIStyle style)
		{
			return GUI.Button(ScaleGUI.CreateRect(rect), content, style);
		}

		/// <summary>
		/// Unlike Button, returns true on every frame the button is held down.
		/// </summary>
		public static bool RepeatButton(Rect rect, string text)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), text);
		}

		public static bool RepeatButton(Rect rect, Texture image)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), image);
		}

		public static bool RepeatButton(Rect rect, GUIContent content)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), content);
		}

		public static bool RepeatButton(Rect rect, string text, GUIStyle style)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), text, style);
		}

		public static bool RepeatButton(Rect rect, Texture image, GUIStyle style)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), image, style);
		}

		public static bool RepeatButton(Rect rect, GUIContent content, GUIStyle style)
		{
			return GUI.RepeatButton(ScaleGUI.CreateRect(rect), content, style);
		}

		/// <summary>
		/// Labels only draw and take no input, so only the rect is scaled.
		/// </summary>
		public static void Label(Rect rect, string text)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), text);
		}
		
		public static void Label(Rect rect, Texture image)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), image);
		}

		public static void Label(Rect rect, GUIContent content)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), content);
		}

		public static void Label(Rect rect, string text, GUIStyle style)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), text, style);
		}

		public static void Label(Rect rect, Texture image, GUIStyle style)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), image, style);
		}
		
		public static void Label(Rect rect, GUIContent content, GUIStyle style)
		{
			GUI.Label(ScaleGUI.CreateRect(rect), content, style);
		}

		/// <summary>
		/// Returns the edited string. The caller must store it and pass it back the next frame, or
		/// the edit is lost.
		/// </summary>
		public static string TextField(Rect rect, string text)
		{
			return GUI.TextField(ScaleGUI.CreateRect(rect), text);
		}

		/// <summary>
		/// maxLength is a character count, so it is not scaled.
		/// </summary>
		public static string TextField(Rect rect, string text, int maxLength)
		{
			return GUI.TextField(ScaleGUI.CreateRect(rect), text, maxLength);
		}

		public static string TextField(Rect rect, string text, GUIStyle style)
		{
			return GUI.TextField(ScaleGUI.CreateRect(rect), text, style);
		}

		public static string TextField(Rect rect, string text, int maxLength, GUIStyle style)
		{
			return GUI.TextField(ScaleGUI.CreateRect(rect), text, maxLength, style);
		}

		/// <summary>
		/// The visible area and the content rect use the same factors, so the scrollable extent
		/// stays in proportion. scrollPosition passes through unscaled, in screen pixels.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect r = ScaleGUI.CreateRect(position);
			Rect v = ScaleGUI.CreateRect(viewRect);
			return GUI.BeginScrollView(r, scrollPosition, v);
		}
		
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Rect r = ScaleGUI.CreateRect(position);
			Rect v = ScaleGUI.CreateRect(viewRect);
			return GUI.BeginScrollView(r, scrollPosition, v, alwaysShowHorizontal, alwaysShowVertical);
		}

		/// <summary>
		/// Closes a scroll view opened by either BeginScrollView overload; it adds no scaling.
		/// </summary>
		public static void EndScrollView()
		{
			GUI.EndScrollView();
		}

		/// <summary>
		/// Boxes only draw, so only the rect is scaled.
		/// </summary>
		public static void Box(Rect position, string text)
		{
			GUI.Box(ScaleGUI.CreateRect(position), text);
		}

		public static void Box(Rect position, Texture image)
		{
			GUI.Box(ScaleGUI.CreateRect(position), image);
		}

		public static void Box(Rect position, GUIContent content)
		{
			GUI.Box(ScaleGUI.CreateRect(position), content);
		}
		
		public static void Box(Rect position, string text, GUIStyle style)
		{
			GUI.Box(ScaleGUI.CreateRect(position), text, style);
		}
		
		public static void Box(Rect position, Texture image, GUIStyle style)
		{
			GUI.Box(ScaleGUI.CreateRect(position), image, style);
		}
		
		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			GUI.Box(ScaleGUI.CreateRect(position), content, style);
		}

		/// <summary>
		/// Controls inside a group are placed relative to its scaled corner. Because nested
		/// wrappers scale their own rects by the same factors, base coordinates stay consistent
		/// inside the group.
		/// </summary>
		public static void BeginGroup(Rect position)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position));
		}

		public static void BeginGroup(Rect position, string text)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), text);
		}
		
		public static void BeginGroup(Rect position, Texture image)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), image);
		}
		
		public static void BeginGroup(Rect position, GUIContent content)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), content);
		}
		
		public static void BeginGroup(Rect position, GUIStyle style)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), style);
		}
		
		public static void BeginGroup(Rect position, string text, GUIStyle style)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), text, style);
		}
		
		public static void BeginGroup(Rect position, Texture image, GUIStyle style)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), image, style);
		}

		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
		{
			GUI.BeginGroup(ScaleGUI.CreateRect(position), content, style);
		}

		/// <summary>
		/// Closes a group opened by any BeginGroup overload here, one call per Begin.
		/// </summary>
		public static void EndGroup()
		{
			GUI.EndGroup();
		}

		/// <summary>
		/// Returns the new state. The caller keeps it and passes it back as value on the next
		/// frame.
		/// </summary>
		public static bool Toggle(Rect rect, bool value, string text)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, text);
		}

		public static bool Toggle(Rect rect, bool value, Texture image)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, image);
		}

		public static bool Toggle(Rect rect, bool value, GUIContent content)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, content);
		}

		public static bool Toggle(Rect rect, bool value, string text, GUIStyle style)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, text, style);
		}

		public static bool Toggle(Rect rect, bool value, Texture image, GUIStyle style)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, image, style);
		}

		public static bool Toggle(Rect rect, bool value, GUIContent content, GUIStyle style)
		{
			return GUI.Toggle(ScaleGUI.CreateRect(rect), value, content, style);
		}

		/// <summary>
		/// Only the rect is scaled. The value and both bounds stay in the caller's units.
		/// </summary>
		public static float HorizontalSlider(Rect rect, float value, float leftValue, float rightValue)
		{
			return GUI.HorizontalSlider(ScaleGUI.CreateRect(rect), value, leftValue, rightValue);
		}
	}
}
