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

		/// <summary>
		/// A hash of the text that is the same in every run (FNV-1a), for what is saved across launches:
		/// string.GetHashCode differs from one process to the next on this runtime.
		/// </summary>
		public static int GetStableHashCode(this string text)
		{
			uint hash = 2166136261;
			foreach (char c in text)
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)hash;
		}

		/// <summary>Whether the text is null, empty or only white space.</summary>
		public static bool IsNullOrWhiteSpace(this string text)
		{
			return string.IsNullOrWhiteSpace(text);
		}
	}
}
