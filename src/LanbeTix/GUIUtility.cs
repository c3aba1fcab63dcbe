/*
 * Builds rectangles from percentages of the screen, and draws labelled number fields in a
 * horizontal layout row whose text is parsed back into a value.
 */
using UnityEngine;

namespace LanbeTix
{
	public class GUIUtil
	{
		public static Rect PercentageRect(int x, int y, int w, int h)
		{
			// Arguments are whole percentages: x 50 on an 800-pixel-wide screen gives 400, and w
			// 100 spans the full width.
			float _x = x / 100.0f * Screen.width;
			float _y = y / 100.0f * Screen.height;
			float _w = w / 100.0f * Screen.width;
			float _h = h / 100.0f * Screen.height;
			return new Rect(_x, _y, _w, _h);
		}


		/// <summary>
		/// When parsing fails, value is left untouched and false is returned.
		/// </summary>
		public static bool FloatText(string str, ref float value)
		{
			float result;
			if (float.TryParse(str, out result))
			{
				value = result;
				return true;
			}
			return false;
		}

		public static float FloatField(string name, float floatValue, params GUILayoutOption[] opt)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(name, opt);
			string intText = GUILayout.TextField(floatValue.ToString(), opt);
			GUILayout.EndHorizontal();
			// Input that fails to parse, such as an empty field, leaves floatValue as it was, so
			// the previous number is returned and shown again on the next redraw.
			GUIUtil.FloatText(intText, ref floatValue);
			return floatValue;
		}


		public static bool IntText(string str, ref int value)
		{
			int result;
			if (int.TryParse(str, out result))
			{
				value = result;
				return true;
			}
			return false;
		}

		public static int IntField(string name, int intValue, params GUILayoutOption[] opt)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(name, opt);
			string intText = GUILayout.TextField(intValue.ToString(), opt);
			GUILayout.EndHorizontal();
			// As in FloatField, the parse result is ignored, and a failed parse returns the
			// incoming intValue.
			GUIUtil.IntText(intText, ref intValue);
			return intValue;
		}
	}
}
