/*
 * Shows one obtained item in the gacha result list. The display covers its image, an
 * owner-character icon for dresses, a weapon category icon, its rarity, a NEW badge, and a
 * background and animation that depend on rarity. InitializeFromLayout caches the layout views and
 * the background UV rects. Co_Restart prepares the image loader and loads the NEW badge prefab,
 * and Co_Clear releases both. Setting getData resolves level-1 equipment data for the item, which
 * the read-only properties then expose, falling back to defaults when it is missing. UpdateDisplay
 * pushes these values into the widgets, and OnClick_Item reports the item's index to onClickItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class GchListEquipItem : UIObject
	{
		[SerializeField]
		RectTransform m_attachNew = null;
		[SerializeField]
		LoadImageIcon m_uiItemImage = null;
		[SerializeField]
		LoadImageIcon m_uiCharaImage = null;
		[SerializeField]
		WeaponCategoryIcon m_uiWeaponCategoryIcon = null;
		[SerializeField]
		RarityIcon m_uiRarity = null;
		[SerializeField]     
		RawImageEx m_uiBg = null;

		CmnNewItem m_uiNew = null;
		/// <summary>
		/// One background UV rect for each rarity from 1 to 5; UpdateDisplay picks one using rarity
		/// minus one.
		/// </summary>
		Rect[] m_bgUVs;
		AbsoluteLayout m_view = null;
		AbsoluteLayout m_animSwitchAbs = null;
		AbsoluteLayout m_animEffectAbs = null;

		EquipLvData m_equipLvData = null;
		NetGachaGetData m_getData;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_view = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;
			m_animSwitchAbs = m_view.FindViewByExId("swtbl_result_lisut_icon_05") as AbsoluteLayout;
			m_animEffectAbs = m_view.FindViewByExId("sw_result_list_icon_ef_ef_01") as AbsoluteLayout;
			
			string nameFormat	= "result_list_icon_base_{0:D2}";
			// A single builder is reused for every name, and its capacity leaves room for the
			// formatted digits.
			StringBuilder sb	= new StringBuilder(nameFormat.Length + 8);

			m_bgUVs = new Rect[5];

			for (int i = 0; i < m_bgUVs.Length; ++i)
			{
				sb.Clear();
				// i = 0 gives "result_list_icon_base_01", and so on up to i = 4, which gives
				// "result_list_icon_base_05".
				sb.AppendFormat(nameFormat, i + 1);

				TexUVData uvData = uvMan.GetUVData(sb.ToString());
				
				m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupLoadImage());
			yield return StartCoroutine(Co_SetupNew());

			SubRefreshCount();
		}

		/// <summary>
		/// 装備イメージとNEWアイコンの解放
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			m_uiItemImage.Clear();
			// Waits until the image has finished clearing before the NEW badge is freed.
			while (m_uiItemImage.doRefreshing)
			{
				yield return null;
			}

			if (m_uiNew != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_uiNew.gameObject));
				m_uiNew = null;
			}

			SubRefreshCount();
		}

		// 装備イメージ読み込み準備
		private IEnumerator Co_SetupLoadImage()
		{
			m_uiItemImage.Setup(null);

			// Restart is called only once the loader reports ready. The coroutine then waits for
			// that refresh to end, so Co_Restart goes on only after the image is loaded.
			while (!m_uiItemImage.isReady)
			{
				yield return null;
			}

			// 非同期リフレッシュ開始
			m_uiItemImage.Restart();
			// 同期
			while (m_uiItemImage.doRefreshing)
			{
				yield return null;
			}
		}

		// NEW用メニューパーツアイコン読み込み
		private IEnumerator Co_SetupNew()
		{
			if (m_attachNew != null)
			{
				// m_uiNew is assigned in the load callback, so it can be parented only after this
				// yield returns.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, (loadObj) =>
				{
					m_uiNew = loadObj.GetComponent<CmnNewItem>();
				}, true));

				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNew) as AbsoluteLayout;
				DyUtility.SetParent(m_attachNew.transform, attachAbs, m_uiNew.transform, false);
			}
		}

		public NetGachaGetData getData
		{
			set
			{
				m_getData = value;

				// Only weapon, dress, accessory and wing items set m_equipLvData; any other type
				// leaves it as it was.
				DyConst.ItemType type = DyConst.GetItemType(m_getData.itemID);

				switch (type)
				{
					case DyConst.ItemType.Weapon:
					{
						m_equipLvData = Database.Instance.weapon.GetLvData(m_getData.itemID, 1);
						break;
					}
					case DyConst.ItemType.Dress:
					{
						m_equipLvData = Database.Instance.dress.GetLvData(m_getData.itemID, 1);
						break;
					}
					case DyConst.ItemType.Accessory:
					{
						m_equipLvData = Database.Instance.accessory.GetLvData(m_getData.itemID, 1);
						break;
					}
					case DyConst.ItemType.Wing:
					{
						m_equipLvData = Database.Instance.wing.GetLvData(m_getData.itemID, 1);
						break;
					}
				}
			}
		}

		public int index { get; set; }

		/// <summary>
		/// Returns -1 until equipment data is resolved; the other properties fall back in the same
		/// way, to 0, false, -1 or Revolver.
		/// </summary>
		public int equipID
		{
			get
			{
				if (m_equipLvData != null)
				{
					return m_equipLvData.id;
				}

				return -1;
			}
		}

		public int equipVersion
		{
			get
			{
				if (m_equipLvData != null)
				{
					return m_equipLvData.version;
				}

				return 0;
			}
		}

		public bool isNew
		{
			get
			{
				if (m_getData != null)
				{
					return m_getData.isFirstGet;
				}
				return false;
			}
		}

		public int ownerCharaID
		{
			get
			{
				if (m_equipLvData != null)
				{
					return DyUtility.GetEquipOwnerID(equipID);
				}

				return -1;
			}
		}

		public WeaponType weaponCategory
		{
			get
			{
				// Only weapon data carries a weapon type, so any other equipment reports Revolver.
				WeaponLvData data = m_equipLvData as WeaponLvData;

				if (data != null)
				{
					return data.weaponType;
				}

				return WeaponType.Revolver;
			}
		}

		public int rarity
		{
			get
			{
				if (m_equipLvData != null)
				{
					return m_equipLvData.rarity;
				}				
				
				return 0;
			}
		}

		public void SetActiveView(bool _active)
		{
			if (m_view != null)
			{
				m_view.enabled = _active;
			}
		}

		public void UpdateDisplay()
		{
			// The type is derived from equipID, not from the obtained item's ID.
			DyConst.ItemType type = DyConst.GetItemType(equipID);

			if (m_uiItemImage != null)
			{
				m_uiItemImage.SetItemImage(equipID, equipVersion);
			}

			if (m_uiCharaImage != null)
			{
				// The owner-character image is shown and loaded only for dresses.
				m_uiCharaImage.isVisible = (type == DyConst.ItemType.Dress);

				if (m_uiCharaImage.isVisible)
				{
					m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.IconMini, ownerCharaID);
				}
			}

			if (m_uiWeaponCategoryIcon != null)
			{
				m_uiWeaponCategoryIcon.SetEnable(type == DyConst.ItemType.Weapon);
				// The category is set even when the icon has just been disabled for a non-weapon.
				m_uiWeaponCategoryIcon.SetCategory(weaponCategory);
			}

			if (m_uiRarity != null)
			{
				m_uiRarity.SetRarity((DyConst.Rarity)rarity);
			}
			if (m_uiNew != null)
			{
				m_uiNew.SetEnable(isNew);
			}
			if (m_uiBg != null)
			{
				// Rarity 3 selects m_bgUVs[2]. A rarity outside 1 to 5, such as 0 when there is no
				// data, keeps the current background.
				int index = rarity - 1;

				if (0 <= index && index < m_bgUVs.Length)
				{
					m_uiBg.uvRect = m_bgUVs[index];
				}
			}

			if (m_animSwitchAbs != null)
			{
				// Rarity 5 plays switch animation 1 and any other rarity plays 0. E.g. rarity 4
				// gives 4 - 1 = 3, which is not 4, so animation 0 plays.
				int animIndex = rarity - 1 == 4 ? 1 : 0;
				m_animSwitchAbs.StartSiblingAnimGoStop(animIndex, animIndex);
			}

			if (m_animEffectAbs != null)
			{
				m_animEffectAbs.StartSiblingAnimLoop("lo_");
			}
		}

		public void OnClick_Item()
		{
			// Passes index so that a shared listener knows which list entry was tapped; nothing
			// happens when no listener is set.
			if (onClickItem != null)
			{
				onClickItem(index);
			}
		}

		// PartsタップイベントAction
		public System.Action<int> onClickItem { get; set; }
	}
}
