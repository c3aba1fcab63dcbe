/*
 * Button for the percentile panel; when its state goes from Off to OffIdle and its type is
 * History, it calls OnClick_History on the EventBigDetailTopPerItem set as root, which raises
 * onClickHistory if assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailTopPerItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>パーツタイプ</summary>
		public enum PartsType
		{
			Illegal,    //!< ダメ絶対
			History,    //!< 履歴
		}

		[SerializeField] private PartsType m_partsType = PartsType.Illegal;		//!< パーツタイプ
		[SerializeField] private EventBigDetailTopPerItem m_root = null;			//!< ルート

		#region Propaty
		public PartsType partsType { get { return m_partsType; } }
		#endregion

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}
		
		/// <summary> 状態遷移コールバック </summary>
		/// <param name="preState"> 前状態 </param>
		/// <param name="nextState"> 次状態 </param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// OFF->OffIdle
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary> 決定 </summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			// Illegal, the default type, and a missing root both leave the press without effect.
			switch (m_partsType)
			{
				case PartsType.History:
					m_root.OnClick_History();
					break;
			}
		}
	}
}
