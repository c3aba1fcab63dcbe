/*
 * Effect ids starting from Off at -1; every later member is implicit, so its value is its position
 * in the list. For example, ___Undef_00 is 0, Exp_S is 2, Missile_Trail is 12 and the final test
 * entry is 65.
 */
using LandeLor.Game.Menu;

namespace LandeLor.Game.Sh
{
	public enum FxID
	{
		Off = -1,

        /// <summary>
        /// Each filler whose name ends in a number has that number as its value, so the names can
        /// be used to check the count; removing one shifts the ids of every named effect after it.
        /// </summary>
        ___Undef_00					    ,
        ___Undef_01					    ,

		Exp_S						    ,
		Exp_L						    ,

		Skill_Protect				    ,
		Skill_Barrier				    ,
		Skill_Berserk				    ,
		Cond_Poison					    ,
		Skill_RecoverLife			    ,
		PlayerDamage_Sticky			    ,

		___Undef_10					    ,
		___Undef_11					    ,

		Missile_Trail				    ,

		___Undef_13					    ,

		Skill_Reload				    ,
		Skill_Invincible			    ,

		___Under_16					    ,
		___Under_17					    ,
		___Under_18					    ,
		___Under_19					    ,

		___Undef_20					    ,

		___Under_21					    ,
		___Under_22					    ,
		___Under_23					    ,
		___Under_24					    ,
		___Under_25					    ,
		___Under_26					    ,

		___Undef_27					    ,
		___Undef_28					    ,
		___Undef_29					    ,
		___Undef_30					    ,

		___Undef_31					    ,
		___Undef_32					    ,
		___Undef_33					    ,
		___Undef_34					    ,
		___Undef_35					    ,

		/// <summary>
		/// Enemy_ExpCmn01 is 36, immediately after ___Undef_35.
		/// </summary>
		Enemy_ExpCmn01				    ,
		Enemy_CrashCmn				    ,
		___Under_38					    ,
		___Undef_39					    ,
		___Undef_40					    ,
		___Under_41					    ,

		/// <summary>
		/// Boss_Exp_L is 42 and Boss_Exp_S is 43.
		/// </summary>
		Boss_Exp_L					    ,
		Boss_Exp_S					    ,

		PlayerFlyerTrail			    ,

		ItemGet						    ,

		Enemy_ChargeIn				    ,
		Enemy_ChargeLoop			    ,
		Enemy_ChargeOut				    ,
		Enemy_ChargeAura			    ,
		Enemy_ChargeExplosion		    ,

		Enemy_TeleportIn			    ,
		Enemy_TeleportOut			    ,

		/// <summary>
		/// Player_Avoid is 53, and the three FormAura entries that follow take 54 to 56.
		/// </summary>
		Player_Avoid				    ,

		//敵覚醒開始
		Player_FormAura_In			    ,

		//敵覚醒ループ
		Player_FormAura_Loop		    ,

		//敵覚醒終了
		Player_FormAura_Out			    ,

		/// <summary>
		/// EnemyBullet_Destroy is 57; the paralyze, fireball, cursed, laser and fire entries after
		/// it run from 58 to 64.
		/// </summary>
		EnemyBullet_Destroy			    ,

		//パライズ
		PlayerDamage_Paralyze		    ,

		//パライズ
		Player_Paralyze			        ,

		//火球爆発
		EnemyBullet_FireballExp		    ,

		//EnemyBullet_Fireball破壊
		EnemyBullet_FireballDestroy	    ,

		//呪いが破壊された時
		EnemyBullet_CursedDestroy	    ,

		//プレイヤーレーザー
		PlayerDamage_Laser		        ,

		//プレイヤー火炎
		PlayerDamage_Fire,

        // 敵の煙(テスト)
        ___Enemy_Smoke_Test ,
	}
}
