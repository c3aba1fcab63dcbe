/*
 * Button part of a gacha result item that, on release, calls back into its owning item according
 * to its type; SetEnabelSkip on that item uses partsType to find skip buttons.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// リザルトのボタンパーツ
	/// </summary>
	public class GchRsltMltDirectItemBtnParts : AnimButtonBaseEx
	{
		//!< 種別
		public enum PartsType
		{
			Illegal,

			Skip,
		}

		[SerializeField] private PartsType m_partsType;
		[SerializeField] private GchRsltMltDirectItem m_root;

		/// <summary>
		/// 種別
		/// </summary>
		public PartsType partsType
		{
			get
			{
				return m_partsType;
			}
		}

		/// <summary>
		/// ステータス更新通知.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 押してボタンが離せば通知
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定通知
		/// </summary>
		private void CallbackDecide()
		{
			// Parts with no owner, or of type Illegal, ignore the press.
			if(m_root == null)
			{
				return;
			}

			switch(m_partsType)
			{
			case PartsType.Skip:
				m_root.OnClick_Skip();
				break;
			}
		}
	}
}
