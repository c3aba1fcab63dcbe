/*
 * Extends the reward icon for the calendar list with a day label, a claimed mark and a today mark.
 * The list sets loginCount, isGet and isFocus and then calls UpdateDisplay. UpdateDisplay first
 * refreshes the item icon through the base class, then the label and marks, and skips any of them
 * that the layout lacks.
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
	public class LgnBnsListIcon : LgnBnsIcon
	{
		[SerializeField]
		UnityEngine.UI.Text m_uiDays = null;

		ViewBase m_uiGetMark = null;
		ViewBase m_uiFocusMark = null;


		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			var absView = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;

			m_uiGetMark = absView.FindViewByExId("sw_item_list_icon_get");
			m_uiFocusMark = absView.FindViewByExId("sw_item_list_icon_today_icom");
			return true;
		}


		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Calls this class's own copy of the icon setup, which loads and attaches the icon the
			// same way the base version does.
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
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem
					, (loadObj) => { m_itemItem = loadObj.GetComponent<CmnItemItem>(); }, true ) );
				
				var attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem.transform, attachAbs, m_itemItem.transform, false);
			}
		}

		public int loginCount { get; set; }
		public bool isGet { get; set; }
		public bool isFocus { get; set; }

		/// <summary>
		/// Day 5 gives "5日目".
		/// </summary>
		public string daysText { get { return loginCount + "日目"; } }

		public override void UpdateDisplay()
		{
			base.UpdateDisplay();

			if(m_uiDays != null)
			{
				m_uiDays.text = daysText;
			}

			if( m_uiGetMark != null)
			{
				// Only the view's enabled flag is toggled, so the marks follow the latest flags on
				// every call.
				m_uiGetMark.enabled = isGet;
			}

			if( m_uiFocusMark != null)
			{
				m_uiFocusMark.enabled = isFocus;
			}
		}
	}
}
