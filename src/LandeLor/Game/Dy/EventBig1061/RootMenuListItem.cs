/*
 * Shows one area button in the list. After the base setup it finds the clear mark view and builds
 * one background UV rect for each eAreaType value, taken from the texture entries btn_stage_01,
 * btn_stage_02 and so on. areaName and areaType read the bound areaData and fall back to an empty
 * string or 0 when none is bound.
 */
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1061
{
    public class RootMenuListItem : EventPic.Base.BaseAreaListItem
    {
        //-------------------------------------------------------------------
        //public
        public enum eAreaType
        {
            Normal,
            Hard,
            VeryHard,
            Bonus,
        }

        //-------------------------------------------------------------------
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_viewClearMark = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

            // The capacity is the format length plus some slack, and the builder grows if more is
            // needed.
            var sb_widget = new System.Text.StringBuilder("btn_stage_{0:D2}".Length + 8);

            m_bgUVs = new UnityEngine.Rect[LanbeTix.Utility.EnumCount<eAreaType>()];
            for (int i = 0; i < m_bgUVs.Length; ++i)
            {
                sb_widget.Clear();
                // Index i maps to number i + 1; for example i = 3 (Bonus) gives "btn_stage_04".
                sb_widget.AppendFormat("btn_stage_{0:D2}", i + 1);

                var uv_data = uvMan.GetUVData(sb_widget.ToString());
                if (uv_data != null)
                {
                    m_bgUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uv_data);
                }
                else
                {
                    // A missing texture entry becomes an empty rect, so every slot is still set.
                    m_bgUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
                }
            }

            return true;
        }

        //-------------------------------------------------------------------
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

        //-------------------------------------------------------------------
        protected override int areaType
        {
            get
            {
                if (areaData != null)
                {
                    // Clamped to 0..3 because eAreaType has four values, so 7 becomes 3 and -1
                    // becomes 0, which keeps it a valid index into m_bgUVs.
                    return UnityEngine.Mathf.Clamp(areaData.areaType, 0, LanbeTix.Utility.EnumCount<eAreaType>() - 1);
                }

                return 0;
            }
        }

    }
}
