/*
 * Shows the player's rank text and routes the rank-reward, ranking and friend-ranking buttons to
 * the actions set on the base; the text is filled at layout initialisation and again on each
 * UpdateDisplay call.
 */
using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Menu;
using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailRankItem : EventBigDetailItemBase
	{
		#region Serialized Field

		[SerializeField]
		Text m_uiRank = null;

		#endregion

		#region Public Functions

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			UpdateDisplay();
			return true;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public override void UpdateDisplay()
		{
			// 現在のランキング順位
			if (m_uiRank != null)
			{
				// rankText turns 0 or below into the out-of-range message, so an unranked player
				// never sees "0".
				m_uiRank.text = this.rankText;
			}
		}

		#region ボタン管理

		/// <summary> 順位報酬ボタン </summary>
		public override void OnClick_RankingReward()
		{
			// An unset action is skipped, so the button does nothing until the screen assigns it.
			if ( this.onClickWebRewardRank != null )
			{
				onClickWebRewardRank();
			}
		}

		/// <summary> ランキングボタン </summary>
		public override void OnClick_Ranking()
		{
			if (onClickRanking != null)
			{
				onClickRanking();
			}
		}

		/// <summary> ランキングフレンドボタン </summary>
		public override void OnClick_FriendRanking()
		{
			if (onClickFriendRanking != null)
			{
				onClickFriendRanking();
			}
		}

		#endregion

		#endregion
	}
}
