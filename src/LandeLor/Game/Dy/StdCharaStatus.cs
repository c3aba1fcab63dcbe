/*
 * Shows a character's level, first name and four combat totals on a layout, and a subclass adds
 * per-stat variation values. Data arrives through statusData, or through characterData, which
 * extracts its status. The getters turn missing data into defaults, and Setup copies them into the
 * text fields and the StdStatusParam entries.
 */
using System.Collections.Generic;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using App = LandeLor.Game;
using LandeLor.Game;
using LandeLor.Game.Common;
using System.Collections;

namespace LandeLor.Game.Dy
{
	public class StdCharaStatus : LayoutUGUIScriptBase
	{
		[SerializeField]
		protected Text m_characterLevel;
		[SerializeField]
		protected Text m_characterName;
		[SerializeField]
		protected List<StdStatusParam> m_paramList;

		/// <summary>
		/// Write-only: a null value clears statusData. Neither setter refreshes the display, so
		/// Setup has to run again.
		/// </summary>
		public CharacterData characterData
		{
			set
			{
				this.statusData = null;
				if (value != null)
				{
					this.statusData = value.status;
				}
			}
		}
		public CharacterStatusData statusData
		{
			get;
			set;
		}

		/// <summary>
		/// With no status data the numeric getters return 0, except characterID, which returns -1;
		/// characterName returns an empty string.
		/// </summary>
		public int characterID
		{
			get
			{
				if (this.statusData != null)
				{
					return this.statusData.characterID;
				}
				return -1;
			}
		}

		public string characterName
		{
			get
			{
				// The name also needs the Database singleton; if it is absent, the name is empty
				// even when status data is present.
				if (this.statusData != null && LanbeTix.SingletonBehaviour<Database>.Instance != null)
				{
					return LanbeTix.SingletonBehaviour<Database>.Instance.chara.GetFirstName(this.characterID);
				}
				return string.Empty;
			}
		}

		public int characterLevel
		{
			get
			{
				if (this.statusData != null)
				{
					return this.statusData.characterLv;
				}
				return 0;
			}
		}

		public int hp
		{
			get
			{
				if (this.statusData != null)
				{
					return (int)this.statusData.totalHP;
				}
				return 0;
			}
		}

		public int attack
		{
			get
			{
				if (this.statusData != null)
				{
					return (int)this.statusData.totalAttack;
				}
				return 0;
			}
		}

		public int defense
		{
			get
			{
				if (this.statusData != null)
				{
					return (int)this.statusData.totalDefense;
				}
				return 0;
			}
		}

		public int evasion
		{
			get
			{
				if (this.statusData != null)
				{
					return (int)this.statusData.totalEvasion;
				}
				return 0;
			}
		}

		/// <summary>
		/// Fills the display as soon as the layout is initialized and returns true without checking
		/// the base result.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.Setup();
			return true;
		}

		public virtual void Setup()
		{
			if (this.m_characterLevel != null)
			{
				// A level of 12 shows as "Lv.12"; with no data the label shows "Lv.0".
				this.m_characterLevel.text = "Lv." + this.characterLevel;
			}
			if (this.m_characterName != null)
			{
				this.m_characterName.text = this.characterName;
			}
			if (this.m_paramList != null)
			{
				for (int i = 0; i < this.m_paramList.Count; i++)
				{
					StdStatusParam stdStatusParam = this.m_paramList[i];
					// Each entry receives the total matching its mode; entries with any other mode
					// are left unchanged.
					if (stdStatusParam.mode == StdStatusParam.Param.HP)
					{
						stdStatusParam.SetNumber(this.hp);
					}
					else if (stdStatusParam.mode == StdStatusParam.Param.Attack)
					{
						stdStatusParam.SetNumber(this.attack);
					}
					else if (stdStatusParam.mode == StdStatusParam.Param.Defense)
					{
						stdStatusParam.SetNumber(this.defense);
					}
					else if (stdStatusParam.mode == StdStatusParam.Param.Evasion)
					{
						stdStatusParam.SetNumber(this.evasion);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds variation values shown next to the totals, plus a coroutine-driven initialization whose
	/// progress is exposed through isInitializing and isInitialized.
	/// </summary>
	public class StdCharaStatusVar : StdCharaStatus
	{
		private bool m_isInitializing;
		private bool m_isInitialized;

		/// <summary>
		/// Set these before calling Setup, the only place they are read. ClearVariationValues zeros
		/// them without refreshing the display.
		/// </summary>
		public int variationHP;
		public int variationAttack;
		public int variationDefense;
		public int variationEvasion;

		public bool isInitializing
		{
			get
			{
				return this.m_isInitializing;
			}
		}
		public bool isInitialized
		{
			get
			{
				return this.m_isInitialized;
			}
		}
		public void Initialize()
		{
			base.StartCoroutine(this.Co_Initialize());
		}

		/// <summary>
		/// Waits for each StdStatusParamVar's initialization in list order, skipping plain entries.
		/// isInitialized becomes true only after the last one finishes.
		/// </summary>
		public IEnumerator Co_Initialize()
		{
			this.m_isInitializing = true;
			for (int i = 0; i < this.m_paramList.Count; i++)
			{
				StdStatusParamVar param = this.m_paramList[i] as StdStatusParamVar;
				if (param == null)
				{
					continue;
				}
				yield return base.StartCoroutine(param.Co_Initialize());
			}
			this.m_isInitializing = false;
			this.m_isInitialized = true;
		}

		public void ClearVariationValues()
		{
			this.variationHP = 0;
			this.variationAttack = 0;
			this.variationDefense = 0;
			this.variationEvasion = 0;
		}

		public override void Setup()
		{
			// Base numbers are written first, then only StdStatusParamVar entries get the
			// variation for their mode.
			base.Setup();
			if (this.m_paramList != null)
			{
				for (int i = 0; i < this.m_paramList.Count; i++)
				{
					StdStatusParamVar stdStatusParamVar = this.m_paramList[i] as StdStatusParamVar;
					if (stdStatusParamVar == null)
					{
						continue;
					}
					if (stdStatusParamVar.mode == StdStatusParam.Param.HP)
					{
						stdStatusParamVar.SetVariationValue(this.variationHP);
					}
					else if (stdStatusParamVar.mode == StdStatusParam.Param.Attack)
					{
						stdStatusParamVar.SetVariationValue(this.variationAttack);
					}
					else if (stdStatusParamVar.mode == StdStatusParam.Param.Defense)
					{
						stdStatusParamVar.SetVariationValue(this.variationDefense);
					}
					else if (stdStatusParamVar.mode == StdStatusParam.Param.Evasion)
					{
						stdStatusParamVar.SetVariationValue(this.variationEvasion);
					}
				}
			}
		}
	}
}
