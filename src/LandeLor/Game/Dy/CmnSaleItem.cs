/*
 * Shows a "sale" badge that loops its layout animation each time it is enabled, with GetEnable and
 * SetEnable reading or toggling its GameObject.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnSaleItem : UIObject
    {
        AbsoluteLayout m_animLoopAbs = null;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout( layout, uvMan );

            this.m_animLoopAbs = layout.FindViewByExId("root_sale_anim_sale") as AbsoluteLayout;

            // Called by hand so the loop starts once the view is found, even if Unity already ran
            // OnEnable while the field was null.
            this.OnEnable();

            return true;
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

        protected override void OnEnable()
        {
            base.OnEnable();

            if( this.m_animLoopAbs != null )
            {
                this.m_animLoopAbs.StartSiblingAnimLoop("lo_");
            }
        }
    }
}   // namespace LandeLor.Game.Dy
