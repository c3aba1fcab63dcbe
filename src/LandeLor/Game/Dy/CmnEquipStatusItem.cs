/*
 * Shows one piece of equipment (weapon, dress, accessory or wing) as a status card, optionally
 * next to its state after a version or grade up. Callers set useType, equipData and nextEquipData.
 * Co_Restart then initializes each parameter row, loads the extra power item under its attach
 * point and calls UpdateDisplay. UpdateDisplay first picks layout variants by equipment kind and
 * useType, then fills icons, version digits, texts, power and parameter rows, and derives
 * special-effect values from the database. The detail button part in this namespace calls
 * OnClick_Detail, which passes skill or training IDs and levels to the two callbacks; Co_Clear
 * releases what Co_Restart created.
 */
namespace LandeLor.Game.Dy
{
	public class CmnEquipStatusItem : UIObject
	{
		/// <summary>ステータス値を置くアタッチポイント.</summary>
		[UnityEngine.SerializeField] UnityEngine.RectTransform	m_attachAfterPower	= null;
		/// <summary>武器カテゴリアイコン.</summary>
		[UnityEngine.SerializeField] WeaponCategoryIcon			m_uiWeaponCatIcon	= null;
		/// <summary>レアリティアイコン.</summary>
		[UnityEngine.SerializeField] RarityIcon					m_uiRarityIcon		= null;
		/// <summary>現在のバージョン番号イメージ.</summary>
		[UnityEngine.SerializeField] LanbeTix.Gfx.RawImageEx		m_uiCrntVersion		= null;
		/// <summary>バージョンアップ後のバージョン番号イメージ.</summary>
		[UnityEngine.SerializeField] LanbeTix.Gfx.RawImageEx		m_uiNextVersion		= null;
		/// <summary>装備名テキスト.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text		m_uiName			= null;
		/// <summary>必殺技テキスト.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text		m_uiFinisherName	= null;
		/// <summary>トレーニングテキスト.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text		m_uiTrainingName	= null;
		/// <summary>戦力に発動している数字.</summary>
		[UnityEngine.SerializeField] ManualNumberDigit			m_uiPower			= null;
		/// <summary>パラメータリスト.</summary>
		[UnityEngine.SerializeField] System.Collections.Generic.List<StatusParamVar>	m_paramList		= null;
		/// <summary>特殊効果アイコン.</summary>
		[UnityEngine.SerializeField] SpecialEffectIcon			m_uiSpecialEffect	= null;
		/// <summary> 戦力後半面生成.</summary>
		private CmnValuePlusItem m_afterPowerVar;

		/// <summary>
		/// Switch-table layout nodes found by ID in InitializeFromLayout; SwitchUsageByEquipID
		/// picks a variant on each by passing one index as both arguments of
		/// StartSiblingAnimGoStop.
		/// </summary>
		private LanbeTix.Gfx.AbsoluteLayout m_animUseSwitchAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animVersionUpSwitchAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animVersionUpInAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animDetailSwitchAbs;
		private LanbeTix.Gfx.AbsoluteLayout m_animTrainingSwitchAbs;
		/// <summary>
		/// SwitchUsageByEquipID sets these enabled flags from useType, and UpdateDisplay later
		/// reads m_viewVersionUp.enabled to decide whether to play the intro animation.
		/// </summary>
		private LanbeTix.Gfx.ViewBase m_viewVersionUp;
		private LanbeTix.Gfx.ViewBase m_viewGradeUp;

		/// <summary>必殺技の詳細確認時.</summary>
		public System.Action<int, int> onClickDetailFinisher { get; set; }
		/// <summary>トレーニングの詳細確認時.</summary>
		public System.Action<int, int> onClickDetailTraining { get; set; }

