/*
 * Turns an animated button's press into a boss menu action. When the button state moves from Off
 * to OffIdle, the part type set in the inspector picks which BossMenuView handler runs.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1041
{
	public class BossMenuViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Detail = 1,
			Recover,
			Battle,
			PowerBattle,
		}

		public enum CategoryType
		{
			Illegal = 0,
			Battle = 1,
			PowerBattle,
		}

		[SerializeField]private PartsType m_partsType;
		[SerializeField]BossMenuView m_root = null;

		/// <summary>
		/// BossMenuView.SetApRefresh reads this to find the Recover buttons it shows or hides.
		/// </summary>
		public PartsType partsType { get { return m_partsType; } }
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// OFF → OFFIDLE
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
			}
		}
		
		private void CallbackDecide()
		{
			// Without a root view, or with the Illegal part type, the press does nothing.
			if (m_root == null)
			{
				return;
			}
			
			switch (m_partsType)
			{
			case PartsType.Detail:
				m_root.onClick_Detail();
				break;
			case PartsType.Recover:
				m_root.onClick_Recover();
				break;
			case PartsType.Battle:
				m_root.onClick_Battle();
				break;
			case PartsType.PowerBattle:
				m_root.onClicl_PowerBattle();
				break;
			default:
				break;
			}
		}
	}
}
