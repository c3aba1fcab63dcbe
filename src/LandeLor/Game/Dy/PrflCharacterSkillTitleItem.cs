/*
 * Shows a skill slot count. The common num_per_num message is formatted with the character's skill
 * list count as the first argument and the crystal response's retSkillSlotCount as the second.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class PrflCharacterSkillTitleItem : UIObject
	{
		[SerializeField]
		private Text m_uiMessage;

		public CharacterData charaData { get; set; }
		public NetClosetGetCharacterCrystals charaCryData { get; set; }

		public string message {
			get {
				// Both data objects are required; if either is unset, the label becomes empty
				// rather than showing half of the pair.
				if( this.charaData != null && this.charaCryData != null ) {
					return string.Format( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage( "common", "num_per_num" ),
										  this.charaData.status.characterSkillList.Count,
										  this.charaCryData.retSkillSlotCount );
				}
				return string.Empty;
			}
		}

		public void UpdateDisplay()
		{
			if( this.m_uiMessage != null ) {
				this.m_uiMessage.text = this.message;
			}
		}
	}
}
