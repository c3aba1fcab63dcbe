/*
 * One row of the second friend ranking list. The owner sets userData, index and isOwn, then calls
 * UpdateDisplay, which writes the name, score and getpoint into every label of the matching list
 * and picks the row background and highlight. InitializeFromLayout must run first, because it
 * finds the player switch layout and builds the two alternating background UV rectangles that
 * UpdateDisplay indexes.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベント大型 フレンドランキング2用リストアイテム
	public class EventBigFriendRanking2ListItem : UIObject
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		// UI要素
		[SerializeField]
		private List<Text> m_txtNames;
		[SerializeField]
		private List<Text> m_txtUpScores;
		[SerializeField]
		private List<Text> m_txtGetPoints;

		[SerializeField]
		private RawImageEx m_uiOtherBG;

		[SerializeField]
		private string m_otherBGTexFormat = string.Empty;
		/// <summary>
		/// Holds two UV rectangles built from m_otherBGTexFormat; even rows use one and odd rows
		/// use the other.
		/// </summary>
		private Rect[] m_otherBGTexUVs = null;

		// 参照アニメーション
		AbsoluteLayout m_animSwitchAbs = null;

		//--------------------------------------------------------------------------------
		// メンバ関数
		//--------------------------------------------------------------------------------
		// レイアウト初期化
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animSwitchAbs = layout.FindViewById("player") as AbsoluteLayout;

			// The format receives a 1-based slot number, so a format such as bg_{0} gives bg_1 and
			// bg_2. The extra 8 characters of capacity leave room for the number.
			var sb = new StringBuilder(m_otherBGTexFormat.Length + 8);
			m_otherBGTexUVs = new Rect[2];
			for (int i = 0; i < m_otherBGTexUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat(m_otherBGTexFormat, i + 1);
				var uv = uvMan.GetUVData(sb.ToString());
				m_otherBGTexUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uv);
			}
			return true;
		}

		//--------------------------------------------------------------------------------
		// 外部から設定
		//--------------------------------------------------------------------------------
		public LandeLor.Net.NetEventRankingUserData userData { set; get; }
		/// <summary>
		/// Returns an empty string when no userData is set, so a name can still be written for an
		/// unset row.
		/// </summary>
		public string userName { get { return (userData != null) ? userData.userName : string.Empty; } }

		public string rankText
		{
			get
			{
				if (userData != null)
				{
					string text = string.Empty;
					// 順位
					if (Singleton<MessageManager>.Instance.IsExistBank("common"))
					{
						// The common bank's rank_number text is used as a format string with the
						// rank as its argument. If the bank is missing, the result is an empty
						// string.
						text = Singleton<MessageManager>.Instance.GetMessage("common", "rank_number");
						text = string.Format(text, userData.rank);
					}
					return text;
				}
				return string.Empty;
			}
		}

		public string pointText
		{
			get
			{
				if (userData != null)
				{
					return userData.score.ToString();
				}
				return string.Empty;
			}
		}

		// UIの更新
		public void UpdateDisplay()
		{
			if (m_txtNames != null)
			{
				// Every label in each list gets the same value, so one prefab can show a field in
				// several places.
				for (int i = 0; i < m_txtNames.Count; i++)
				{
					m_txtNames[i].text = userName;
				}
			}

			if (m_txtUpScores != null)
			{
				for (int i = 0; i < m_txtUpScores.Count; i++)
				{
					m_txtUpScores[i].text = pointText;
				}
			}

			if (m_txtGetPoints != null)
			{
				for (int i = 0; i < m_txtGetPoints.Count; i++)
				{
					m_txtGetPoints[i].text = userData.getpoint.ToString();
				}
			}

			if (m_uiOtherBG)
			{
				// index % 2 alternates the background: rows 0, 2 and 4 use the first rectangle,
				// and rows 1 and 3 use the second.
				m_uiOtherBG.uvRect = m_otherBGTexUVs[index % 2];
			}

			// あなたの背景
			if (m_animSwitchAbs != null)
			{
				// The player's own row passes 1 and other rows pass 0, as both arguments of
				// StartSiblingAnimGoStop.
				int mode = isOwn ? 1 : 0;
				m_animSwitchAbs.StartSiblingAnimGoStop(mode, mode);
			}
		}

		//--------------------------------------------------------------------------------
		// 親から設定
		//--------------------------------------------------------------------------------
		public bool isOwn;
		/// <summary>
		/// Position in the data list, set by the list owner before UpdateDisplay. Only whether it
		/// is even or odd is used here.
		/// </summary>
		public int index;
	}
}
