/*
 * Entry that removes an item from a list. Its button parts treat an Off to OffIdle state change as
 * a press and call OnClick_Remove, which invokes onClickRemove if one is set. There is no
 * selection state.
 */
using System;
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnListRemoveItem : UIObject
	{
		#region Define field.

		/// <summary>パーツ.</summary>
		[SerializeField]
		private CmnListRemoveItemBtnParts m_btnParts;
		#endregion // Define field.

		#region Property

		/// <summary>決定コールバック.</summary>
		public Action onClickRemove
		{
			get;
			set;
		}

		#endregion // Property

		#region Method

		/// <summary>外すアイテムをクリックした時のコールバック</summary>
		public void OnClick_Remove()
		{
			// With no handler set, a press does nothing.
			if (onClickRemove != null)
			{
				onClickRemove();
			}
		}
		#endregion // Method
	}

	#region Classes

	/// <summary>UIボタンパーツ.</summary>
	public class CmnListRemoveItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>コールバック元.</summary>
		[SerializeField]
		private CmnListRemoveItem m_root = null;


		#region Override

		/// <summary>ステート変更時に呼ばれるコールバック関数.</summary>
		/// <param name="preState">前回のステート.</param>
		/// <param name="nextState">今回のステート.</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// 決定処理.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				// Every Off to OffIdle change is forwarded. No state is tracked between presses.
				CallbackDecide();
			}
		}
		#endregion // Override

		#region Other
		/// <summary>決定時のコールバック関数.</summary>
		private void CallbackDecide()
		{
			// Parts with no root assigned ignore the press.
			if (m_root == null)
			{
				return;
			}

			m_root.OnClick_Remove();
		}
		#endregion // Other
	}
	#endregion // Classes
}
