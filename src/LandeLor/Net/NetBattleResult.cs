/*
 * Sends the battle/result request and reads its response. DoRequest writes the parameters in a
 * fixed positional order: area, result type, score and time, then the per-character kill report
 * with the supporter appended last. Ranking values, special-use lists, remaining life, the two
 * enemy-score values and the supporter's position follow. AnalyzeResult reads the response values
 * in sequence, takes the pre-battle values from the local database, builds the character and
 * reward lists, and writes premium currency to UserData. Finally it calls ApplyDatabase unless the
 * result type is Continue.
 */
using LanbeTix;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using System;
using System.Collections.Generic;

using LandeLor.Game.Dy;

namespace LandeLor.Net
{
	public class NetBattleResult : INetBattleResult
	{
		/// <summary>
		/// The default constructor uses an empty area, result type value 0, and zero score and
		/// time.
		/// </summary>
		public NetBattleResult() : base("battle/result", string.Empty, (NetConst.ResultType)0, 0, 0)
		{
		}

		public NetBattleResult(string areaID, NetConst.ResultType resultType, int score, int time) 
			: base("battle/result", areaID, resultType, score, time)
		{
		}

		/// <summary>
		/// リクエストパラメータを追加します。
		/// </summary>
		protected override void DoRequest()
		{
			// The parameter order must match the server's positional layout; moving any AddParam
			// shifts every later value.
			this.AddParam(this.reqAreaID);

			// 結果区分
			this.AddParam((int)this.reqResultType);
			this.AddParam(this.reqScore);
			this.AddParam(this.reqTime);

			// 戦闘結果報告
			List<object> charaRetArray = this.AddArray();
			// Party members are written first, in the order they were added through
			// AddCharacterResultData.
			for (int i = 0; i < this.reqCharaRetList.Count; ++i)
			{
				CharacterBattleResult charaRet = this.reqCharaRetList[i];
				this.RegisterOneCharacterResult(charaRetArray, charaRet);
			}

			// -1 means there is no supporter. Otherwise it is the supporter's index in the
			// kill-report array; with 4 party members the supporter is written at index 4.
			int supporterIndex = -1;
			if (this.reqSupporterResult != null)
			{
				supporterIndex = this.reqCharaRetList.Count;
				this.RegisterOneCharacterResult(charaRetArray, this.reqSupporterResult);
			}
			// ~戦闘結果報告

			this.AddParam(this.reqRankingPoint);
			// Ranking point and type are sent after the kill report and before the special-use
			// arrays.
			this.AddParam(this.reqRankingType);

			// キャラクターデータをsendする
			this.AddCharacterSpParam();
			// The remaining-life array covers only reqCharaRetList; the supporter is not included.
			this.AddLifeParam();
			this.AddParam(this.reqEnemyKilledPureScore);
			this.AddParam(this.reqEnemyKilledScoreUpBonus);
			// The supporter index is the last parameter, after both enemy-score values.
			this.AddParam(supporterIndex);
			base.DoRequest();
		}

		/// <summary>
		/// Appends one element shaped as [characterID, alive as 1 or 0, [[enemyID, count], ...]],
		/// with one inner pair per enemy type the character shot down.
		/// </summary>
		private void RegisterOneCharacterResult(List<object> charaRetArray, CharacterBattleResult charaRet)
		{
			List<object> oneChara = this.AddArrayElement(charaRetArray);
			oneChara.Add(charaRet.characterID);
			oneChara.Add(charaRet.isAlive ? 1 : 0);

			List<object> killedEnemies = this.AddArrayElement(oneChara);
			for (int j = 0; j < charaRet.GetShotDownEnemyTypeNum(); ++j)
			{
				int count = 0;
				// GetShotDownEnemy returns the enemy ID for slot j and gives its kill count
				// through the out parameter.
				int enemyID = charaRet.GetShotDownEnemy(j, out count);

				List<object> oneEnemy = this.AddArrayElement(killedEnemies);
				oneEnemy.Add(enemyID);
				oneEnemy.Add(count);
			}
		}

		/// <summary>
		/// Writes one nested array per queued special-use list, copying its ints in order.
		/// </summary>
		private void AddCharacterSpParam()
		{
			List<object> spUseArray = this.AddArray();

			for (int i = 0; i < this.reqSpUseCharaList.Count; ++i)
			{
				List<int> onePartyUse = this.reqSpUseCharaList[i];

				List<object> oneArray = this.AddArrayElement(spUseArray);
				for (int j = 0; j < onePartyUse.Count; ++j)
				{
					oneArray.Add(onePartyUse[j]);
				}
			}
		}

