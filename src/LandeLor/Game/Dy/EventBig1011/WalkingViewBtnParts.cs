/*
 * Makes an animated button on the walking screen fire its action when its state changes from Off
 * to OffIdle. For the Back kind it then calls OnClick_Back on the assigned WalkingView; other
 * kinds, or a missing view, do nothing.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1011
{
	/// <summary>
	/// WalkingViewで使用するアニメーションセットをもつボタン.
	/// </summary>
	public class WalkingViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// 部品種別.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// This is the default value, and a button left as Illegal does nothing when decided.
			/// </summary>
			Illegal = 0,
			Back,
		}

		/// <summary>
		/// 部品の種別.
		/// </summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		/** 呼び出し先. */
		[SerializeField]
		private WalkingView m_root = null;

		/** ステート遷移を検知 */
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 決定
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				this.CallbackDecide();
			}
		}

		/** 決定ボタンを押した後の処理. */
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				// もどる.
				case PartsType.Back:
				{
					m_root.OnClick_Back();
					break;
				}
			}
		}
	}
}
