/*
 * Computes a character's stats and the EXP needed for the next level from the level-step and
 * character tables in Database.Instance. Constructing an instance or setting level calls
 * UpdateLevel, which clears every cached value and recomputes it with
 * LevelGrowDatabase.CalcLvValue. The getters only return the cached fields.
 */
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	// キャラクターのレベルデータ
	[System.Serializable]
	public class CharacterLvData : BaseData, ILevelData, IParameterData
	{
		// メンバ変数
		private int		m_level;				// レベル
		private int		m_nextExp;				// 次のレベルの必要EXP
		private float	m_hp;					// HP
		private float	m_attack;				// 攻撃力
		private float	m_defense;				// 防御力
		private float	m_evasion;				// 回避力
		private float	m_reload;				// 再装填
		private float	m_precision;			// 射撃精度
		private float	m_fov;					// 着弾到達時間
		private int		m_uniqueSkillID;		// 固有スキルID
		private int		m_uniqueSkillLv;		// 固有スキルレベル

		// プロパティ

		// 現在のレベル値
		public int level
		{
			set { UpdateLevel( value ); }
			get { return m_level; }
		}
		// 最大レベル
		public int maxLevel { get { return 0; } }
		// マックスレベルか
		public bool isMaxLevel { get { return false; } }

		// 次のレベルの必要EXP
		public int nextExp { get { return m_nextExp; } }

		// 最大HP
		public float hp { get { return m_hp; } }
		// 攻撃力
		public float attack { get { return m_attack; } }
		/// <summary>
		/// Near and far attack both return the single attack stat.
		/// </summary>
		public float attackNear { get { return attack; } }
		public float attackFar { get { return attack; } }
		// 防御力
		public float defense { get { return m_defense; } }
		// 回避力
		public float evasion { get { return m_evasion; } }
		// 再装填
		public float reload { get { return m_reload; } }
		// 射撃精度
		public float precision { get { return m_precision; } }
		// 着弾到達時間
		public float fov { get { return m_fov; } }

		// 固有スキルID
		public int uniqueSkillID { get { return m_uniqueSkillID; } }
		// 固有スキルレベル
		public int uniqueSkillLv { get { return m_uniqueSkillLv; } }

		// インスタンス

		// コンストラクタ
		public CharacterLvData( int id, int lv )
			: base( id )
		{
			// m_level starts at 0, so constructing with lv 0 returns early in UpdateLevel without
			// any table lookup, and all stats stay 0.
			UpdateLevel( lv );
		}

		// 操作

		// レベルデータの更新
		public void UpdateLevel( int level )
		{
			// A repeated level is a no-op, so assigning the current value to level costs nothing.
			if( level == m_level ) return;

			// レベル設定
			m_level = level;

			// ステータスをクリア
			m_nextExp	= 0;
			// Everything is cleared before the lookups, so a missing table row leaves zeros
			// instead of the previous level's numbers.
			m_hp		= 0.0f;
			m_attack	= 0.0f;
			m_defense	= 0.0f;
			m_evasion	= 0.0f;
			m_reload    = 0.0f;
			m_precision	= 0.0f;
			m_fov		= 0.0f;
			m_uniqueSkillID  = 0;
			m_uniqueSkillLv  = 0;

			// データベースを参照
			DbCharacterLevelStep lvstep = Database.Instance.chara.GetDbLevelStepData( id );
			if( lvstep != null )
			{
				// The EXP requirement comes from a separate level-step table. If only that row is
				// missing, nextExp stays 0 while the stats are still computed.
				m_nextExp = LevelGrowDatabase.CalcLvValue( level, lvstep.rate_exp, lvstep.max_exp, lvstep.min_exp );
			}

			DbCharacter db = Database.Instance.chara.GetDbData( id );
			if( db != null )
			{
				// ステータスを計算
				m_hp		= LevelGrowDatabase.CalcLvValue( level, db.rate_hp,		db.max_hp,		db.min_hp );
				m_attack	= LevelGrowDatabase.CalcLvValue( level, db.rate_attack,	db.max_attack,	db.min_attack );
				m_defense	= LevelGrowDatabase.CalcLvValue( level, db.rate_defense,db.max_defense,	db.min_defense );
				m_evasion	= LevelGrowDatabase.CalcLvValue( level, db.rate_evasion,db.max_evasion,	db.min_evasion );
				m_reload	= LevelGrowDatabase.CalcLvValue( level, db.rate_reload,	db.max_reload,	db.min_reload );
				m_precision	= LevelGrowDatabase.CalcLvValue( level, db.rate_precision,	db.max_precision,	db.min_precision );
				m_fov		= LevelGrowDatabase.CalcLvValue( level, db.rate_fov,	db.max_fov,	db.min_fov );
				// The skill ID is copied as it is, independent of level.
				m_uniqueSkillID = db.skill_id;
			}

		}

	}

}	// namespace LandeLor.Game.Common
