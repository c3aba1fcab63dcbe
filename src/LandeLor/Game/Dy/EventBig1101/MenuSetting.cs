using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1101
{
	/// <summary>
	/// Friend-count rounding is off by default while own-count rounding is on. Both round digits
	/// default to 2.
	/// </summary>
	public class MenuSetting : ScriptableObject
	{
		//--------------------------------------
		/// <summary>
		/// 富豪さん候補の端数を丸めるか
		/// </summary>
		public bool isRoundFixRichBoxFriendCount;
		/// <summary>
		/// 富豪さん候補の端数を丸めるか
		/// </summary>
		public bool isRoundFixRichBoxMineCount = true;
		/// <summary>
		/// 富豪さん候補の端数丸め桁数
		/// </summary>
		public int fixRichBoxMineRoundDigit = 2;
		/// <summary>
		/// 富豪さん候補の端数丸め桁数
		/// </summary>
		public int fixRichBoxFriendRoundDigit = 2;

		//--------------------------------------
	}
}
