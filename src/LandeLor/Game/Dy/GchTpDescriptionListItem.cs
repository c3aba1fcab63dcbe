/*
 * Shows a gacha's message in one of several window variants picked by the message's line count. It
 * plays the chosen variant's sibling animation and takes the item's size from that variant's
 * bounding box. isRefreshing stays true while Co_Refresh runs, and SetAppeared switches the outer
 * node between its in and wait animations.
 */
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using System;
using LandeLor.Net;
using System.Collections.Generic;

namespace LandeLor.Game.Dy
{
	public class GchTpDescriptionListItem : UIObject
	{
		[SerializeField]
		private List<Text> m_uiDescriptions;
		[SerializeField]
		private List<RectTransform> m_windowRoots;

		private NetGachaData m_gachaData;
		private bool m_isRefreshing;
		private int m_lineCount = 1;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_top_gacha_txt_sclobj_gacha") as LanbeTix.Gfx.AbsoluteLayout;
            return true;
		}

		public string message
		{
			get
			{
				return (this.m_gachaData != null) ? this.m_gachaData.message : string.Empty;
			}
		}

		public bool isRefreshing
		{
			get { return this.m_isRefreshing; }
		}

		public void Refresh(NetGachaData _gachaData)
		{
			StartCoroutine(Co_Refresh(_gachaData));
		}

		private IEnumerator Co_Refresh(NetGachaData _gachaData)
		{
			m_isRefreshing = true;
			m_gachaData = _gachaData;

			// メッセージ改行数
			m_lineCount = message.Split('\n').Length + 1;
			m_lineCount = Mathf.Min(m_lineCount, m_windowRoots.Count);

			// The same index is used for both lists, so m_uiDescriptions needs at least as many
			// entries as the window roots in use.
			int uiIndex = m_lineCount - 1;

			if (m_uiDescriptions != null)
			{
				m_uiDescriptions[uiIndex].text = message;
			}

			if(m_windowRoots != null)
			{
				var abs = layoutRuntime.FindViewBase(m_windowRoots[uiIndex]) as AbsoluteLayout;
				abs.StartSiblingAnimGoStop(uiIndex, uiIndex);
			}

			// CalcSize reads m_lineCount, so it has to run after the new count is stored.
			CalcSize();

			this.m_isRefreshing = false;
			yield break;
		}

		public void SetAppeared(bool isAppeared)
		{
			if (m_animInOutAbs != null)
			{
				if(isAppeared == true)
				{
					// Appearing plays and holds "st_in"; otherwise the node plays and holds
					// "st_wait".
					m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
				}
				else 
				{
					m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
				}
			}
		}

		protected override void CalcSize()
		{
			// The size is always measured from the window variant currently selected by
			// m_lineCount.
			var abs = layoutRuntime.FindViewBase(m_windowRoots[m_lineCount - 1]) as AbsoluteLayout;
			m_size = DyUtility.CalcBoundingSize(abs);
		}
	}
}
