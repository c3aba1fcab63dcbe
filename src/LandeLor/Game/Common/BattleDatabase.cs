/*
 * Holds battle settings, enemy records and enemy bullet records read from a packed byte buffer,
 * plus tuning values and quest-level enemy scales. The load methods each replace one table, and
 * the finders use the id dictionaries filled at load time. Ratios in the config are stored as
 * integers scaled by 1000 and divided back here. SetEnemyScale must run before anything reads the
 * scale properties, which stay at 1 until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// バトルのデータベース(バトル設定・敵・敵弾).
	/// </summary>
	public class BattleDatabase : ScriptableObject
	{
		/// <summary>倍率値の係数(DBの倍率は1000倍の整数).</summary>
		private const float RATE_SCALE = 1000f;

		/// <summary>バトル設定.</summary>
		public DbBattleConfig config;

		/// <summary>敵データ.</summary>
		public List<DbBattleEnemy> enemyDatabase;

		/// <summary>敵弾データ.</summary>
		public List<DbBulletEnemy> bulletEnemyDatabase;

		/// <summary>
		/// Id-keyed indexes over the two lists, filled while loading so lookups need no scan.
		/// </summary>
		private Dictionary<int, DbBattleEnemy> m_enemyDic = new Dictionary<int, DbBattleEnemy>();
		private Dictionary<int, DbBulletEnemy> m_bulletEnemyDic = new Dictionary<int, DbBulletEnemy>();

		/// <summary>撃破された敵が沈む重力加速度.</summary>
		public float enemyDeadGravity = 9.8f;

		/// <summary>撃破された敵の爆発エフェクトの間隔(秒).</summary>
		public float enemyDeadCrashFxTime = 0.2f;

		/// <summary>撃破された敵が沈み終わるまでの時間(秒).</summary>
		public float enemyDeadTime = 1.0f;

		/// <summary>戦闘再開に必要なクォーツの数(バトル開始時にサーバから受け取る).</summary>
		public int continueQuartzCount = 1;

		/// <summary>クエストの敵の体力倍率.</summary>
		public float enemyLifeScale { get; private set; } = 1f;

		/// <summary>クエストの敵の攻撃力倍率.</summary>
		public float enemyAttackScale { get; private set; } = 1f;

		/// <summary>クエストの敵のスコア倍率.</summary>
		public float enemyScoreScale { get; private set; } = 1f;

		/// <summary>データを空にする.</summary>
		public void Clear()
		{
			config = null;
			// The lists become empty rather than null, so code that walks them after Clear needs
			// no null check.
			enemyDatabase = new List<DbBattleEnemy>();
			bulletEnemyDatabase = new List<DbBulletEnemy>();
			m_enemyDic.Clear();
			m_bulletEnemyDic.Clear();
		}

		/// <summary>バトル設定の読み込み.</summary>
		public void LoadBattleConfig(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			int readPos = fileInfo.offset;
			// Only the first record in the range is read, and any further bytes are ignored. An
			// empty range leaves the previous config in place.
			if (readPos < fileInfo.end)
			{
				DbBattleConfig param = new DbBattleConfig();
				param.Make(bytes, ref readPos);
				config = param;
			}
		}

		/// <summary>敵データの読み込み.</summary>
		public void LoadBattleEnemy(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			enemyDatabase = new List<DbBattleEnemy>();
			m_enemyDic.Clear();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbBattleEnemy param = new DbBattleEnemy();
				param.Make(bytes, ref readPos);
				enemyDatabase.Add(param);
				// If two records share an id, the dictionary keeps the later one while the list
				// holds both.
				m_enemyDic[param.id] = param;
			}
		}

		/// <summary>敵弾データの読み込み.</summary>
		public void LoadBulletEnemy(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			bulletEnemyDatabase = new List<DbBulletEnemy>();
			m_bulletEnemyDic.Clear();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbBulletEnemy param = new DbBulletEnemy();
				param.Make(bytes, ref readPos);
				bulletEnemyDatabase.Add(param);
				// Bullets are indexed by bulletId, not by a general id field.
				m_bulletEnemyDic[param.bulletId] = param;
			}
		}

		/// <summary>敵データの検索.</summary>
		public DbBattleEnemy FindEnemyData(int id)
		{
			DbBattleEnemy param = null;
			m_enemyDic.TryGetValue(id, out param);
			return param;
		}

		/// <summary>敵弾データの取得.</summary>
		public DbBulletEnemy GetDbBulletEnemy(int bulletId)
		{
			DbBulletEnemy param = null;
			m_bulletEnemyDic.TryGetValue(bulletId, out param);
			return param;
		}

		/// <summary>
		/// 編成人数による攻撃力ボーナス倍率.
		/// </summary>
		/// <param name="memberCount">戦っている人数</param>
		public float GetMemberAttackRatio(int memberCount)
		{
			if (config == null || config.memberAttackRatio == null || config.memberAttackRatio.Length == 0)
			{
				return 1f;
			}
			// The member count is clamped into the array. With 3 entries, 5 members use index 2
			// and 0 members use index 0. A stored 1200 yields 1.2.
			int index = Mathf.Clamp(memberCount - 1, 0, config.memberAttackRatio.Length - 1);
			return config.memberAttackRatio[index] / RATE_SCALE;
		}

		/// <summary>
		/// 属性相性によるダメージ倍率.
		/// </summary>
		/// <param name="attr">敵の属性相性(-2:無効 ～ 2)</param>
		public float GetDamageEfficiency(int attr)
		{
			if (config == null || config.attackEff == null)
			{
				return 1f;
			}
			// The array is centred on attribute 0. With 5 entries, attr -2..2 maps to indexes 0..4
			// and attr 0 to index 2. Anything outside the array gives 1.
			int index = attr + config.attackEff.Length / 2;
			if (index < 0 || config.attackEff.Length <= index)
			{
				return 1f;
			}
			return config.attackEff[index] / RATE_SCALE;
		}

		/// <summary>
		/// クエストの敵の倍率を設定する.
		/// </summary>
		/// <param name="life">体力倍率</param>
		/// <param name="attack">攻撃力倍率</param>
		/// <param name="score">スコア倍率</param>
		/// <param name="difficulty">難易度(かんたん,ふつう,むずかしい)ごとの体力・攻撃力倍率 "1.0,1.0,1.0"</param>
		public void SetEnemyScale(float life, float attack, float score, string difficulty)
		{
			float difficultyScale = 1f;
			if (!string.IsNullOrEmpty(difficulty))
			{
				string[] values = difficulty.Split(',');
				// The player's chosen battle difficulty indexes the comma list, so the list order
				// must match that enum.
				int index = (int)Database.Instance.school.battleDifficulty;
				float value;
				// Invariant culture keeps "1.5" parsing the same on devices whose locale uses a
				// decimal comma. An unparsable or missing entry leaves the scale at 1.
				if (0 <= index && index < values.Length && float.TryParse(values[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
				{
					difficultyScale = value;
				}
			}

			// With "1.0,1.5,2.0", difficulty index 2 and life 1.2, enemyLifeScale becomes 2.4. The
			// score scale ignores difficulty.
			enemyLifeScale = life * difficultyScale;
			enemyAttackScale = attack * difficultyScale;
			enemyScoreScale = score;
		}
	}
}
