/*
 * Displays the character's money in a digit counter, showing 0 when no character is set.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class PrflMoneyItem : UIObject
	{
		[SerializeField]
		private ManualNumberDigit m_uiMoney;

		public CharacterData charaData { get; set; }

		public int haveMoney {
			get { return ( this.charaData != null ) ? (int)this.charaData.money : 0; }
		}

		public void UpdateDisplay()
		{
			if( this.m_uiMoney != null ) {
				this.m_uiMoney.SetNumber( this.haveMoney );
			}
		}
	}
}
