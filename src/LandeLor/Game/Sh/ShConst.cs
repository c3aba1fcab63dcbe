/*
 * Holds shared game constants, enemy ID arithmetic, and Unity animator and shader property IDs.
 * The static IDs stay at their default of 0 until Initialize runs, so Initialize must be called
 * once before any code reads them. The ID helpers treat the last two decimal digits as a boss
 * index, and treat values of 10000 or more as the boss or new cut-scene range. EnemyFlags1 tests
 * bits of an enemy's flags1 word.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{

public static class ShConst
{
	public const int SORTORDER_BG = -10;				//!< ソートオーダー: 背景
	public const int SORTORDER_BOSS_LOW = -1;			//!< ソートオーダー: ボスの下
	public const int SORTORDER_DEFAULT = 0;				//!< ソートオーダー: -- デフォルト

	public const float NEXT_GROUP_WAIT = 0.5f;			//!< 次のウェーブグループに進むまでのロック時間

	public const int LOCKON_NO = 0;						//! このターゲティングはできない
	public const int LOCKON_YES_DISP = 1;				//! ターゲティングはできる、HITマークも表示される
	public const int LOCKON_YES_NODISP = 2;				//! ターゲティングはできる、HITマークは表示されない Mapのみ設定可能

	public const int CHARA_CAPTION_PRIO_FRIEND = 100;	//ボスの場合+100のプライオリティで表示される
	public const int CHARA_CAPTION_PRIO_START = 200;	//アニメーション開始が通知されたら, -100のプライオリティが減算される
	/// <summary>
	/// Evaluates to 4.
	/// </summary>
	public const float CHARA_CPATION_TIME_WAVE_START = 4f*1;	//ウェーブ開始(スタート)からNフレームキャラクター紹介を表示する

	public const int INITPOSI_FORWARD = 0;				//! 前衛の位置から登場する
	public const int INITPOSI_REAR = 1;					//! 後衛の位置から登場する

	/*プロパティID*/
	public static int AnimHashId_Take001 = 0;
	public static int AnimHashId_Play;
	public static int ShaderPropId_BlendR;		//red
	public static int ShaderPropId_BlendG;		//green
	public static int ShaderPropId_BlendB;		//blue
	public static int ShaderPropId_BaseR;		//BaseR
	public static int ShaderPropId_BaseG;		//BaseG
	public static int ShaderPropId_BaseB;		//BaseB
	public static int ShaderPropId_Rate;		//グレースケール合成比率
	public static int ShaderPropId_AddColor;	//加算カラー
	public static int ShaderPropId_Dissolve;	//ディゾルブの合成比率
	public static int ShaderPropId_DisolveLine;	//ディゾルブの縁部分の太さ
	public static int ShaderPropId_LineColor;	//ディゾルブの線色
	public static int ShaderPropId_MainTexST;	//マテリアル
	public static int ShaderPropId_Color;		//カラー

	/// <summary>
	/// Caches hashed names so that per-frame code can pass ints instead of strings to Animator and
	/// Material calls. Calling it again only rewrites the same values.
	/// </summary>
	public static void Initialize()
	{
		AnimHashId_Take001 = Animator.StringToHash("Take 001");
		AnimHashId_Play = Animator.StringToHash("play");
		ShaderPropId_MainTexST = Shader.PropertyToID("_MainTex_ST");
		ShaderPropId_Color = Shader.PropertyToID("_Color");
		ShaderPropId_BlendR = Shader.PropertyToID("_BlendR");
		ShaderPropId_BlendG = Shader.PropertyToID("_BlendG");
		ShaderPropId_BlendB = Shader.PropertyToID("_BlendB");
		ShaderPropId_BaseR = Shader.PropertyToID("_BaseR");
		ShaderPropId_BaseG = Shader.PropertyToID("_BaseG");
		ShaderPropId_BaseB = Shader.PropertyToID("_BaseB");
		ShaderPropId_Rate = Shader.PropertyToID("_Rate");
		ShaderPropId_AddColor = Shader.PropertyToID("_AddColor");
		ShaderPropId_Dissolve = Shader.PropertyToID("_Dissolve");
		ShaderPropId_DisolveLine = Shader.PropertyToID("_DissolveLine");
		ShaderPropId_LineColor = Shader.PropertyToID("_LineColor");
	}

	/// <summary>
	/// Keeps the last two decimal digits, so 10312 gives 12. C# % keeps the sign, so a negative ID
	/// gives a negative index. MakeBossID maps an index into 10000 to 10099: 12 gives 10012, and
	/// 112 also gives 10012.
	/// </summary>
	public static int GetBossIndex(int enemyid){return enemyid % 100;}
	public static int MakeBossID(int index){return 10000 + index % 100;}

	//7桁未満の敵のグループIDをアセットに対応するので、そのためにBOSSのグループIDを抽出する
	public static int GetBossAssetID(int enemyId)
	{
		//キャラクター・背景の種類
		int index = GetBossIndex(enemyId);
		// Example: 10312 becomes index 12, which becomes 10012. Every ID with the same last two
		// digits shares one boss asset ID.
		return MakeBossID(index);
	}

	/// <summary>
	/// Adds CHARA_CAPTION_PRIO_FRIEND (100) to the boss ID, so index 12 gives 10112.
	/// </summary>
	public static int MakeMiddleBossID(int index){var baseID = MakeBossID(index);var middleBoss = baseID + CHARA_CAPTION_PRIO_FRIEND;return middleBoss;}

	//! ボスキャラクターかどうかを判定する
	public static bool IsBossID(int enemyid)
	{
		// Uses integer division: any ID of 10000 or more, or -10000 or less, counts as a boss.
		// 9999 gives 0 and returns false.
		var big = enemyid / 10000;
		if(0 == big) return false;
		return true;
	}

	//! 新規スペシャルカットシーンであるかを判定する
	public static bool IsNewCutSceneId(int spCutId)
	{
		// 10000 and above are new cut scenes; 9999 is not.
		if(10000 <= spCutId) return true;
		return false;
	}

	//! スペシャルカットシーンの格納情報を得る
	public static int GetNewCutSceneGroup(int spCutId)
	{
		//10000 ぐらいで桁を現して、10000で剰余を取る
		return spCutId % 10000;
	}
}

