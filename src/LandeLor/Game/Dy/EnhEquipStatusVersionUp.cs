/*
 * Status panel for a version-up: shows current and next equipment icons and rarities, the next and
 * maximum version, skill and training levels, and the change in attack, defense and evasion. Setup
 * first resolves the current and next level entries from the owned equipData, looking up the
 * item's version and version + 1 in the database for its item type, and then fills each assigned
 * widget. Initialize awaits each variable parameter's own initialisation one by one, calls Setup,
 * and only then sets isInitialized, so callers can poll it. When level data is missing the getters
 * fall back to -1, rarity D or 0, so Setup still fills every widget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class EnhEquipStatusVersionUp : StdEquipStatus
	{
		[SerializeField] private EquipIcon m_prevEquipIcon;
		[SerializeField] private EquipIcon m_nextEquipIcon;
		[SerializeField] private RarityIcon m_prevRarityIcon;
		[SerializeField] private RarityIcon m_nextRarityIcon;
		[SerializeField] private NumberBase m_nextLv;
		[SerializeField] private NumberBase m_maxLv;
		[SerializeField] private NumberBase m_nextSkillLv;
		[SerializeField] private NumberBase m_maxSkillLv;
		[SerializeField] private NumberBase m_nextTrainingLv;
		[SerializeField] private NumberBase m_maxTrainingLv;

		private EquipLvData m_prevEquipData;
		private EquipLvData m_nextEquipData;

		private bool m_isInitialized;

		public bool isInitialized { get { return m_isInitialized; } }
		public int prevEquipID { get { if (m_prevEquipData != null) { return m_prevEquipData.id; } return -1; } }
		public int nextEquipID { get { if (m_nextEquipData != null) { return m_nextEquipData.id; } return -1; } }

		/// <summary>
		/// Falls back to rarity D when no level entry was found.
		/// </summary>
		public DyConst.Rarity prevRarity { get { if (m_prevEquipData != null) { return (DyConst.Rarity)m_prevEquipData.rarity; } return DyConst.Rarity.D; } }
		public DyConst.Rarity nextRarity { get { if (m_nextEquipData != null) { return (DyConst.Rarity)m_nextEquipData.rarity; } return DyConst.Rarity.D; } }

		public int nextVersion { get { if (m_nextEquipData != null) { return m_nextEquipData.version; } return 0; } }
		/// <summary>
		/// Maximum values come from the current level entry, while next values come from the next
		/// level entry.
		/// </summary>
		public int maxVersion { get { if (m_prevEquipData != null) { return m_prevEquipData.maxVersion; } return 0; } }

		public int nextSkillLv { get { if (m_nextEquipData != null) { return m_nextEquipData.skillLv; } return 0; } }
		public int maxSkillLv { get { if (m_prevEquipData != null) { return m_prevEquipData.skillMaxLv; } return 0; } }
		public int nextTrainingLv { get { if (m_nextEquipData != null) { return m_nextEquipData.trainingLv; } return 0; } }
		public int maxTrainingLv { get { if (m_prevEquipData != null) { return m_prevEquipData.trainingMaxLv; } return 0; } }

		public int nextAttack { get { if (m_nextEquipData != null) { return (int)m_nextEquipData.attack; } return 0; } }
		public int nextDefense { get { if (m_nextEquipData != null) { return (int)m_nextEquipData.defense; } return 0; } }
		public int nextEvasion { get { if (m_nextEquipData != null) { return (int)m_nextEquipData.evasion; } return 0; } }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}

		public void Initialize()
		{
			StartCoroutine(Co_Initialize());
		}

		private IEnumerator Co_Initialize()
		{
			// Entries that are not StdStatusParamVar are skipped. The others are initialised
			// strictly in list order.
			for (int i = 0; i < m_paramList.Count; ++i)
			{
				StdStatusParamVar param = m_paramList[i] as StdStatusParamVar;
				if (param == null) { continue; }
				yield return StartCoroutine(param.Co_Initialize());
			}
			Setup();
			m_isInitialized = true;
		}

		public override void Setup()
		{
			// Must run before the getters below read m_prevEquipData and m_nextEquipData, because
			// it replaces both.
			UpdateEquipData();
			base.Setup();

			if (m_prevEquipIcon != null) { m_prevEquipIcon.SetEnable(true); m_prevEquipIcon.SetEquipment(prevEquipID); }
			if (m_nextEquipIcon != null) { m_nextEquipIcon.SetEnable(true); m_nextEquipIcon.SetEquipment(nextEquipID); }

			if (m_prevRarityIcon != null) { m_prevRarityIcon.SetRarity(prevRarity); }
			if (m_nextRarityIcon != null) { m_nextRarityIcon.SetRarity(nextRarity); }

			if (m_nextLv != null) { m_nextLv.SetNumber(nextVersion); }
			if (m_maxLv != null) { m_maxLv.SetNumber(maxVersion); }
			if (m_nextSkillLv != null) { m_nextSkillLv.SetNumber(nextSkillLv); }
			if (m_maxSkillLv != null) { m_maxSkillLv.SetNumber(maxSkillLv); }
			if (m_nextTrainingLv != null) { m_nextTrainingLv.SetNumber(nextTrainingLv); }
			if (m_maxTrainingLv != null) { m_maxTrainingLv.SetNumber(maxTrainingLv); }

			if (m_paramList != null)
			{
				for (int i = 0; i < m_paramList.Count; ++i)
				{
					StdStatusParamVar param = m_paramList[i] as StdStatusParamVar;
					if (param == null) { continue; }

					// The variation is the next stat minus the current stat from the base class.
					// For example, next attack 120 and attack 100 give +20. Parameters in other
					// modes keep their value.
					if (param.mode == StdStatusParam.Param.Attack)
					{ param.SetVariationValue(nextAttack - attack); }
					else if (param.mode == StdStatusParam.Param.Defense)
					{ param.SetVariationValue(nextDefense - defense); }
					else if (param.mode == StdStatusParam.Param.Evasion)
					{ param.SetVariationValue(nextEvasion - evasion); }
				}
			}
		}

		/// <summary>
		/// Clears both entries first, so a missing equipData or an item type outside the four
		/// handled cases leaves them null and the getters return their fallbacks.
		/// </summary>
		private void UpdateEquipData()
		{
			m_prevEquipData = null;
			m_nextEquipData = null;
			if (equipData != null)
			{
				// The item type is derived from the equipment ID alone and selects which database
				// table to query.
				DyConst.ItemType type = DyConst.GetItemType((int)equipData.id);
				switch (type)
				{
				case DyConst.ItemType.Weapon:
					m_prevEquipData = Database.Instance.weapon.GetLvData((int)equipData.id, (int)equipData.version);
					m_nextEquipData = Database.Instance.weapon.GetLvData((int)equipData.id, (int)equipData.version + 1);
					break;
				case DyConst.ItemType.Dress:
					m_prevEquipData = Database.Instance.dress.GetLvData((int)equipData.id, (int)equipData.version);
					m_nextEquipData = Database.Instance.dress.GetLvData((int)equipData.id, (int)equipData.version + 1);
					break;
				case DyConst.ItemType.Accessory:
					m_prevEquipData = Database.Instance.accessory.GetLvData((int)equipData.id, (int)equipData.version);
					m_nextEquipData = Database.Instance.accessory.GetLvData((int)equipData.id, (int)equipData.version + 1);
					break;
				case DyConst.ItemType.Wing:
					m_prevEquipData = Database.Instance.wing.GetLvData((int)equipData.id, (int)equipData.version);
					m_nextEquipData = Database.Instance.wing.GetLvData((int)equipData.id, (int)equipData.version + 1);
					break;
				}
			}
		}
	}
}
