/*
 * Shows the skill of the character's equipped weapon with its level, together with the character's
 * finisher value. A button part calls OnClick_Detail, which passes the skill ID and level to
 * onClickDetail.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class PrflSkillItem : UIObject
	{
		[SerializeField]
		private RawImageEx m_uiBG;
		[SerializeField]
		private Text m_uiSkillMessage;
		[SerializeField]
		private ManualNumberDigit m_uiPower;

		// 詳細ボタンのコールバック
		public Action<int, int> onClickDetail { get; set; }

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			return true;
		}

		public CharacterData charaData { get; set; }

		public int skillID {
			get {
				// The ID and level both come from equipWeaponLvData. They fall back to -1 and 0
				// when the character, its status or the weapon level data is null.
				return ( this.charaData != null && this.charaData.status != null && this.charaData.status.equipWeaponLvData != null )
					? this.charaData.status.equipWeaponLvData.skillID : -1;
			}
		}

		public int skillLv {
			get {
				return ( this.charaData != null && this.charaData.status != null && this.charaData.status.equipWeaponLvData != null )
					? this.charaData.status.equipWeaponLvData.skillLv : 0;
			}
		}

		public int power {
			get { return ( this.charaData != null && this.charaData.status != null && this.charaData.status != null) ? this.charaData.status.finisherValue : 0; }
		}

		public string message {
			get {
				// Unlike the character skill row, the level text is always appended. With a
				// character but no weapon data, the name is looked up for ID -1.
				return ( this.charaData != null ) ? DyUtility.GetSkillName( this.skillID ) + " " + DyUtility.GetLevelText( this.skillLv ) : string.Empty;
			}
		}

		public void UpdateDisplay()
		{
			if( this.m_uiSkillMessage != null ) {
				this.m_uiSkillMessage.text = this.message;
			}
			if( this.m_uiPower != null ) {
				this.m_uiPower.SetNumber( this.power );
			}
		}

		public void OnClick_Detail()
		{
			if( this.onClickDetail != null ) {
				this.onClickDetail( this.skillID, this.skillLv );
			}
		}
	}
}
