using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>全メニュー共通の見た目周りに関する設定</summary>
	public class MenuSetting : ScriptableObject
	{
		/// <summary>小数点以下をFixedRichTextから四捨五入するかどうか（「破壊されたマス宝箱数」用）</summary>
		public bool isRoundFixRichBoxFriendCount = false;

		/// <summary>小数点以下をFixedRichTextから四捨五入するかどうか（「発掘できるマス宝箱数」用）</summary>
		public bool isRoundFixRichBoxMineCount = true;


		/// <summary>指定したら<para>[未指定:</para>_FT_ROUND_2<para>]</para>の出力を変更できるかなー（整数）「発掘できるマス宝箱数」用</summary>
		public int fixRichBoxMineRoundDigit = 2;

		/// <summary>指定したら<para>[未指定:</para>_FT_ROUND_4<para>]</para>の出力を変更できるかなー（整数）「現在のチャレンジ数」と「破壊されたマス宝箱数」用</summary>
		public int fixRichBoxFriendRoundDigit = 2;
	}
}
