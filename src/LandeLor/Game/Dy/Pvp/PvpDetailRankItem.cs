/*
 * Fills one PVP ranking-detail entry with the player's own rank and rate text, read from values
 * the base class holds. InitializeFromLayout runs the base setup and then UpdateDisplay. The three
 * click handlers forward to callbacks only when those are assigned.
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
    /// PVPランキングの詳細のあなたの順位情報
    /// </summary>
    public class PvpDetailRankItem : PvpDetailItemBase
    {
        [SerializeField]
        private Text m_uiRank = null;
        [SerializeField]
        private Text m_uiRate = null;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // The base result is ignored; initialisation always reports success.
            base.InitializeFromLayout(layout, uvMan);

            UpdateDisplay();

            return true;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateDisplay()
        {
            // Either text field may be left unassigned in the inspector, and each is set only when
            // present; calling this again after the base values change refreshes the labels.
            if (m_uiRank != null)
            {
                m_uiRank.text = rankText;
            }
            if (null != m_uiRate)
            {
                m_uiRate.text = rateText;
            }
        }

        /// <summary>
        /// 報酬受取押下時
        /// </summary>
        public override void OnClick_RankingReward()
        {
            // With no callback set, a click has no effect.
            if (this.onClickWebRewardRank != null) { this.onClickWebRewardRank(); }
        }

        /// <summary>
        /// みんなのランク押下時
        /// </summary>
        public override void OnClick_Ranking()
        {
            if (this.onClickRanking != null) { this.onClickRanking(); }
        }

        /// <summary>
        /// フレンド押下時
        /// </summary>
        public override void OnClick_FriendRanking()
        {
            if (this.onClickFriendRanking != null) { this.onClickFriendRanking(); }
        }
    }
}
