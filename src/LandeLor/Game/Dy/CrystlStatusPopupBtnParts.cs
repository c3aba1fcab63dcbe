/*
 * Close button part of the status popup. The Off to OffIdle state change calls the popup's
 * OnClick_Close when the parts type is Close; Illegal or an unset popup does nothing.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	// Class : クリスタステータス情報ポップアップのボタンパーツ
	public class CrystlStatusPopupBtnParts : AnimButtonBaseEx
	{
		// パーツタイプ
		public enum PartsType
		{
			Illegal = 0,
			Close,
		}

		[UnityEngine.SerializeField]
		CrystlStatusPopupBtnParts.PartsType m_partsType = 0;
		// パーツID受け取り用.
		public CrystlStatusPopupBtnParts.PartsType partsType
		{
			get
			{
				return m_partsType;
			}
		}

		[UnityEngine.SerializeField]
		CrystlStatusPopup m_root;

		// コールバック :状態変化.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// タッチイベント受け取り可能に.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				// No other state change triggers the close handler.
				CallbackDecide();
			}
			return;
		}

		// コールバック :
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}
			switch (m_partsType)
			{
			case PartsType.Close:
				m_root.OnClick_Close();
				break;
			}
		}
	}
}
