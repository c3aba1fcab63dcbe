/*
 * Gathers shared constants: invalid-ID markers, the fixed-point scale for server numbers, item IDs
 * not stored in the database, expiry markers, and the sort, filter and auto-select enums with the
 * key lists each list screen offers. Three private tables convert the client's sort key, sort
 * order and rarity filter into LandeLor.Net.NetClosetData values, and anything not mapped falls
 * back to None. The helpers split a server integer scaled by 10000 into its real, integer and
 * fractional parts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// Only static members and nested enums are declared, so no per-instance state exists.
	/// </summary>
	public class DataConst
	{
		// 共通定数
		public const int INVALID_ID			= -1;
		/// <summary>
		/// This has the same value as INVALID_ID, -1, so a check against either one catches the
		/// same value.
		/// </summary>
		public const int INVALID_DATA_ID	= -1;	// DB格納データにIDが存在しないとき


		/// <summary>
		/// A server value of 12345 stands for 1.2345. The GetServNumber helpers below do the
		/// conversions.
		/// </summary>
		public const int SERV_REAL_NUMBER_SCALE = 10000;			// サーバー上における浮動小数点を整数で取り扱う際の係数


		// DBに入っていないアイテムID定義

		// コア通貨（ＭＣ、魔法文字）ID
		public const int POINT_ITEM_ID_MC	  = 1000001;
		// レア通貨（ジュエル）ID
		public const int POINT_ITEM_ID_JEWEL = 2000001;
		// 強化通貨（育成交換ポイント）ID
		public const int TRAINING_POINT_ITEM_ID = 2100001;
		// ガチャチケットID
		public const int GACHA_TICKET_ITEM_ID	= 3000001;
		// 制服パーツ購入アイテムID
		public const int UNIFORM_ITEM_ID			= 5000001;
		// 伝説制服パーツ購入アイテムID
		public const int LEGEND_UNIFORM_ITEM_ID	= 5000002;
		// コンディションの素購入アイテムID
		public const int CONDITION_ITEM_ID = 5000003;
		// パーティーコンディションの素購入アイテムID
		public const int PARTY_CONDITION_ITEM_ID = 5000004;
		// ランクアップアイテム(ハイ)のアイテムID
		public const int HIGH_RANK_EXCHANGE_ITEM_ID = 2900008;
		// ランクアップアイテム(ロー)のアイテムID
		public const int LOW_RANK_EXCHANGE_ITEM_ID = 2900009;
		// メイドチケットアイテムID
		public const int MAID_TICKET_ITEM_ID = 5000005;
		// パジャマ・チケットアイテムID
		public const int PAJAMA_TICKET_ITEM_ID = 5000006;
		// AP回復剤
		public const int AP_RECOVER_ITEM_ID = 5000007;
		// AP回復剤（温泉セット）
		public const int ONSEN_SET_ITEM_ID = 5000008;
		// ヒーロー・ドリンクアイテムID
		public const int HERO_DRINK_ITEM_ID = 5000009;
		// クリスマス2016ミッション　AP回復剤
		public const int AP_CHRISTMAS2016_ID = 5000010;
		// PvP会場用AP回復剤
		public const int PVP_AP_RECOVER_ITEM_ID = 5000011;
		// なべウォーズ2017ミッション　AP回復剤
		public const int AP_NABEWARS2017_ID = 5000012;
		// ヴァレンタイン2017シナリオミッション　AP回復剤
		public const int AP_VALENTINE2017_ID = 5000013;
		// ヴァレンタイン2017シナリオミッション　バレンタインチョコレート
		public const int CHOCO_VALENTINE2017_ID = 5000014;
		// PvPマジメダルのアイテムID
		public const int PVP_MAJIMEDAL_ID = 2800001;
		// PvP 2回目以降マジメダルのアイテムID
		public const int PVP_GOLD_MAJIMEDAL_ID = 2800002;


		// 期限切れ時刻の不定値
		public const long DAIRY_PERIOD_DATE		= -1L;	// 翌日AM04:00
		public const long INDEFINITE_PERIOD_DATE	= 0L;	// 不定（サーバー設定に委ねる）


		// 並べ替え基準ID
		public enum SortKey
		{
			/// <summary>
			/// Values are implicit from 0 in declaration order, so inserting a member shifts every
			/// later value.
			/// </summary>
			None,			// 未定値
			Get,			// 入手順
			Level,			// 共通：人形用レベル、装備（防具・武器）用バージョン
			Rarity,			// レアリティ
			HP,				// ＨＰ
			Attack,			// 攻撃力
			Defense,		// 防御力
			Evasion,		// 回避力
			Precision,		// 射撃精度
			Reload,			// リロード
			FOV,			// 着弾到達
			Friendship,		// 好感度
			Rank,			// クリスタル：ランク
			/// <summary>
			/// DataUtility.SortDataList has no case for Version, ID or Num, so these keys order
			/// items by id alone there, while Version still converts to the server's Level key.
			/// </summary>
			Version,		// 人形と制服（防具・武器）用：バージョン
			ID,				// ID順
			Num,			// 所有数

		}

		// 絞り込み条件
		public enum FilterKey
		{
			None	   = 0,		// 未定値
			Rarity_1   = 1,		// レアリティ1のみ
			Rarity_2   = 2,		// レアリティ2のみ
			Rarity_3   = 3,		// レアリティ3のみ
			Rarity_4   = 4,		// レアリティ4のみ
			Rarity_5   = 5,		// レアリティ5のみ
			/// <summary>
			/// Default shares the value 0 with None, so both name the same filter and convert to
			/// RarityFilter.None.
			/// </summary>
			Default	   = 0,		// 未定値
		}

		// 並べ替え順
		public enum SortOrder
		{
			None,	// 未定値
			Asc,	// 昇順
			Desc,	// 降順
		}

		// 自動選択タイプ
		public enum AutoKey
		{
			None,		// なし
			HP,			// ＨＰ
			Attack,		// 攻撃力
			Defense,	// 防御力
			Evasion,	// 回避力
			Precision,	// 命中力
			/// <summary>
			/// NONE is an alias with the same value as None.
			/// </summary>
			NONE = None,	// なし(旧名)
		}

		// 一覧画面用の定義

		// 人形の並べ替え基準
		public static readonly ReadOnlyCollection<SortKey> CHARA_SORT_KEYS = System.Array.AsReadOnly<SortKey>( new SortKey[] {
			SortKey.Level,
			SortKey.HP,
			SortKey.Attack,
			SortKey.Defense,
			SortKey.Evasion,
			SortKey.Precision,
		} );

		// 装備品の絞り込み基準
		public static readonly ReadOnlyCollection<FilterKey> EQUIP_FILTER_KEYS = System.Array.AsReadOnly<FilterKey>( new FilterKey[] {
			FilterKey.None,
			FilterKey.Rarity_1,
			FilterKey.Rarity_2,
			FilterKey.Rarity_3,
			FilterKey.Rarity_4,
			FilterKey.Rarity_5,
		} );

		// 装備の並べ替え基準
		public static readonly ReadOnlyCollection<SortKey> EQUIP_SORT_KEYS = System.Array.AsReadOnly<SortKey>( new SortKey[] {
			SortKey.Get,
			SortKey.Version,
			SortKey.Rarity,
			SortKey.Attack,
			SortKey.Defense,
			SortKey.Evasion,
		} );

		// 装備ボックスの並べ替え基準
		public static readonly ReadOnlyCollection<SortKey> CLOSET_SORT_KEYS = System.Array.AsReadOnly<SortKey>( new SortKey[] {
			SortKey.Get,
			SortKey.Version,
			SortKey.Rarity,
		} );

		// クリスタルの並べ替え基準
		public static readonly ReadOnlyCollection<SortKey> CRYSTAL_SORT_KEYS = System.Array.AsReadOnly<SortKey>( new SortKey[] {
			SortKey.Get,
			SortKey.Rank,
			SortKey.Attack,
			SortKey.Defense,
			SortKey.Evasion,
			SortKey.Precision,
		} );

		// クリスタルの自動選択
		public static ReadOnlyCollection<AutoKey> CRYSTAL_AUTO_KEYS = System.Array.AsReadOnly<AutoKey>( new AutoKey[] {
			AutoKey.Attack,
			AutoKey.Defense,
			AutoKey.Evasion,
			AutoKey.Precision,
		} );

		//絞り込み条件をネットワークプロトコルの値に変換するテーブル
		static private Dictionary<FilterKey , LandeLor.Net.NetClosetData.RarityFilter> FILTER_KEY_CONV_TABLE
			= new Dictionary<FilterKey, LandeLor.Net.NetClosetData.RarityFilter>( )
			{
				{FilterKey.Rarity_1, LandeLor.Net.NetClosetData.RarityFilter._1},
				{FilterKey.Rarity_2, LandeLor.Net.NetClosetData.RarityFilter._2},
				{FilterKey.Rarity_3, LandeLor.Net.NetClosetData.RarityFilter._3},
				{FilterKey.Rarity_4, LandeLor.Net.NetClosetData.RarityFilter._4},
				{FilterKey.Rarity_5, LandeLor.Net.NetClosetData.RarityFilter._5},
			};

		//並べ替え基準をネットワークプロトコルの値に変換するテーブル
		static private Dictionary<SortKey, LandeLor.Net.NetClosetData.SortKey> SORT_KEY_CONV_TABLE
			= new Dictionary<SortKey, LandeLor.Net.NetClosetData.SortKey>( )
			{
				{SortKey.Get, LandeLor.Net.NetClosetData.SortKey.Get},
				{SortKey.Level, LandeLor.Net.NetClosetData.SortKey.Level},
				{SortKey.Rarity, LandeLor.Net.NetClosetData.SortKey.Rarity},
				{SortKey.Attack, LandeLor.Net.NetClosetData.SortKey.Attack},
				{SortKey.Defense, LandeLor.Net.NetClosetData.SortKey.Defense},
				{SortKey.Evasion, LandeLor.Net.NetClosetData.SortKey.Evasion},
				{SortKey.Version, LandeLor.Net.NetClosetData.SortKey.Level}	//レベルとバージョンはサーバー的に同義
			};

		//並べ替え順をネットワークプロトコルの値に変換するテーブル
		static private Dictionary<SortOrder, LandeLor.Net.NetClosetData.SortOrder> SORT_ORDER_CONV_TABLE
			= new Dictionary<SortOrder, LandeLor.Net.NetClosetData.SortOrder>( )
			{
				{SortOrder.Asc, LandeLor.Net.NetClosetData.SortOrder.Asc},
				{SortOrder.Desc, LandeLor.Net.NetClosetData.SortOrder.Desc},
			};

		//取得用関数

		// 10000で除算した数値の取得
		public static float GetServNumberReal(int _num)
		{
			// Float division keeps the fraction: 12345 gives 1.2345 and -5000 gives -0.5.
			return _num / (float)DataConst.SERV_REAL_NUMBER_SCALE;
		}

		// 10000で除算した数値の整数部を取得
		public static int GetServNumberInteger(int _num)
		{
			// Integer division truncates toward zero: 12345 gives 1, and -12345 gives -1 rather
			// than -2.
			return (_num / DataConst.SERV_REAL_NUMBER_SCALE);
		}

		// 10000で除算した数値の小数部を取得
		public static int GetServNumberDecimal(int _num)
		{
			// The remainder takes the sign of _num: 12345 gives 2345 and -12345 gives -2345.
			// Integer and decimal parts therefore recombine as integer * 10000 + decimal.
			return (_num % DataConst.SERV_REAL_NUMBER_SCALE);
		}

		//絞り込み条件をネットワークプロトコルの値に変換する
		static public LandeLor.Net.NetClosetData.RarityFilter GetNetFilterKey( FilterKey _key )
		{
			LandeLor.Net.NetClosetData.RarityFilter _retVal;
			// Only Rarity_1 to Rarity_5 are in the table. None, Default and any other value fall
			// back to RarityFilter.None.
			if ( ! DataConst.FILTER_KEY_CONV_TABLE.TryGetValue( _key, out _retVal ) )
			{
				_retVal = LandeLor.Net.NetClosetData.RarityFilter.None;
			}
			return _retVal;
		}

		//並べ替え基準をネットワークプロトコルの値に変換する
		static public LandeLor.Net.NetClosetData.SortKey GetNetSortKey( SortKey _key )
		{
			LandeLor.Net.NetClosetData.SortKey _retVal;
			// Get, Level, Rarity, Attack, Defense, Evasion and Version are mapped, with Version
			// sent as Level. HP, Precision, Reload, FOV, Friendship, Rank, ID, Num and None come
			// back as the network None.
			if ( ! DataConst.SORT_KEY_CONV_TABLE.TryGetValue( _key, out _retVal ) )
			{
				_retVal = LandeLor.Net.NetClosetData.SortKey.None;
			}
			return _retVal;
		}

		//並べ替え順をネットワークプロトコルの値に変換する
		static public LandeLor.Net.NetClosetData.SortOrder GetNetSortOrder( SortOrder _order )
		{
			LandeLor.Net.NetClosetData.SortOrder _retVal;
			// Only Asc and Desc are mapped, and SortOrder.None becomes the network None.
			if ( ! DataConst.SORT_ORDER_CONV_TABLE.TryGetValue( _order, out _retVal ) )
			{
				_retVal = LandeLor.Net.NetClosetData.SortOrder.None;
			}
			return _retVal;
		}
		
		// イベントIDからAP回復剤のアイテムIDを取得
		static public int GET_AP_RECOVER_ITEM_ID( int _eventID )
		{
			// Three event IDs have a dedicated recovery item. Every other event ID gives 0, which
			// matches none of the item IDs above.
			switch( _eventID )
			{
				case 1041: return AP_RECOVER_ITEM_ID;
				case 1051: return AP_CHRISTMAS2016_ID;
				case 1081: return AP_VALENTINE2017_ID;
			}
			return 0;
		}
};

}	// namespace LandeLor.Game.Common
