/*
 * Holds the state of one sortie and of its result. SortieData carries the chosen area, the team
 * order, the supporter, drop settings and enemy power-up settings, and it builds a team score
 * coefficient from the character database. Its nested AreaID keeps index fields and rebuilds the
 * stage and area ID strings lazily when any of them change. CharacterBattleResult counts the
 * enemies one character shot down. SortieResultData collects score, time, life bonus,
 * per-character results and skill-use order. ClearAll and Clear reset these objects between
 * sorties.
 */
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 出撃データ
	/// </summary>
	public class SortieData
	{
		/// <summary>
		/// エリアの情報
		/// </summary>
		public class AreaID
		{
			/// <summary>
			/// ステージIDが更新する必要があるか
			/// </summary>
			bool m_isUpdateStageAreaID = false;

			/// <summary>
			/// クエストタイプ
			/// </summary>
			int m_questType = 11;

			/// <summary>
			/// イベントID
			/// </summary>
			int m_eventID = 0;

			/// <summary>
			/// ワールドインデックス
			/// </summary>
			int m_worldIndex = 0;

			/// <summary>
			/// ステージインデックス
			/// </summary>
			int m_stageIndex = 0;

			/// <summary>
			/// エリアインデックス
			/// </summary>
			int m_areaIndex = 0;

			/// <summary>
			/// 難易度設定
			/// </summary>
			int m_difficulty = 0;

			/// <summary>
			/// ステージID
			/// </summary>
			string m_stageID = string.Empty;

			/// <summary>
			/// エリアID
			/// </summary>
			string m_areaID = string.Empty;


			/// <summary>
			/// クエストタイプ
			/// </summary>
			public int questType
			{
				get
				{
					return this.m_questType;
				}
				set
				{
					// Raising the flag with |= only when the value differs means that assigning
					// the same value keeps the cached IDs. Once raised, the flag stays set until
					// an ID getter rebuilds, even if a later assignment restores the old value.
					this.m_isUpdateStageAreaID |= (this.m_questType != value);
					this.m_questType = value;
				}
			}

			/// <summary>
			/// イベントID
			/// </summary>
			public int eventID
			{
				get
				{
					return this.m_eventID;
				}
				set
				{
					this.m_isUpdateStageAreaID |= (this.m_eventID != value);
					this.m_eventID = value;
				}
			}

			/// <summary>
			/// ワールドインデックス
			/// </summary>
			public int worldIndex
			{
				get
				{
					return this.m_worldIndex;
				}
				set
				{
					this.m_isUpdateStageAreaID |= (this.m_worldIndex != value);
					this.m_worldIndex = value;
				}
			}

			/// <summary>
			/// ステージインデックス
			/// </summary>
			public int stageIndex
			{
				get
				{
					return this.m_stageIndex;
				}
				set
				{
					this.m_isUpdateStageAreaID |= (this.m_stageIndex != value);
					this.m_stageIndex = value;
				}
			}

			/// <summary>
			/// エリアインデックス
			/// </summary>
			public int areaIndex
			{
				get
				{
					return this.m_areaIndex;
				}
				set
				{
					this.m_isUpdateStageAreaID |= (this.m_areaIndex != value);
					this.m_areaIndex = value;
				}
			}

			/// <summary>
			/// 難易度設定
			/// </summary>
			public int difficulty
			{
				// With the default questType 11 and a stored difficulty of 3, this getter returns
				// 1; only questType 0 exposes the stored value. UpdateStageAreaID reads this
				// property, so the generated IDs follow the same rule.
				get
				{
					// Event, VersusではDifficultyの情報を持っていないため、
					// 固定値として 1 を返します。
					if (0 == this.questType)
						return this.m_difficulty;
					else
						return 1;
				}
				set
				{
					// The stored difficulty is tracked and marks the IDs for rebuild even while
					// questType is non-zero, although the getter then reports 1.
					this.m_isUpdateStageAreaID |= (this.m_difficulty != value);
					this.m_difficulty = value;
				}
			}

			/// <summary>
			/// ステージID
			/// </summary>
			public string stageID
			{
				get
				{
					// Lazy rebuild: both strings are regenerated together from the current fields,
					// then the flag is cleared so later reads return the cached strings.
					if (this.m_isUpdateStageAreaID)
					{
						this.UpdateStageAreaID();
						this.m_isUpdateStageAreaID = false;
					}

					return this.m_stageID;
				}
			}

			/// <summary>
			/// エリアID
			/// </summary>
			public string areaID
			{
				get
				{
					// Same lazy rebuild as stageID, so reading either getter refreshes both
					// strings.
					if (this.m_isUpdateStageAreaID)
					{
						this.UpdateStageAreaID();
						this.m_isUpdateStageAreaID = false;
					}

					return this.m_areaID;
				}
				set
				{
					// Assigning a string works in the other direction: it parses the ID back into
					// the index fields and regenerates both strings from them.
					this.UpdateStageAreaIDFromAreaID(value);
				}
			}

			/// <summary>
			/// ステージIDが有効な場合はtrueを返します
			/// </summary>
			public bool isValidAreaID
			{
				get
				{
					// Rebuilds first so that validity is judged on the current fields, not on a
					// stale string.
					if (this.m_isUpdateStageAreaID)
					{
						this.UpdateStageAreaID();
						this.m_isUpdateStageAreaID = false;
					}

					if (this.m_areaID == null)
						return false;

					if (this.m_areaID.Length <= 0)
						return false;

					// Only a string with exactly six '_'-separated parts counts as valid; for
					// example "a_b_c_d_e_f" passes and "a_b_c" does not.
					if (this.m_areaID.Split('_').Length != 6)
						return false;

					return true;
				}
			}

			/// <summary>
			/// Clear
			/// </summary>
			public void Clear()
			{
				// Writes the backing fields directly instead of going through the setters,
				// restoring the same defaults as the field initializers, including questType 11.
				this.m_questType = 11;
				this.m_eventID = 0;
				this.m_worldIndex = 0;
				this.m_stageIndex = 0;
				this.m_areaIndex = 0;
				this.m_difficulty = 0;
				this.m_stageID = string.Empty;
				this.m_areaID = string.Empty;
			}

			/// <summary>
			/// ステージIDを更新
			/// </summary>
			void UpdateStageAreaID()
			{
				// Both strings are generated from the properties, not the backing fields, so
				// difficulty passes through its getter's questType rule. The area ID also takes
				// areaIndex.
				this.m_stageID = LandeLor.Game.Dy.DyUtility.GenerateStageID( this.questType, this.worldIndex, this.stageIndex, this.difficulty, this.eventID);
				this.m_areaID = LandeLor.Game.Dy.DyUtility.GenerateAreaID( this.questType, this.worldIndex, this.stageIndex, this.difficulty, this.eventID, this.areaIndex);
			}

			/// <summary>
			/// ステージIDを更新
			/// </summary>
			void UpdateStageAreaIDFromAreaID(string areaID)
			{
				// The flag is cleared and both strings are emptied first, so if parsing fails the
				// ID getters return empty strings and isValidAreaID reports false.
				this.m_isUpdateStageAreaID = false;
				this.m_stageID = string.Empty;
				this.m_areaID = string.Empty;

				// The parser writes straight into the backing fields through out parameters,
				// bypassing the setters and their change tracking. On success the IDs are
				// regenerated from the parsed values.
				if (LandeLor.Game.Dy.DyUtility.TryParseAreaID( areaID, out this.m_questType, out this.m_worldIndex, out this.m_stageIndex, out this.m_difficulty, out this.m_eventID, out this.m_areaIndex))
				{
					this.UpdateStageAreaID();
				}
			}
		}

		/// item drop ratio quest bonus
		public class BestConditionBonus
		{
            /// <summary>
            /// Defaults to 0; instances are the values of bestConditionBonusList, which ClearAll
            /// sets back to null.
            /// </summary>
            public int ItemDropRatio = 0;
		}

		/// <summary>
		/// 100%に相当する倍率の基準値
		/// </summary>
		const int POWER_UP_SCALE = 100000;


		/// <summary>
		/// イベントID
		/// </summary>
		public int joinEventID = 0;

		/// <summary>
		/// イベントID（走破ステージ用、次の特異点）
		/// </summary>
		public int nextBeginEventID = 0;

		/// <summary>
		/// イベントID（走破ステージ用、次の特異点）
		/// </summary>
		public int nextEndEventID = 0;

		/// <summary>
		/// イベントID（走破ステージ用、その次の特異点）
		/// </summary>
		public int beginEventID = 0;

		/// <summary>
		/// イベントID（走破ステージ用、その次の特異点）
		/// </summary>
		public int endEventID = 0;

		/// <summary>
		/// 出撃エリアの最高スコア
		/// </summary>
		public int areaHighScore = 0;

		/// <summary>
		/// 出撃エリアの最短時間
		/// </summary>
		public int areaBestTime = 0;

		/// <summary>
		/// 出撃エリアの最高ランク（既報酬情報）
		/// </summary>
		public int areaBestRank = 4;	// 4:NO_RANK

		/// 出撃時のチーム番号
		public int sortieTeamNo = 0;

		/// <summary>
		/// テンポラリチーム情報上の、リーダーの並びインデックス
		/// </summary>
		public int leaderPositionIndex;

		/// <summary>
		/// テンポラリチーム情報上の、サポーターの並びインデックス
		/// </summary>
		public int supporterPositionIndex;
 
		/// <summary>
		/// 出撃するキャラのインデックスリスト（キャラIDでは無い）
		/// </summary>
		public List<int> sortieCharaList = new List<int>();

		/// <summary>
		/// サポーターの情報
		/// </summary>
		public LandeLor.Game.Common.OtherUserData supporterData = null;

		/// <summary>
		/// サポートスキル選択をスキップした
		/// </summary>
		public bool exceptSkipSupporter = false;

		/// <summary>
		/// スケジュール済みのドロップアイテム
		/// </summary>
		public List<LandeLor.Net.NetBattleDropItemGroup> scheduledDropItemGroup = new List<LandeLor.Net.NetBattleDropItemGroup>();

		/// <summary>
		/// 出撃エリア情報
		/// </summary>
		public AreaID playAreaID = new AreaID();

		/// <summary>
		/// 最新のエリア情報
		/// </summary>
		public AreaID latestClearAreaID = new AreaID();

		/// <summary>
		/// イベントエリアインデックス
		/// </summary>
		public int eventAreaIndex = 0;    // reset per sortie

		/// <summary>
		/// スキップされたトランジション(モーションリストなど)
		/// </summary>
		public UIAssetManager.Type exceptTransition = UIAssetManager.Type.UNDEFINED;

		/// <summary>
		/// SPA発生時のEP回復値の倍率(%) #2IR
		/// </summary>
		public int spaConditionEPUpRatePer = 0;

		/// <summary>
		/// ネットフルパワー中のドロップ率効果値 #2IR
		/// </summary>
		public int netFullPowerCoefValue = 10000;

		/// <summary>
		/// ネットフルパワー中のドロップ数効果値 #2IR
		/// </summary>
		public int netFullPowerDropNumValue = 10000;

		/// <summary>
		/// ネットフルパワー中の宝箱の大きさ #2IR
		/// </summary>
		public int netFullPowerRichBoxValue = 10000;

		/// <summary>
		/// リッチボックス数固定
		/// </summary>
		public int fixRichBoxCount = 0;   // reset per sortie

		/// <summary>
		/// APバトルでのバトルスタートに成功したら立てるフラグ
		/// </summary>
		private bool m_isAPBattle = false;


		/// <summary>
		/// フルスロットル
		/// </summary>
		private bool m_isFullThrottle = false;

		/// <summary>
		/// Enemy power-ups are stored as integers scaled by POWER_UP_SCALE, so the default 100000
		/// means an unchanged multiplier of 1.0. ClearEnemyPowerUp restores all four values.
		/// </summary>
		public int enemyHPUpValue = POWER_UP_SCALE;

		public int enemyAtkUpValue = POWER_UP_SCALE;

		public int bossHPUpValue = POWER_UP_SCALE;

		public int bossAtkUpValue = POWER_UP_SCALE;

		/// <summary>
		/// ベストコンディションボーナスリスト
		/// </summary>
		public Dictionary<int, SortieData.BestConditionBonus> bestConditionBonusList = null;	// reset per sortie

		/// <summary>
		/// ゲストプレイヤーが協力プレイ出撃中かどうかを調べる。
		/// </summary>
		public bool isJoinGuest => !(this.supporterData == null);
        
		/// <summary>
		/// APバイトかどうかを調べる。
		/// </summary>
		public bool isAPBattle
		{
			get
			{
				return this.m_isAPBattle;
			}
			set
			{
				this.m_isAPBattle = value;
			}
		}

		/// <summary>
		/// フルスロットル#2SSによる攻撃力／報酬攻勢が有効かどうかを調べる。
		/// </summary>
		public bool isFullThrottle
		{
			// The stored flag is kept apart from isAPBattle. Setting this to true outside an AP
			// battle reads back false, then reads true once isAPBattle becomes true, until
			// ClearFullThrottle runs.
			get
			{
				//APバトル中で無ければ、無効
				return this.isAPBattle ? this.m_isFullThrottle : false;
			}
			set
			{
				this.m_isFullThrottle= value;
			}
		}

        /// <summary>
        /// Casting to float before dividing avoids integer division. For example, enemyHPUpValue
        /// 150000 gives 150000 / 100000 = 1.5, where an int division would give 1.
        /// </summary>
        public float enemyHPUpCoef { get { return this.enemyHPUpValue / (float)POWER_UP_SCALE; } }
        public float enemyAtkUpCoef { get { return this.enemyAtkUpValue / (float)POWER_UP_SCALE; } }
        public float bossHpUpCoef { get { return this.bossHPUpValue / (float)POWER_UP_SCALE; } }
        public float bossAtkUpCoef { get { return this.bossAtkUpValue / (float)POWER_UP_SCALE; } }


        /// <summary>
        /// APバイトかどうかのフラグをクリア
        /// </summary>
        public void ClearAPBattle()
		{
			this.isAPBattle = false;
		}


		/// <summary>
		/// フルスロットルかどうかのフラグをクリア
		/// </summary>
		public void ClearFullThrottle()
		{
			// Clears only the stored flag; isFullThrottle already reads false whenever isAPBattle
			// is false.
			this.m_isFullThrottle = false;
		}

		/// <summary>
		/// 敵ステータスアップをクリアします。
		/// </summary>
		public void ClearEnemyPowerUp()
		{
			this.enemyHPUpValue = POWER_UP_SCALE;
			this.enemyAtkUpValue = POWER_UP_SCALE;
			this.bossHPUpValue = POWER_UP_SCALE;
			this.bossAtkUpValue = POWER_UP_SCALE;
		}

		/// チームのスコアアップ係数を取得する
		public int GetTeamScoreUpCoef()
		{
			// Sums the score-up coefficient of each slot. When a guest has joined, the slot at
			// supporterPositionIndex uses the supporter's status. Every other slot uses the
			// database entry for its value in sortieCharaList, and -1 slots are skipped. Example:
			// slots [5, -1, 7] with a guest at index 1 add the coefficients of character 5, the
			// supporter and character 7.
			var score = 0;
			for (int i = 0; i < this.sortieCharaList.Count; ++i)
			{
				// ヘルパーで協力なら、ヘルパーのステータス
				if ((this.isJoinGuest) && (this.supporterPositionIndex == i))
				{
                    // supporterData is non-null here because isJoinGuest was checked first in the
                    // condition.
                    score += this.supporterData.characterStatus.GetBattleEffectScoreUpCoef();
				}
				else
				{
                    // 出撃キャラのステータス
                    var charaId = this.sortieCharaList[i];
				    if (charaId != -1)
				    {
					    CharacterData charaData = LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetData_(charaId);
					    score += charaData.status.GetBattleEffectScoreUpCoef();
				    }
                }
			}

			return score;
		}

		/// <summary>
		/// すべてクリア
		/// </summary>
		public void ClearAll()
		{
			this.joinEventID = 0;
			this.nextBeginEventID = 0;
			this.nextEndEventID = 0;
			this.beginEventID = 0;
			this.endEventID = 0;
			this.areaHighScore = 0;
			this.areaBestTime = 0;
			this.areaBestRank = 4;
			this.sortieTeamNo = 0;
			// Leader and supporter indices return to 2 and -1, the same defaults TeamData uses for
			// leaderPosition and guestPosition.
			this.leaderPositionIndex = 2;
			this.supporterPositionIndex = -1;
			// The lists are emptied in place rather than replaced, so any code holding a reference
			// to them sees them empty.
			this.sortieCharaList.Clear();
			this.supporterData = null;
			this.scheduledDropItemGroup.Clear();
			this.spaConditionEPUpRatePer = 0;
			this.netFullPowerCoefValue = 10000;		/// ドロップ率効果値
			this.netFullPowerDropNumValue = 10000;	/// ドロップ数効果値
			this.netFullPowerRichBoxValue = 10000;	/// 宝箱の大きさ
			this.fixRichBoxCount = 0;
			this.playAreaID.Clear();
			this.latestClearAreaID.Clear();
			this.exceptTransition = UIAssetManager.Type.UNDEFINED;
			this.eventAreaIndex = 0;
			this.bestConditionBonusList = null;

            // Besides the sortie fields, ClearAll walks every character in the shared character
            // database and calls ClearCharaStatusUpCoef on each one's status.
            CharacterDatabase db = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
            for (int i = 0; i < db.GetDataNum_(); ++i)
            {
                CharacterData charaData = db.GetDataByIndex_(i);
                charaData.status.ClearCharaStatusUpCoef();
            }

            // Flags and power-up values are reset last, through their own Clear methods.
            this.ClearAPBattle();
            this.ClearFullThrottle();
            this.ClearEnemyPowerUp();
        }
	}

	/// <summary>
	/// キャラの戦闘結果データ
	/// </summary>
	public class CharacterBattleResult
	{
		/// <summary>
		/// 倒した敵のリスト
		/// </summary>
		private Dictionary<int, int> m_shotDownEnemys;

		/// <summary>
		/// キャラID
		/// </summary>
		public int characterID { get; private set; }

		/// <summary>
		/// 生きてる
		/// </summary>
		public bool isAlive { get; set; }

		/// <summary>
		/// 残機数
		/// </summary>
		public int remainLife { get; set; }


		/// <summary>
		/// Constructor
		/// </summary>
		public CharacterBattleResult(int charaID)
		{
			// A new result starts alive with one remaining life and an empty kill table.
			this.characterID = charaID;
			this.isAlive = true;
			this.m_shotDownEnemys = new Dictionary<int, int>();
			this.remainLife = 1;
		}

		/// <summary>
		/// 倒した敵リストをクリア
		/// </summary>
		public void ClearShotDownEnemys()
		{
			this.m_shotDownEnemys.Clear();
		}

		/// <summary>
		/// Add KillCount
		/// </summary>
		public void AddShotDownEnemy(int enemyID, int num)
		{
			// An enemyID of -1, or a count of zero or less, is ignored, so stored counts only ever
			// grow.
			if (-1 == enemyID || 0 >= num)
				return;

			// The first kill of a type creates a zero entry before adding. For example,
			// AddShotDownEnemy(10, 2) followed by AddShotDownEnemy(10, 3) leaves 5 for enemy 10.
			if (!this.m_shotDownEnemys.ContainsKey(enemyID))
			{
				this.m_shotDownEnemys.Add(enemyID, 0);
			}
			this.m_shotDownEnemys[enemyID] += num;
		}

		/// <summary>
		/// 倒した敵の種類数を取得する
		/// </summary>
		public int GetShotDownEnemyTypeNum()
		{
			// Number of distinct enemy IDs; this sets the valid index range for GetShotDownEnemy.
			return this.m_shotDownEnemys.Count;
		}

		/// <summary>
		/// 倒した敵情報を取得する
		/// </summary>
		public int GetShotDownEnemy(int index, out int num)
		{
			// Walks the dictionary in its enumeration order to the index-th entry, returns its
			// enemy ID and puts its count in num. Each call is linear in the number of enemy
			// types.
			int i = 0;
			foreach (KeyValuePair<int, int> kvp in this.m_shotDownEnemys)
			{
				if (index == i)
				{
					num = kvp.Value;
					return kvp.Key;
				}

				i++;
			}

			// An index outside 0..GetShotDownEnemyTypeNum()-1 yields -1 with num set to 0.
			num = 0;
			return -1;
		}
	}

	/// <summary>
	/// 出撃リザルトデータクラス
	/// </summary>
	public class SortieResultData
	{
		/// <summary>
		/// スコア
		/// </summary>
		public int score { get; set; }


		/// <summary>
		/// ライフ残量ボーナス
		/// </summary>
		public int lifeRemainingBonus { get; set; }


		/// <summary>
		/// ライフ残量ボーナス算出テーブルのインデックス(-1=該当なし)
		/// </summary>
		public int lifeRemainingBonusTableIndex { get; set; }


		/// <summary>
		/// ライフ残量率
		/// </summary>
		public int lifeRemainingRate { get; set; }


		/// <summary>
		/// ライフ残量ボーナスがあるか
		/// </summary>
		public bool ExistLifeBonus()
		{
			// A negative table index means no bonus row applies; ResetLifeBonus stores -1 for that
			// case.
			if ( 0 > this.lifeRemainingBonusTableIndex ) return false;

			return true;
		}


		/// <summary>
		/// 撃破数スコアアップボーナス
		/// </summary>
		public int enemyKilledScoreUpBonus { get; set; }


        /// <summary>
        /// 撃破数ピュアスコア
        /// </summary>
        public int enemyKilledPureScore { get; set; }


		/// <summary>
		/// タイム
		/// </summary>
		public int time { get; set; }

		/// <summary>
		/// 戦闘リストデータ
		/// </summary>
		private List<CharacterBattleResult> m_charaRetList;

		/// <summary>
		/// スキル使用した順のキャラリスト
		/// </summary>
		private List<List<int>> m_charaSpUseList;

		/// <summary>
		/// 助っ人の戦闘結果
		/// </summary>
		public CharacterBattleResult supporterResult
		{
			get; set;
		}


		/// <summary>
		/// Constractor
		/// </summary>
		public SortieResultData()
		{
			// Score and time start at zero and both lists start empty; supporterResult stays null
			// until RegisterSupporter is called.
			this.score = 0;
			this.time = 0;
			this.m_charaRetList = new List<CharacterBattleResult>();
			this.m_charaSpUseList = new List<List<int>>();
		}

		/// <summary>
		/// ライフ残量ボーナスをリセットする
		/// </summary>
		public void ResetLifeBonus()
		{
			this.lifeRemainingBonus = 0;
			this.lifeRemainingBonusTableIndex = -1;
		}


		/// <summary>
		/// キャラ戦闘結果を作成する
		/// </summary>
		public CharacterBattleResult RegistCharacter(int charaID)
		{
			// Negative IDs are rejected with null. An existing result for the ID is returned
			// instead of adding a second one, so each ID appears at most once.
			if (0 <= charaID)
			{
				var result = this.GetCharacterResultData(charaID);
				if (result == null)
				{
					result = new CharacterBattleResult(charaID);
					this.m_charaRetList.Add(result);
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// 助っ人の戦闘結果を作成する
		/// </summary>
		public CharacterBattleResult RegisterSupporter(int charaId)
		{
			// Replaces any earlier supporter result with a fresh one. Supporter results are kept
			// outside m_charaRetList, so GetCharacterResultDataNum does not count them.
			this.supporterResult = new CharacterBattleResult(charaId);

			return this.supporterResult;
		}

		/// <summary>
		/// 助っ人の戦闘結果を解除する
		/// </summary>
		public void  UnregisterSupporter()
		{
			this.supporterResult = null;
		}

		/// <summary>
		/// キャラスキル発動リストを作成する
		/// </summary>
		public void RegisterSpUseList(List<List<int>> source)
		{
			// Each inner list is copied, so later changes to the caller's lists do not affect the
			// stored order. New entries are appended after any already registered.
			for (int i = 0; i < source.Count; ++i)
			{
				List<int> usedChara = new List<int>(source[i]);
				this.m_charaSpUseList.Add(usedChara);
			}
		}

		/// <summary>
		/// スキル使用者リスト数を取得する
		/// </summary>
		public int GetSpUseListCount()
		{
			return this.m_charaSpUseList.Count;
		}

		/// <summary>
		/// 指定番目に使用されたキャラリスト
		/// </summary>
		public List<int> GetSpUseCharaList(int index)
		{
			// There is no range check here: an index outside 0..GetSpUseListCount()-1 throws from
			// the list indexer.
			return this.m_charaSpUseList[index];
		}


		/// <summary>
		/// リザルト登録キャラ数を取得する
		/// </summary>
		public int GetCharacterResultDataNum()
		{
			return this.m_charaRetList.Count;
		}


		/// <summary>
		/// キャラ戦闘結果を取得する。
		/// </summary>
		public CharacterBattleResult GetCharacterResultData(int charaID)
		{
			// Linear search by characterID; returns null when the ID was never registered.
			for (int i = 0; i < this.m_charaRetList.Count; ++i)
			{
				// 出撃リストと、戦闘リストが一致するか
				if (this.m_charaRetList[i].characterID == charaID )
				{
					return this.m_charaRetList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 指定番目のキャラ戦闘結果を取得する
		/// </summary>
		public CharacterBattleResult GetCharacterResultDataByIndex(int index)
		{
			// Out-of-range indices return null instead of throwing.
			if (0 <= index && index < this.m_charaRetList.Count)
			{
				return this.m_charaRetList[index];
			}

			return null;
		}

		/// <summary>
		/// Clear
		/// </summary>
		public void Clear()
		{
			// Clears score, time and both lists in place. supporterResult and the life-bonus
			// fields are not touched; UnregisterSupporter and ResetLifeBonus reset those.
			this.score = 0;
			this.time = 0;
			this.m_charaRetList.Clear();
			this.m_charaSpUseList.Clear();
		}
	}
}
