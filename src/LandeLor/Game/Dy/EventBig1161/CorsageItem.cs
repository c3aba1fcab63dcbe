/*
 * Wraps one selectable item slot. Co_Restart loads a shared CmnItemItem prefab, parents it under
 * the "icon_item" layout, and then resets index and itemData. The owner assigns those two values
 * and calls UpdateDisplay, which pushes the item ID and quantity into that prefab. Co_Clear hands
 * the prefab back, while PlayAnim starts the "pict" animation and isPlayAnim reports whether it is
 * still running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class CorsageItem : UIObject
	{
		public int index { get; set; }
		public NetCampusExecute.NetCampusGetItemData itemData { get; set; }
		public Action<int> onClickSelect { get; set; }

		/// <summary>
		/// Reads false until InitializeFromLayout has found the "pict" layout, so callers polling
		/// it before then see no animation.
		/// </summary>
		public bool isPlayAnim
		{
			get
			{
				return ( m_animInOutAbs != null ) ? m_animInOutAbs.IsPlaying() : false;
			}
		}

		[SerializeField] private BaseMenuBtnParts	m_btnParts;

		private AbsoluteLayout	m_absLytItemAttach	= null;

		private CmnItemItem	m_cmnItem	= null;


		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs	= layout.FindViewById( "pict" ) as AbsoluteLayout;
			m_absLytItemAttach	= layout.FindViewById( "icon_item" ) as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			// Cleared before the load; the callback fills it once the prefab arrives.
			m_cmnItem	= null;

			yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnItemItem, 
					( _loadObj ) =>
					{
						m_cmnItem	= _loadObj.GetComponent<CmnItemItem>();
					}, true ) );

			RectTransform	rtfAttach	= layoutRuntime.FindRectTransform( m_absLytItemAttach );
			DyUtility.SetParent( rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false );

			// Reset after attaching. The owner sets both before calling UpdateDisplay, which
			// leaves the icon untouched while itemData is null.
			index		= 0;
			itemData	= null;

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if( null != m_cmnItem )
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject ) );
				m_cmnItem	= null;
			}

			SubRefreshCount();
		}

		public void UpdateDisplay()
		{
			// The button reports this index, so slot 2 reports 2, matching the position in the
			// owner's lists.
			m_btnParts.BtnIndex	= index;

			if( null != m_cmnItem && null != itemData)
			{
				m_cmnItem.itemID	= itemData.itemID;
				m_cmnItem.itemNum	= itemData.quantity;
				m_cmnItem.UpdateDisplay();
			}
		}

		public void SetEnableTouch( bool _isEnable )
		{
			if( null != m_btnParts )
			{
				m_btnParts.SetEnableTouch( _isEnable );
			}
		}

		public void PlayAnim()
		{
			if( m_animInOutAbs != null )
			{
				// Plays "go_bot_on" and then holds on "st_bot_decide".
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}
	}
}
