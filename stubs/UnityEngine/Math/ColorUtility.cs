// Stand-in for UnityEngine.ColorUtility (Unity engine): Color to HTML hex strings.
namespace UnityEngine
{
	/// <summary>
	/// Converts colors to the hex strings used in rich text tags.
	/// </summary>
	public static class ColorUtility
	{
		/// <summary>"RRGGBBAA" in upper-case hex, each component rounded to a byte.</summary>
		public static string ToHtmlStringRGBA(Color color)
		{
			return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2") + ToByte(color.a).ToString("X2");
		}

		static int ToByte(float f)
		{
			return Mathf.Clamp(Mathf.RoundToInt(f * 255), 0, 255);
		}
	}
}
