/*
 * Fills one PVP ranking-detail entry with a player's reward progress: class icon, total wins,
 * medal counts and the next reward with its remaining wins. InitializeFromLayout runs the base
 * setup, looks up three layout views by id and then calls UpdateDisplay. UpdateDisplay copies
 * values held by the base class into the serialized UI fields and switches the views on or off.
 * The three click handlers forward to callbacks only when those are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using static LanbeTix.Math;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細の個人の報酬情報
    /// </summary>
    public class PvpDetailPvpItem : PvpDetailItemBase
    {
        /// <summary>
        /// Serialized references are set in the Unity inspector; UpdateDisplay skips any that are
        /// left null.
        /// </summary>
        [SerializeField]
        private LoadImageIcon m_uiClassIconImage = null;
        [SerializeField]
        private Text m_uiTotalWin = null;
        [SerializeField]
        private Text m_uiHaveMedal = null;
        [SerializeField]
        private Text m_uiHaveGoldMedal = null;
        [SerializeField]
        private LoadImageIcon m_uiNextItemImage = null;
        [SerializeField]
        private Text m_uiNextRemainWin = null;
        [SerializeField]
        private Text m_uiNextMessage = null;

        /// <summary>
        /// Set from the layout in InitializeFromLayout rather than in the inspector; UpdateDisplay
        /// switches them on or off.
        /// </summary>
        private ViewBase m_comingSoonView = null;
        private ViewBase m_completeView = null;
        private ViewBase m_nextRewardRootView = null;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // The base result is not checked; this method always returns true.
            base.InitializeFromLayout(layout, uvMan);

            // リストを指定上の製造中の見た目
            m_comingSoonView = layout.FindViewByExId("root_top_list_pvp_nodata");
            // リストを指定上のコンプリート
            m_completeView = layout.FindViewByExId("root_top_list_pvp_comp");
            // 次報酬のレイアウト
            m_nextRewardRootView = layout.FindViewByExId("root_top_list_pvp_next");
            // Refresh only after the three views are found, so their visibility matches the
            // current data from the start.
            UpdateDisplay();

            return true;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateDisplay()
        {
            if (null != m_uiClassIconImage)
            {
                // A classID of -1 leaves the icon as it is instead of loading an image.
                if (classID != -1)
                {
                    m_uiClassIconImage.SetPvpClassImage(classID, TextureLoader.PachType.L);
                }
            }
            if (null != m_uiTotalWin)
            {
                m_uiTotalWin.text = totalWinText;
            }
            if (null != m_uiHaveMedal)
            {
                m_uiHaveMedal.text = haveMedalText;
            }
            if (null != m_uiHaveGoldMedal)
            {
                m_uiHaveGoldMedal.text = haveGoldMedalText;
            }
            if (m_uiNextItemImage != null) { m_uiNextItemImage.SetItemImage(nextRewardItemID, 1); }
            if (m_uiNextRemainWin != null) { m_uiNextRemainWin.text = nextRemainWinText; }
            if (m_uiNextMessage != null) { m_uiNextMessage.text = nextRewardMessage; }

            if (m_completeView != null) { m_completeView.enabled = isCompleteNextReward; }
            if (m_nextRewardRootView != null) { m_nextRewardRootView.enabled = isExistNextReward; }
            // 「準備中」を工事中演出
            if (m_comingSoonView != null)
            {
                // The placeholder appears only when neither other view is enabled:
                // isCompleteNextReward false and isExistNextReward false turns coming-soon on,
                // while either one true hides it.
                m_comingSoonView.enabled = !m_completeView.enabled && !m_nextRewardRootView.enabled;
            }
        }

        /// <summary>
        /// 報酬受取押下時
        /// </summary>
        public override void OnClick_PointReward()
        {
            // Each handler does nothing when its callback is unset.
            if (this.onClickWebRewardPoint != null) { this.onClickWebRewardPoint(); }
        }

        /// <summary>
        /// ポイント交換所押下時
        /// </summary>
        public override void OnClick_GoShopPt()
        {
            if (this.onClickGoShopPt != null) { this.onClickGoShopPt(); }
        }

        /// <summary>
        /// あつめた報酬を見る押下時
        /// </summary>
        public override void OnClick_Exchange()
        {
            if (this.onClickWebExchange != null) { this.onClickWebExchange(); }
        }
    }
}
