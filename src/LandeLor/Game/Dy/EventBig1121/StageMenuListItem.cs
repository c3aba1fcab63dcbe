/*
 * List row for an event stage. It builds its display name from the event ID, the area index and
 * the stage index, and clamps the area's type into the eAreaType range. It also caches one
 * background UV rect for each area type from the UV manager. UpdateDisplay runs the base row
 * update and then writes the lock text that the owning view assigned.
 */
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1121
{
    /// <summary>
    /// エリアメニューリストのアイテム.
    /// </summary>
    public class StageMenuListItem : LandeLor.Game.Dy.EventPic.Base.BaseAreaListItem
    {
        // enum.

        public enum eAreaType : int
        {
            Normal = 0,
            Hard = 1,
            VeryHard = 2,
            Bonus = 3,
        }

        [SerializeField]
        private Text m_txtLock;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // クリアマーク.
			m_viewClearMark   = layout.FindViewByExId("sw_event_pic_btn_stage_clear");

            // 背景のUVを取得しておく.
            {
                string viewExId;
                var sb = new StringBuilder("btn_stage_{0:D2}".Length + 8);

                // One entry for each eAreaType member, looked up as btn_stage_01 through
                // btn_stage_04; a missing UV leaves a zero rect for that type.
                m_bgUVs = new Rect[Utility.EnumCount<eAreaType>()];
                for (int i = 0; i < m_bgUVs.Length; i++)
                {
                    sb.Clear();
                    sb.AppendFormat("btn_stage_{0:D2}", i + 1);
                    viewExId = sb.ToString();

                    var newUV = uvMan.GetUVData(viewExId);
                    if (null != newUV)
                    {
                        m_bgUVs[i] = newUV.MakeUnityUVRect();
                    }
                    else
                    {
                        m_bgUVs[i] = new Rect(0, 0, 0, 0);
                    }
                }
            }

            return (true);
        }

        public int stageIndex { get; set; }
        public string LockMsg { get; set; }

        protected override string areaName
        {
            get
            {
                if (null != areaData)
                {
                    // Without area data the name is an empty string.
                    return DyUtility.GetBigEventStageName(eventID, areaData.index, stageIndex);
                }
                return (string.Empty);
            }
        }

        protected override int areaType
        {
            get
            {
                if (null != areaData)
                {
                    // Out-of-range types are clamped into the enum; for example, 7 becomes 3
                    // (Bonus) and -1 becomes 0 (Normal), which keeps the value within the four
                    // entries of m_bgUVs.
                    return (Mathf.Clamp(areaData.areaType, 0, Utility.EnumCount<eAreaType>() - 1));
                }

                return (0);
            }
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();
            if(null != m_txtLock)
            {
                // An empty LockMsg clears the text.
                m_txtLock.text = LockMsg;
            }
        }
    }
}
