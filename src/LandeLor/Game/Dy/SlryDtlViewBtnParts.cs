using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 給与詳細用ボタン.
	/// </summary>
	public class SlryDtlViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// 部品の種類.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// Illegal is 0, so a serialized field left unset maps to a part that does nothing on
			/// tap.
			/// </summary>
			Illegal = 0,
			Close,		
		}

		// ----------------------------------------------
		// serialize

		[SerializeField]
		PartsType			m_partsType;

		/// <summary>
		/// ルート.
		/// </summary>
		[SerializeField]
		SlryDtlView	m_root;

		// ----------------------------------------------
		// methods

		/// <summary>
		/// 状態変更時の動作.
		/// </summary>
		/// <param name="preState">Pre state.</param>
		/// <param name="nextState">Next state.</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the Off to OffIdle change counts as a confirmed tap.
			if ( preState == State.Off && nextState == State.OffIdle ) {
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
			if ( m_root == null ) {
				return;
			}

			switch (m_partsType)
			{
			case PartsType.Close:
				m_root.OnClick_Close();
				break;
			// Illegal and any unlisted part types are ignored.
			default:
				break;
			}
		}
	}
}