		/// <summary>
		/// Each table holds ten UV rectangles, one per version digit. They are filled in
		/// InitializeFromLayout and indexed directly by equipVer and equipNextVer in UpdateDisplay,
		/// so those values must lie in 0..9.
		/// </summary>
		private UnityEngine.Rect[] m_crntVerUVs = null;
		private UnityEngine.Rect[] m_nextVerUVs = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animUseSwitchAbs = layout.FindViewByExId("swtbl_item_equipment_prm_main_prm1") as LanbeTix.Gfx.AbsoluteLayout;
			m_animVersionUpSwitchAbs = layout.FindViewByExId("swtbl_item_equipment_ver_up_up") as LanbeTix.Gfx.AbsoluteLayout;
			m_animVersionUpInAbs = layout.FindViewByExId("sw_item_equipment_ver_up_anim_prm") as LanbeTix.Gfx.AbsoluteLayout;
			m_animDetailSwitchAbs = layout.FindViewByExId("swtbl_item_equipment_btn_det_btn_det") as LanbeTix.Gfx.AbsoluteLayout;
			m_animTrainingSwitchAbs = layout.FindViewByExId("swtbl_item_equipment_prm2_dress_training_training") as LanbeTix.Gfx.AbsoluteLayout;
			m_viewVersionUp = layout.FindViewByExId("root_item_equipment_prm_ver_up");
			m_viewGradeUp = layout.FindViewByExId("root_item_equipment_prm_grade_up");

			// One builder is reused for all twenty lookups and cleared before each name is
			// formatted.
			var sb = new System.Text.StringBuilder(30);
			m_crntVerUVs = new UnityEngine.Rect[10];
			for (int i = 0; i < 10; i++)
			{
				sb.Clear();
				// The index is zero-padded to two digits, so i = 3 gives the sprite name
				// item_ver_num_03.
				sb.AppendFormat("item_ver_num_{0:D2}", i);
				var uvData = uvMan.GetUVData(sb.ToString());
				if (uvData != null)
				{
					m_crntVerUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					// A missing UV entry stores an empty rectangle rather than leaving a gap, so
					// UpdateDisplay can still index that digit.
					m_crntVerUVs[i] = new UnityEngine.Rect(0f, 0f, 0f, 0f);
				}
			}
			m_nextVerUVs = new UnityEngine.Rect[10];
			for (int i = 0; i < 10; i++)
			{
				sb.Clear();
				// Same scheme for the after-upgrade digits, e.g. i = 3 gives item_ver_num_up_03.
				sb.AppendFormat("item_ver_num_up_{0:D2}", i);
				var uvData = uvMan.GetUVData(sb.ToString());
				if (uvData != null)
				{
					m_nextVerUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
				else
				{
					m_nextVerUVs[i] = new UnityEngine.Rect(0f, 0f, 0f, 0f);
				}
			}

			return true;
		}

		/// <summary>
		/// 再生成.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end of the coroutine; Co_Clear brackets its work
			// the same way.
			AddRefreshCount();

			//	パラメータを初期化して行く
			for (int i = 0; i < m_paramList.Count; ++i)
			{
				var param = m_paramList[i];
				// Each row finishes its own initialization before the next one starts, and all of
				// them finish before UpdateDisplay writes numbers into them.
				yield return StartCoroutine(param.Co_Initialize());
			}

			//	戦力後半面生成.
			yield return StartCoroutine(Co_SetupAfterPower());

			//	再表示.
			UpdateDisplay();

			SubRefreshCount();
		}

		/// <summary>
		/// 消去要求.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();

			for (int i = 0; i < m_paramList.Count; ++i)
			{
				var param = m_paramList[i];
				yield return StartCoroutine(param.Co_Clear());
			}

