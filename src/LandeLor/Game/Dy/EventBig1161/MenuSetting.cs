/*
 * Inspector-editable asset holding rounding switches and digit counts for the rich box counts of
 * the player and of friends. The player's count defaults to rounding on with 2 digits.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1161
{
	//========================================================================
	/** @brief メニューセッティング */
	//========================================================================
	public class MenuSetting : ScriptableObject
	{
		/// @brief 切り上げ切捨てスイッチ
		public bool isRoundFixRichBoxFriendCount;
		public bool isRoundFixRichBoxMineCount = true;
		public int fixRichBoxMineRoundDigit = 2;	// 桁数
		public int fixRichBoxFriendRoundDigit = 2;// 桁数
	}
}
