using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 購入リストアイテム用ボタン.
	/// </summary>
	public class ShpListItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// ルート.
		/// </summary>
		[SerializeField]
		ShpListItem m_root;
		
		// ----------------------------------------------
		// methods
		
		/// <summary>
		/// 状態変更時の動作.
		/// </summary>
		/// <param name="preState">Pre state.</param>
		/// <param name="nextState">Next state.</param>
		protected override void CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			
			// Only the Off to OffIdle change counts as a confirmed tap. Other changes get only the
			// base handling.
			if ( preState == State.Off && nextState == State.OffIdle )
			{
				// タップ確定
				CallbackDecide();
			}
		}
		
		/// <summary>
		/// 外部のインスタンスの処理.
		/// </summary>
		void CallbackDecide()
		{
			// A button with no root assigned ignores the tap.
			if ( m_root == null )
			{
				return;
			}
			
			m_root.OnClick_Item();
		}
	}
}
