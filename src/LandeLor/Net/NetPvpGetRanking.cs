/*
 * Fetches PvP ranking data for one event and parses a long positional reply. The reply holds the
 * user's rank, percentile and points, the ranking list, the next point reward, the end flag and
 * end data, the friend list, the next class-up reward, the win streak, the rate, the class ID and
 * a point list. The reads must stay in this order, because each NextResultValue or NextResultArray
 * call takes the next item of the reply. When the reply's class ID is 0, the optional pvpSetting
 * supplies the initial rank, class and class-up reward; without a setting, the class becomes 1.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP ランキング情報を取得する.
	/// </summary>
	public class NetPvpGetRanking : NetBase
	{
		/// <summary>
		/// セッティング情報.
		/// </summary>
		public Game.Dy.Pvp.PvpDetailSetting pvpSetting { get; set; }

		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：ユーザー順位.
		/// </summary>
		public int retRank { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：ユーザー順位パーセント.
		/// </summary>
		public int retRankPer { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：ポイント.
		/// </summary>
		public int retPoint { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：連勝数.
		/// </summary>
		public int retWin { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：レートポイント.
		/// </summary>
		public int retRate { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：メダル所持数.
		/// </summary>
		public int retHaveMedal { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：ゴールデンメダル所持数.
		/// </summary>
		public int retHaveGoldMedal { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ：次連勝数.
		/// </summary>
		public int retNextWin { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：次プレイヤーランク.
		/// </summary>
		public int retClassID { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：次ランキングポイント報酬リスト.
		/// </summary>
		public List<NetEventPointRewardData> retNextRewardList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：次クラスアップ報酬リスト.
		/// </summary>
		public List<NetPvpClassupRewardData> retNextClassUpRewardList { get; set; }

		/// <summary>
		/// レスポンスパラメータ：ポイント数リスト.
		/// </summary>
		public List<NetPvpPointData> retPointList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：終了データ.
		/// </summary>
		public string retEndData { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：終了フラグ.
		/// </summary>
		public int retEndFlag { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：イベントランキングリスト.
		/// </summary>
		public List<NetPvpRankingUserData> retRankList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：ユーザーフレンドリスト.
		/// </summary>
		public List<NetPvpRankingUserData> retFriendList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetRanking() : this(0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetRanking(int _eventID) : base("pvp/pvpGetRanking")
		{
			reqEventID = _eventID;
			// pvpSetting starts out null; the caller must set it before parsing for the class-0
			// initial values to be applied.
			pvpSetting = null;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// On a common-only reply none of the lists below are created, so every result property
			// keeps its previous value.
			if (onlyCommonResponse)
			{
				return true;
			}

			// All result lists are recreated on each full parse, so entries from an earlier
			// response do not pile up.
			retRankList = new List<NetPvpRankingUserData>();
			retFriendList = new List<NetPvpRankingUserData>();
			retNextRewardList = new List<NetEventPointRewardData>();
			retNextClassUpRewardList = new List<NetPvpClassupRewardData>();
			retPointList = new List<NetPvpPointData>();

			// ユーザー順位
			retRank = (int)NextResultValue<long>(-1);

			// ユーザー抜きパーセント
			retRankPer = (int)NextResultValue<long>(0);

			// ユーザーポイント
			retPoint = (int)NextResultValue<long>(0);

			// ランキングリスト取得
			Dictionary<object, object> arrayRanking = NextResultArray();
			// Each ranking row holds eight values at fixed indices 0 to 7, in the same layout as
			// the friend rows below.
			for (int rankingIndex = 0; rankingIndex < arrayRanking.Count; ++rankingIndex)
			{
				Dictionary<object, object> rankingData = GetArrayElement(arrayRanking, rankingIndex);
				NetPvpRankingUserData data = new NetPvpRankingUserData();

				data.rank = (int)GetElementValue<long>(rankingData, 0);             // ランク
				data.userID = (int)GetElementValue<long>(rankingData, 1);           // ユーザID
				data.userName = GetElementValue<string>(rankingData, 2);            // ユーザー名
				data.charaID = (int)GetElementValue<long>(rankingData, 3);          // キャラID
				data.win = (int)GetElementValue<long>(rankingData, 4);              // 連勝ポイント
				data.titleID = (int)GetElementValue<long>(rankingData, 5);          // 所持称号ID
				data.classID = (int)GetElementValue<long>(rankingData, 6);          // ランクID
				data.rate = (int)GetElementValue<long>(rankingData, 7);             // 勝率

				retRankList.Add(data);
			}

			// 次ランキングポイント報酬リスト取得
			Dictionary<object, object> nextRewarArray = NextResultArray();
			// An empty array means there is no next point reward, and retNextRewardList stays
			// empty.
			if (0 < nextRewarArray.Count)
			{
				NetEventPointRewardData rewardList = new NetEventPointRewardData();
				rewardList.point = (int)GetElementValue<long>(nextRewarArray, 0);       // 次報酬取得ポイント
				// The reward item at index 1 is read only when the point at index 0 is 0 or more.
				// A negative point still adds a reward entry, but that entry has no items.
				if (0 <= rewardList.point)
				{
					Dictionary<object, object> rewardData = GetArrayElement(nextRewarArray, 1);
					NetGetItemData data = new NetGetItemData();
					data.itemID = (int)GetElementValue<long>(rewardData, 0);            // アイテムID
					data.quantity = (int)GetElementValue<long>(rewardData, 1);          // アイテム数
					rewardList.rewardList.Add(data);
				}
				retNextRewardList.Add(rewardList);
			}

			// イベント終了フラグ
			retEndFlag = (int)NextResultValue<long>(1);

			// イベント終了データ
			retEndData = NextResultValue<string>(string.Empty);

			// フレンド情報取得
			Dictionary<object, object> arrayFriend = NextResultArray();

			// フレンド順位
			for (int fridendIndex = 0; fridendIndex < arrayFriend.Count; ++fridendIndex)
			{
				// Friend rows use the same eight-field layout as the ranking rows and are added in
				// reply order.
				Dictionary<object, object> friendData = GetArrayElement(arrayFriend, fridendIndex);
				NetPvpRankingUserData data = new NetPvpRankingUserData();

				data.rank = (int)GetElementValue<long>(friendData, 0);      // ランク
				data.userID = (int)GetElementValue<long>(friendData, 1);    // ユーザID
				data.userName = GetElementValue<string>(friendData, 2);     // ユーザー名
				data.charaID = (int)GetElementValue<long>(friendData, 3);   // キャラID
				data.win = (int)GetElementValue<long>(friendData, 4);       // 連勝ポイント
				data.titleID = (int)GetElementValue<long>(friendData, 5);   // 所持称号ID
				data.classID = (int)GetElementValue<long>(friendData, 6);   // ランクID
				data.rate = (int)GetElementValue<long>(friendData, 7);      // 勝率

				retFriendList.Add(data);
			}

			// 次クラスアップ報酬リスト取得
			Dictionary<object, object> nextClassUpRewarArray = NextResultArray();
			// An empty array leaves retNextClassUpRewardList empty. Otherwise, index 0 is the
			// class ID, index 1 is the item list, and index 2 is the number of wins required.
			if (0 < nextClassUpRewarArray.Count)
			{
				NetPvpClassupRewardData rewardList = new NetPvpClassupRewardData();
				rewardList.classID = (int)GetElementValue<long>(nextClassUpRewarArray, 0);			// 次報酬ランクID

				Dictionary<object, object> rewardData = GetArrayElement(nextClassUpRewarArray, 1);
				// Every item pair in the nested list is kept, unlike the point reward above, which
				// reads only one item.
				for (int i = 0; i < rewardData.Count; ++i)
				{
					Dictionary<object, object> Item = GetArrayElement(rewardData, i);
					NetGetItemData data = new NetGetItemData();
					data.itemID = (int)GetElementValue<long>(Item, 0);            // アイテムID
					data.quantity = (int)GetElementValue<long>(Item, 1);          // アイテム数
					rewardList.rewardList.Add(data);
				}
				rewardList.nextWin = (int)GetElementValue<long>(nextClassUpRewarArray, 2);   // 報酬受け取りに必要な連勝数
				retNextClassUpRewardList.Add(rewardList);
			}

			// 連勝数
			retWin = (int)NextResultValue<long>(0);

			// レートポイント
			retRate = (int)NextResultValue<long>(0);

			// ランクID
			retClassID = (int)NextResultValue<long>(1);

			// ランクIDがゼロだったら、初期化する
			if (retClassID == 0)
			{
				// Class ID 0 triggers initialization from the setting. The rank and class come
				// from the setting, and every class-up reward entry is rewritten with the initial
				// class, item and win count.
				if (null != this.pvpSetting)
				{
					retRank = pvpSetting.InitRank;
					retClassID = pvpSetting.InitClass;

					// If the reply had no class-up reward, this list is empty and no reward is
					// initialized.
					for (int i = 0; i < this.retNextClassUpRewardList.Count; ++i)
					{
						NetPvpClassupRewardData rewardData = this.retNextClassUpRewardList[i];
						rewardData.classID = pvpSetting.InitRewardNextClass;
						if (0 < rewardData.rewardList.Count)
						{
							// Every existing item is overwritten with the same initial item; for
							// example, two items both become InitRewardItemID with
							// InitRewardItemQuantity.
							for (int j = 0; j < rewardData.rewardList.Count; ++j)
							{
								rewardData.rewardList[j].itemID = pvpSetting.InitRewardItemID;
								rewardData.rewardList[j].quantity = pvpSetting.InitRewardItemQuantity;
							}
						}
						else
						{
							// An entry that arrived with no items gets one initial item added, so
							// after this loop each entry holds at least one item.
							NetGetItemData data = new NetGetItemData();
							data.itemID = pvpSetting.InitRewardItemID;          // アイテムID
							data.quantity = pvpSetting.InitRewardItemQuantity;  // アイテム数
							rewardData.rewardList.Add(data);
						}
						rewardData.nextWin = pvpSetting.InitNextWinNum;
					}
				}
				else
				{
					// Without a setting the class falls back to 1, while the rank and rewards stay
					// as received.
					retClassID = 1;
				}
			}

			// ポイントリスト取得
			Dictionary<object, object> arrayPoint = NextResultArray();
			// Each point row is [point ID, quantity] and is kept in retPointList whatever its ID.
			for (int pointIndex = 0; pointIndex < arrayPoint.Count; ++pointIndex)
			{
				Dictionary<object, object> pointData = GetArrayElement(arrayPoint, pointIndex);
				NetPvpPointData data = new NetPvpPointData();
				data.pointID = (int)GetElementValue<long>(pointData, 0);            // ポイントID
				data.quantity = (int)GetElementValue<long>(pointData, 1);           // ポイント数
				// Two specific point IDs also fill the medal counters. If a reply lacks either ID,
				// that counter keeps its previous value, which is 0 on a fresh object.
				switch (data.pointID)
				{
					case 2800001:
						retHaveMedal = data.quantity;
						break;
					case 2800002:
						retHaveGoldMedal = data.quantity;
						break;
					default:
						break;
				}
				retPointList.Add(data);
			}
			return true;
		}
	}
}
