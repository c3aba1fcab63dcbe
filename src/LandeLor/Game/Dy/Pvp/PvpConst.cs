/*
 * Groups the constants and enums for PvP battles in one static class: combat and hit directions,
 * commands, active skills, combat effects, sides, outcomes and range-power grades. Most enums take
 * implicit values from zero in declaration order, so reordering or inserting members changes any
 * stored or transmitted number.
 */
namespace LandeLor.Game.Dy.Pvp
{
    public static class PvpConst
    {
		// 切り返し種別定義
		public enum CombatType
		{
			/// <summary>
			/// Numbered 0 to 4 in declaration order; Front is the only explicit value.
			/// </summary>
			Front = 0,     // 正面
			SideAttack,     // 横から攻める
			Concurrent,     // 相撃
			SideDefense,    // 横を防ぐ
			Back,           // 後方から攻められる
		}
		// 敵の切り返し方向定義
		public enum HitDirection
		{
			Front = 0,    // 前から攻撃される
			Side,           // 横から攻撃される
			Back,          // 後方から攻撃される
		}

		// コマンド種別定義
		public enum CommandType
		{
			/// <summary>
			/// Same order and values 0 to 3 as LandeLor.Net.PvpCommandType, although the last
			/// member is named Intercept there.
			/// </summary>
			Assault = 0,    // 突撃
			RightTurn,      // 右旋回
			LeftTurn,       // 左旋回
			Interception,   // 迎撃
		}

		/// <summary>
		/// Fixed count of 5; it equals cWAVE_MAX by value only, so changing one leaves the other
		/// unchanged.
		/// </summary>
		public const int PLAYERS = 5;

		// ウエーブ数
		public const int cWAVE_MAX = 5;

		// 効果はすべて本人にかかる
		public enum PvpActiveSkillType
		{
			/// <summary>
			/// Enum values run 0 to 14 in order, unlike the PVP_ACTIVE_ codes below, so a skill
			/// type cannot be cast directly to its code.
			/// </summary>
			AttackUp                    = 0,
			AttackDown					,
			DefenseUp					,
			DefenseDown					,
			EvasionUp					,
			EvasionDown					,
			PrecisionUp					, // 命中アップ
			PrecisionDown				, // 命中ダウン
			CriticalUp					, // クリティカルアップ
			CriticalDown				, // クリティカルダウン
			HpInc						, // ヒットポイント増加
			HpDec						, // ヒットポイント減少
			Invincible					, // 無敵
			Reload						, // リロード短縮
			DamageReduction			    ,
		}
		// アクティブスキル
		public const int PVP_ACTIVE_ATTACK_UP			= 10;
		/// <summary>
		/// Codes pair up by tens: the tens digit picks the stat, 0 in the units digit is the up or
		/// increase form and 1 the down or decrease form, so 11 is attack down and 61 is HP
		/// decrement.
		/// </summary>
		public const int PVP_ACTIVE_ATTACK_DOWN			= 11;
		public const int PVP_ACTIVE_DEFENSE_UP			= 20;
		public const int PVP_ACTIVE_DEFENSE_DOWN		= 21;
		public const int PVP_ACTIVE_EVASION_UP			= 30;
		public const int PVP_ACTIVE_EVASION_DOWN		= 31;
		public const int PVP_ACTIVE_PRECISION_UP		= 40;
		public const int PVP_ACTIVE_PRECISION_DOWN		= 41;
		public const int PVP_ACTIVE_CRITICAL_UP			= 50;
		public const int PVP_ACTIVE_CRITICAL_DOWN		= 51;
		public const int PVP_ACTIVE_HP_INCREMENT		= 60;
		public const int PVP_ACTIVE_HP_DECREMENT		= 61;
		/// <summary>
		/// From 70 onward each code stands alone, with no paired down value.
		/// </summary>
		public const int PVP_ACTIVE_INVINCIBLE			= 70;
		public const int PVP_ACTIVE_RELOAD_SHORT		= 80;
		public const int PVP_ACTIVE_DAMAGE_REDUCTION	= 90;

		// 戦闘効果種別
		public enum CombatEffectType
		{
			AttackUp		= 0,
			AttackDown		,
			DefenseUp		,
			DefenseDown		,
			EvasionUp			,
			EvasionDown		,
			PrecisionUp		,
			PrecisionDown		,
			AttackBigUp    , // 攻撃UP(最大HPと現HPが大きい方が有利)
			DefenseBigDown , // 防御DOWN(最大HPと現HPが小さい方が不利)
		}

		// 戦闘効果の種類
		public enum CombatEffectKind
		{
			/// <summary>
			/// For the first four kinds, kind k lines up with effect types 2k and 2k+1, so
			/// Precision 3 matches PrecisionUp 6 and PrecisionDown 7; AttackBig and DefenseBig
			/// break this pattern because each has only one effect type.
			/// </summary>
			Attack = 0,
			Defense,
			Evasion,
			Precision,
			AttackBig,
			DefenseBig,
		}

		// VS端末種別
		public enum VS
		{
			/// <summary>
			/// Player is 0 and Rival is 1.
			/// </summary>
			Player = 0,	// デバイス
			Rival,		// 対戦相手
		}

		// 勝敗種別
		public enum WiningOfLosing
		{
			/// <summary>
			/// Player and Rival use the same values 0 and 1 as in VS, so a VS value cast here names
			/// that side's win; Draw and None follow as 2 and 3.
			/// </summary>
			Player = 0,			// デバイスの勝利
			Rival,				// 対戦相手の勝利
			Draw,				// 引き分け
			None,				// 未定
		}

		// CSV RankID, Grade に対応する射撃時間調整SE用
        public enum RangePowerRank
        {
            /// <summary>
            /// Ordered from E at 0 to EX at 6, so numeric comparisons follow declaration order.
            /// </summary>
            E = 0,
			D,
			C,
			B,
			A,
			S,
			EX,
		};
	}
}