			// m_afterPowerVar is set only when an attach point exists, so this guard covers cards
			// without one. Nulling it lets a later Co_Restart load a fresh item, and UpdateDisplay
			// skips it in the meantime.
			if (m_afterPowerVar != null)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(Common.UIAssetManager.Type.CmnValuePlusItem, m_afterPowerVar.gameObject);
				m_afterPowerVar = null;
			}

			SubRefreshCount();
		}

		/// <summary> 戦力生成.</summary>
		private System.Collections.IEnumerator Co_SetupAfterPower()
		{
			// Without an attach point nothing is loaded and m_afterPowerVar stays null, which
			// UpdateDisplay tolerates.
			if (m_attachAfterPower != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(Common.UIAssetManager.Type.CmnValuePlusItem, prefab => {
					m_afterPowerVar = prefab.GetComponent<CmnValuePlusItem>();
				}, true));

				// アタッチポイントの設定.
				var attachAbs = layoutRuntime.FindViewBase(m_attachAfterPower) as LanbeTix.Gfx.AbsoluteLayout;
				// This runs after the load coroutine has finished, so the callback above has
				// already stored the component that gets parented here.
				DyUtility.SetParent(m_attachAfterPower, attachAbs, m_afterPowerVar.transform, false);
			}
		}

		/// <summary>表示タイプ.</summary>
		public UseType useType { get; set; }
		/// <summary>装備データ.</summary>
		public Common.EquipLvData equipData { get; set; }
		/// <summary>バージョンアップ後の装備データ.</summary>
		public Common.EquipLvData nextEquipData { get; set; }

		/// <summary> 装備名 </summary>
		public string equipName
		{
			get
			{
				if (equipData != null)
				{	return DyUtility.GetItemName(equipID);	}
				return string.Empty;
			}
		}
		/// <summary> 装備ID </summary>
		public int equipID
		{
			get
			{
				if (equipData != null)
				{	return equipData.id;	}
				return -1;
			}
		}
		/// <summary> バージョン </summary>
		public int equipVersion
		{
			get
			{
				if (equipData != null)
				{	return equipData.version;	}
				// Falls back to 1, while equipVer falls back to 0 for the same missing data.
				// UpdateEquipEffect queries with this one, and UpdateDisplay uses equipVer for the
				// UV lookup.
				return 1;
			}
		}
		/// <summary> 種別 </summary>
		public DyConst.EquipmentType equipType
		{
			get
			{
				// Any item type not listed is reported as a weapon, which OnClick_Detail then
				// treats like one.
				switch (DyConst.GetItemType(equipID))
				{
					case DyConst.ItemType.Weapon:	return DyConst.EquipmentType.Weapon;
					case DyConst.ItemType.Dress:	return DyConst.EquipmentType.Dress;
					case DyConst.ItemType.Accessory:	return DyConst.EquipmentType.Accessory;
					case DyConst.ItemType.Wing:	return DyConst.EquipmentType.Wing;
					default:	return DyConst.EquipmentType.Weapon;
				}
			}
		}
		/// <summary> 武器種別. </summary>
		public Common.WeaponType weaponType
		{
			get
			{
				// Only weapon data carries a weapon type; every other kind yields Off, which
				// disables the category icon.
				var weapon = equipData as Common.WeaponLvData;
				if (weapon != null)
				{	return weapon.weaponType;	}
				return Common.WeaponType.Off;
			}
		}
		/// <summary> レアリティ.</summary>
		public DyConst.Rarity rarity
		{
			get
			{
				if (equipData != null)
				{	return (DyConst.Rarity)equipData.rarity;	}
				return DyConst.Rarity.D;
			}
		}
		/// <summary> 必殺技 </summary>
		public string finisherName
		{
			get
			{
				var weapon = equipData as Common.WeaponLvData;
				if (weapon != null)
				{	return DyUtility.GetSkillName(weapon.skillID, false);	}
				return string.Empty;
			}
		}
		/// <summary> トレーニング </summary>
		public string trainingName
		{
			get
			{
				var dress = equipData as Common.DressLvData;
				if (dress != null)
				{	return DyUtility.GetTrainingName(dress.trainingID);	}
				return string.Empty;
			}
		}
		/// <summary> バージョン </summary>
		public int equipVer
		{
			get
			{
				if (equipData != null)
				{	return equipData.version;	}
				return 0;
			}
		}

		// 武器.

		/// <summary> 必殺技ID </summary>
		public int finisherSkillID
		{
			get
			{
				if (equipData != null)
				{	return equipData.skillID;	}
				return -1;
			}
		}
		/// <summary> 必殺技LV </summary>
		public int finisherSkillLv
		{
			get
			{
				if (equipData != null)
				{	return equipData.skillLv;	}
				return 0;
			}
		}
		/// <summary> 戦力 </summary>
		public int power
		{
			get
			{
				// Power is not stored on the data but computed from the weapon's database row and
				// its version. Non-weapons, missing data or a missing row give 0.
				var weapon = equipData as Common.WeaponLvData;
				if (weapon != null)
				{
					var drWeapon = Common.Database.Instance.weapon.GetDbData(weapon.id);
					if (drWeapon != null)
					{	return Common.Database.Instance.weapon.MakeCurrentSpPower(drWeapon, weapon.version);	}
				}
				return 0;
			}
		}

		// 衣装.

		/// <summary> トレーニングID </summary>
		public int trainingID
		{
			get
			{
				if (equipData != null)
				{	return equipData.trainingID;	}
				return -1;
			}
		}
		/// <summary> トレーニングLV </summary>
		public int trainingLv
		{
			get
			{
				if (equipData != null)
				{	return equipData.trainingLv;	}
				return 0;
			}
		}

		// 装飾品.

		/// <summary>攻撃力.</summary>
		public int attack
		{
			get
			{
				if (equipData != null)
				{	return (int)equipData.attack;	}
				return 0;
			}
		}
		/// <summary>防御力.</summary>
		public int defense
		{
			get
			{
				if (equipData != null)
				{	return (int)equipData.defense;	}
				return 0;
			}
		}
		/// <summary>回避力.</summary>
		public int evasion
		{
			get
			{
				if (equipData != null)
				{	return (int)equipData.evasion;	}
				return 0;
			}
		}
		/// <summary> バージョン </summary>
		public int equipNextVer
		{
			get
			{
				if (nextEquipData != null)
				{	return nextEquipData.version;	}
				return 0;
			}
		}
		/// <summary> 必殺技ID </summary>
		public int nextFinisherSkillID
		{
			get
			{
				if (nextEquipData != null)
				{	return nextEquipData.skillID;	}
				return -1;
			}
		}
		/// <summary> 必殺技LV </summary>
		public int nextfinisherSkillLv
		{
			get
			{
				if (nextEquipData != null)
				{	return nextEquipData.skillLv;	}
				return 0;
			}
		}
		/// <summary> 戦力 </summary>
		public int nextPower
		{
			get
			{
				// Repeats the power calculation on the after-upgrade data, giving the second value
				// passed to the after-power item.
				var weapon = nextEquipData as Common.WeaponLvData;
				if (weapon != null)
				{
					var drWeapon = Common.Database.Instance.weapon.GetDbData(weapon.id);
					if (drWeapon != null)
					{	return Common.Database.Instance.weapon.MakeCurrentSpPower(drWeapon, weapon.version);	}
				}
				return 0;
			}
		}
		/// <summary> トレーニングID </summary>
		public int nextTrainingID
		{
			get
			{
				if (nextEquipData != null)
				{	return nextEquipData.trainingID;	}
				return -1;
			}
		}
		/// <summary> トレーニングLV </summary>
		public int nextTrainingLv
		{
			get
			{
				if (nextEquipData != null)
				{	return nextEquipData.trainingLv;	}
				return 0;
			}
		}
		/// <summary>攻撃力.</summary>
		public int nextAttack
		{
			get
			{
				if (nextEquipData != null)
				{	return (int)nextEquipData.attack;	}
				return 0;
			}
		}
		/// <summary>防御力.</summary>
		public int nextDefense
		{
			get
			{
				if (nextEquipData != null)
				{	return (int)nextEquipData.defense;	}
				return 0;
			}
		}
		/// <summary>回避力.</summary>
		public int nextEvasion
		{
			get
			{
				if (nextEquipData != null)
				{	return (int)nextEquipData.evasion;	}
				return 0;
			}
		}

		/// <summary>
		/// 表示情報適用.
		/// </summary>
		public void UpdateDisplay()
		{
			// 表示切り替え.
			SwitchUsageByEquipID(equipID);

			if (m_uiWeaponCatIcon != null)
			{
				m_uiWeaponCatIcon.SetEnable(weaponType != Common.WeaponType.Off);	// 武器以外は無効.
				m_uiWeaponCatIcon.SetCategory(weaponType);
			}

			if (m_uiRarityIcon != null)
			{	m_uiRarityIcon.SetRarity(rarity);	}

			// バージョン.
			if (m_uiCrntVersion != null)
			{
				// With no data equipVer is 0, which selects the first UV entry.
				m_uiCrntVersion.uvRect = m_crntVerUVs[equipVer];
			}
			if (m_uiNextVersion != null)
			{
				m_uiNextVersion.uvRect = m_nextVerUVs[equipNextVer];
			}

			// テキスト適用.
			if (m_uiName != null)
			{	m_uiName.text = equipName;	}

			if (m_uiFinisherName != null)
			{	m_uiFinisherName.text = finisherName;	}

			if (m_uiTrainingName != null)
			{	m_uiTrainingName.text = trainingName;	}

			// 戦力.
			if (m_uiPower != null)
			{	m_uiPower.SetNumber(power, false);	}

			// パラメータ.
			if (m_paramList != null)
			{
				for (int i = 0; i < m_paramList.Count; ++i)
				{
					var param = m_paramList[i];
					// A row whose mode is not one of the three cases below shows 0 for both
					// values.
					int crntValue = 0;
					int nextValue = 0;

					switch (param.mode)
					{
						case StatusParam.Param.Attack:
							crntValue = attack;
							nextValue = nextAttack;
							break;
						case StatusParam.Param.Defense:
							crntValue = defense;
							nextValue = nextDefense;
							break;
						case StatusParam.Param.Evasion:
							crntValue = evasion;
							nextValue = nextEvasion;
							break;
					}
					// The change variation is always turned on here, unlike the training card,
					// where a public flag controls it.
					param.enableVariation = true;
					param.SetNumber(crntValue, nextValue);
				}
			}

			// 戦力後半面.
			if (m_afterPowerVar != null)
			{
				m_afterPowerVar.isEnable = true;
				// Current and next power go in together, e.g. 1200 and 1350, so one item receives
				// both the before and after values.
				m_afterPowerVar.SetNumber(power, nextPower, false);
			}

			// 特性.
			UpdateEquipEffect();

			// バージョンアップ表示時のみアニメーションさせる.
			if (m_viewVersionUp.enabled == true)
			{
				// SwitchUsageByEquipID set m_viewVersionUp.enabled at the top of this method, so
				// the check reflects the current useType. Only VersionUp and VersionUpResult play
				// the intro; every other use resets to the default label.
				m_animVersionUpInAbs.StartSiblingAnimIn();
			}
			else
			{
				m_animVersionUpInAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			}

		}

		/// <summary>
		/// アニメーションレイアウトの切り替え.
		/// </summary>
		private void SwitchUsageByEquipID(int _equipID)
		{
			// パーツ固有のレイアウト切替(武器、衣装、アクセサリー).
			int idxLayoutSwitch = 0;
			// 攻撃力.
			int idxAtkSwitch = 0;
			// バージョンアップ.
			int idxVersionSwitch = 1;
			// 必殺技ボタン.
			int idxDetailButton = 1;
			// トレーニングボタン
			int idxTrainingButton = 1;

			// 種別
			switch (DyUtility.GetEquipType(_equipID))
			{
				case DyConst.EquipmentType.Weapon:	idxLayoutSwitch = 0;	break;
				case DyConst.EquipmentType.Dress:	idxLayoutSwitch = 1;
					{
						// A dress shows the training button (index 0) only when its costume row
						// has a positive training_id; otherwise the default 1 stays.
						Common.DbCostume dbCostumeData = Common.Database.Instance.dress.GetDbData(_equipID);
						if (0<dbCostumeData.training_id)
						{
							idxTrainingButton = 0;
						}
					}
						break;
				// Accessories share the weapon layout index 0; dresses use 1 and wings 2.
				case DyConst.EquipmentType.Accessory:	idxLayoutSwitch = 0;	break;
				case DyConst.EquipmentType.Wing:	idxLayoutSwitch = 2;	break;
			}

			// 用途別(装備変更、装備ガチャ等で違うものは基本接頭辞に3加算する)
			if (useType == UseType.VersionUp || useType == UseType.VersionUpResult ||
				useType == UseType.GradeUp || useType == UseType.GradeUpResult)
			{
				// The four upgrade uses shift the kind index by 3, e.g. a dress in VersionUp gets
				// 1 + 3 = 4. They also set the attack variation to 1 and the version and detail
				// switches to 0.
				idxLayoutSwitch += 3;
				idxAtkSwitch = 1;
				idxVersionSwitch = 0;
				idxDetailButton = 0;
			}
			else if ( useType != UseType.Gacha11Shot )
			{
				// Change and Gacha also use detail index 0; only Gacha11Shot keeps the default 1.
				// A wing in Change thus gets layout 2, version switch 1 and detail 0.
				idxDetailButton = 0;
			}

			// アニメーション切り替え.
			m_animUseSwitchAbs.StartSiblingAnimGoStop(idxLayoutSwitch, idxLayoutSwitch);
			// バージョンアップスイッチ.
			m_animVersionUpSwitchAbs.StartSiblingAnimGoStop(idxVersionSwitch, idxVersionSwitch);
			//	必殺技表示切り替え.
			m_animDetailSwitchAbs.StartSiblingAnimGoStop(idxDetailButton, idxDetailButton);
			//	トレーニング表示切り替え.
			m_animTrainingSwitchAbs.StartSiblingAnimGoStop(idxTrainingButton, idxTrainingButton);

			//	パラメータのバリエーションもここで切り換える.
			if(m_paramList != null)
			{
				for(int i=0; i<m_paramList.Count; ++i)
				{
					var param = m_paramList[i];
					// Every parameter row gets the same attack-switch index, which is 0 outside
					// the upgrade uses.
					param.attachVariationView.StartSiblingAnimGoStop(idxAtkSwitch, idxAtkSwitch);
				}
			}
			// UpdateDisplay reads these flags after this call returns, so they must be set here
			// before its animation check.
			m_viewVersionUp.enabled = (useType == UseType.VersionUp || useType == UseType.VersionUpResult);
			m_viewGradeUp.enabled = (useType == UseType.GradeUp || useType == UseType.GradeUpResult);
		}

		/// <summary>
		/// 特性アイコンの更新.
		/// </summary>
		private void UpdateEquipEffect()
		{
			var dbItem = Common.Database.Instance.school;
			var equipEffectList = new System.Collections.Generic.List<Common.EquipEffectData>();
			// Fills the list with effects for the current ID and version; with no equipment data
			// this queries ID -1 and version 1.
			dbItem.GetEquipEffectList(equipID,equipVersion, equipEffectList, 0);
			int score = 0, pt = 0, prmUp = 0,lottery=0,itemDrop=0;
			for (int i = 0; i < equipEffectList.Count; i++)
			{
				var equipEffectData = equipEffectList[i];
				// Each effect kind keeps the largest value across all entries. Because each starts
				// at 0, negative values never show and an empty list leaves every value 0.
				if (score < equipEffectData.scoreUpPure) { score = equipEffectData.scoreUpPure; }
				if (pt < equipEffectData.eventPointUpPure) { pt = equipEffectData.eventPointUpPure; }
				if (prmUp < equipEffectData.parameterUpPure) { prmUp = equipEffectData.parameterUpPure; }
				if (lottery < equipEffectData.lotteryRateUpPure) { lottery = equipEffectData.lotteryRateUpPure; }
				if (itemDrop < equipEffectData.itemDropRateUpPure) { itemDrop = equipEffectData.itemDropRateUpPure; }
			}

			if (m_uiSpecialEffect != null)
			{
				// Integer division by 100 truncates, e.g. 250 becomes 2 and 99 becomes 0.
				m_uiSpecialEffect.scoreUp = score/100;
				m_uiSpecialEffect.eventPointUp = pt/100;
				m_uiSpecialEffect.parameterUp = prmUp/100;
				m_uiSpecialEffect.lotteryRateUp = lottery/100;
				m_uiSpecialEffect.itemDropRateUp = itemDrop/100;
				m_uiSpecialEffect.UpdateDisplay();
			}
		}

		/// <summary>
		/// 詳細確認.
		/// </summary>
		public void OnClick_Detail()
		{
			// Dispatch uses equipType, derived from the ID's item type, so only weapons and
			// dresses reach a callback. An unset callback makes the click do nothing.
			switch (equipType)
			{
				case DyConst.EquipmentType.Weapon:
					if (onClickDetailFinisher != null)
					{
						onClickDetailFinisher(finisherSkillID, finisherSkillLv);
					}
					break;
				case DyConst.EquipmentType.Dress:
					if (onClickDetailTraining != null)
					{
						onClickDetailTraining(trainingID, trainingLv);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 詳細情報タイプ.
		/// </summary>
		public enum UseType
		{
			Change,			//装備変更.
			Gacha,			//装備ガチャ.
			Gacha11Shot,	//装備11連結果.
			VersionUp,		//バージョンアップ.
			VersionUpResult,//バージョンアップ結果.
            GradeUp,		//グレードアップ.
            GradeUpResult,	//グレードアップ結果.

        }
	}
}
