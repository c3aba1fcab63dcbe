/*
 * Displays one reward item, taken from itemData, through a pooled item icon loaded under the
 * m_attachItem anchor, and plays a claim animation on it. Co_Restart loads the icon, UpdateDisplay
 * writes the item ID and quantity into it, and Co_Clear frees it. PlayGet runs a one-shot
 * animation followed by a loop, and isPlayingGet is true only during the one-shot part.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using SubjectManager = LandeLor.Game.Quest.SubjectManager;

namespace LandeLor.Game.Dy
{
	public class LgnBnsIcon : UIObject
	{
		[SerializeField]
		protected RectTransform m_attachItem = null;

		protected CmnItemItem m_itemItem = null;
		protected AbsoluteLayout m_animGetAbs = null;
		bool m_isPlayingGet = false;

		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			var absView = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;
			m_animGetAbs = absView.FindViewByExId("sw_item_two_anim_ef_en") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine( Co_SeupItemIcon() );

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_itemItem != null)
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnItemItem, m_itemItem.gameObject) );
				m_itemItem = null;
			}

			SubRefreshCount();
		}

		IEnumerator Co_SeupItemIcon()
		{
			if(m_attachItem != null)
			{
				// Without an anchor no icon is loaded and m_itemItem stays null, so UpdateDisplay
				// and Co_Clear skip it.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem
					, (loadObj) => { m_itemItem = loadObj.GetComponent<CmnItemItem>(); }, true ) );
				
				var attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem.transform, attachAbs, m_itemItem.transform, false);
			}
		}

		public Net.NetGetItemData itemData { get; set; }

		/// <summary>
		/// Gives -1 when no item data is set, which is what ResetIcon leaves the icon showing.
		/// </summary>
		public int itemID 
		{ 
			get 
			{ 
				if(itemData != null)
				{ 
					return itemData.itemID; 
				}
				return -1;
			} 
		}

		/// <summary>
		/// Gives 0 when no item data is set.
		/// </summary>
		public int itemQuantity
		{
			get 
			{ 
				if(itemData != null)
				{ 
					return itemData.quantity; 
				}
				return 0;
			} 
		}

		public virtual void UpdateDisplay()
		{
			if(m_itemItem != null)
			{
				m_itemItem.itemID = itemID;
				m_itemItem.itemNum = itemQuantity;
				m_itemItem.UpdateDisplay();
			}
		}

		public bool isPlayingGet { get { return m_isPlayingGet; } }

		public void PlayGet() { StartCoroutine(Co_PlayGet()); }
		IEnumerator Co_PlayGet()
		{
			// With no animation the flag is never raised, so anyone polling isPlayingGet sees the
			// claim finish at once.
			if(m_animGetAbs == null){ yield break; }

			m_isPlayingGet = true;

			m_animGetAbs.StartSiblingAnimGoStop("go_in","st_in");
			while(m_animGetAbs.IsPlaying()) { yield return null; }

			m_isPlayingGet = false;

			// The flag drops before the loop starts, so waiters carry on while the loop keeps
			// playing.
			m_animGetAbs.StartSiblingAnimLoop("lo_go","lo_en");
		}

		public void ResetIcon()
		{
			itemData = null;
			UpdateDisplay();
			// Clears the item and returns the claim animation to its waiting state.
			m_animGetAbs.StartSiblingAnimGoStop("st_wait","st_wait");
		}
	}
}
