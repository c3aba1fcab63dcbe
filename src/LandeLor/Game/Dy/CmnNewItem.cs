/*
 * Shows a "new" badge that loops its layout animation whenever it is enabled, with a public id
 * that callers can tag it with.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnNewItem : UIObject
    {
        public int id;

        protected AbsoluteLayout m_animLoopAbs;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout( layout, uvMan );

            this.m_animLoopAbs = layout.FindViewByExId("root_new_anim_new") as AbsoluteLayout;

            // Started by hand because Unity's OnEnable may have run before m_animLoopAbs was
            // found, and it would then have skipped the loop.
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
        /// <summary>
        /// This toggles the GameObject itself, so a re-enable runs OnEnable again and restarts the
        /// loop.
        /// </summary>
        public void SetEnable( bool isEnable )
        {
            this.gameObject.SetActive( isEnable );
        }
    }
}   // namespace LandeLor.Game.Dy
