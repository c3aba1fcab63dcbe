/*
 * A list item that shows one crystal: its icon, a skill marker, a selection mark and one stat
 * value drawn as digit sprites. Callers set crystalData and dispMode, then call UpdateDisplay;
 * dispMode picks both the stat value and the stat icon. Sprites are looked up by name in m_sprites
 * using the two format strings. A tap arriving through the button part is passed on to
 * onClickSelect with the item itself.
 */
namespace LandeLor.Game.Dy
{
	using System;
	using System.Text;
	using System.Collections.Generic;
	using LanbeTix;
	using LanbeTix.Gfx;
	using LandeLor.Game.Common;
	using Random = System.Random;
	using UnityEngine;
	using UnityEngine.UI;
	using LandeLor.Net;

	// クリスタ情報アイテム.
	public class CrystalItem : MonoBehaviour
	{
		// 数字画像
		private const string FORMAT_PARAM_ICON_IMAGE = "pg_jewel_prm_item_list{0:D2}";

		// 数字画像
		private const string FORMAT_NUMBER_IMAGE = "pg_num_{0:D2}";

		// スプライト.
		[SerializeField]
		private Sprite[] m_sprites = null;

		// クリスタ
		[SerializeField]
		private LoadImageIcon m_crystalImage = null;

		// パラメータ数値
		[SerializeField]
		private GameObject m_paramNumsRoot = null;

		// パラメータ数値
		[SerializeField]
		private Image[] m_paramNums = null;

		// パラメータアイコン
		[SerializeField]
		private Image m_paramIcon = null;

		// 選択マーク.
		[SerializeField]
		private Image m_selectMark = null;

		// スキルマーク.
		[SerializeField]
		private Image m_skillMark = null;

		// ボタンパーツ
		[SerializeField]
		private CrystalItemBtnParts m_btnParts = null;

		// テキスト生成用.
		StringBuilder m_textBuff = new StringBuilder(20);
		List<int> m_numDigit = new List<int>(10);
		#region Method

		// クリスタデータ.
		public NetCrystalData crystalData { get; set; }

		// 選択時コールバック.
		public Action<CrystalItem> onClickSelect{ get; set; }

		// ボタンパーツ
		public CrystalItemBtnParts button
		{
			get
			{
				return m_btnParts;
			}
		}

		// パラメータ表示モード.
		public DyConst.ParamDispMode dispMode = DyConst.ParamDispMode.Attack;

		// クリスタデータid
		public long dataID
		{
			get
			{
				if (crystalData != null)
				{
					return crystalData.dataID;
				}
				// -1 marks that no crystal is set; crystalID uses the same value.
				return -1;
			}
		}

		// クリスタid
		public int crystalID
		{
			get
			{
				if (crystalData != null)
				{
					return crystalData.ID;
				}
				return -1;
			}
		}

		// パラメータ値
		public int paramerterValue
		{
			get
			{
				if (crystalData != null)
				{
					switch (dispMode)
					{
					case DyConst.ParamDispMode.HP:
						return (int)crystalData.boostHP;
					case DyConst.ParamDispMode.Defense:
						return (int)crystalData.boostDefense;
					case DyConst.ParamDispMode.Attack:
						return (int)crystalData.boostAttack;
					case DyConst.ParamDispMode.Evasion:
						return (int)crystalData.boostEvasion;
					case DyConst.ParamDispMode.Precision:
						return (int)crystalData.boostPrecision;
					}
				}
				// Returns 0 with no crystal or with a display mode not listed; boost values are
				// truncated to int.
				return 0;
			}
		}

		// パラメータアイコンID
		public int paramIconID
		{
			get
			{
				switch (dispMode)
				{
				case DyConst.ParamDispMode.Defense:
					return 2;
				case DyConst.ParamDispMode.Attack:
					return 1;
				case DyConst.ParamDispMode.Evasion:
					return 3;
				case DyConst.ParamDispMode.Precision:
					return 4;
				};
				// HP and any unlisted mode fall back to icon 1, the same as Attack.
				return 1;
			}
		}

		// スキルを持っているか.
		public bool isHaveSkill
		{
			get
			{
				if (crystalData != null)
				{
					// Any skill id above 0 counts as having a skill.
					return 0 < crystalData.skillID;
				}
				return false;
			}
		}

		// 選択状態設定.
		public void SetEnableSelect(bool _isEnable)
		{
			if (m_selectMark != null)
			{
				m_selectMark.enabled = _isEnable;
			}
		}

		// タッチ有効設定.
		public void SetEnableTouch(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		// 表示の更新.
		public void UpdateDisplay()
		{
			if (m_crystalImage != null)
			{
				m_crystalImage.gameObject.SetActive(crystalData != null);
				if (m_crystalImage.gameObject.activeSelf)
				{
					m_crystalImage.SetItemImage(crystalID, ItemBadge.RARITY.NONE);
				}
			}

			if (m_paramIcon != null)
			{
				m_textBuff.Clear();
				// The sprite is the one whose name equals the formatted string; for example,
				// Defense gives id 2 and the name pg_jewel_prm_item_list02. If nothing matches,
				// the sprite is left null.
				m_textBuff.AppendFormat(FORMAT_PARAM_ICON_IMAGE, paramIconID);
				m_paramIcon.sprite = Array.Find(m_sprites, (Sprite sprite) => { return sprite.name.Equals(m_textBuff.ToString()); });
			}

			if (m_skillMark != null)
			{
				m_skillMark.enabled = isHaveSkill;
			}

			if (m_paramNumsRoot != null)
			{
				m_paramNumsRoot.SetActive(crystalData != null);
				if (m_paramNumsRoot.activeSelf)
				{
					if (m_paramNums != null)
					{
						int value = paramerterValue;
						// Each image shows one decimal digit, lowest first. For 305 with four
						// images, index 0 shows 5, index 1 shows 0 and index 2 shows 3, while
						// index 3 is hidden because the remaining value is 0. A value of 0 still
						// shows a single 0 at index 0.
						for (int i = 0; i < m_paramNums.Length; ++i)
						{
							m_paramNums[i].enabled = 0 != value || 0 == i;
							if (m_paramNums[i].enabled)
							{
								m_textBuff.Clear();
								// Digit 5, for example, gives the name pg_num_05.
								m_textBuff.AppendFormat(FORMAT_NUMBER_IMAGE, value % 10);
								m_paramNums[i].sprite = Array.Find(m_sprites, (Sprite sprite) => { return sprite.name.Equals(m_textBuff.ToString()); });
							}
							value /= 10;
						}
					}
				}
			}
		}

		#endregion

		#region Callback

		// 選択時クリックイベント.
		public void OnClick_Select()
		{
			if (onClickSelect != null)
			{
				onClickSelect(this);
			}
		}

		#endregion
	}
}
