/*
 * Shows one owned equipment item's name, skill and training labels and its stat numbers on a UI
 * layout. Callers assign equipData and then call Setup, which writes the derived texts into
 * whichever Text fields are assigned. Setup also pushes attack, defense or evasion into each
 * StdStatusParam according to that row's mode. With no equipData every derived property falls back
 * to -1, 0 or an empty string, so Setup blanks the display instead of failing.
 */
using LanbeTix.Gfx;
using LanbeTix;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 装備ステータス.
	/// </summary>
	public class StdEquipStatus : LayoutUGUIScriptBase
	{
		// 装備名称テキスト
		[SerializeField] protected Text m_equipName;
		// スキル名称テキスト
		[SerializeField] protected Text m_skillName;
		// トレーニング名称テキスト
		[SerializeField] protected Text m_trainingName;
		// パラメータのリスト
		[SerializeField] protected List<StdStatusParam> m_paramList;

		/// <summary> 装備データ </summary>
		public NetOwnEquipData equipData { get; set; }

		/// <summary> データID </summary>
		public long dataID
		{
			// -1 stands for "no equipment" here and in equipID, because real IDs are read straight
			// from equipData.
			get { return (equipData != null) ? equipData.dataID : -1L; }
		}

		/// <summary> 装備ID </summary>
		public int equipID
		{
			get { return (equipData != null) ? equipData.id : -1; }
		}

		/// <summary> 装備VER </summary>
		public int equipVersion
		{
			// Unlike the IDs, a missing version falls back to 0, and the name text shows it as the
			// level.
			get { return (equipData != null) ? equipData.version : 0; }
		}

		/// <summary> テキスト </summary>
		public string equipNameText
		{
			get
			{
				if (equipData != null)
				{
					// For example, id 12, dataID 3456 and version 2 give "装備名:12, 3456, Lv.2".
					return $"装備名:{equipID}, {dataID}, Lv.{equipVersion}";
				}
				return string.Empty;
			}
		}

		/// <summary> テキスト </summary>
		public string skillNameText
		{
			get { return equipData != null ? $"TODO.スキル名:{equipID}" : string.Empty; }
		}

		/// <summary> テキスト </summary>
		public string trainingNameText
		{
			get { return equipData != null ? $"TODO.トレーニング名:{equipID}" : string.Empty; }
		}

		/// <summary> 攻撃 </summary>
		public int attack
		{
			get { return (equipData != null) ? (int)equipData.attack : 0; }
		}

		/// <summary> 防御 </summary>
		public int defense
		{
			get { return (equipData != null) ? (int)equipData.defense : 0; }
		}

		/// <summary> 回避 </summary>
		public int evasion
		{
			get { return (equipData != null) ? (int)equipData.evasion : 0; }
		}

		/// <summary> 初期化. </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}

		/// <summary>
		/// セットアップ.
		/// </summary>
		public virtual void Setup()
		{
			// Each label is optional in the prefab, so an unassigned Text is simply skipped.
			if (m_equipName != null)
			{
				m_equipName.text = equipNameText;
			}
			if (m_skillName != null)
			{
				m_skillName.text = skillNameText;
			}
			if (m_trainingName != null)
			{
				m_trainingName.text = trainingNameText;
			}
			if (m_paramList != null)
			{
				for (int i = 0; i < m_paramList.Count; i++)
				{
					var param = m_paramList[i];
					// Rows whose mode is HP, or any mode other than these three, get no number and
					// keep whatever they last showed.
					if (param.mode == StdStatusParam.Param.Attack)
					{
						param.SetNumber(attack);
					}
					else if (param.mode == StdStatusParam.Param.Defense)
					{
						param.SetNumber(defense);
					}
					else if (param.mode == StdStatusParam.Param.Evasion)
					{
						param.SetNumber(evasion);
					}
				}
			}
		}
	}
}
