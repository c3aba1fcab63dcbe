using System;

namespace LanbeTix
{
	/// <summary>Helpers for arrays.</summary>
	public static class ArrayExtension
	{
		/// <summary>Whether the array holds the value.</summary>
		public static bool Contains<T>(this T[] array, T value)
		{
			return array != null && Array.IndexOf(array, value) >= 0;
		}
	}
}
