using System.Text;

namespace LanbeTix
{
	/// <summary>Helpers for strings and string builders.</summary>
	public static class StringExtension
	{
		/// <summary>Empties the builder.</summary>
		public static void Clear(this StringBuilder sb)
		{
			sb.Length = 0;
		}

		/// <summary>Replaces the builder's content with the text.</summary>
		public static void Set(this StringBuilder sb, string text)
		{
			sb.Length = 0;
			sb.Append(text);
		}

		/// <summary>Whether the text is null, empty or only white space.</summary>
		public static bool IsNullOrWhiteSpace(this string text)
		{
			return string.IsNullOrWhiteSpace(text);
		}
	}
}
