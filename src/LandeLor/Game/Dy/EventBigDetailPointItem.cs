/*
 * Shows an event's point panel: the held or cumulative point count, the next reward's image,
 * threshold, remaining points and message, and which of three status views is enabled.
 * InitializeFromLayout must run first: it finds the views by ID, builds one UV rectangle per
 * PointType, then calls UpdateDisplay. UpdateDisplay reads the base class's point and reward state
 * and can be called again when that state changes.
 */
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Menu;
using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailPointItem : EventBigDetailItemBase
	{
		/// <summary> ポイントの種類 </summary>
		private enum PointType
		{
			/// <summary>
			/// The enum order sets the UV index: Have is index 0 and Total is index 1.
			/// </summary>
			Have,   // 所持
			Total,  // 獲得累計
		}

		#region field

		[SerializeField]
		Text m_uiHavePoint = null;

		[SerializeField]
		LoadImageIcon m_uiNextItemImage = null;

		[SerializeField]
		Text m_uiNextPoint = null;

		[SerializeField]
		Text m_uiNextRemainPoint = null;

		[SerializeField]
		Text m_uiNextMessage = null;

		[SerializeField]
		RawImageEx m_uiPointType = null;

		/// <summary> 現在準備中View </summary>
		ViewBase m_comingSoonView = null;

		/// <summary> 獲得完了View </summary>
		ViewBase m_completeView = null;

		/// <summary> 特典報酬表示View </summary>
		ViewBase m_nextRewardRootView = null;

		/// <summary> テクスチャのUV </summary>
		Rect[] m_pointTypeUVs = null;

		#endregion

		#region Public Functions

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Viewの取得
			m_comingSoonView = layout.FindViewByExId("root_top_list_point_nodata");
			m_completeView = layout.FindViewByExId("root_top_list_point_comp");
			m_nextRewardRootView = layout.FindViewByExId("root_top_list_point_next");

			// 外部レイアウトからUV操作
			StringBuilder strBuilder = new StringBuilder(20);

			m_pointTypeUVs = new Rect[Utility.EnumCount<PointType>()];
			for (int i = 0; i < m_pointTypeUVs.Length; i++)
			{
				strBuilder.Clear();
				// Names are one-based, so i = 0 (Have) looks up "top_list_point_txt1" and i = 1
				// (Total) looks up "top_list_point_txt2".
				strBuilder.AppendFormat("top_list_point_txt{0}", i + 1);

				TexUVData uvData = uvMan.GetUVData(strBuilder.ToString());
				// A missing UV entry becomes an empty Rect, so the array always has one slot per
				// PointType for UpdateDisplay to index.
				m_pointTypeUVs[i] = (uvData != null) ? LayoutUGUIUtility.MakeUnityUVRect(uvData) : new Rect();
			}

			UpdateDisplay();
			return true;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public override void UpdateDisplay()
		{
			// 所持ポイント
			if (m_uiHavePoint != null)
			{
				m_uiHavePoint.text = isTotalPoint ? this.totalPointText : this.havePointText;
			}

			// 次報酬対象アイテムのイメージ
			if (m_uiNextItemImage != null)
			{
				m_uiNextItemImage.SetItemImage(nextRewardItemID, 1);
			}

			// 次報酬のアイテムの取得条件( :p )
			if (m_uiNextPoint != null)
			{
				m_uiNextPoint.text = nextRewardPointText;
			}

			// 次報酬のアイテムの取得条件( *p あと : p )
			if (m_uiNextRemainPoint != null)
			{
				m_uiNextRemainPoint.text = nextRewardRemainPointText;
			}

			// 次報酬のアイテムのメッセージ
			if (m_uiNextMessage != null)
			{
				m_uiNextMessage.text = nextRewardMessage;
			}

			// 既に全て報酬を受け取っている場合の表示
			if (m_completeView != null)
			{
				m_completeView.enabled = this.isCompleteNextReward;
			}
			if (m_nextRewardRootView != null)
			{
				m_nextRewardRootView.enabled = this.isExistNextReward;
			}
			if (m_comingSoonView != null)
			{
				// Coming soon is shown only when neither of the other two views is enabled, so it
				// must be set after them.
				m_comingSoonView.enabled = !m_completeView.enabled && !m_nextRewardRootView.enabled;
			}

			if (m_uiPointType != null && m_pointTypeUVs != null)
			{
				// The label image follows the same isTotalPoint flag as the number shown above.
				int index = isTotalPoint ? (int)PointType.Total : (int)PointType.Have;
				m_uiPointType.uvRect = m_pointTypeUVs[index];
			}
		}

		#region ボタン管理

		/// <summary> ポイント報酬ボタン </summary>
		public override void OnClick_PointReward()
		{
			// Clicking does nothing when no callback is assigned.
			if ( this.onClickWebRewardPoint != null )
			{
				onClickWebRewardPoint();
			}
		}
		#endregion

		#endregion
	}
}
