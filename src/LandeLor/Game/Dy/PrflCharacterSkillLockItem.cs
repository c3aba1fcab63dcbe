/*
 * Builds the next-skill-unlock text by formatting a message from the day bank with the crystal
 * response's retSkillSlotUnlockNextLv. UpdateDisplay writes that text to the label, and the label
 * is cleared to empty when no crystal data is set.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class PrflCharacterSkillLockItem : UIObject
	{
		[SerializeField]
		private Text m_uiLockMessage;

		public NetClosetGetCharacterCrystals charaCryData { get; set; }

		public string lockMessage {
			get {
				if( this.charaCryData != null ) {
					return string.Format( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage( "day", "crystal_change_next_unlock_skill" ),
										  this.charaCryData.retSkillSlotUnlockNextLv );
				}
				return string.Empty;
			}
		}

		public void UpdateDisplay()
		{
			if( this.m_uiLockMessage != null ) {
				this.m_uiLockMessage.text = this.lockMessage;
			}
		}
	}
}
