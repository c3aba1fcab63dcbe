/*
 * A numeric display that runs its own entrance animation. InitializeFromLayout looks for the
 * animation root by name, trying a minus and then a plus variant from each of two view families,
 * and stores the first match in the inherited m_animInOutAbs. SetNumber writes the digits and then
 * starts the sibling in-animation on that view. CalcSize is overridden to do nothing.
 */
using UnityEngine;


namespace LandeLor.Game.Dy
{
    public class VariationParam : UIObject
    {
        [SerializeField]
        private ManualNumberDigit m_number;


        /// <summary>
        /// レイアウトから初期化.
        /// ※ 個別でアニメーションを制御
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
        {
            base.InitializeFromLayout( layout, uvMan );

            // The search order is minus base, plus base, money-list minus, money-list plus, and
            // the first view found wins.
            m_animInOutAbs = layout.FindViewByExId( "root_num_prm_minus_base" ) as LanbeTix.Gfx.AbsoluteLayout;
            if ( m_animInOutAbs == null )
            {
                m_animInOutAbs = layout.FindViewByExId( "root_num_prm_plus_base" ) as LanbeTix.Gfx.AbsoluteLayout;
            }

            if ( m_animInOutAbs == null )
            {
                m_animInOutAbs = layout.FindViewByExId( "root_num_money_list_b_minus_d1" ) as LanbeTix.Gfx.AbsoluteLayout;
                if ( m_animInOutAbs == null )
                {
                    m_animInOutAbs = layout.FindViewByExId( "root_num_money_list_b_plus_d1" ) as LanbeTix.Gfx.AbsoluteLayout;
                }
            }
            // Reports success even when none of the four views was found.
            return true;
        }

        /// <summary>
        /// 何もしない
        /// </summary>
        protected override void CalcSize()
        {
        }


        /// <summary>
        /// 表示状態
        /// </summary>
        public bool isVisible
        {
            get
            {
                // Without digits, the display counts as not visible and the setter does nothing.
                if ( m_number != null )
                {
                    return m_number.GetEnable();
                }
                return false;
            }
            set
            {
                if ( m_number != null )
                {
                    m_number.SetEnable( value );
                }
            }
        }


        /// <summary>
        /// 数値セット
        /// </summary>
        public void SetNumber( int number )
        {
            // Without digits, neither the number nor the animation changes.
            if ( m_number == null )
            {
                return;
            }

            // 数値
            m_number.SetNumber( number, false );

            // Relies on InitializeFromLayout having found one of the four views. The in-animation
            // plays again on every call.
            m_animInOutAbs.StartSiblingAnimIn();
        }

    }
}
