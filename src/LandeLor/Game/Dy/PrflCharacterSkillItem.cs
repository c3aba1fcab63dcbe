/*
 * Shows one character skill row. The assigned skillData supplies an ID and a level, skillMessage
 * turns them into display text, and UpdateDisp writes that text and sets whether the unique-skill
 * mark is visible. A press relayed from the row's button part calls OnClick_Detail, which passes
 * the ID and level to whoever set onClickDetail.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PrflCharacterSkillItem : UIObject
	{
		[SerializeField]
		private Text m_uiSkillName;
		private ViewBase m_uniqueSkillMark;

		/// <summary>
		/// Receives the skill ID and level; without skillData these are -1 and 0.
		/// </summary>
		public Action<int, int> onClickDetail { get; set; }

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			this.m_uniqueSkillMark = layout.FindViewByExId( "root_profile_status_list_chara_skill_01_sclobj_icon_native" );
			return true;
		}

		public bool isUnique { get; set; }

		public SkillData skillData { get; set; }

		public int skillID {
			get { return ( this.skillData != null ) ? this.skillData.id : -1; }
		}

		public int skillLv {
			get { return ( this.skillData != null ) ? this.skillData.level : 0; }
		}

		public string skillMessage {
			get {
				if( this.skillData != null ) {
					string message = DyUtility.GetSkillName( this.skillID );
					// Unique skills show the name alone; other skills get a space and the level
					// text appended.
					if( !this.isUnique ) {
						message += " " + DyUtility.GetLevelText( this.skillLv );
					}
					return message;
				}
				return string.Empty;
			}
		}

		public void UpdateDisp()
		{
			if( this.m_uiSkillName != null ) {
				this.m_uiSkillName.text = this.skillMessage;
			}
			if( this.m_uniqueSkillMark != null ) {
				this.m_uniqueSkillMark.enabled = this.isUnique;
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
