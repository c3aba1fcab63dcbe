using System;
using LandeLor.Game.Dy;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// ポップアップウィンドウ内のインプットフィールドを束ねるボタン.
	/// </summary>
	public class PopupWindowInputFieldButton : LandeLor.Game.Dy.AnimButtonBaseEx
	{
		/// <summary>
		/// クリック時のコールバック.
		/// </summary>
		public Action<int> onClick { get; set; }

		/// <summary>
		/// フィールドのインデックス.
		/// </summary>
		public int fieldIndex { get; set; }

		/// <summary>
		/// ボタンステート変更時.
		/// </summary>
		/// <param name="preState">変更前のステート.</param>
		/// <param name="nextState">変更後のステート.</param>
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// クリック時.
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				// Only the Off to OffIdle transition counts as a click; other state changes never
				// fire onClick.
				this.CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のコールバック.
		/// </summary>
		private void CallbackDecide()
		{
			// onClick must be assigned beforehand; it is invoked without a null check.
			this.onClick(this.fieldIndex);
		}
	}
}
