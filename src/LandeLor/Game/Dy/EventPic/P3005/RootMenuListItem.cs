/*
 * Area list entry for this event that limits areaType to the four eAreaType values and maps each
 * value to a background UV. The names btn_stage_01 to btn_stage_04 are looked up, so index 3 uses
 * btn_stage_04. Names missing from the UV manager fall back to an empty rect.
 */
using System.Text;
using UnityEngine;
using LandeLor.Game.Dy.EventPic.Base;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventPic.P3005
{
	public class RootMenuListItem : global::LandeLor.Game.Dy.EventPic.Base.BaseAreaListItem
	{
		public enum eAreaType
		{
			Normal,
			Hard,
			VeryHard,
			Bonus
		}

		protected override int areaType
		{
			get
			{
				if (base.areaData != null)
				{
					// Clamping keeps the index within m_bgUVs. An area type of 5 becomes 3 and -2
					// becomes 0.
					return Mathf.Clamp(base.areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
				}
				return 0;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");
			// The buffer holds the formatted name: the format string's length plus some spare.
			StringBuilder sb = new StringBuilder("btn_stage_{0:D2}".Length + 8);
			m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];
			for (int i = 0; i < m_bgUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("btn_stage_{0:D2}", i + 1);
				TexUVData uVData = uvMan.GetUVData(sb.ToString());
				if (uVData != null)
				{
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uVData);
				}
				else
				{
					m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
				}
			}
			return true;
		}
	}
}
