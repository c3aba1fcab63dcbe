/*
 * Defines request classes for three battle endpoints: stage information, world information, and
 * receiving an area's reward. Each one sets its request fields in the constructor. DoRequest
 * appends them in a fixed order before calling the base, and AnalyzeResult reads the response
 * after the base parse and stops early when only the common response came back. A stage response
 * becomes a list of StageData objects, each holding StageDifficultyData keyed by difficulty, and
 * those hold AreaData with their reward, drop and achievement lists. Every element is read by
 * position, so the indices must match the server's layout.
 */
using System;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Net
{
	/// <summary>
	/// ステージ情報取得クラスです。
	/// </summary>
	public class NetBattleGetStage : NetBase
	{
		#region Define
		#region Data
		/// <summary>
		/// ステージデータクラスです。
		/// </summary>
		public class StageData
		{
			/// <summary>
			/// ステージ番号です。
			/// </summary>
			public int index;

			/// <summary>
			/// 難易度別のステージ情報です。
			/// </summary>
			public Dictionary<DyConst.DifficultyType, StageDifficultyData> diffStageDic;

			/// <summary>
			/// ステージが開放されているかチェックするのに使用します
			/// </summary>
			public int unlockFlag;

			/// <summary>
			/// 全ての難易度を考慮したクリア状況を表現しています。
			/// </summary>
			/// <returns><c>true</c> if this instance is cleared; otherwise, <c>false</c>.</returns>
			public bool IsCleared()
			{
				// Counts areas cleared on at least one difficulty and reports the stage cleared
				// when every area is counted.
				int numClearedArea = 0;

				// The number of areas comes from the Normal difficulty, so that key must exist,
				// and every other difficulty's areaList must be at least as long. With zero areas
				// the method returns true.
				int numArea = this.diffStageDic[DyConst.DifficultyType.Normal].areaList.Count;
				for (int iArea = 0; iArea < numArea; ++iArea)
				{
					bool isArea = false;
					foreach(StageDifficultyData diff in this.diffStageDic.Values)
					{
						// OR across difficulties: an area cleared only on Hard still counts. For
						// example, with 3 areas cleared as {Normal: area 0, Hard: areas 1 and 2},
						// all 3 count and the stage is cleared.
						isArea |= diff.areaList[iArea].isCleared;
					}
					numClearedArea += isArea ? 1 : 0;
				}
				return (numArea <= numClearedArea);
			}
		}

		/// <summary>
		/// ステージ難易度別データクラスです。
		/// </summary>
		public class StageDifficultyData
		{
			/// <summary>
			/// ステージ解放日時(unixtime)です
			/// </summary>
			public long startDate;

			/// <summary>
			/// ステージ終了日時(unixtime)です
			/// </summary>
			public long endDate;

			/// <summary>
			/// 難易度です。
			/// </summary>
			public DyConst.DifficultyType difficulty = DyConst.DifficultyType.Illegal;

			/// <summary>
			/// エリア情報リストです。
			/// </summary>
			public List<AreaData> areaList;

			/// <summary>
			/// キャンペーン情報(未パース)
			/// </summary>
			public string campaigns = string.Empty;

			/// <summary>
			/// Starts empty; AnalyzeResult replaces it with a new list and fills it only when the
			/// campaigns string is non-empty.
			/// </summary>
			public List<CampaignData> campaignList = new List<CampaignData>();

			/// <summary>
			/// クリアしているか(全エリアクリア)
			/// </summary>
			public bool isCleared;
		}

		/// <summary>
		/// エリア結果データクラスです。
		/// </summary>
		public class AreaData
		{
			/// <summary>
			/// ステージ番号です。
			/// </summary>
			public int stageIndex;

			/// <summary>
			/// エリア番号です。
			/// </summary>
			public int index;

			/// <summary>
			/// 難易度です。
			/// </summary>
			public DyConst.DifficultyType difficulty = DyConst.DifficultyType.Normal;

			/// <summary>
			/// 消費EPです。
			/// </summary>
			public int cost;

			/// <summary>
			/// 解放されているか(解放済みor解放可)
			/// </summary>
			public bool isUnlocked;

			/// <summary>
			/// クリアしたか
			/// </summary>
			public bool isCleared;

			/// <summary>
			/// ランクです。
			/// </summary>
			public DyConst.BattleRankType rank;

			/// <summary>
			/// ハイスコアです。
			/// </summary>
			public int highScore;

			/// <summary>
			/// ベストタイムです。
			/// </summary>
			public int bestTime;

			/// <summary>
			/// クリア報酬[0]を受け取ったか(IsCleared==trueの場合のみ判定する)
			/// </summary>
			public bool isReceiveReward;

			/// <summary>
			/// ランク評価報酬[2]を受け取ったか
			/// </summary>
			public bool isReceiveAchieveRank;

			/// <summary>
			/// クリア評価報酬[3]を受け取ったか(rank == BattleRankType.S0の場合のみ判定)
			/// </summary>
			public bool isReceiveAchievePerfect;


			/// <summary>
			/// ステージ戦闘開始時のカットシーンを指定、無い場合値が-1が返却されます
			/// </summary>
			public int beginCutSceneID = -1;

			/// <summary>
			/// ステージ戦闘終了時のカットシーンを指定、無い場合値が-1が返却されます
			/// </summary>
			public int endCutSceneID = -1;



			/// <summary>
			/// 報酬情報のリストです。
			/// </summary>
			public List<RewardData> rewardList;

			/// <summary>
			/// ドロップ情報のリストです。
			/// </summary>
			public List<RewardData> dropList;

			/// <summary>
			/// ランク評価報酬情報のリストです。
			/// </summary>
			public List<RewardData> achieveRankList;

			/// <summary>
			/// クリア評価報酬情報のリストです。
			/// </summary>
			public List<RewardData> achievePerfectList;

			/// <summary>
			/// スコア評価報酬情報のリストです。
			/// </summary>
			public List<RewardData> achieveScoreList;

			/// <summary>
			/// 新規ステージ
			/// </summary>
			public bool isNew;

			/// <summary>
			/// 開放に必要なユーザーランク
			/// </summary>
			public int unlockLevel;

			/// <summary>
			/// エリア種別
			/// </summary>
			public int areaType;

			/// <summary>
			/// 難易度の値
			/// </summary>
			public int difficultyValue;

			/// <summary>
			/// 開放までに必要なEP
			/// </summary>
			public int unlockEP;



			/// <summary>
			/// 残り報酬数を返却
			/// </summary>
			public int rewardCount
			{
				// Counts the clear, rank, perfect and score reward lists but not dropList, and
				// GetRewardData uses the same order. All four lists must be non-null, as
				// AnalyzeResult leaves them.
				get
				{
					int count = 0;
					count += this.rewardList.Count;
					count += this.achieveRankList.Count;
					count += this.achievePerfectList.Count;
					count += this.achieveScoreList.Count;
					return count;
				}
			}

			/// <summary>
			/// 累積報酬リストからIndex番目の報酬情報を返すメソッドです。
			/// </summary>
			/// <returns>報酬情報</returns>
			/// <param name="_index">報酬プレゼント番号</param>
			public RewardData GetRewardData(int _index)
			{
				// Treats the four lists as one sequence: clear, then rank, then perfect, then
				// score. With sizes 2, 1, 1 and 3, index 4 becomes 4-2=2, then 2-1=1, then 1-1=0,
				// which gives achieveScoreList[0]. An index below 0 or at or above rewardCount
				// returns null.
				if (0 <= _index && _index < this.rewardCount)
				{
					if (_index < this.rewardList.Count) { return this.rewardList[_index]; }
					_index -= this.rewardList.Count;

					if (_index < this.achieveRankList.Count) { return this.achieveRankList[_index]; }
					_index -= this.achieveRankList.Count;

					if (_index < this.achievePerfectList.Count) { return this.achievePerfectList[_index]; }
					_index -= this.achievePerfectList.Count;

					if (_index < this.achieveScoreList.Count) { return this.achieveScoreList[_index]; }
				}
				return null;
			}


			/// <summary>
			/// 全報酬を受け取り済みか判定
			/// </summary>
			/// <returns><c>true</c> if this instance is view complete; otherwise, <c>false</c>.</returns>
			public bool IsViewComplete()
			{
				// The clear, rank and perfect rewards are judged by the area-level flags; score
				// rewards are judged item by item through isRecieved. An empty score list does not
				// block completion.
				if (!this.isReceiveReward) { return false; }
				if (!this.isReceiveAchieveRank) { return false; }
				if (!this.isReceiveAchievePerfect) { return false; }
				for (int i = 0; i < this.achieveScoreList.Count; ++i)
				{
					if (!this.achieveScoreList[i].isRecieved) { return false; }
				}
				return true;
			}
		}

		/// <summary>
		/// 報酬データクラスです。
		/// </summary>
		public class RewardData
		{
			public enum RewardType
			{
				/// <summary>
				/// クリア報酬です。
				/// </summary>
				ClearReward = 0,

				/// <summary>
				/// ドロップ情報です。
				/// </summary>
				Drop,

				/// <summary>
				/// ランク評価報酬です。
				/// </summary>
				RankAhieve,

				/// <summary>
				/// 戦略ボーナス報酬です。
				/// </summary>
				PerfectAhieve,

				/// <summary>
				/// スコア評価報酬です。
				/// </summary>
				ScoreAchive,
			}

			/// <summary>
			/// アイテムID
			/// </summary>
			public int itemID;

			/// <summary>
			/// 個数
			/// </summary>
			public int numItem;

			/// <summary>
			/// 評価値
			/// </summary>
			public int value;

			/// <summary>
			/// この報酬を受け取ったか
			/// </summary>
			public bool isRecieved;
		}
		#endregion
		#endregion

		#region Methods
		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		/// <param name="stageID">ステージインデックス</param>
		/// <param name="allStageFlag">全ステージ情報を取得するかどうか</param>
		public NetBattleGetStage(string stageID, bool allStageFlag = false) : base("battle/getStage")
		{
			// The stage ID is sent as given; the parameterless constructor passes an empty string.
			this.reqStageID = stageID;
			this.reqAllStageFlag = allStageFlag;
		}

		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		public NetBattleGetStage() : this(string.Empty)
		{

		}

		/// <summary>
		/// リクエストパラメータを追加します。
		/// </summary>
		protected override void DoRequest()
		{
			// Parameter order is stage ID, then the all-stages flag encoded as 1 or 0.
			AddParam(this.reqStageID);
			AddParam(this.reqAllStageFlag ? 1 : 0);

			base.DoRequest();
		}

		/// <summary>
		/// レスポンス結果を解析します。
		/// </summary>
		/// <returns><c>true</c>解析成功<c>false</c>解析失敗</returns>
		protected override bool AnalyzeResult()
		{
			// onlyCommonResponse is checked after the base parse; when it is set, nothing more is
			// read and retStageList is not assigned.
			base.AnalyzeResult();

			if (onlyCommonResponse)
			{
				return true;
			}
			

			// The next top-level response array holds one entry per stage.
			Dictionary<object, object> staListDic = this.NextResultArray();

			this.retStageList = new List<StageData>(staListDic.Count);
			for (int staIndex = 0; staIndex < staListDic.Count; ++staIndex)
			{
				// Each stage entry is positional: 0 is the stage index, 1 is the list of
				// difficulties, and 2 is the unlock flag, which defaults to 0.
				Dictionary<object, object> staDic = (Dictionary<object, object>)this.GetArrayElement(staListDic, staIndex);
				StageData staData = new StageData();
				staData.diffStageDic = new Dictionary<DyConst.DifficultyType, StageDifficultyData>();

				// ステージのインデックスを取得
				staData.index = (int)this.GetElementValue<long>(staDic, 0);

				// ステージ難易度情報の取得
				Dictionary<object, object> diffStaListDic = (Dictionary<object, object>)this.GetArrayElement(staDic, 1);
				for (int diffStaIndex = 0; diffStaIndex < diffStaListDic.Count; ++diffStaIndex)
				{
					Dictionary<object, object> diffStaDic = (Dictionary<object, object>)this.GetArrayElement(diffStaListDic, diffStaIndex);

					StageDifficultyData diffStaData = new StageDifficultyData();
					// Difficulty entry layout: 0 is the difficulty name, 1 is the campaign string,
					// 2 is the area list, and 3 and 4 are the start and end unix times, which
					// default to 0.
					diffStaData.difficulty = DyUtility.GetDifficultyTypeEnum(this.GetElementValue<string>(diffStaDic, 0));
					

					// 開催中の有効なキャンペーンをパースしておく
					diffStaData.campaigns = this.GetElementValue<string>(diffStaDic, 1);
					diffStaData.campaignList = new List<CampaignData>();

					// With an empty campaign string nothing is parsed and campaignList stays
					// empty.
					if (!diffStaData.campaigns.Equals(string.Empty))
					{
						CampaignData.Analyze(diffStaData.campaigns, diffStaData.campaignList);
					}

					// エリアの情報を取得
					int clearedNum = 0;
					// clearedNum counts the areas cleared on this difficulty and feeds
					// diffStaData.isCleared below.
					Dictionary<object, object> areaListDic = (Dictionary<object, object>)this.GetArrayElement(diffStaDic, 2);
					diffStaData.areaList = new List<AreaData>(areaListDic.Count);
					for (int areaIndex = 0; areaIndex < areaListDic.Count; ++areaIndex)
					{
						Dictionary<object, object> areaDic = (Dictionary<object, object>)this.GetArrayElement(areaListDic, areaIndex);

						AreaData areaData = new AreaData();
						// Each area copies its difficulty and stage index from the enclosing
						// entries, so it can be identified on its own.
						areaData.difficulty = diffStaData.difficulty;
						areaData.stageIndex = staData.index;

						// Area layout: 0 index, 1 cleared, 2 unlocked, 3 rank, 4 high score, 5
						// best time, 6 to 8 reward-received flags, 9 and 10 cutscene IDs, 11 to 15
						// reward lists, 16 to 20 new flag, unlock level, area type, difficulty
						// value and unlock EP.
						areaData.index = (int)this.GetElementValue<long>(areaDic, 0);
						// Cleared and unlocked are true for any positive value, while the received
						// flags at 6 to 8 and the new flag at 16 need exactly 1; a value of 2
						// therefore marks an area cleared but not a reward received.
						areaData.isCleared = 0 < (int)this.GetElementValue<long>(areaDic, 1);
						areaData.isUnlocked = 0 < (int)this.GetElementValue<long>(areaDic, 2);
						areaData.rank = (DyConst.BattleRankType)(int)this.GetElementValue<long>(areaDic, 3);
						areaData.highScore = (int)this.GetElementValue<long>(areaDic, 4);
						areaData.bestTime = (int)this.GetElementValue<long>(areaDic, 5);
						areaData.isReceiveReward = (1L == this.GetElementValue<long>(areaDic, 6));		// クリア報酬を受け取ったかを代入
						areaData.isReceiveAchieveRank = (1L == this.GetElementValue<long>(areaDic, 7));
						areaData.isReceiveAchievePerfect = (1L == this.GetElementValue<long>(areaDic, 8));
						areaData.beginCutSceneID = (int)this.GetElementValue<long>(areaDic, 9);
						areaData.endCutSceneID = (int)this.GetElementValue<long>(areaDic, 10);
						clearedNum += areaData.isCleared ? 1 : 0;

						areaData.isNew = (this.GetElementValue<long>(areaDic, 16) == 1);
						areaData.unlockLevel = (int)this.GetElementValue<long>(areaDic, 17);
						areaData.areaType = (int)this.GetElementValue<long>(areaDic, 18);
						areaData.difficultyValue = (int)this.GetElementValue<long>(areaDic, 19);
						// Only unlock EP has a default (0) when the element is absent; the other
						// area fields are read without one.
						areaData.unlockEP = (int)this.GetElementValue<long>(areaDic, 20, 0);

						// The area is added before its reward lists are filled. The list holds a
						// reference to the same object, so the lists assigned below still appear
						// in it.
						diffStaData.areaList.Add(areaData);


						// クリア報酬情報を取得
						Dictionary<object, object> rewardListDic = (Dictionary<object, object>)this.GetArrayElement(areaDic, 11);
						areaData.rewardList = new List<RewardData>(rewardListDic.Count);
						for (int rewIndex = 0; rewIndex < rewardListDic.Count; ++rewIndex)
						{
							Dictionary<object, object> rewDic = (Dictionary<object, object>)this.GetArrayElement(rewardListDic, rewIndex);

							//クリア報酬は一度に受け取っているため、仮に受け取ったかどうかをisReceiveflgと同じにしておく
							RewardData rewardData = new RewardData();
							rewardData.itemID = (int)this.GetElementValue<long>(rewDic, 0);
							rewardData.numItem = (int)this.GetElementValue<long>(rewDic, 1);
							// Each clear reward item takes the area's single received flag,
							// because the response carries only one flag for all of them.
							rewardData.isRecieved = areaData.isReceiveReward;

							areaData.rewardList.Add(rewardData);
						}

						// ドロップ情報を取得
						Dictionary<object, object> dropListDic = (Dictionary<object, object>)this.GetArrayElement(areaDic, 12);
						areaData.dropList = new List<RewardData>(dropListDic.Count);
						for (int dropIndex = 0; dropIndex < dropListDic.Count; ++dropIndex)
						{
							Dictionary<object, object> dropDic = (Dictionary<object, object>)this.GetArrayElement(dropListDic, dropIndex);

							RewardData dropData = new RewardData();
							dropData.itemID = (int)this.GetElementValue<long>(dropDic, 0);
							dropData.numItem = (int)this.GetElementValue<long>(dropDic, 1);

							areaData.dropList.Add(dropData);
						}

						// ランク評価報酬情報を取得
						Dictionary<object, object> rankListDic = (Dictionary<object, object>)this.GetArrayElement(areaDic, 13);
						areaData.achieveRankList = new List<RewardData>(rankListDic.Count);
						for (int rankIndex = 0; rankIndex < rankListDic.Count; ++rankIndex)
						{
							Dictionary<object, object> rankDic = (Dictionary<object, object>)this.GetArrayElement(rankListDic, rankIndex);

							//ランク評価報酬は一つしかないので、仮に受け取ったかどうかを
							//isReceiveflgと同じにしておく
							RewardData rankData = new RewardData();
							rankData.itemID = (int)this.GetElementValue<long>(rankDic, 0);
							rankData.numItem = (int)this.GetElementValue<long>(rankDic, 1);
							// Rank rewards likewise take the area-level rank flag for every item.
							rankData.isRecieved = areaData.isReceiveAchieveRank;

							areaData.achieveRankList.Add(rankData);
						}

						// 評価記録報酬情報を取得
						Dictionary<object, object> achListDic = (Dictionary<object, object>)this.GetArrayElement(areaDic, 14);
						areaData.achievePerfectList = new List<RewardData>(achListDic.Count);
						for (int achIndex = 0; achIndex < achListDic.Count; ++achIndex)
						{
							Dictionary<object, object> achDic = (Dictionary<object, object>)this.GetArrayElement(achListDic, achIndex);

							//評価記録報酬は一つしかないので、仮に受け取ったかどうかを
							//isReceiveflgと同じにしておく
							RewardData achData = new RewardData();
							achData.itemID = (int)this.GetElementValue<long>(achDic, 0);
							achData.numItem = (int)this.GetElementValue<long>(achDic, 1);
							// Perfect rewards take the area-level perfect flag for every item.
							achData.isRecieved = areaData.isReceiveAchievePerfect;
							areaData.achievePerfectList.Add(achData);
						}

						// スコア評価報酬情報を取得
						Dictionary<object, object> scrListDic = (Dictionary<object, object>)this.GetArrayElement(areaDic, 15);
						areaData.achieveScoreList = new List<RewardData>(scrListDic.Count);
						for (int scrIndex = 0; scrIndex < scrListDic.Count; ++scrIndex)
						{
							Dictionary<object, object> scrDic = (Dictionary<object, object>)this.GetArrayElement(scrListDic, scrIndex);

							RewardData scrData = new RewardData();
							scrData.itemID = (int)this.GetElementValue<long>(scrDic, 0);
							scrData.numItem = (int)this.GetElementValue<long>(scrDic, 1);
							// Score rewards also carry a threshold value at position 2 and their
							// own received flag at position 3, set only when it equals 1.
							scrData.value = (int)this.GetElementValue<long>(scrDic, 2);
							scrData.isRecieved = 1L == this.GetElementValue<long>(scrDic, 3);
							areaData.achieveScoreList.Add(scrData);
						}
					}

					diffStaData.startDate = this.GetElementValue<long>(diffStaDic, 3, 0);
					diffStaData.endDate = this.GetElementValue<long>(diffStaDic, 4, 0);
					// A difficulty is cleared when every area in it is cleared. For example, 3 of
					// 3 cleared is true and 2 of 3 is false; an empty area list gives true because
					// 0 <= 0.
					diffStaData.isCleared = diffStaData.areaList.Count <= clearedNum;

					// Dictionary.Add throws if two difficulty entries resolve to the same
					// difficulty type.
					staData.diffStageDic.Add(diffStaData.difficulty, diffStaData);
				}

				// ステージ開放チェック用フラグ
				staData.unlockFlag = (int)this.GetElementValue<long>(staDic, 2, 0);

				this.retStageList.Add(staData);
			}

			return true;
		}

		/// <summary>
		/// 例外扱いで失敗とするかを判定します。
		/// </summary>
		/// <returns><c>true</c>失敗扱い</returns>
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// Only the out-of-period code is forced to fail here; other codes use the base
				// rule.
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
		private bool reqAllStageFlag;

		/// <summary>
		/// リクエストパラメータです。
		/// </summary>
		public string reqStageID { get; set; }

		/// <summary>
		/// レスポンスパラメータです。
		/// </summary>
		public List<StageData> retStageList { get; private set; }

		#endregion
	}

	/// <summary>
	/// ワールド情報取得クラスです。
	/// </summary>
	public class NetBattleGetWorld : NetBase
	{
		#region Define
		#region World
		/// <summary>
		/// ワールドデータクラスです。
		/// </summary>
		public class WorldData
		{
			/// <summary>
			/// インデックスです。
			/// </summary>
			public int index;

			/// <summary>
			/// ワールドが解放されているか
			/// </summary>
			public bool isUnlocked;
		}
		#endregion
		#endregion

		#region Methods
		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		/// <param name="questType">クエストタイプ</param>
		/// <param name="eventID">イベントID</param>
		public NetBattleGetWorld(DyConst.QuestType questType, int eventID) : base("battle/getWorld")
		{
			// retLatestWorldIdx is reset to 0 so it has a defined value even when AnalyzeResult
			// stops at the common response.
			this.reqQuestType = questType;
			this.reqEventID = eventID;

			// 結果格納用
			this.retLatestWorldIdx = 0;
		}

		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		public NetBattleGetWorld() : this(DyConst.QuestType.Normal, 0)
		{
		}

		/// <summary>
		/// リクエストパラメータを追加します。
		/// </summary>
		protected override void DoRequest()
		{
			// The quest type is sent as its string form from DyUtility, followed by the event ID.
			this.AddParam(DyUtility.GetQuestTypeString(this.reqQuestType));
			this.AddParam(this.reqEventID);

			base.DoRequest();
		}

		/// <summary>
		/// レスポンス結果を解析します。
		/// </summary>
		/// <returns><c>true</c>解析成功<c>false</c>解析失敗</returns>
		protected override bool AnalyzeResult()
		{
			// As with the stage request, retWorldList stays unassigned when only the common
			// response arrives.
			base.AnalyzeResult();

			if (onlyCommonResponse)
			{
				return true;
			}

			// 1.ロビー表示先ワールドID
			this.retLatestWorldIdx = (int)this.NextResultValue<long>(0);

			// After the lobby world index, the next array lists the worlds, each as [index,
			// unlocked].
			Dictionary<object, object> wldListDic = this.NextResultArray();

			this.retWorldList = new List<WorldData>(wldListDic.Count);
			for (int wldIndex = 0; wldIndex < wldListDic.Count; ++wldIndex)
			{
				Dictionary<object, object> wldDic = (Dictionary<object, object>)this.GetArrayElement(wldListDic, wldIndex);

				// ワールド情報を取得
				WorldData wldData = new WorldData();
				// 1.ワールドのインデックスを取得
				wldData.index = (int)this.GetElementValue<long>(wldDic, 0);
				// 2.ワールドが解放されているか
				wldData.isUnlocked = (0 < (int)this.GetElementValue<long>(wldDic, 1)) ? true : false;

				this.retWorldList.Add(wldData);
			}

			return true;
		}

		/// <summary>
		/// 例外扱いで失敗とするかを判定します。
		/// </summary>
		/// <returns><c>true</c>失敗扱い</returns>
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// Out-of-period is forced to fail, the same rule NetBattleGetStage uses.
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
		public DyConst.QuestType reqQuestType { get; set; }

		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータです。
		/// </summary>
		// ロビー表示先ワールドID
		public int retLatestWorldIdx { get; private set; }

		// ワールドリスト
		public List<WorldData> retWorldList { get; private set; }
		#endregion
	}

	/// <summary>
	/// エリア報酬受取クラスです。
	/// </summary>
	public class NetBattleReceiveReward : NetBase
	{
		#region Methods
		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		/// <param name="areaID">エリアインデックス</param>
		public NetBattleReceiveReward(string areaID) : base("battle/receiveReward")
		{
			// The area ID is the only request parameter; the parameterless constructor uses an
			// empty string.
			this.reqAreaID = areaID;
		}

		/// <summary>
		/// 項目を初期化するコンストラクタです。
		/// </summary>
		public NetBattleReceiveReward() : this(string.Empty)
		{

		}

		/// <summary>
		/// リクエストパラメータを追加します。
		/// </summary>
		protected override void DoRequest()
		{
			// No response parsing is overridden, so only the base handling runs for this request.
			this.AddParam(this.reqAreaID);

			base.DoRequest();
		}
		#endregion

		#region Field
		/// <summary>
		/// リクエストパラメータです。
		/// </summary>
		public string reqAreaID { get; set; }
		#endregion
	}

}
