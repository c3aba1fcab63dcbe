/*
 * Builds the request for reporting a finished battle and holds its parsed results. The constructor
 * stores the area, result type, score and time and creates empty lists, and callers then add
 * per-character battle results and special-use lists before the request is sent. A subclass
 * serializes the req values and fills the ret values from the response. The nested data classes
 * carry level and experience before and after the battle, training points, and acquired items.
 * ApplyDatabase copies the ret player and character values into Database.Instance and moves the
 * sortie area IDs forward, so retPlayerData and retCharaDataList must be filled before it runs.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public abstract class INetBattleResult : NetBase
	{
		#region Define
		/// <summary>
		/// 獲得したアイテムです
		/// </summary>
		public class AcquiredData
		{
			/// <summary>
			/// アイテム番号です。
			/// </summary>
			public int itemID;

			/// <summary>
			/// 獲得個数です。
			/// </summary>
			public int num;

			/// <summary>
			/// 新規獲得かどうか
			/// </summary>
			public bool isNew;
		}

		public class LvData
		{
			public long lv;
			public long exp;
		}

		public class ResultLvData
		{
			public long acquiredBaseExp;
			public long acquiredBonusExp;
			/// <summary>
			/// preData and nextData start as empty LvData objects, so parsing code can assign lv
			/// and exp directly without creating them first.
			/// </summary>
			public LvData preData = new LvData();
			public LvData nextData = new LvData();

			/// <summary>
			/// 獲得した合計経験値です。
			/// </summary>
			public long acquiredTotalExp
			{
				// Sums the two sources of experience; for example, 120 base plus 30 bonus gives
				// 150.
				get { return this.acquiredBaseExp + this.acquiredBonusExp; }
			}

			/// <summary>
			/// レベルが上がったかどうかを判定します。
			/// </summary>
			public bool isLevelUp
			{
				get
				{
					if (this.preData != null && this.nextData != null)
					{
						// Only the level is compared, so gaining experience without reaching a new
						// level returns false; the null guard covers either object being replaced
						// with null.
						return (this.preData.lv < this.nextData.lv);
					}

					return false;
				}
			}
		}

		public class PlayerResultData : ResultLvData
		{
			/// <summary>
			/// Training points before the battle; nextTP is the value after it, and the base and
			/// bonus fields are what was gained.
			/// </summary>
			public long preTP;

			public long nextTP;
			public long acquiredBaseTP;
			public long acquiredBonusTP;

			/// <summary>
			/// 獲得した合計訓練点です。
			/// </summary>
			public long acquiredTotalTP
			{
				// Same sum as acquiredTotalExp, applied to training points.
				get { return this.acquiredBaseTP + this.acquiredBonusTP; }
			}
		}

		public class CharaResultData : ResultLvData
		{
			public int charaID;
		}
		#endregion

		#region Methods
		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		public INetBattleResult(string action, string areaID, NetConst.ResultType resultType, int score, int time) : base(action)
		{
			this.reqAreaID = areaID;
			this.reqResultType = resultType;
			this.reqScore = score;
			this.reqTime = time;
			// Both lists are created here so the Add methods can be called right after
			// construction; reqSupporterResult stays null unless set.
			this.reqCharaRetList = new List<CharacterBattleResult>();
			this.reqSpUseCharaList = new List<List<int>>();
		}

		/// <summary>
		/// キャラクターのスペシャル発動履歴リストを追加します。
		/// </summary>
		public void AddCharacterSpUseList(List<int> source)
		{
			// Adds a copy of the caller's list, so later changes to source do not change what is
			// queued for sending.
			List<int> mesh = new List<int>(source);
			this.reqSpUseCharaList.Add(mesh);
		}

		/// <summary>
		/// キャラクター戦闘結果を追加します。
		/// </summary>
		public void AddCharacterResultData(CharacterBattleResult charaRetData)
		{
			// Linear scan by characterID: a second result for the same character is dropped, and
			// the first one registered is kept.
			for (int i = 0; i < this.reqCharaRetList.Count; ++i)
			{
				if (this.reqCharaRetList[i].characterID == charaRetData.characterID)
				{
					// すでに登録されているキャラクターデータのため、新規登録せずにreturnする. 
					return;
				}
			}
			
			//新規キャラクター登録
			this.reqCharaRetList.Add(charaRetData);
		}

		/// <summary>
		/// データベースに値を反映させるメソッド
		/// </summary>
		protected virtual void ApplyDatabase()
		{
			UserData user = Database.Instance.user;
			// The player's level, experience and training points are overwritten with the
			// post-battle values from the response.
			user.level = this.retPlayerData.nextData.lv;
			user.exp = this.retPlayerData.nextData.exp;
			user.trainingPoint = this.retPlayerData.nextTP;

			CharacterDatabase charaDb = Database.Instance.chara;
			for (int charaIndex = 0; charaIndex < this.retCharaDataList.Count; ++charaIndex)
			{
				CharaResultData charaResult = this.retCharaDataList[charaIndex];
				// Characters not found in the local database are skipped.
				CharacterData charaData = charaDb.GetData_(charaResult.charaID);
				if (charaData != null)
				{
					// nextData holds longs, so level and experience are narrowed to int for the
					// character and its status; the long experience field gets the full value.
					charaData.level = (int)charaResult.nextData.lv;
					charaData.exp = charaResult.nextData.exp;
					charaData.status.characterLv = (int)charaResult.nextData.lv;
					charaData.status.characterExp = (int)charaResult.nextData.exp;
				}
			}

			// 次エリアIDを現在プレイエリアに保存
			// 前回クリアエリアに値を代入
			SchoolDatabase schoolDb = Database.Instance.school;
			// Order matters: the current play area must be copied into latestClearAreaID before
			// playAreaID is overwritten with the next area, or the previous value is lost.
			schoolDb.sortieData.latestClearAreaID.areaID =  schoolDb.sortieData.playAreaID.areaID;
			schoolDb.sortieData.playAreaID.areaID = this.retNextAreaID;
		}

		/// <summary>
		/// 例外扱いで失敗とするかを判定します。
		/// </summary>
		/// <returns><c>true</c>失敗扱い</returns>
		protected override bool IsExceptionFail()
		{
			// Battle-not-started and out-of-period return codes always count as failures here;
			// every other code uses the base rule.
			switch (NetState.returnCode)
			{
				case NetConst.ReturnCode.BATTLE_BATTLE_NOT_START:
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
		#endregion

		#region Field
		/// <summary>
		/// リクエストパラメータです。
		/// </summary>
		public string reqAreaID { get; set; }
		public NetConst.ResultType reqResultType { get; set; }
		public int reqScore { get; set; }
		public int reqEnemyKilledPureScore { get; set; }
		public int reqEnemyKilledScoreUpBonus { get; set; }
		public int reqTime { get; set; }
		public int reqRankingPoint { get; set; }
		public int reqRankingType { get; set; }

		/// <summary>
		/// キャラクター戦闘リザルトのリストです。
		/// </summary>
		public List<CharacterBattleResult> reqCharaRetList { get; set; }

		/// <summary>
		/// サポーターキャラクターの戦闘リザルト
		/// </summary>
		public CharacterBattleResult reqSupporterResult { get; set; }

		/// <summary>
		/// キャラクターのスペシャル発動リストです。
		/// </summary>
		public List<List<int>> reqSpUseCharaList { get; set; }

		/// <summary>
		/// レスポンスパラメータです。
		/// </summary>
		public int retAcquireRank { get; protected set; }

		public string retNextAreaID { get; protected set; }

		public int retNextAreaBeginEventID { get; protected set; }
		public int retNextAreaEndEventID { get; protected set; }

		public bool retIsEntryStudent { get; protected set; }

		/// <summary>
		/// プレイヤーの結果情報
		/// </summary>
		public PlayerResultData retPlayerData { get; protected set; }

		/// <summary>
		/// キャラクターの結果情報
		/// </summary>
		public List<CharaResultData> retCharaDataList { get; protected set; }

		/// <summary>
		/// クリア報酬
		/// </summary>
		public List<AcquiredData> retRewardDataList { get; protected set; }
	
		/// <summary>
		/// ドロップ報酬
		/// </summary>
		public List<AcquiredData> retDropDataList { get; protected set; }

		/// <summary>
		/// 戦闘評価報酬
		/// </summary>
		public List<AcquiredData> retAchieveRankDataList { get; protected set; }

		/// <summary>
		/// 戦略報酬
		/// </summary>
		public List<AcquiredData> retAchievePerfectDataList { get; protected set; }

		/// <summary>
		/// スコア評価報酬
		/// </summary>
		public List<AcquiredData> retAchieveScoreDataList { get; protected set; }
		#endregion
	}

	//ランダムドロップテーブルの抽選結果で返却されてくるアイテムオブジェクト
	public class NetBattleDropItemGroup
	{
		/// <summary>
		/// Defaults to blue rarity and zero quantity until filled from a drop result.
		/// </summary>
		public BattleDropItemRarity dropRarity = BattleDropItemRarity.Blue;
		public int quantity = 0;
	}
}
