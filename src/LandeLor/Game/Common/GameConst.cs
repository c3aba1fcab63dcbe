using UnityEngine;
using System;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// const定数
	/// </summary>
	public static class GameConst
	{
		#region 定数
		public static readonly string MSG_LABEL_NGWORD = "user_input_name_error_ngword";	// 禁止ワードが含まれている場合
		public static readonly string MSG_LABEL_BLANK = "user_input_name_error_blank";		// 空白文字数の場合
		public static readonly string MSG_LABEL_OVERFLOW = "user_input_name_error_overflow";// 規定文字数を超えている場合
		#endregion
	}

	/// <summary>
	/// キャラクター識別用ID
	/// </summary>
	public static class Character
	{
		/// <summary>
		/// Entries 0 to 20 are the playable characters in order; Count, Any and Empty come right
		/// after them, and MON, BTL and FRA sit far outside that range.
		/// </summary>
		public enum Enum
		{
			LGD = 0,
			YOI = 1,
			COD = 2,
			BOY = 3,
			ONE = 4,
			AWA = 5,
			TOK = 6,
			AHO = 7,
			KEN = 8,
			SEI = 9,
			ODE = 10,
			MEG = 11,
			WAF = 12,
			NEK = 13,
			BIN = 14,
			FUA = 15,
			FUI = 16,
			YAN = 17,
			OTA = 18,
			NET = 19,
			HIM = 20,
			/// <summary>
			/// Count must stay directly after the last playable entry, because COUNT (21) is taken
			/// from it.
			/// </summary>
			Count = 21,
			Any = 22,
			Empty = 23,

			MON = 99,		// モンスター
			/// <summary>
			/// BTL and FRA are 9000 and above, so IsEventCharacter treats them as event characters;
			/// MON (99) is not one.
			/// </summary>
			BTL = 9000,		// バトルキャラクター
			FRA = 9001,		// イベントキャラクター
		}
		public const int COUNT			= (int)Enum.Count;			// 使用キャラ数
		/// <summary>
		/// This is set separately from COUNT: it is 20 here and 21 there, so HIM (20) falls outside
		/// a zero-based range of this size.
		/// </summary>
		public const int USER_COUNT		= 20;						// ユーザーID用キャラ数

		public static bool IsEventCharacter(Enum chara)
		{
			// The threshold matches GetEventCharacterIndex, where BTL gives 0 and FRA gives 1.
			return ((int)chara >= 9000);
		}
		public static int GetEventCharacterEnum(int index)
		{
			// This reverses GetEventCharacterIndex, so index 1 gives 9001 (FRA). It returns an
			// int, and an index with no named member still produces a value.
			return (index + 9000);
		}
		public static int GetEventCharacterIndex(Enum chara)
		{
			return ((int)chara - 9000);
		}
	}

	/// <summary>
	/// 汎用的なLayer設定
	/// </summary>
	public class UserLayerMask {
		/// <summary>
		/// プレイヤー
		/// </summary>
		public const int Player = 1 << 13;

		/// <summary>
		/// プレイヤーの弾
		/// </summary>
		public const int PlayerBullet = 1 << 12;

		/// <summary>
		/// エネミー
		/// </summary>
		public const int Enemy = 1 << 14;

		/// <summary>
		/// エネミーの弾
		/// </summary>
		public const int EnemyBullet = 1 << 17;

		/// <summary>
		/// アイテム
		/// </summary>
		public const int Item = 1 << 15;

		/// <summary>
		/// 汎用エフェクト
		/// </summary>
		public const int FX = 1 << 19;

		/// <summary>
		/// 2Pプレイヤー
		/// </summary>
		public const int Player2 = 1 << 25;

		/// <summary>
		/// 2Pエフェクト
		/// </summary>
		public const int FX2 = 1 << 26;

		/// <summary>
		/// 背景オブジェクト群
		/// </summary>
		public const int Background = 1 << 16;
	}

	/// <summary>
	/// 大きめのイベントID
	/// </summary>
	public class BigEventID {
		public const int Diabolos = 1;

		public const int OTA_NVS2 = 13;
		public const int OTA_NVS3 = 14;
		public const int OTA_NVS_XMAS = 15;
		public const int OTA_NVS4 = 16;

		public const int Summer2016 = 1001;		// 夏イベント
		public const int SchoolFest2016 = 1011;	// 学祭イベント
		public const int Halloween2016 = 1021;	// ハロウィンイベント
		public const int OnsenAutumn2016 = 1041;// 温泉イベント
		public const int Christmas2016 = 1051;	// クリスマスイベント
		public const int ReSummer2016 = 1061;	// 夏イベント
		public const int NabeWars2017 = 1071;	// 鍋キャンペーン
		public const int Valentine2017 = 1081;	// バレンタインイベント
		public const int ReSchoolFest2016 = 1091;	// 学祭イベント
		public const int Alice2017 = 1101;	// Aliceイベント
		public const int ReOnsen2016 = 1111;	// 温泉イベント
		public const int Hanami2017 = 1121;	// 花見イベント
		public const int ReHalloween2016 = 1131;// ハロウィンイベント
		public const int RPG2017 = 1141;	// RPGイベント
		public const int ReNabeWars2017 = 1151;	// 鍋キャンペーン
		public const int Wedding2017 = 1161;	// ウエディングキャンペーン

		public const int SEI_PajamasParty	= 3001;
		public const int NET_PowerRangers	= 3002;
		public const int BIN_FortuneSweeper	= 3003;
		public const int WAF_Osechi			= 3004;
		public const int LGD_NewYear 		= 3005;

		/// <summary>
		/// PvPイベント
		/// </summary>
		public const int PvP = 9001;

		/// <summary>
		/// 探索バトルかどうか
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static bool IsExploreBattle(int id){
			// Only Summer2016 is an explore battle; every other ID returns false, including
			// ReSummer2016.
			if (id == Summer2016) {
				return true;
			}
			return false;
		}
	}



	/// <summary>
	/// CharacterModelに設定するコスチュームの処理指定フラグ。
	/// </summary>
	public static class CostumeProcFlags {
		public const int HideTail = 1 << 0;
		public const int SharedAsset0 = 1 << 1;
		public const int OtherHead0 = 1 << 2;

		/// <summary>
		/// This is true when any bit of mask is set, not all of them. For example, flag 5 with mask
		/// HideTail|SharedAsset0 (3) gives true.
		/// </summary>
		public static bool HasFlag(int flag, int mask) {
			if ((flag & mask) != 0) return true;
			return false;
		}
	}
}
