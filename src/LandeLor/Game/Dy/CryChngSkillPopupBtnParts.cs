/*
 * Button part of the skill-change popup. When its state goes from Off to OffIdle, it calls the
 * popup's OK or cancel handler, chosen by the serialized parts type; Illegal or a missing popup
 * reference does nothing.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	// Class : クリスタスキル変更ポップアップのボタンパーツ
	public class CryChngSkillPopupBtnParts : AnimButtonBaseEx
	{
		// パーツタイプ
		public enum PartsType
		{
			Illegal = 0,
			OK,				// OK.
			Cancel,			// キャンセル.
		}

		[UnityEngine.SerializeField]
		CryChngSkillPopupBtnParts.PartsType m_partsType = 0;
		// パーツID受け取り用.
		public CryChngSkillPopupBtnParts.PartsType partsType
		{
			get
			{
				return m_partsType;
			}
		}

		[UnityEngine.SerializeField]
		CryChngSkillPopup m_root;

		// コールバック :状態変化.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// タッチイベント受け取り可能に.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				// Only this transition triggers the action; other state changes are ignored.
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
				case PartsType.OK:
					m_root.OnClick_OK();
					break;
				case PartsType.Cancel:
					m_root.OnClick_Cancel();
					break;
			}
		}
	}
}
