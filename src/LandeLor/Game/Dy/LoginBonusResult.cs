/*
 * Shows the outcome of a rock-paper-scissors round. A switch animation selects the result, a
 * result animation is armed, and every position image takes the picture of the hand that was
 * played. InitializeFromLayout must run first to collect the animations and hand pictures. Rebuild
 * then sets them up, and PlayResult starts the armed animation, which isPlayingResult tracks.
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
	/// <summary>
	/// ログインボーナス結果.
	/// </summary>
	public class LoginBonusResult : UIObject
	{
		[SerializeField]
		List<RawImageEx> m_uiPositionImageList = null;

		AbsoluteLayout m_animResultSwitchAbs = null;
		AbsoluteLayout m_animResultAbs = null;
		AbsoluteLayout[] m_animResultAbsList = null;

		Rect[] m_jankenUVs = null;

		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 各種参照取得
			int jankenTypeNum = Enum.GetNames(typeof(JankenType)).Length;

			m_animResultSwitchAbs = layout.FindViewByExId("swtbl_game_result_win") as AbsoluteLayout;


			m_animResultAbsList = new AbsoluteLayout[jankenTypeNum];
			for (int i = 0; i < m_animResultAbsList.Length; i++)
			{
				// Names are numbered from 1 in two digits, so index 0 looks up
				// sw_result_01_result_pict.
				m_animResultAbsList[i] = layout.FindViewByExId(string.Format("sw_result_{0:D2}_result_pict", i + 1)) as AbsoluteLayout;
			}

			string uiFmtName = "result_pict_{0:D2}";
			var nameStr = new System.Text.StringBuilder( uiFmtName.Length + 8 );
			m_jankenUVs = new Rect[jankenTypeNum];
			for (int i = 0; i < m_jankenUVs.Length; i++)
			{
				nameStr.Clear();
				nameStr.AppendFormat(uiFmtName, i+1);
				var uv = uvMan.GetUVData( nameStr.ToString() );
				if (uv != null)
				{
					m_jankenUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}
				else
				{
					// A missing picture leaves an empty rect, so the image shows nothing instead
					// of failing.
					m_jankenUVs[i] = new Rect(0,0,0,0);
				}
			}

			return true;
		}


		bool m_isRefreshing = false;

		public bool isRefreshing { get { return m_isRefreshing; } }

		public void Rebuild(JankenResultType _resultType, JankenType _jankenType)
		{
			StartCoroutine(Co_Rebuild(_resultType, _jankenType));
		}

		IEnumerator Co_Rebuild(JankenResultType _resultType, JankenType _jankenType)
		{
			m_isRefreshing = true;
			
			// Result values are treated as starting at 1: a result with value 1 uses frame 0 of
			// the switch and the first result animation.
			int animFrame = (int)_resultType - 1;
			m_animResultSwitchAbs.StartSiblingAnimGoStop(animFrame, animFrame);

			m_animResultAbs = m_animResultAbsList[animFrame];
			m_animResultAbs.StartSiblingAnimGoStop("st_wait","st_wait");

			for(int i = 0; i < m_uiPositionImageList.Count; i++)
			{
				var img = m_uiPositionImageList[i];
				// Hand values also start at 1, so hand value 2 uses picture index 1.
				img.uvRect = m_jankenUVs[(int)_jankenType-1];
			}

			m_isRefreshing = false;
			yield break;
		}

		/// <summary>
		/// False before any Rebuild, since no result animation has been armed yet.
		/// </summary>
		public bool isPlayingResult { get { if(m_animResultAbs != null){ return m_animResultAbs.IsPlaying(); } return false; } }

		public void PlayResult()
		{
			if(m_animResultAbs != null){ m_animResultAbs.StartSiblingAnimIn(); }
		}
	}
}
