/*
 * Holds the rock-paper-scissors choice buttons and passes their decisions to the onClickJanken and
 * onClickSkip handlers set by the owner. Rebuild puts every button back into its idle state and
 * holds the panel's in-out animation on its waiting frame.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class LoginBonusSelect : UIObject
	{
		[SerializeField]
		List<LoginBonusSelectBtnParts> m_btnList = null;

		bool m_isRefreshing = false;

		public Action<JankenType> onClickJanken { get; set; }
		public Action onClickSkip { get; set; }
		
		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			m_animInOutAbs = layout.FindViewByExId("root_select_btn_01") as AbsoluteLayout;
			return true;
		}

		public bool isRefreshing { get { return m_isRefreshing; } }

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		IEnumerator Co_Rebuild()
		{
			m_isRefreshing = true;
			
			for(int i = 0; i < m_btnList.Count; i++)
			{
				m_btnList[i].ForceOffIdle();
			}
			m_animInOutAbs.StartSiblingAnimGoStop("st_wait","st_wait");

			m_isRefreshing = false;
			yield break;
		}

		// ボタンからの結果.
		public void OnClick_Janken(JankenType _type)
		{
			// With no handler set, the click is dropped.
			if( onClickJanken != null){ onClickJanken(_type); }
		}

		public void OnClick_Skip()
		{
			if( onClickSkip != null){ onClickSkip(); }
		}
	}
}
