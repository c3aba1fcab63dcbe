/*
 * Shows the support slot of a training screen: a support character icon with name, level and
 * expertise icon, an optional friendship gauge, and a row of support items with the user's owned
 * counts. Co_Restart loads the item, character and friendship prefabs into their attach points and
 * then calls UpdateDisplay; Co_Clear frees them and nulls the references, so later updates skip
 * them. The owner sets charaData, friendshipBaseCharacterData, trainingData and canChange and
 * calls UpdateDisplay again. Taps come back through the OnClick_ methods and go to the public
 * Action callbacks, each of which may be left null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class TrnSupportView : UIObject
	{
		public System.Action onClickSupportChara { get; set; }
		public System.Action<Int32> onClickItem { get; set; }
		public System.Action onClickItemCostume { get; set; }
		public System.Action onClickGuide { get; set; }

		/// <summary>
		/// Item IDs for the support item slots by index: slot i shows entry i, so m_attachItemList
		/// must not hold more entries than this table. SetupItem maps these same two IDs to the
		/// Little and Great effects.
		/// </summary>
		static readonly int[] SUPPORT_ITEM_ID_TABLE = 
		{
			5000001, 
			5000002, 
		};

		[SerializeField] private List<RectTransform> m_attachItemList;
		[SerializeField] private RectTransform m_attachChara;
		[SerializeField] private RectTransform m_attachLove;

		[SerializeField] private Text m_uiCharaName;
		[SerializeField] private Text m_uiCharaLv;
		[SerializeField] private TrnExpertIcon m_expertIcon;

		[SerializeField] List<TrnSupportViewBtnParts> m_btnPartsList;
		[SerializeField] TrnSupportViewItemSwitchBtnParts m_btnItemSwitch;

		CmnCharaItem m_charaItem;
		CmnCharaFriendshipItem m_friendshipItem;
		ViewBase m_notSetView;
		ViewBase m_changeDemandView;

		AbsoluteLayout m_attachCharaIconView;

		List<CmnListItemItem> m_itemList;
		public int selectedItem { get; private set; }

		public bool canChange;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_notSetView = layout.FindViewByExId("sw_support_ch_message_guide");
			m_changeDemandView = layout.FindViewByExId("sw_support_ch_message_guide_tap");

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// The loads run one after another and must all finish before UpdateDisplay, which
			// reads the instances they assign.
			yield return StartCoroutine(Co_SetupSupportItem());
			yield return StartCoroutine(Co_SetupChara());
			yield return StartCoroutine(Co_SetupSupportLove());

			UpdateDisplay();

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_itemList != null)
			{
				for (int i = 0; i < m_itemList.Count; i++)
				{
					// Each item goes back through Co_FreePrefab under the asset type it was loaded
					// as; m_itemList then becomes null, so UpdateDisplay skips the item row until
					// the next Co_Restart.
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnListItemItem, m_itemList[i].gameObject));
				}
				m_itemList.Clear();
				m_itemList = null;
			}
			if (m_charaItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaItem, m_charaItem.gameObject));
				m_charaItem = null;
			}
			if (m_friendshipItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnFriendshipItem, m_friendshipItem.gameObject));
				m_friendshipItem = null;
			}

			SubRefreshCount();
		}

		IEnumerator Co_SetupSupportItem()
		{
			m_itemList = new List<CmnListItemItem>();
			for (int i = 0; i < m_attachItemList.Count; i++)
			{
				CmnListItemItem item = null;
				// The load callback assigns item, and yielding on the coroutine makes sure it is
				// set before onClickItem is hooked and the item is parented; one item is created
				// per attach point.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnListItemItem, 
					(loadObj) =>
					{
						item = loadObj.GetComponent<CmnListItemItem>();
					}, true));

				item.onClickItem = OnClick_Item;

				m_itemList.Add(item);

				RectTransform attachRT = m_attachItemList[i];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
			}
		}

		IEnumerator Co_SetupChara()
		{
			if (m_attachChara != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaItem,
					(loadObj) =>
					{
						m_charaItem = loadObj.GetComponent<CmnCharaItem>();
					}, true));

				m_attachCharaIconView = layoutRuntime.FindViewBase(m_attachChara) as AbsoluteLayout;
				// The icon's layout view is kept so UpdateDisplay can hide the whole icon when no
				// character is set.
				DyUtility.SetParent(m_attachChara.transform, m_attachCharaIconView, m_charaItem.transform, false);
			}
		}

		IEnumerator Co_SetupSupportLove()
		{
			if (m_attachLove != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnFriendshipItem,
					(loadObj) =>
					{
						m_friendshipItem = loadObj.GetComponent<CmnCharaFriendshipItem>();
					}, true));

  				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachLove) as AbsoluteLayout;
				DyUtility.SetParent(m_attachLove.transform, attachAbs, m_friendshipItem.transform, false);
			}
		}

		/// <summary>
		/// The derived properties below fall back to null, -1 or an empty string when their data is
		/// not set; charaID and trainingID use -1 for none.
		/// </summary>
		public CharacterData charaData { get; set; }
		public CharacterData friendshipBaseCharacterData { get; set; }
		public LandeLor.Net.NetTrainingData trainingData { get; set; }
		public CharacterStatusData charaStatusData
		{
			get
			{
				return (charaData == null) ? null : charaData.status;
			}
		}
		public int charaID
		{
			get
			{
				return (charaData == null) ? -1 : charaData.id;
			}
		}
		public int trainingID
		{
			get
			{
				return (trainingData == null) ? -1 : trainingData.id;
			}
		}
		public string charaName
		{
			get
			{
				return (charaData == null) ? string.Empty : SingletonBehaviour<Database>.Instance.chara.GetFullName(charaID);
			}
		}
		public string charaLvText
		{
			get
			{
				return (charaData == null) ? string.Empty : 
						DyUtility.GetLevelText(charaData.level);
			}
		}
		public bool isShowFriendship
		{
			get
			{
				// The friendship gauge is shown only when both the support character and the
				// character it is measured against are set.
				return (friendshipBaseCharacterData != null) && (charaData != null);
			}
		}
		public DyConst.TrainingGoodType trainingGoodType
		{
			get
			{
                return DyUtility.GetTrainingGoodBad(trainingID, charaID);
			}
		}

		public void UpdateDisplay()
		{
			if (m_uiCharaName != null)
			{
				m_uiCharaName.text = charaName;
			}
			if (m_uiCharaLv != null)
			{
				m_uiCharaLv.text = charaLvText;
			}

			if (m_attachCharaIconView != null)
			{
				// The icon view and m_notSetView are complementary: with charaData null the icon
				// is hidden and the not-set guide is shown.
				m_attachCharaIconView.enabled = (charaData != null);
			}

			if (m_charaItem != null)
			{
				m_charaItem.charaData = charaStatusData;
				m_charaItem.UpdateDisp();
			}

			if (m_expertIcon != null)
			{
				m_expertIcon.SetType(trainingGoodType);
			}

			if (m_notSetView != null)
			{
				m_notSetView.enabled = (charaData == null);
			}
			if (m_changeDemandView != null)
			{
				m_changeDemandView.enabled = canChange;
			}


			if (m_friendshipItem != null)
			{
				// SetEnable decides visibility first; data is copied and the gauge redrawn only
				// when it ended up enabled.
				m_friendshipItem.SetEnable(isShowFriendship);

				if (m_friendshipItem.GetEnable())
				{
					m_friendshipItem.characterData = charaData;
					m_friendshipItem.friendshipBaseCharacterData = friendshipBaseCharacterData;
					m_friendshipItem.UpdateDisp();
				}
			}

			if (m_itemList != null)
			{
				UserData userData = SingletonBehaviour<Database>.Instance.user;
				for (int i = 0; i < m_itemList.Count; i++)
				{
					CmnListItemItem item = m_itemList[i];
					// Slot i shows SUPPORT_ITEM_ID_TABLE[i] with the user's owned count, e.g.
					// owning 3 of the first ID gives slot 0 quantity 3; SetupItem also reapplies
					// the current selectedItem highlight.
					int itemID = SUPPORT_ITEM_ID_TABLE[i];
					int own = userData.GetOwnDataQuantity(itemID);
					SetupItem(item, itemID, own);
				}
			}

			// ボタン制御.
			if (m_btnPartsList != null)
			{
				for (int i = 0; i < m_btnPartsList.Count; ++i)
				{
					TrnSupportViewBtnParts btn = m_btnPartsList[i];
					// Only SupportChara buttons follow canChange; Guide and other part types keep
					// their touch state.
					if (btn.partsType == TrnSupportViewBtnParts.PartsType.SupportChara)
					{
						btn.SetEnableTouch(canChange);
					}
				}
			}
		}

		CmnListItemItem GetItemItem(int _itemID)
		{
			// Linear search that returns the first item with the given ID, or null; it needs
			// m_itemList built by Co_SetupSupportItem.
			for (int i = 0; i < m_itemList.Count; i++)
			{
				if (m_itemList[i].itemID == _itemID)
				{
					return m_itemList[i];
				}
			}
			return null;
		}

		public void SelectItem(int _itemID)
		{
			selectedItem = _itemID;

			// isAllEmpty ends true when any item is both in stock and equal to _itemID, since it
			// ORs SetupItem's results; the switch button is visible only then. m_itemList and
			// m_btnItemSwitch are used without null checks, so this must run after Co_Restart.
			bool isAllEmpty = false;
			for (int i = 0; i < m_itemList.Count; i++)
			{
				CmnListItemItem item = m_itemList[i];
				isAllEmpty |= SetupItem(item, item.itemID, item.itemNum);
			}

			m_btnItemSwitch.SetVisible(isAllEmpty);
		}

		public void InitValidItemCostume(bool isValid)
		{
			// ボタン制御.
			if (m_btnItemSwitch != null)
			{
				// Sets the switch button's display state and snaps it to idle with the matching
				// wait animation.
				m_btnItemSwitch.ForceOffIdle(isValid);
			}
		}

		bool SetupItem(CmnListItemItem _item, int _itemID, int _quantiry)
		{
			_item.isAlwaysVisibleQuantity = true;
			_item.itemID = _itemID;
			_item.itemNum = _quantiry;
			_item.useType = CmnListItemItem.UseType.SupportItem;
			if (_item.itemID == 5000001)
			{
				_item.supportEffect = CmnListItemItem.SupportEffect.Little;
			}
			else if (_item.itemID == 5000002)
			{
				_item.supportEffect = CmnListItemItem.SupportEffect.Great;
			}
			else
			{
				_item.supportEffect = CmnListItemItem.SupportEffect.None;
			}
			// An item counts as selected only if the user holds at least one and its ID matches
			// selectedItem: with selectedItem 5000002 and quantity 0 the highlight is off and
			// false is returned.
			bool selected = (0 < _quantiry) && _itemID == selectedItem;
			_item.SetEnableSelect(selected);
			_item.SetEnableTouch(true);
			_item.UpdateDisplay();

			return selected;
		}

		public void OnClick_Item(bool _isSelected, int _itemID, int _quantity)
		{
			if (onClickItem != null)
			{
				// Only the item ID is forwarded; the selection flag and quantity passed in by the
				// item are dropped.
				onClickItem(_itemID);
			}
		}

		public void OnClick_SupportItemCostume()
		{
			if (onClickItemCostume != null)
			{
				onClickItemCostume();
			}
		}

		public void OnClick_SupportChara()
		{
			if (onClickSupportChara != null)
			{
				onClickSupportChara();
			}
		}

		public void OnClick_Guide()
		{
			if (onClickGuide != null)
			{
				onClickGuide();
			}
		}
	}
}
