/*
 * Fills one gacha-list row with an equipment item's rarity, weapon category, names and two pairs
 * of min/max stat numbers. InitializeFromLayout must run before UpdateDisplay, because it finds
 * the two switchable views and builds the rarity and parameter-icon UV tables that UpdateDisplay
 * indexes. Setting equipID loads a level-1 record and a record at that entry's maxVersion. Every
 * read-only property derives its value from those two records, falling back to empty text, -1, 0,
 * WeaponType.Off or rarity D. UpdateDisplay pushes these values into whichever serialized widgets
 * are assigned, showing attack and finisher power for weapons and defense and evasion for dresses.
 * The two OnClick methods forward the finisher or crystal skill ID to the assigned callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// ガチャ一覧用装備数値表示パラメーター.
	/// </summary>
	public class GchTpGachaListItemParam : UIObject {
		[SerializeField]
		RawImageEx m_uiRarity;
		[SerializeField]
		WeaponCategoryIcon m_uiWeaponCat;
		[SerializeField]
		Text m_uiEquipName;
		[SerializeField]
		Text m_uiTrainingName;
		[SerializeField]
		Text m_uiFinisherName;
		[SerializeField]
		Text m_uiCrystalSkillName;
		[SerializeField]
		RawImageEx m_uiParamIcon_00;
		[SerializeField]
		RawImageEx m_uiParamIcon_01;
		[SerializeField]
		ManualNumberDigit m_uiParam_00_A;
		[SerializeField]
		ManualNumberDigit m_uiParam_00_B;
		[SerializeField]
		ManualNumberDigit m_uiParam_01_A;
		[SerializeField]
		ManualNumberDigit m_uiParam_01_B;
		/// <summary>
		/// Rarity UV rects indexed by rarity minus one; null until InitializeFromLayout fills it,
		/// and UpdateDisplay reads it without a null check.
		/// </summary>
		Rect[] m_rarityUVs;
		/// <summary>
		/// Icon UV rects indexed by (int)ParamType, also filled only in InitializeFromLayout.
		/// </summary>
		Rect[] m_paramIconUVs;
		/// <summary>
		/// -1 marks "no equipment"; equipName returns an empty string for it.
		/// </summary>
		int m_equipID = -1;
		/// <summary>
		/// Both views come from the layout and may be null; UpdateDisplay checks for null before
		/// toggling them.
		/// </summary>
		ViewBase m_viewTraining;
		ViewBase m_viewFinisher;

		/// <summary>
		/// パラメーターのタイプ.
		/// </summary>
		private enum ParamType {
			/// <summary>
			/// Member order is the icon index, so Attack uses the "_01" icon and Finisher the "_04"
			/// icon.
			/// </summary>
			Attack,
			Defense,
			Evasion,
			Finisher
		}

		/// <summary>
		///  必殺技詳細のクリック処理.
		/// </summary>
		public Action<int, int> onClickFinisherDetail { get; set; }

		/// <summary>
		///  クリスタルスキル詳細のクリック処理.
		/// </summary>
		public Action<int, int> onClickCrystalSkillDetail { get; set; }


		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_viewTraining = layout.FindViewByExId("sw_top_prm_all_txt1");
			m_viewFinisher = layout.FindViewByExId("sw_top_prm_all_txt2");

			// レアリティデータのUVデータを取得
			StringBuilder work = new StringBuilder(30);
			string fmt = "top_icn_rare_{0:D2}";
			// Five slots, each named by index plus one: slot 0 loads "top_icn_rare_01" and slot 4
			// loads "top_icn_rare_05".
			m_rarityUVs = new Rect[5];
			for (int i = 0; i < m_rarityUVs.Length; ++i) {
				// The builder is cleared so each name is built from scratch rather than appended
				// to the previous one.
				work.Clear();
				work.AppendFormat(fmt, i + 1);
				TexUVData uvData = uvMan.GetUVData(work.ToString());
				if (uvData != null) {
					m_rarityUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else {
					// A name missing from the UV list leaves a zero rect in its slot.
					m_rarityUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			// パラメータアイコンのUVデータを取得
			fmt = "top_prm_list_{0:D2}";
			// One icon per ParamType member, named "top_prm_list_01" through "top_prm_list_04".
			m_paramIconUVs = new Rect[Utility.EnumCount<ParamType>()];
			for (int i = 0; i < m_paramIconUVs.Length; ++i) {
				work.Clear();
				work.AppendFormat(fmt, i + 1);
				TexUVData uvData = uvMan.GetUVData(work.ToString());
				if (uvData != null) {
					m_paramIconUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else {
					m_paramIconUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			return true;
		}

		/// <summary>
		/// 装備ID.
		/// </summary>
		public int equipID {
			get { return m_equipID; }
			// Both records are cleared first, so an unknown ID leaves both null and every stat
			// property returns 0.
			set {
				m_equipID = value;
				minVerEquipData = null;
				maxVerEquipData = null;

				minVerEquipData = DyUtility.GetEquipLvData(m_equipID, 1);
				if (minVerEquipData != null) {
					// The max record is looked up only when level 1 exists; for example, if level
					// 1 has maxVersion 5, the max values come from the record fetched with 5.
					maxVerEquipData = DyUtility.GetEquipLvData(m_equipID, minVerEquipData.maxVersion);
				}
			}
		}

		/// <summary>
		/// 装備タイプ.
		/// </summary>
		public DyConst.EquipmentType equipType {
			// Recomputed from equipID on every read, and UpdateDisplay reads it up to six times.
			get { return DyUtility.GetEquipType(equipID); }
		}

		/// <summary>
		/// 最小能力値の情報.
		/// </summary>
		public EquipLvData minVerEquipData { get; private set; }

		/// <summary>
		/// 最大能力値の情報.
		/// </summary>
		public EquipLvData maxVerEquipData { get; private set; }

		/// <summary>
		/// 装備名.
		/// </summary>
		public string equipName {
			get {
				return (equipID != -1) ? DyUtility.GetItemName(equipID) : string.Empty;
			}
		}

		/// <summary>
		/// トレーニング名.
		/// </summary>
		public string trainingName {
			get {
				// Only dress data carries a training ID, so weapons and unknown items get empty
				// text.
				DressLvData dr = minVerEquipData as DressLvData;
				if (dr != null) {
					return DyUtility.GetTrainingName(dr.trainingID);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// フィニッシャー名.
		/// </summary>
		public string finisherName {
			get {
				WeaponLvData wp = minVerEquipData as WeaponLvData;
				if (wp != null) {
					return DyUtility.GetSkillName(wp.skillID, false);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// クリスタルスキル名.
		/// </summary>
		public string crystalSkillName {
			get {
				var dr = minVerEquipData as DressLvData;
				if (dr != null) {
					// The crystal skill is reached through the training record's skill_id; it is
					// empty when the item is not a dress or the training record is absent.
					var tr = Database.Instance.training.GetTrainingData(dr.trainingID);
					if (tr != null) {
						return DyUtility.GetSkillName(tr.skill_id, false);
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// レアリティ.
		/// </summary>
		public DyConst.Rarity rarity {
			// With no level-1 record the rarity falls back to D.
			get { return (minVerEquipData != null) ? (DyConst.Rarity)minVerEquipData.rarity : DyConst.Rarity.D; }
		}

		/// <summary>
		/// Returns -1 for anything that is not weapon data, and OnClick_FinisherDetail passes that
		/// -1 on unchanged.
		/// </summary>
		public int finisherID {
			get {
				WeaponLvData wp = minVerEquipData as WeaponLvData;
				if (wp != null) {
					return wp.skillID;
				}
				return -1;
			}
		}

		/// <summary>
		/// Mirrors crystalSkillName, returning -1 where that property returns empty text.
		/// </summary>
		public int crystalSkillID {
			get {
				var dr = minVerEquipData as DressLvData;
				if (dr != null) {
					var tr = Database.Instance.training.GetTrainingData(dr.trainingID);
					if (tr != null) {
						return tr.skill_id;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// 武器タイプ.
		/// </summary>
		public WeaponType weaponCategory {
			get {
				WeaponLvData wp = minVerEquipData as WeaponLvData;
				if (wp != null) {
					return wp.weaponType;
				}
				return WeaponType.Off;
			}
		}

		/// <summary>
		/// 攻撃力(最小).
		/// </summary>
		public int minAttack {
			get { return (minVerEquipData != null) ? (int)minVerEquipData.attack : 0; }
		}

		/// <summary>
		/// 攻撃力(最大).
		/// </summary>
		public int maxAttack {
			get { return (maxVerEquipData != null) ? (int)maxVerEquipData.attack : 0; }
		}

		/// <summary>
		/// 防御力(最小).
		/// </summary>
		public int minDefense {
			get { return (minVerEquipData != null) ? (int)minVerEquipData.defense : 0; }
		}

		/// <summary>
		/// 防御力(最大).
		/// </summary>
		public int maxDefense {
			get { return (maxVerEquipData != null) ? (int)maxVerEquipData.defense : 0; }
		}

		/// <summary>
		/// 回避力(最小).
		/// </summary>
		public int minEvasion {
			get { return (minVerEquipData != null) ? (int)minVerEquipData.evasion : 0; }
		}

		/// <summary>
		/// 回避力(最大).
		/// </summary>
		public int maxEvasion {
			get { return (maxVerEquipData != null) ? (int)maxVerEquipData.evasion : 0; }
		}

		/// <summary>
		/// 奥義威力(最小).
		/// </summary>
		public int minFinisherPower {
			get {
				WeaponLvData wp = minVerEquipData as WeaponLvData;
				if (wp != null) {
					return (int)wp.finisherPower;
				}
				return 0;
			}
		}

		/// <summary>
		/// 奥義威力(最大).
		/// </summary>
		public int maxFinisherPower {
			get {
				// Read from the max record, so if only the max lookup failed this is 0 even though
				// the min value is set.
				WeaponLvData wp = maxVerEquipData as WeaponLvData;
				if (wp != null) {
					return (int)wp.finisherPower;
				}
				return 0;
			}
		}

		/// <summary>
		/// 表示更新.
		/// </summary>
		public void UpdateDisplay() {
			// トレーニング/必殺技の表示切替
			if (m_viewTraining != null) {
				// The training view shows only for dresses and the finisher view only for weapons;
				// any other type hides both.
				m_viewTraining.enabled = equipType == DyConst.EquipmentType.Dress;
			}
			if (m_viewFinisher != null) {
				m_viewFinisher.enabled = equipType == DyConst.EquipmentType.Weapon;
			}

			// レアリティデータのUVを設定
			if (m_uiRarity != null) {
				// The rarity value minus one is clamped into the table: rarity 3 gives index 2, a
				// value of 0 or below gives 0, and anything above 5 gives 4.
				int idx = Mathf.Clamp((int)rarity - 1, 0, m_rarityUVs.Length - 1);
				m_uiRarity.uvRect = m_rarityUVs[idx];
			}

			// 武器タイプを設定
			if (m_uiWeaponCat != null) {
				m_uiWeaponCat.SetCategory(weaponCategory);
			}

			// 装備のテキストを設定
			if (m_uiEquipName != null) {
				m_uiEquipName.text = equipName;
			}
			if (m_uiTrainingName != null) {
				m_uiTrainingName.text = trainingName;
			}
			if (m_uiFinisherName != null) {
				m_uiFinisherName.text = finisherName;
			}
			if (m_uiCrystalSkillName != null) {
				m_uiCrystalSkillName.text = crystalSkillName;
			}

			// パラメータのアイコンを設定
			if (m_uiParamIcon_00 != null) {
				// Types other than weapon and dress leave the icon as it was.
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParamIcon_00.uvRect = m_paramIconUVs[(int)ParamType.Attack];
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParamIcon_00.uvRect = m_paramIconUVs[(int)ParamType.Defense];
					break;
				}
			}
			if (m_uiParamIcon_01 != null) {
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParamIcon_01.uvRect = m_paramIconUVs[(int)ParamType.Finisher];
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParamIcon_01.uvRect = m_paramIconUVs[(int)ParamType.Evasion];
					break;
				}
			}

			// 装備のパラメータを設定
			if (m_uiParam_00_A != null) {
				// Row 0 shows min (A) and max (B) attack or defense, and row 1 shows finisher
				// power or evasion; other types keep the previous numbers.
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParam_00_A.SetNumber(minAttack, false);
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParam_00_A.SetNumber(minDefense, false);
					break;
				}
			}
			if (m_uiParam_00_B != null) {
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParam_00_B.SetNumber(maxAttack, false);
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParam_00_B.SetNumber(maxDefense, false);
					break;
				}
			}
			if (m_uiParam_01_A != null) {
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParam_01_A.SetNumber(minFinisherPower, false);
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParam_01_A.SetNumber(minEvasion, false);
					break;
				}
			}
			if (m_uiParam_01_B != null) {
				switch (equipType) {
				case DyConst.EquipmentType.Weapon:
					m_uiParam_01_B.SetNumber(maxFinisherPower, false);
					break;
				case DyConst.EquipmentType.Dress:
					m_uiParam_01_B.SetNumber(maxEvasion, false);
					break;
				}
			}
		}

		/// <summary>
		/// 必殺技詳細処理.
		/// </summary>
		public void OnClick_FinisherDetail() {
			if (onClickFinisherDetail != null) {
				// Passes finisherID and a fixed second argument of 1.
				onClickFinisherDetail(finisherID, 1);
			}
		}

		/// <summary>
		/// クリスタルスキル詳細処理.
		/// </summary>
		public void OnClick_CrystalSkillDetail() {
			if (onClickCrystalSkillDetail != null) {
				// Passes crystalSkillID, which is -1 when no training record is found, and a fixed
				// 1.
				onClickCrystalSkillDetail(crystalSkillID, 1);
			}
		}
	}
}
