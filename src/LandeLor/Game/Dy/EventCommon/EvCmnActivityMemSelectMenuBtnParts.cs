/*
 * A button part on the member-selection menu that turns a finished press into a call on the menu
 * or on one of its items. When the animation state moves from Off to OffIdle, CallbackChangeState
 * calls CallbackDecide. That method looks for a parent EvCmnActivityMemSelectMenuItem and, only if
 * none is found, a parent EvCmnActivityMemSelectMenu. The serialized part type and category then
 * choose the call.
 */
namespace LandeLor.Game.Dy.EventCommon
{
	public class EvCmnActivityMemSelectMenuBtnParts : AnimButtonBaseEx
	{
		//====================================================================================================
		//====================================================================================================
		// Begin Parameters
		//====================================================================================================
		public enum PartsType
		{
			Illegal,
			Transition,
			Execute,
		}

		//--------------------------------------------------------------
		public enum CategoryType
		{
			/// <summary>
			/// Patrol and Illegal have no case in the menu's OnClick_Execute, so buttons with those
			/// categories do nothing there.
			/// </summary>
			Illegal,

			// 画面遷移（メニュー共通）
			Patrol,

			// 選択
			MemSelChara,
			MemSelCureSingle,
			MemSelCureMulti,
			GoSearch,
			ModeCureMulti,
			ModeCancelCureMulti,

			MemSelAuto,
			MemSelAllCancel,
			MemCureAltogether,
		}

		//====================================================================================================
		[UnityEngine.SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		/// <summary>
		/// Both fields are set in the Inspector and default to Illegal; a part left at the Illegal
		/// type matches no case in CallbackDecide and is ignored.
		/// </summary>
		[UnityEngine.SerializeField]
		private CategoryType m_CategoryType = CategoryType.Illegal;
		//====================================================================================================
		// End Parameters
		//====================================================================================================

		//--------------------------------------------------------------
		public PartsType Parts { get { return m_partsType; } }
		public CategoryType Category { get { return m_CategoryType; } }

		//--------------------------------------------------------------
		public int BtnIndex { get; set; }

		//--------------------------------------------------------------
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			// The base handler runs first; the Off to OffIdle change is then treated as the
			// decided press.
			base.CallbackChangeState(preState, nextState);
			// On時・Off時ともにCallbackDecide()を通過しないためここでCallbackDecide()を呼出し
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}
		//--------------------------------------------------------------
		protected virtual void CallbackDecide()
		{
			// An item parent takes priority. For items only Execute is handled and the item's
			// characterID is passed, so a Transition part inside an item does nothing. On the
			// menu, Execute passes BtnIndex, and with no parent of either kind the press is
			// ignored.
			EvCmnActivityMemSelectMenuItem parentItem = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<EvCmnActivityMemSelectMenuItem>(transform);
			EvCmnActivityMemSelectMenu memu = null;
			if (parentItem == null)
			{
				memu = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<EvCmnActivityMemSelectMenu>(transform);
			}
			if (null == parentItem && null == memu) { return; }

			if (null != parentItem)
			{
				switch (m_partsType)
				{
					case PartsType.Execute:
						parentItem.OnClick_Execute(m_CategoryType, parentItem.characterID);
						break;
				}
			}
			else
			{
				switch (m_partsType)
				{
					case PartsType.Transition:
						memu.OnClick_Transition(m_CategoryType);
						break;
					case PartsType.Execute:
						memu.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
				}
			}
		}
	}
}
