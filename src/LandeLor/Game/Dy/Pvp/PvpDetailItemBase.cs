/*
 * Base class for the parts stacked in the PVP ranking detail list. It wraps one NetPvpGetRanking
 * response in read-only properties and formats those values as display strings. Each property
 * falls back to 0, -1, false or empty text while netData is null. A parent menu fills netData,
 * relationalNetData, endDataString and isTotalPoint, calls Rebuild, waits until isRefreshing_ is
 * false, then calls UpdateDisplay and assigns the onClick* callbacks. Subclasses override
 * Co_Rebuild, UpdateDisplay and the OnClick_* hooks that button parts call; here those hooks are
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細に並ぶ部品の基底
    /// </summary>
    public class PvpDetailItemBase : UIObject
    {
        /// <summary>
        /// Deadline text returned unchanged by limitDateText. PvpDetailTop copies its own string
        /// here before calling Rebuild.
        /// </summary>
        public string endDataString = string.Empty;
        /// <summary>
        /// Backing field for isTotalPoint. It starts true until the parent copies the detail
        /// setting's IsTotalPoint into it.
        /// </summary>
        private bool m_isTotalPoint = true;

        /// <summary>みんなのランク押下時</summary>
        public Action onClickRanking { get; set; }
        /// <summary>フレンド押下時</summary>
        public Action onClickFriendRanking { get; set; }
        /// <summary>履歴押下時</summary>
        public Action onClickHistory { get; set; }
        /// <summary>ポイント交換所押下時</summary>
        public Action onClickGoShopPt { get; set; }
        /// <summary>仕様書押下時</summary>
        public Action onClickWebManual { get; set; }
        /// <summary>ポイント報酬押下時</summary>
        public Action onClickWebRewardPoint { get; set; }
        /// <summary>順位報酬押下時</summary>
        public Action onClickWebRewardRank { get; set; }
        /// <summary>あつめた報酬を見る押下時</summary>
        public Action onClickWebExchange { get; set; }

        /// <summary>
        /// ネットデータ
        /// </summary>
        public LandeLor.Net.NetPvpGetRanking netData { get; set; }
        /// <summary>
        /// 関連するネットデータ
        /// </summary>
        public Dictionary<int, LandeLor.Net.NetPvpGetRanking> relationalNetData { get; set; }

        public bool isTotalPoint
        {
            get { return m_isTotalPoint; }
            set { m_isTotalPoint = value; }
        }

        /// <summary>
        /// イベントID
        /// </summary>
        public int eventID
        {
            get
            {
                // Returns -1 when there is no response. PvpDetailTitleItem treats -1 as no event
                // and skips loading the title image.
                if (netData != null) { return netData.reqEventID; }
                return -1;
            }
        }
        /// <summary>
        /// 期限のテキスト
        /// </summary>
        public string limitDateText
        {
            get { return endDataString; }
        }

        /// <summary>
        /// 順位
        /// </summary>
        public int rank
        {
            get
            {
                // Returns 0 without a response. rankText then shows 0 as out of range, like any
                // other rank that is not positive.
                if (netData != null) { return netData.retRank; }
                return 0;
            }
        }
        public string rankText
        {
            get { return getRankText(rank); }
        }

        /// <summary>
        /// レート
        /// </summary>
        public int rate
        {
            get
            {
                if (netData != null) { return netData.retRate; }
                return 0;
            }
        }
        public string rateText
        {
            get { return rate.ToString(); }
        }

        /// <summary>
        /// 勝利数
        /// </summary>
        public int totalWin
        {
            get
            {
                if (netData != null) { return netData.retWin; }
                return 0;
            }
        }
        public string totalWinText
        {
            get { return totalWin.ToString(); }
        }

        /// <summary>
        /// 所持メダル
        /// </summary>
        public int haveMedal
        {
            get
            {
                if (netData != null) { return netData.retHaveMedal; }
                return 0;
            }
        }
        public string haveMedalText
        {
            get { return haveMedal.ToString(); }
        }

        /// <summary>
        /// 所持金メダル
        /// </summary>
        public int haveGoldMedal
        {
            get
            {
                if (netData != null) { return netData.retHaveGoldMedal; }
                return 0;
            }
        }
        public string haveGoldMedalText
        {
            get { return haveGoldMedal.ToString(); }
        }

        /// <summary>
        /// 次の勝利数
        /// </summary>
        public int nextWin
        {
            get
            {
                if (netData != null) { return netData.retNextWin; }
                return 0;
            }
        }
        public string nextWinText
        {
            get { return nextWin.ToString(); }
        }

        /// <summary>
        /// クラスID
        /// </summary>
        public int classID
        {
            get
            {
                // Returns -1, not 0, when there is no response, matching eventID's no-data value.
                if (netData != null) { return netData.retClassID; }
                return -1;
            }
        }

        /// <summary>
        /// 次報酬までの残り勝利数
        /// </summary>
        public int nextRemainWin
        {
            get
            {
                // Reads only the first entry of retNextClassUpRewardList, and an empty list gives
                // 0 instead of an index error. The list is dereferenced without a null check, so
                // it must exist whenever netData is set.
                if (netData != null && 0 < netData.retNextClassUpRewardList.Count)
                {
                    return netData.retNextClassUpRewardList[0].nextWin;
                }
                return 0;
            }
        }
        public string nextRemainWinText
        {
            get { return nextRemainWin.ToString(); }
        }

        /// <summary>
        /// 次報酬があるか
        /// </summary>
        public bool isExistNextReward
        {
            get
            {
                // True only when the first next-class-up entry exists and holds at least one
                // reward item. nextRewardItemID and nextRewardItemQuantity use the same guard, so
                // they return real values exactly when this is true.
                if (netData != null && 0 < netData.retNextClassUpRewardList.Count && 0 < netData.retNextClassUpRewardList[0].rewardList.Count)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 次報酬がコンプリート済みか
        /// </summary>
        public bool isCompleteNextReward
        {
            get
            {
                // Completion is signalled by a negative classID on the first entry, whatever its
                // reward list holds. An empty entry list gives false.
                if (netData != null && 0 < netData.retNextClassUpRewardList.Count && 0 > netData.retNextClassUpRewardList[0].classID)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 次報酬のアイテムID
        /// </summary>
        public int nextRewardItemID
        {
            get
            {
                if (netData != null && 0 < netData.retNextClassUpRewardList.Count && 0 < netData.retNextClassUpRewardList[0].rewardList.Count)
                {
                    // Only the first reward of the first entry is exposed; any later rewards are
                    // not reachable through these properties.
                    return netData.retNextClassUpRewardList[0].rewardList[0].itemID;
                }
                return -1;
            }
        }
        /// <summary>
        /// 次報酬の個数
        /// </summary>
        public int nextRewardItemQuantity
        {
            get
            {
                if (netData != null && 0 < netData.retNextClassUpRewardList.Count && 0 < netData.retNextClassUpRewardList[0].rewardList.Count)
                {
                    return netData.retNextClassUpRewardList[0].rewardList[0].quantity;
                }
                return 0;
            }
        }
        /// <summary>
        /// 次報酬のテキスト
        /// </summary>
        public string nextRewardMessage
        {
            get
            {
                // An item ID of -1 from nextRewardItemID means there is no next reward, so the
                // message is empty.
                int itemID = nextRewardItemID;
                if (itemID != -1)
                {
                    int quantity = nextRewardItemQuantity;
                    string message = string.Empty;
                    // Quantities above 1 use the item bank's item_name_multi format, filled with
                    // the item name and then the count. For example, quantity 3 gives that format
                    // filled with the name and 3. Quantity 1 or 0 gives the bare item name.
                    if (1 < quantity)
                    {
                        message = Singleton<MessageManager>.Instance.GetMessage("item", "item_name_multi");
                        message = string.Format(message, DyUtility.GetItemName(itemID), quantity);
                    }
                    else
                    {
                        message = DyUtility.GetItemName(itemID);
                    }
                    return message;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 再構築
        /// </summary>
        public void Rebuild()
        {
            // Starts the virtual Co_Rebuild as a coroutine and returns at once. Callers poll
            // isRefreshing_ to learn when the rebuild has finished.
            StartCoroutine(Co_Rebuild());
        }

        /// <summary>
        /// 再構築コルーチン
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator Co_Rebuild()
        {
            // The base rebuild has no work, so the flag is raised and lowered immediately. A
            // parent polling isRefreshing_ after Rebuild sees false and moves on at once. An
            // override that yields has to keep isRefreshing_ true until its work is done, or the
            // parent will display the part early.
            isRefreshing_ = true;
            isRefreshing_ = false;
            yield break;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public virtual void UpdateDisplay()
        {
        }

        /// <summary>
        /// These hooks are called by button parts whose m_root points at this part. Each is empty
        /// here, so a press does nothing unless the concrete part overrides the matching hook.
        /// </summary>
        public virtual void OnClick_PointReward()
        {
        }

        public virtual void OnClick_RankingReward()
        {
        }

        public virtual void OnClick_Ranking()
        {
        }

        public virtual void OnClick_FriendRanking()
        {
        }

        public virtual void OnClick_History()
        {
        }

        public virtual void OnClick_GoShopPt()
        {
        }

        public virtual void OnClick_Exchange()
        {
        }

        /// <summary>
        /// 順位のテキスト取得
        /// </summary>
        /// <param name="_rank"></param>
        /// <returns></returns>
        protected static string getRankText(int _rank)
        {
            // A positive rank prints as the plain number, so rank 12 gives "12". Zero or below
            // counts as out of range.
            if (0 < _rank) { return _rank.ToString(); }

            // 圏外処理
            if (Singleton<MessageManager>.Instance.IsExistBank("common"))
            {
                // The common message bank must be loaded. Without it the rank text is empty rather
                // than raising an error.
                return Singleton<MessageManager>.Instance.GetMessage("common", "rank_out_range");
            }
            return string.Empty;
        }
    }
}
