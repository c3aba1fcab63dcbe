/*
 * Shows a campaign badge whose image switches between two texture regions by campaign type, and
 * loops a layout animation while enabled. InitializeFromLayout finds the animation view and builds
 * both UV rects, and SetCampaign later picks one of them by the enum's integer value.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    // キャンペーン
    public class CmnCampaignItem : UIObject
    {
        [SerializeField]
        RawImageEx m_uiImage;

        AbsoluteLayout m_animLoopAbs = null;

        Rect[] m_imageUVs = null;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout( layout, uvMan );

            this.m_animLoopAbs = layout.FindViewByExId("root_campaign_anim_campaign") as AbsoluteLayout;

            // Slots 0 and 1 must line up with the integer values of CampaignType, because
            // SetCampaign indexes this array directly with the enum value.
            this.m_imageUVs = new Rect[ 2 ];
            this.m_imageUVs[0] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData("com_campaign_tp") );
            this.m_imageUVs[1] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData("com_campaign_exp") );

            // Called by hand because Unity's OnEnable may already have run while m_animLoopAbs was
            // still null, which would leave the loop unstarted.
            this.OnEnable();

            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if( this.m_animLoopAbs != null )
            {
                this.m_animLoopAbs.StartSiblingAnimLoop("lo_");
            }
        }

        protected override void CalcSize()
        {
            // nop
        }

        public bool GetEnable()
        {
            return this.gameObject.activeSelf;
        }
        public void SetEnable( bool isEnable )
        {
            this.gameObject.SetActive( isEnable );
        }
        public void SetCampaign( LandeLor.Game.Common.CampaignData.CampaignType type )
        {
            if( this.m_uiImage == null ) { return; }
            if( this.m_imageUVs == null ) { return; }

            int index = (int)type;
            // Any type value outside 0..1 leaves the current image as it is.
            if( 0 <= index && index < this.m_imageUVs.Length )
            {
                this.m_uiImage.uvRect = this.m_imageUVs[index];
            }
        }
    }
}   // namespace LandeLor.Game.Dy
