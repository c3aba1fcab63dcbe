/*
 * Button on the character-select screen that reports a completed press to its TrnChrSelView. Its
 * inspector-set type decides which click handler is called.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	// TrnChrSelViewのボタン
	public class TrnChrSelViewBtnParts : AnimButtonBaseEx
	{
		// 種類
		public enum PartsType : int
		{
			Illegal = 0,

			Decide,		//決定.
			LeftArrow,  //左矢印.
			RightArrow, //右矢印.
		};

		// UI set by inspector
		[SerializeField]
		PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		TrnChrSelView m_root = null;

		// Property
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		// Method

		/// <summary>
		/// ステートが切り替わったときのコールバック。
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 押して離したら
			if (preState == State.Off && nextState == State.OffIdle)
			{
				// The click counts only on the change from Off to OffIdle, which the comment above
				// describes as press and release.
				CallbackDecide();
			}
		}

		// コールバック
		void CallbackDecide()
		{
			// A button with no root assigned does nothing when clicked.
			if (m_root == null)
			{
				return;
			}

			// An Illegal part matches no case and does nothing.
			switch (m_partsType)
			{
				case PartsType.Decide:
					m_root.OnClick_Decide();
					break;
				case PartsType.LeftArrow:
					m_root.OnClick_ArrowLeft();
					break;
				case PartsType.RightArrow:
					m_root.OnClick_ArrowRight();
					break;
			}
		}
	}
}
