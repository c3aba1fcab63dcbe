/*
 * Sets up an area list item for this event. It takes the clear-mark view from the layout and fills
 * one background UV rect per eAreaType entry from "btn_stage_01", "btn_stage_02" and so on.
 * areaType clamps the data's type into that array's bounds.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic.P3003
{
    public class RootMenuListItem : BaseAreaListItem
	{
		public enum eAreaType
		{
			Normal = 0,
			Hard,
			VeryHard,
			Bonus,
		}

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

            // The pattern length plus 8 gives enough capacity for the formatted names, so the
            // builder can be reused inside the loop.
            StringBuilder sb = new StringBuilder("btn_stage_{0:D2}".Length + 8);

            // The array is sized by Utility.EnumCount<eAreaType>(), and index i maps to the name
            // numbered i + 1. An atlas miss stores an all-zero rect, not null.
            m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];
            for (int i = 0; i < m_bgUVs.Length; i++)
            {
                sb.Clear();
                sb.AppendFormat("btn_stage_{0:D2}", (i + 1));
                TexUVData texUv = uvMan.GetUVData(sb.ToString());

                if (texUv != null)
                {
                    m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUv);
                }
                else
                {
                    m_bgUVs[i] = new Rect(0f, 0f, 0f, 0f);
                }
            }

            return true;
        }

        protected override int areaType
        {
            get
            {
                if (areaData != null)
                {
                    // Example: with a count of 4, type 9 becomes 3 and type -2 becomes 0; missing
                    // area data gives 0.
                    return Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1);
                }
                return 0;
            }
        }
	}
}
