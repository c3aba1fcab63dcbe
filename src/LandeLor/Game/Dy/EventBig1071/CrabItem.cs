/*
 * One selectable reward cell in the crab window, made of a serialized button part and an item
 * icon. Co_Restart puts the animation at its default, loads the icon into the "icon_item" slot,
 * and resets index and itemData. The owner then sets index and itemData and calls UpdateDisplay,
 * which passes the index to the button so a click reports this cell, and copies the item data into
 * the icon. PlayAnim plays the picked animation, and isPlayAnim reports whether it is still
 * running.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix.Gfx;
using NetCampusGetItemData = LandeLor.Net.NetCampusExecute.NetCampusGetItemData;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>蟹ウィンドウに配置する宝物アイテムビュー</summary>
	public class CrabItem : UIObject
	{
		/// <summary>開始ボタン部品</summary>
		[SerializeField]
		private BaseMenuBtnParts m_btnParts;

		/// <summary>アイテム配置情報</summary>
		private AbsoluteLayout m_absLytItemAttach;

		/// <summary>アイテムポリゴン</summary>
		private CmnItemItem m_cmnItem;

		/// <summary>選択時コールバック</summary>
		public Action<int> onClickSelect
		{
			get;
			set;
		}

		/// <summary>レイアウトから初期化</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 基本インアウト情報
			m_animInOutAbs = layout.FindViewById("pict") as AbsoluteLayout;

			// アイテム配置情報
			m_absLytItemAttach = layout.FindViewById("icon_item") as AbsoluteLayout;

			return true;
		}

		/// <summary>リスタートコルーチン.</summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// カニ
			m_animInOutAbs.StartSiblingAnimDefault();

			// アイテム
			m_cmnItem = null;
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
			{
				m_cmnItem = loadObj.GetComponent<CmnItemItem>();
			}, true));
			RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytItemAttach);
			// The icon is parented under the runtime RectTransform of its slot, so it moves with
			// the cell.
			DyUtility.SetParent(rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false);

			// 初期化
			index = 0;
			itemData = null;

			SubRefreshCount();
		}

		/// <summary>クリアコルーチン.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (null != m_cmnItem)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
				m_cmnItem = null;
			}

			SubRefreshCount();
		}

		/// <summary>インデックス.</summary>
		public int index
		{
			get;
			set;
		}

		/// <summary>獲得報酬情報.</summary>
		public NetCampusGetItemData itemData
		{
			get;
			set;
		}

		/// <summary>演出中か</summary>
		public bool isPlayAnim
		{
			get
			{
				if (m_animInOutAbs != null)
				{
					return m_animInOutAbs.IsPlaying();
				}
				// With no animation root found, the cell never counts as animating.
				return false;
			}
		}

		/// <summary>情報をセットします</summary>
		public void UpdateDisplay()
		{
			// Set even when itemData is null, so the button always reports the current index.
			m_btnParts.BtnIndex = index;

			// The icon keeps its previous display until both it and the item data exist.
			if (null != m_cmnItem && itemData != null)
			{
				m_cmnItem.itemID = itemData.itemID;
				m_cmnItem.itemNum = itemData.quantity;
				m_cmnItem.UpdateDisplay();
			}
		}

		/// <summary>タッチ可能判定をセット</summary>
		public void SetEnableTouch(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary>演出を再生します</summary>
		public void PlayAnim()
		{
			if (m_animInOutAbs != null)
			{
				// Plays from "go_bot_on" and stops at "st_bot_decide".
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}
	}
}
