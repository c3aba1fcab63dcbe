/*
 * A locker room button that, when its animation state moves from Off to OffIdle, calls the
 * onClick_ method of the LockerRoomView in m_root chosen by its serialized PartsType. Illegal and
 * any unlisted type do nothing, and a missing root ignores the press.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// ロッカールーム用ボタンパーツ.
	/// </summary>
	public class LockerRoomViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツ種類.
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,
			Detail,			//!< 詳細表示.
			Recover,		//!< AP回復.
			Entry,			//!< エントリー選択.
			Exchange,		//!< メダル交換へ.
			Camera,			//!< 撮影背景の切替へ.
		}

		[SerializeField] private PartsType                 m_partsType;  //!< パーツ特有ID.
		[SerializeField] private LockerRoomView            m_root;       //!< 親クラス.

		// -------------------------------------------------------.
		// プロパティ.

		/// <summary>
		/// パーツ特有ID.
		/// </summary>
		public PartsType partsType{ get{ return m_partsType; } }
		
		// -------------------------------------------------------.

		/// <summary>
		/// ステート切り替えのコールバック.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			
			// Only the Off to OffIdle transition counts as a press; the base handler still runs
			// first for every state change.
			if(State.Off == preState && State.OffIdle == nextState)
			{
				CallbackDecide();
			}
		}
		
		/// <summary>
		/// 決定時.
		/// </summary>
		void CallbackDecide()
		{
			// 変更先.
			if(null == m_root) { return; }
			
			// それぞれの動き.
			switch(m_partsType)
			{
			case PartsType.Detail:
				m_root.onClick_Detail();
				break;
			case PartsType.Recover:
				m_root.onClick_Recover();
				break;
			case PartsType.Entry:
				m_root.onClick_Entry();
				break;
			case PartsType.Exchange:
				m_root.onClick_Exchange();
				break;
			case PartsType.Camera:
				m_root.onClick_CameraView();
				break;
			}
		}
	}	
}
