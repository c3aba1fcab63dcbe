/*
 * One cake slot: it holds the item won in that slot, if any, shows its icon, forwards its slot
 * index to its button and plays the decide animation when picked. The owning window sets index,
 * isAtari and itemData, then calls UpdateDisplay. Co_Restart resets index and data so the slot can
 * be reused.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	/// <summary>ケーキ用のアイテム.</summary>
	public class CakeItem : UIObject
	{
		/// <summary>アイテム画像.</summary>
		[SerializeField] private LoadImageIcon m_uiItemImage = null;
		/// <summary>ボタン.</summary>
		[SerializeField] private BaseMenuBtnParts m_btnParts = null;

		/// <summary>クリック時のCallback : 選択.</summary>
		public Action<int> onClickSelect { get; set; }

		/// <summary>初期化.</summary>
		/// <param name="layout">layout情報.</param>
		/// <param name="uvMan">uv情報.</param>
		/// <returns>結果.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewById("pict") as AbsoluteLayout;

			return true;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();
			// Without itemData, itemID reads -1, and UpdateDisplay then hides the icon.
			index = 0;
			itemData = null;

			SubRefreshCount();
			yield break;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_uiItemImage != null)
			{
				m_uiItemImage.RemoveImage();
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>アイテムインデックス.</summary>
		public int index { get; set; }
		/// <summary>当たりフラグ.</summary>
		public bool isAtari { get; set; }
		/// <summary>アイテム.</summary>
		public NetGetItemData itemData { get; set; }

		/// <summary>ID.</summary>
		public int itemID { get { return itemData != null ? itemData.itemID : -1; } }
		/// <summary>数量.</summary>
		public int quantity { get { return itemData != null ? itemData.quantity : 0; } }

		/// <summary>
		/// Reads false when no animation root was found, so a missing layout counts as not playing.
		/// </summary>
		public bool isPlayAnim { get { return m_animInOutAbs != null ? m_animInOutAbs.IsPlaying() : false; } }

		/// <summary>表示更新.</summary>
		public void UpdateDisplay()
		{
			// The button forwards this value as BtnIndex with its click.
			m_btnParts.BtnIndex = index;

			if (m_uiItemImage != null)
			{
				if (itemID != -1)
				{
					m_uiItemImage.SetItemImage(itemID, 1);
				}
				else
				{
					// Losing slots have no data, so their icon is hidden rather than drawn for an
					// id of -1.
					m_uiItemImage.isVisible = false;
				}
			}
		}

		public void SetEnableTouch(bool _isEnable)
		{
			if(m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary>アニメ再生.</summary>
		public void PlayAnim()
		{
			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}
	}
}
