/*
 * Holds the profile entry enum used by the profile list rows.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class PrflConst
	{
		// プロフィール項目の種類
		public enum ProfileType
		{
			BirthDay = 0,
			Measurements = 1,
			Favorite = 2,
			Hateful = 3,
			Personality = 4,
			/// <summary>
			/// Num marks the number of real entries and is not itself an entry.
			/// </summary>
			Num = 5,
		}
	}
}