		/// <summary>
		/// Writes [characterID, remainLife] for each party member.
		/// </summary>
		private void AddLifeParam()
		{
			List<object> lifeArray = this.AddArray();

			for (int i = 0; i < this.reqCharaRetList.Count; ++i)
			{
				CharacterBattleResult charaRet = this.reqCharaRetList[i];

				List<object> elementArray = this.AddArrayElement(lifeArray);
				elementArray.Add(charaRet.characterID);
				elementArray.Add(charaRet.remainLife);
			}
		}

		/// <summary>
		/// レスポンス結果を解析します。
		/// </summary>
		/// <returns><c>true</c>解析成功<c>false</c>解析失敗</returns>
		protected override bool AnalyzeResult()
		{
			// 1.基本項目の取得
			base.AnalyzeResult();
			// When only the common response came back, the ret fields keep their previous values
			// and the database is not touched.
			if (this.onlyCommonResponse)
			{
				//異常系の場合はこれ以上情報は返ってきていないので処理を抜ける
				return true;
			}

			UserData user = Database.Instance.user;
			// A fresh result object is built on every parse, with empty preData and nextData ready
			// to be filled.
			this.retPlayerData = new PlayerResultData();

			// プレイヤー獲得経験値
			this.retPlayerData.acquiredBaseExp = this.NextResultValue<long>(0);
			
			// 経験値
			this.retPlayerData.nextData.exp = this.NextResultValue<long>(0);
			
			// レベル
			this.retPlayerData.nextData.lv = this.NextResultValue<long>(0);
			
			// ボーナス経験値
			this.retPlayerData.acquiredBonusExp = this.NextResultValue<long>(0);
			
			// 次のエリアID
			this.retNextAreaID = this.NextResultValue<string>(string.Empty);
			
			// 獲得訓練点
			this.retPlayerData.acquiredBaseTP = this.NextResultValue<long>(0);
			
			// 訓練点
			this.retPlayerData.nextTP = this.NextResultValue<long>(0);
			
			// ボーナス訓練点
			this.retPlayerData.acquiredBonusTP = this.NextResultValue<long>(0);
			
			// 獲得ランク
			this.retAcquireRank = (int)this.NextResultValue<long>(0);

			// 新規生徒加入の有無
			this.retIsEntryStudent = (0 < this.NextResultValue<long>(0));

			// 2.プレイヤーの現在経験値をセットしておく
			this.retPlayerData.preData.lv = user.level;
			// Pre-battle values come from the local user before ApplyDatabase overwrites them at
			// the end, so preData and nextData show the change, such as a level going from 9 to
			// 10.
			this.retPlayerData.preData.exp = user.exp;
			this.retPlayerData.preTP = user.trainingPoint;

			// 3.キャラクターの結果データ
			CharacterDatabase charaDb = Database.Instance.chara;

			// 取得したキャラクター数の取得
			Dictionary<object, object> characterList = this.NextResultArray();
			// Each character entry: 0 ID, 1 base experience, 2 experience after, 3 level after, 4
			// bonus experience.
			this.retCharaDataList = new List<CharaResultData>(characterList.Count);
			for (int charaIndex = 0; charaIndex < characterList.Count; ++charaIndex)
			{
				Dictionary<object, object> charaData = (Dictionary<object, object>)this.GetArrayElement(characterList, charaIndex);

				CharaResultData resultData = new CharaResultData();

				// キャラクターID取得
				resultData.charaID = (int)this.GetElementValue<long>(charaData, 0);
				// 経験値取得
				resultData.acquiredBaseExp = this.GetElementValue<long>(charaData, 1);
				// 経験値格納
				resultData.nextData.exp = this.GetElementValue<long>(charaData, 2);
				// レベル格納
				resultData.nextData.lv = this.GetElementValue<long>(charaData, 3);
				// ボーナス経験値格納
				resultData.acquiredBonusExp = this.GetElementValue<long>(charaData, 4);

				// A character missing from the local database keeps preData at 0, so isLevelUp is
				// true whenever its new level is positive.
				CharacterData charaData_ = charaDb.GetData_(resultData.charaID);
				if (charaData_ != null)
				{
					resultData.preData.lv = charaData_.level;
					resultData.preData.exp = charaData_.exp;
				}

				this.retCharaDataList.Add(resultData);
			}

			// 4.報酬獲得結果データ
			// クリア報酬
			Dictionary<object, object> rewList = this.NextResultArray();
			// The clear, drop, rank and perfect reward arrays share the layout [itemID, count, new
			// flag], where any positive value marks the item as new.
			this.retRewardDataList = new List<AcquiredData>(rewList.Count);
			for (int rewIndex = 0; rewIndex < rewList.Count; ++rewIndex)
			{
				Dictionary<object, object> rewDic = (Dictionary<object, object>)this.GetArrayElement(rewList, rewIndex);

				AcquiredData rewData = new AcquiredData();
				rewData.itemID = (int)this.GetElementValue<long>(rewDic, 0);
				rewData.num = (int)this.GetElementValue<long>(rewDic, 1);
				rewData.isNew = 0 < this.GetElementValue<long>(rewDic, 2);

				this.retRewardDataList.Add(rewData);
			}

			// ドロップ報酬
			Dictionary<object, object> dropList = this.NextResultArray();
			this.retDropDataList = new List<AcquiredData>(dropList.Count);
			for (int dropIndex = 0; dropIndex < dropList.Count; ++dropIndex)
			{
				Dictionary<object, object> dropDic = (Dictionary<object, object>)this.GetArrayElement(dropList, dropIndex);

				AcquiredData dropData = new AcquiredData();
				dropData.itemID = (int)this.GetElementValue<long>(dropDic, 0);
				dropData.num = (int)this.GetElementValue<long>(dropDic, 1);
				dropData.isNew = 0 < this.GetElementValue<long>(dropDic, 2);

				this.retDropDataList.Add(dropData);
			}
			
			// 戦闘評価報酬
			Dictionary<object, object> rankList = this.NextResultArray();
			this.retAchieveRankDataList = new List<AcquiredData>(rankList.Count);
			for (int rankIndex = 0; rankIndex < rankList.Count; ++rankIndex)
			{
				Dictionary<object, object> rankDic = (Dictionary<object, object>)this.GetArrayElement(rankList, rankIndex);

				AcquiredData rankData = new AcquiredData();
				rankData.itemID = (int)this.GetElementValue<long>(rankDic, 0);
				rankData.num = (int)this.GetElementValue<long>(rankDic, 1);
				rankData.isNew = 0 < this.GetElementValue<long>(rankDic, 2);

				this.retAchieveRankDataList.Add(rankData);
			}

			// 戦略報酬
			Dictionary<object, object> achieveList = this.NextResultArray();
			this.retAchievePerfectDataList = new List<AcquiredData>(achieveList.Count);
			for (int achIndex = 0; achIndex < achieveList.Count; ++achIndex)
			{
				Dictionary<object, object> achDic = (Dictionary<object, object>)this.GetArrayElement(achieveList, achIndex);

				AcquiredData achData = new AcquiredData();
				achData.itemID = (int)this.GetElementValue<long>(achDic, 0);
				achData.num = (int)this.GetElementValue<long>(achDic, 1);
				achData.isNew = 0 < this.GetElementValue<long>(achDic, 2);

				this.retAchievePerfectDataList.Add(achData);
			}

			// 5.無償有償石
			UserData.Instance.payMC = this.NextResultValue<long>(0);
			// Paid and then free currency are written straight to UserData.Instance. This happens
			// for every result type, including Continue.
			UserData.Instance.freeMC = this.NextResultValue<long>(0);

			// 次エリアのイベントID
			this.retNextAreaBeginEventID = (int)this.NextResultValue<long>(0);
			// Event IDs for the next area come after the currency values and before the score
			// rewards.
			this.retNextAreaEndEventID = (int)this.NextResultValue<long>(0);



			// スコア報酬
			Dictionary<object, object> scoreList = this.NextResultArray();
			// The score reward list is always created, so it is empty rather than null when the
			// array is missing.
			this.retAchieveScoreDataList = new List<AcquiredData>();
			if (scoreList != null)
			{
				for (int scoreIndex = 0; scoreIndex < scoreList.Count; ++scoreIndex)
				{
					Dictionary<object, object> scoreDic = (Dictionary<object, object>)this.GetArrayElement(scoreList, scoreIndex);

					AcquiredData scoreData = new AcquiredData();
					scoreData.itemID = (int)this.GetElementValue<long>(scoreDic, 0);
					scoreData.num = (int)this.GetElementValue<long>(scoreDic, 1);
					scoreData.isNew = 0 < this.GetElementValue<long>(scoreDic, 2);

					this.retAchieveScoreDataList.Add(scoreData);
				}
			}

			// A Continue result leaves the database unchanged, though all ret values are still
			// filled for display.
			if (this.reqResultType != NetConst.ResultType.Continue)
			{
				// コンティニューの場合はデータベースに反映しない
				this.ApplyDatabase();
			}

			return true;
		}
	}
}
