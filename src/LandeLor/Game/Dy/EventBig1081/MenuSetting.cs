/*
 * Asset holding flags and digit counts that decide whether, and to how many digits, the own and
 * friend gift box counts are rounded for display.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// メニュー用の設定項目
	/// </summary>
	public class MenuSetting : ScriptableObject
	{
		public bool isRoundFixRichBoxFriendCount = false;	//チョコ詰めギフトボックスのフレンドの個数を丸め込むかどうか
		public bool isRoundFixRichBoxMineCount = true;		//チョコ詰めギフトボックスの自分の個数を丸め込むかどうか

		// サーバーから受け取ったローカルのリスト数含む個数を丸め込み、キリの良い数で表示する場合の丸め込みの桁数指定（自分）
		public int fixRichBoxMineRoundDigit = 2;

		// サーバーから受け取ったフレンドのリスト数を丸め込み、キリの良い数で表示する場合の丸め込みの桁数指定
		public int fixRichBoxFriendRoundDigit = 2;
	}
}
