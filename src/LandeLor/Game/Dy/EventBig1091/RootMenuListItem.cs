/*
 * Supplies each stage button's name and type and its background images. The name comes from
 * DyUtility using the event, the area index and 1. The type is clamped to the four eAreaType
 * values, and one background UV rect is loaded for each type.
 */
using LanbeTix;
using LanbeTix.Gfx;
using System.Text;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1091
{
	public class RootMenuListItem : Dy.EventPic.Base.BaseAreaListItem
	{
		public enum eAreaType
		{
			Normal,
			Hard,
			VeryHard,
			Bonus
		}

		protected override string areaName
		{
			get
			{
				if (areaData != null)
				{
					return DyUtility.GetBigEventStageName(eventID, areaData.index, 1);
				}
				return string.Empty;
			}
		}

		protected override int areaType
		{
			get
			{
				if (areaData != null)
				{
					// For example, areaType 7 becomes 3 (Bonus) and -1 becomes 0.
					return Mathf.Clamp(areaData.areaType, 0, LanbeTix.Utility.EnumCount<eAreaType>() - 1);
				}
				return 0;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");
			StringBuilder stringBuilder = new StringBuilder("btn_stage_{0:D2}".Length + 8);
			m_bgUVs = new Rect[LanbeTix.Utility.EnumCount<eAreaType>()];
			for (int i = 0; i < m_bgUVs.Length; i++)
			{
				stringBuilder.Clear();
				// Index 0 gives "btn_stage_01" and index 3 gives "btn_stage_04".
				stringBuilder.AppendFormat("btn_stage_{0:D2}", i + 1);
				TexUVData uVData = uvMan.GetUVData(stringBuilder.ToString());
				if (uVData != null)
				{
					m_bgUVs[i] = uVData.MakeUnityUVRect();
				}
				else
				{
					// A missing UV entry becomes an empty rect, so its slot can still be indexed.
					m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			return true;
		}

	}
}
