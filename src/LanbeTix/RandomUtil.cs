using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix
{
	/// <summary>Random helpers (on UnityEngine.Random).</summary>
	public static class RandomUtil
	{
		/// <summary>True or false, each half the time.</summary>
		public static bool RandomBool()
		{
			return Random.Range(0, 2) == 0;
		}

		/// <summary>1 or -1, each half the time.</summary>
		public static float RandomSign()
		{
			return RandomBool() ? 1f : -1f;
		}

		/// <summary>True with the given chance in percent.</summary>
		public static bool Range100(int percent)
		{
			return Random.Range(0, 100) < percent;
		}

		/// <summary>The numbers start, start+1, ... (count of them) in a random order.</summary>
		public static int[] MakeArray(int start, int count)
		{
			int[] array = new int[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = start + i;
			}
			for (int i = count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				int tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
			return array;
		}

		/// <summary>Puts the list's elements in a random order.</summary>
		public static void SwapList<T>(List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
