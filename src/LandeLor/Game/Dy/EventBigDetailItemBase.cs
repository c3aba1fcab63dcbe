/*
 * Adapts one ranking response (netData) into display values for a family of event detail panels,
 * and gives each panel a shared set of click actions and virtual handlers. Each getter reads
 * netData on demand and falls back to a neutral value (0, -1 or empty text) while it is null, so a
 * panel can draw before data arrives. Subclasses override UpdateDisplay to copy these values into
 * their Text fields, and override only the OnClick_ handlers they use. The button parts call those
 * handlers through a reference to this base. Rebuild starts the overridable Co_Rebuild coroutine
 * on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Net;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailItemBase : UIObject
	{
		/// <summary> 終了日子文字列 </summary>
		public string endDataString = string.Empty;

		#region propaty

		/// <summary> ランキング画面遷移 </summary>
		public Action onClickRanking { get; set; }

		/// <summary> フレンドランキング画面遷移 </summary>
		public Action onClickFriendRanking { get; set; }

		/// <summary> 履歴画面遷移 </summary>
		public Action onClickHistory { get; set; }

		/// <summary> ショップ(交換)画面遷移 </summary>
		public Action onClickGoShopPt { get; set; }

		/// <summary> 取説画面遷移 </summary>
		public Action onClickWebManual { get; set; }

		/// <summary> ブラウザ画面遷移 </summary>
		public Action onClickWebRewardPoint { get; set; }

		/// <summary> ブラウザ画面遷移 </summary>
		public Action onClickWebRewardRank { get; set; }

		/// <summary> ブラウザ画面遷移 </summary>
		public Action onClickWebExchange { get; set; }

		/// <summary>
		/// Every derived value below is read from this on each access and never cached, so
		/// assigning a new response takes effect on the next UpdateDisplay.
		/// </summary>
		public NetEventGetRanking netData { get; set; }

		public Dictionary<int, NetEventGetRanking> relationalNetData { get; set; }

		private bool m_isTotalPoint = true;
		public bool isTotalPoint { get { return m_isTotalPoint; } set { m_isTotalPoint = value; } }

		/// <summary> イベントID </summary>
		public int eventID
		{
			// -1 signals that no data is set; EventBigDetailTitleItem checks for it before
			// requesting the event image.
			get
			{
				if (netData != null)
				{
					return netData.reqEventID;
				}

				return -1;
			}
		}

		/// <summary> 上限テキスト </summary>
		public string limitDateText
		{
			get
			{
				return endDataString;
			}
		}

		/// <summary> ポイント数値 </summary>
		public int totalPoint
		{
			get
			{
				if (netData != null)
				{
					return netData.retTotalPoint;
				}

				return 0;
			}
		}

		/// <summary> ポイント文字列 </summary>
		public string totalPointText
		{
			get
			{
				return totalPoint.ToString();
			}
		}

		/// <summary> 所持ポイント </summary>
		public int havePoint
		{
			get
			{
				if (netData != null)
				{
					return netData.retHavePoint;
				}

				return 0;
			}
		}

		/// <summary> 所持ポイント文字列 </summary>
		public string havePointText
		{
			get
			{
				return havePoint.ToString();
			}
		}

		/// <summary> 順位 </summary>
		public int rank
		{
			get
			{
				if (netData != null)
				{
					return netData.retRank;
				}

				return 0;
			}
		}

		/// <summary> 順位文字列 </summary>
		public string rankText
		{
			get
			{
				return getRankText(rank);
			}
		}

		// 次の報酬

		/// <summary> 次の報酬 </summary>
		public bool isExistNextReward
		{
			// True only when the first next-reward entry holds at least one item; nextRewardItemID
			// and nextRewardItemQuantity check the same condition before indexing that entry.
			get
			{
				if (netData != null)
				{
					// リストに存在し、アイテムも存在する
					if (0 < netData.retNextRewardList.Count && 0 < netData.retNextRewardList[0].rewardList.Count)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary> 全ての報酬を受け取った </summary>
		public bool isCompleteNextReward
		{
			// A negative point on the first entry marks that every reward has been earned; an
			// empty list returns false.
			get
			{
				if (netData != null)
				{
					// データが存在し、ポイント報酬が設定されていない
					if (0 < netData.retNextRewardList.Count && netData.retNextRewardList[0].point < 0)
					{
						// 全ての報酬を獲得した
						return true;
					}
				}

				return false;
			}
		}

		/// <summary> 次の報酬( :p ) </summary>
		public int nextRewardPoint
		{
			// Returns the first entry's threshold as received, so after completion this is the
			// negative marker rather than 0.
			get
			{
				if (netData != null)
				{
					if (0 < netData.retNextRewardList.Count)
					{
						return netData.retNextRewardList[0].point;
					}
				}

				return 0;
			}
		}

		/// <summary> 次の報酬( :p ) </summary>
		public string nextRewardPointText
		{
			get
			{
				return nextRewardPoint.ToString();
			}
		}

		/// <summary> 次の報酬まで残りあとx::p </summary>
		public string nextRewardRemainPointText
		{
			get
			{
				// ポイント計算
				int remainPoint = nextRewardPoint - totalPoint;
				// Example: a threshold of 500 with 320 total gives "180"; a threshold of 320 with
				// 320 total, or the negative completion marker, gives 0 or less, and the
				// placeholder sign from the "common" bank is shown instead, or empty text if that
				// bank is not loaded.
				if (0 < remainPoint)
				{
					return remainPoint.ToString();
				}

				if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance != null && LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("common"))
				{
					return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "invalid_number_sign");
				}

				return string.Empty;
			}
		}

		/// <summary> 次の報酬アイテムID </summary>
		public int nextRewardItemID
		{
			get
			{
				if (netData != null)
				{
					// リストに存在し、アイテムも存在する
					if (0 < netData.retNextRewardList.Count && 0 < netData.retNextRewardList[0].rewardList.Count)
					{
						return netData.retNextRewardList[0].rewardList[0].itemID;
					}
				}

				return -1;
			}
		}

		/// <summary> 次の報酬アイテム数量 </summary>
		public int nextRewardItemQuantity
		{
			get
			{
				if (netData != null)
				{
					// リストに存在し、アイテムも存在する
					if (0 < netData.retNextRewardList.Count && 0 < netData.retNextRewardList[0].rewardList.Count)
					{
						return netData.retNextRewardList[0].rewardList[0].quantity;
					}
				}

				return 0;
			}
		}

		/// <summary> 次の報酬 </summary>
		public string nextRewardMessage
		{
			get
			{
				// アイテム名取得
				int itemID = nextRewardItemID;
				// -1 comes back when there is no data or no reward item, which yields empty text.
				if (itemID != -1)
				{
					// アイテム数量
					int itemCount = nextRewardItemQuantity;

					string stringText = string.Empty;
					// Quantity 3 fills the "item_name_multi" template with the item name as {0}
					// and 3 as {1}; a quantity of 1 or less shows the bare name.
					if (1 < itemCount)
					{
						// 個数表示テキスト取得
						stringText = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("item", "item_name_multi");

						// テキスト整形
						stringText = string.Format(stringText, DyUtility.GetItemName(itemID), itemCount);
					}
					else
					{
						stringText = DyUtility.GetItemName(itemID);
					}

					return stringText;
				}

				return string.Empty;
			}
		}
		#endregion

		public void Rebuild()
		{
			// The coroutine runs on this component, so it stops if the object is disabled or
			// destroyed.
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// The base version raises and clears isRefreshing_ in the same frame; subclasses that
		/// fetch data override it and lower the flag once their results are stored.
		/// </summary>
		protected virtual IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;
			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// Empty by default; each panel subclass writes its own Text fields here.
		/// </summary>
		public virtual void UpdateDisplay()
		{
		}


		/// <summary> ポイント報酬ボタン </summary>
		public virtual void OnClick_PointReward()
		{
		}

		/// <summary> 順位報酬ボタン </summary>
		public virtual void OnClick_RankingReward()
		{
		}

		/// <summary> ランキングボタン </summary>
		public virtual void OnClick_Ranking()
		{
		}

		/// <summary> フレンドボタン </summary>
		public virtual void OnClick_FriendRanking()
		{
		}

		/// <summary> ラキンング履歴ボタン </summary>
		public virtual void OnClick_History()
		{
		}

		/// <summary> ショップボタン </summary>
		public virtual void OnClick_GoShopPt()
		{
		}

		/// <summary> 交換所ボタン </summary>
		public virtual void OnClick_Exchange()
		{
		}

		protected static string getRankText(int _rank)
		{
			// Positive ranks print as numbers; 0 or a negative rank counts as unranked and shows
			// the "rank_out_range" message from the "common" bank, or empty text if that bank is
			// missing.
			if (0 < _rank)
			{
				return _rank.ToString();
			}

			if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("common"))
			{
				return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "rank_out_range");
			}
			return string.Empty;
		}
	}

}
