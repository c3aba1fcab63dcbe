/*
 * Shows a numeric badge. The badge's parent absolute layout is hidden for zero or negative values
 * and shown for positive ones, with the number itself drawn by the base class.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// バッジ
	/// 
	/// currentへ取得したい情報をセットして使う
	/// </summary>
	public class CommonMenuBadge : NumberBase {

		AbsoluteLayout m_abs;
        /// <summary>
        /// Defaults to int.MinValue until set through id.
        /// </summary>
        [SerializeField] int m_id = int.MinValue;

        public int id {
            get { return m_id; }
            set { m_id = value; }
        }

        //Layout Converterからの初期化時に呼ばれます
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan ) {
            base.InitializeFromLayout(layout, uvMan);
			//自身に紐づくabsレイアウトを取得しておく
			RectTransform rt = transform.parent as RectTransform;
			// Resolves the parent RectTransform's view through its layout runtime; m_abs must be
			// set before SetNumber is called.
			LayoutUGUIRuntime parentLyt = LayoutUGUIUtility.GetParentRuntime( rt );
			ViewBase view = parentLyt.FindViewBase( rt );
			m_abs = view as AbsoluteLayout;

            //「０」だと表示されてしまうので非表示に
            SetNumber( 0 );

			return true;
		}

		public override void SetNumber( int number ) {
            // For example, 0 or -3 hides the badge without updating the number, while 5 shows the
            // layout and passes 5 on to the base class.
            if( number <= 0 ) {
				m_abs.enabled = false;
            } else {
				m_abs.enabled = true;

                base.SetNumber(number);
            }
		}
	}
}