public static class EnemyFlags1
{
	/*
	ビットフィールドを表記するのでhex指定です
	0x00000001		麻痺
	0x00000002		ブレーキング耐性
	0x00000004		避けても撃墜が狙われる
	0x00000008		Special攻撃無効
	0x00000010		間に挟む攻撃無効
	0x40000000		アルファビットボス
	0x80000000		古い形式。古いままのデータなので想定外な値が入ってる可能性がある
	*/

	public const int HitParalyze		= 0x1;	//麻痺
	public const int Unbreakable		= 0x2;	//ブレーキング耐性
	public const int AvoidBonus			= 0x4;	//避けても撃墜が狙われる
	public const int InvalidSpAttack	= 0x8;	//Special攻撃無効
	public const int InvalidWingAttack	= 0x10;	//間に挟む攻撃無効
	public const int AccuracyHit		= 0x20; //高精度 exceptTargetType ターゲットをひとりにする
	public const int AccuracyHitBonus	= 0x40; //高精度 exceptTargetType ターゲットをひとりにする とともに高精度射線ボーナス倍率が通常倍率と変わる
	public const int Boss				= 0x40000000;//アルファビットボス
	/// <summary>
	/// unchecked is needed because 0x80000000 exceeds int.MaxValue. The result is the sign bit,
	/// int.MinValue.
	/// </summary>
	public const int OldStyle			= unchecked((int)0x80000000) ;//古いまま

	/// <summary>
	/// Returns true when any bit of mask is set in flag, not only when all of them are. Mask 0x3
	/// against flags 0x2 returns true.
	/// </summary>
	public static bool HasFlag(int flag, int mask)
	{
		if(0 != (flag & mask)) return true;
		return false;
	}

	/// <summary>
	/// Runs the same any-bit test on the enemy's enemyDB.flags1.
	/// </summary>
	public static bool HasFlag(ShEnemyObject enemy, int mask)
	{
		if(0 != (enemy.enemyDB.flags1 & mask)) return true;
		return false;
	}
}
}
