/*
 * Button on the matching screen that, when its state changes from Off to OffIdle, calls the
 * MatchingView method for its configured part type. Only Reload does anything; Illegal and a
 * missing root do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	///<summary>
	///マッチング画面の 버튼Parts.
	///</summary>
	public class MatchingViewBtnParts : AnimButtonBaseEx
	{
		[SerializeField] private PartsType	m_partsType;
		[SerializeField] private MatchingView	m_root;
		/// <summary>
		/// パーツType.
		/// </summary>
		public enum PartsType
		{
			Illegal,
			Reload,
		}

		///<summary>
		///파츠Type.
		///</summary>
		public PartsType partsType { get { return m_partsType; } }

		///<summary>
		///状態が変わった時に呼ばれる関数.
		///</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the change from Off to OffIdle counts as a decision; every other state change
			// only runs the base handling.
			if ((preState == State.Off) && (nextState == State.OffIdle))
			{
				CallbackDecide();
			}
		}

		///<summary>
		///決定させる際の処理.
		///</summary>
		private void CallbackDecide()
		{
			if (null == m_root)
			{
 				return;
			}

			switch (m_partsType)
			{
			case PartsType.Reload:		m_root.OnClick_Reload();		break;
			}
		}
	}
}
