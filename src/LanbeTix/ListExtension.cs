using System.Collections.Generic;

namespace LanbeTix
{
	/// <summary>Helpers for lists.</summary>
	public static class ListExtension
	{
		/// <summary>Whether the list (or other collection) is null or has no element.</summary>
		public static bool IsEmpty<T>(this ICollection<T> list)
		{
			return list == null || list.Count == 0;
		}

		/// <summary>Puts the elements in a random order.</summary>
		public static void Shuffle<T>(this List<T> list)
		{
			RandomUtil.SwapList(list);
		}
	}
}
