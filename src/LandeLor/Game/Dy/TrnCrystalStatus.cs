/*
 * Shows a crystal's skill name and its four stats. The values are read through properties from the
 * assigned crystal data. UpdateDisplay writes the name to the text field and gives each status
 * entry the value for its mode. The owner sets crystalData and then calls UpdateDisplay to redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// クリスタルステータス表示
	public class TrnCrystalStatus : UIObject
	{
		// UI set by inspector
		[SerializeField, Tooltip("特技名")]
		Text m_uiSkillName = null;

		[SerializeField, Tooltip("特技名RootTransform")]
		RectTransform m_skillRoot = null;

		[SerializeField, Tooltip("ステータス項目")]
		List<StatusParam> m_uiParamList = null;

		// UI
		ViewBase m_skillRootView = null;

		#region UIObject
		// UIObject
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Resolves the layout view behind the skill-name root.
			m_skillRootView = layoutRuntime.FindViewBase(m_skillRoot);

			return true;
		}
		#endregion

		#region メンバ
		/// <summary>
		/// While this is null, every stat reads 0 and the skill name is empty.
		/// </summary>
		public NetCrystalData crystalData { get; set; }

		public int attack
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.attack;
				}

				return 0;
			}
		}

		public int defense
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.defense;
				}

				return 0;
			}
		}

		public int precision
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.precision;
				}

				return 0;
			}
		}

		public int evasion
		{
			get
			{
				if (crystalData != null)
				{
					return (int)crystalData.evasion;
				}

				return 0;
			}
		}

		// 技名
		public string skillName
		{
			get
			{
				// A skillID of 0 or less counts as no skill and gives an empty name.
				if (crystalData != null && 0 < crystalData.skillID)
				{
					return DyUtility.GetSkillName(crystalData.skillID, false);
				}

				return string.Empty;
			}
		}
		#endregion

		#region 更新
		/// <summary>
		/// 表示を更新する。
		/// </summary>
		public void UpdateDisplay()
		{
			// 名前
			if (m_uiSkillName != null)
			{
				m_uiSkillName.text = skillName;
			}

			// 能力
			if (m_uiParamList != null)
			{
				for (int i = 0; i < m_uiParamList.Count; i++)
				{
					StatusParam param = m_uiParamList[i];

					// An entry whose mode matches none of the four cases keeps its old number.
					switch (param.mode)
					{
						case StatusParam.Param.Attack:
							param.SetNumber(attack);
							break;
						case StatusParam.Param.Defense:
							param.SetNumber(defense);
							break;
						case StatusParam.Param.Precision:
							param.SetNumber(precision);
							break;
						case StatusParam.Param.Evasion:
							param.SetNumber(evasion);
							break;
					}
				}
			}
		}
		#endregion
	}
}
