/*
 * Shows one skill row of a crystal change screen: the skill name with its level, and a text giving
 * the level that unlocks the next skill slot. The owner sets skillData and charaCryData, calls
 * UpdateDisplay to refresh texts and the row animation, and assigns onClickSelect and
 * onClickDetail. Child CryChngSkillItemBtnParts buttons call back into OnClick_Select and
 * OnClick_Detail, which pass the current skill ID and level on to those callbacks. When skillData
 * is null, the row reports ID 0, level 0 and an empty message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using UI = UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CryChngSkillItem : UIObject
	{
		[SerializeField]
		private List<CryChngSkillItemBtnParts> m_btnPartsList;
		[SerializeField]
		private List<UI.Text> m_uiSkillMessageList;
		[SerializeField]
		private List<UI.Text> m_uiLockMessageList;

		/// <summary>
		/// Looked up once in InitializeFromLayout; if it is missing, Display and UpdateDisplay play
		/// no animation.
		/// </summary>
		private AbsoluteLayout m_absShowAnim;

		public Action<int, int, bool> onClickSelect
		{
			get;
			set;
		}

		public Action<int, int> onClickDetail
		{
			get;
			set;
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The "as" cast leaves the field null when the view is absent or is not an
			// AbsoluteLayout.
			m_absShowAnim = layout.FindViewByExId("root_chara_skill_sclobj_01_base1") as AbsoluteLayout;

			return true;
		}

		public NetClosetGetCharacterCrystals charaCryData
		{
			get;
			set;
		}

		public SkillData skillData
		{
			get;
			set;
		}

		/// <summary>
		/// Returns 0 when no skill is set, and UpdateDisplay shows a row with an ID of 0 or less in
		/// the default, empty state.
		/// </summary>
		public int skillID
		{
			get
			{
				if (skillData != null)
				{
					return skillData.id;
				}

				return 0;
			}
		}

		public int skillLv
		{
			get
			{
				if (skillData != null)
				{
					return skillData.level;
				}

				return 0;
			}
		}

		public string skillMessage
		{
			get
			{
				if (skillData != null)
				{
					// Builds the skill name, a space, then the level text.
					string ret = DyUtility.GetSkillName(skillData.id, false);
					ret = ret + " " + DyUtility.GetLevelText(skillData.level);

					return ret;
				}

				return String.Empty;
			}
		}

		public string lockMessage
		{
			get
			{
				// Both the crystal data and the "day" message bank must exist; otherwise the lock
				// text is empty. The unlock level fills the template's first placeholder.
				if (charaCryData != null && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					return String.Format(Singleton<MessageManager>.Instance.GetMessage("day", "crystal_change_next_unlock_skill"), charaCryData.retSkillSlotUnlockNextLv);
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Like SetSelect and SetLock, this acts only on the first Select-type part in the list.
		/// </summary>
		public void ResetButton()
		{
			CryChngSkillItemBtnParts selectButton = null;

			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				if (m_btnPartsList[i].partsType == CryChngSkillItemBtnParts.PartsType.Select)
				{
					selectButton = m_btnPartsList[i];
					break;
				}
			}

			if (selectButton != null)
			{
				selectButton.ForceOffIdle();
			}
		}

		public void SetSelect()
		{
			CryChngSkillItemBtnParts selectButton = null;

			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				if (m_btnPartsList[i].partsType == CryChngSkillItemBtnParts.PartsType.Select)
				{
					selectButton = m_btnPartsList[i];
					break;
				}
			}

			if (selectButton != null)
			{
				selectButton.Select();
			}
		}

		/// <summary>
		/// Unlike the methods around it, this updates every Select-type part, not just the first.
		/// </summary>
		public void SetSelectEnableTouch(bool isEnable)
		{
			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				if (m_btnPartsList[i].partsType == CryChngSkillItemBtnParts.PartsType.Select)
				{
					m_btnPartsList[i].SetEnableTouch(isEnable);
				}
			}
		}

		public void SetLock()
		{
			CryChngSkillItemBtnParts selectButton = null;

			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				if (m_btnPartsList[i].partsType == CryChngSkillItemBtnParts.PartsType.Select)
				{
					selectButton = m_btnPartsList[i];
					break;
				}
			}

			if (selectButton != null)
			{
				selectButton.Lock();
			}
		}

		public void Display(bool _doAnim)
		{
			if (m_absShowAnim != null)
			{
				if (_doAnim)
				{
					// Plays the "go_in" intro and stops on "st_stop"; without animation it jumps
					// straight to "st_stop".
					m_absShowAnim.StartSiblingAnimGoStop("go_in", "st_stop");
				}
				else
				{
					m_absShowAnim.StartSiblingAnimGoStop("st_stop", "st_stop");
				}
			}
		}

		public void UpdateDisplay()
		{
			if (m_uiSkillMessageList != null)
			{
				for (int i = 0; i < m_uiSkillMessageList.Count; i++)
				{
					m_uiSkillMessageList[i].text = skillMessage;
				}
			}

			if (m_uiLockMessageList != null)
			{
				for (int i = 0; i < m_uiLockMessageList.Count; i++)
				{
					m_uiLockMessageList[i].text = lockMessage;
				}
			}

			if (m_absShowAnim != null)
			{
				// A row with a skill holds the "st_stop" pose. With skillData null, skillID is 0,
				// so the default label plays instead.
				if (0 < skillID)
				{
					m_absShowAnim.StartSiblingAnimGoStop("st_stop", "st_stop");
				}
				else
				{
					m_absShowAnim.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
				}
			}
		}

		/// <summary>
		/// Called from the button part's CallbackDecide once its decide animation ends; isSelect is
		/// the already toggled state.
		/// </summary>
		public void OnClick_Select(bool isSelect)
		{
			if (onClickSelect != null)
			{
				onClickSelect(skillID, skillLv, isSelect);
			}
		}

		public void OnClick_Detail()
		{
			if (onClickDetail != null)
			{
				onClickDetail(skillID, skillLv);
			}
		}
	}
}
