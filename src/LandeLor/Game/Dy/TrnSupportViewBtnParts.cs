/*
 * Button part of the support view that, once decided, calls the parent view's handler chosen by
 * its serialized part type.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アニメーションボタンベース.
	/// </summary>
	public class TrnSupportViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			SupportChara,
			Guide, // 案内.
		}

		/// <summary>
		/// パーツタイプ.
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		// 親ビュー.
		[UnityEngine.SerializeField] TrnSupportView m_root;

		// パーツタイプ.
		[UnityEngine.SerializeField] PartsType m_partsType;

		/// <summary>
		/// 状態が変更されたときに呼ばれます.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// The decide callback fires only on the Off to OffIdle transition, not on every state
			// change.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のコールバック.
		/// </summary>
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			// Illegal has no case, so a part of that type does nothing when decided.
			switch (m_partsType)
			{
			case PartsType.SupportChara :
				m_root.OnClick_SupportChara();
				break;
			case PartsType.Guide :
				m_root.OnClick_Guide();
				break;
			}
		}
	}
}
