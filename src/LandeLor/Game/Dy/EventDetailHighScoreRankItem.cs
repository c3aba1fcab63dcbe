/*
 * Shows the rank text, the total score, a ranking-group message and a ranking-group image.
 * InitializeFromLayout builds two UV rects at indexes 0 and 1. UpdateDisplay maps group ID 1 to
 * index 0 and message suffix 1, and maps any other ID to index 1 and suffix 2.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class EventDetailHighScoreRankItem : EventBigDetailItemBase
	{
		#region SerializeField
		[SerializeField] Text m_txtScore;
		[SerializeField] Text m_txtRank;
		[SerializeField] Text m_txtDetail;
		[SerializeField] RawImageEx m_imgRankGrp;
		#endregion

		#region Variables
		List<Rect> m_uvsRankingGrp;
		#endregion

		#region Functions  
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_uvsRankingGrp = new List<Rect>();
			// The order sets the indexes: "_a" becomes index 0, which is used for group 1.
			string[] rankingImgTableName = new string[] { "top_list_highscore_rank_a", "top_list_highscore_rank_b" };
			for (int i = 0; i < rankingImgTableName.Length; i++)
			{
				TexUVData uvData = uvMan.GetUVData(rankingImgTableName[i]);
				m_uvsRankingGrp.Add(uvData.MakeUnityUVRect());
			}

			return true;
		}

		public override void UpdateDisplay()
		{
			if (null != m_txtRank)
            {
				// rankText is supplied by the base class.
				m_txtRank.text = rankText;
			}

			if (null != m_txtScore)
			{
				int retTotalPoint = netData.retTotalPoint;
				// Here 0 shows "0", and only a negative total shows "―". For example, -1 shows
				// "―".
				string strPoint = retTotalPoint >= 0 ? retTotalPoint.ToString() : "―";
				m_txtScore.text = strPoint;
			}

			if(null != m_txtDetail && MessageManager.Instance != null)
			{
				// Group 1 gives the key "event_nvs_group_1". Any other ID, such as 3, gives
				// "event_nvs_group_2".
				int retRankingGroupID = netData.retRankingGroupID == 1 ? 1 : 2;
				string msg = MessageManager.Instance.GetMessage("common", "event_nvs_group_" + retRankingGroupID);
				m_txtDetail.text = msg;
			}
			if(null != m_imgRankGrp)
            {
				// The result is always 0 or 1, which matches the two rects built at
				// initialization.
				int retRankingGroupID = netData.retRankingGroupID == 1 ? 0 : 1;
				m_imgRankGrp.uvRect = m_uvsRankingGrp[retRankingGroupID];
            }

		}
		/// <summary>
		/// The delegate is invoked only when it is assigned.
		/// </summary>
		public override void OnClick_RankingReward()
		{
			if(onClickWebRewardRank != null)
			{
				onClickWebRewardRank();
            }

		}

		public override void OnClick_Ranking()
		{
			if(onClickRanking != null)
            {
				onClickRanking();
            }

		}

		public override void OnClick_FriendRanking()
		{
			if (onClickFriendRanking != null)
			{
				onClickFriendRanking();
			}
		}
        #endregion
    }
}
