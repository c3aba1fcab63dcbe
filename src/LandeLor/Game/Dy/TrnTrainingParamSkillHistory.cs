/*
 * Displays one skill-history row with the skill name and its probability rate, and lets the owner
 * show or hide the row's own layout view.
 */
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class TrnTrainingParamSkillHistory : UIObject
	{
		[SerializeField] private Text m_uiSkillName;
		[SerializeField] private ManualNumberDigit m_uiSkillProbRate;

		ViewBase m_view;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The row's own view, looked up from its RectTransform, backs the visible property.
			m_view =layoutRuntime.FindViewBase(rectTransform);

			return true;
		}
		
		public int skillID { get; set; }
		public int probRate { get; set; }

		public string skillName
		{
			get
			{
				return DyUtility.GetSkillName(skillID, false);
			}
		}
		public bool visible 
		{ 
			get
			{
				// Reads false when no view was found, and setting it is then ignored.
				return (m_view == null) ? false : m_view.enabled;
			}
			set
			{
				if (m_view != null)
				{
					m_view.enabled = value;
				}
			}
		}
		public void UpdateDisplay()
		{
			if (m_uiSkillName != null)
			{
				m_uiSkillName.text = skillName;
			}
			if (m_uiSkillProbRate != null)
			{
				m_uiSkillProbRate.SetNumber(probRate, false);
			}
		}
	}
}
