/*
 * Shows today's reward as two icons, the base bonus and the additional bonus, and plays their
 * claim animation. Co_Restart and Co_Clear handle the two icons one after the other. Co_Rebuild
 * fills each icon from the first entry of its list, and PlayGet waits on both icons' flags.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using SubjectManager = LandeLor.Game.Quest.SubjectManager;

namespace LandeLor.Game.Dy
{
	public class LoginBonusToday : UIObject
	{
		[SerializeField]
		LgnBnsIcon m_baseIcon = null;
		[SerializeField]
		LgnBnsIcon m_addBonusIcon = null;

		bool m_isRefreshing = false;

		//--- ライフサイクル ---

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_baseIcon.Setup(null);
			while(!m_baseIcon.isReady){ yield return null; }

			m_baseIcon.Restart();
			while(m_baseIcon.doRefreshing){ yield return null; }

			m_addBonusIcon.Setup(null);
			while(!m_addBonusIcon.isReady){ yield return null; }

			m_addBonusIcon.Restart();
			while(m_addBonusIcon.doRefreshing){ yield return null; }

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			m_baseIcon.Clear();
			while(m_baseIcon.doRefreshing){ yield return null; }

			m_addBonusIcon.Clear();
			while(m_addBonusIcon.doRefreshing){ yield return null; }
			
			SubRefreshCount();
		}


		public void SetParent( Transform _parent ) { transform.SetParent( _parent, false ); }
		public bool isRefreshing { get { return m_isRefreshing; } }

		public void Rebuild( NetLoginBonusData _bonusData)
		{
			StartCoroutine(Co_Rebuild(_bonusData));
		}

		public IEnumerator Co_Rebuild( NetLoginBonusData _bonusData)
		{
			m_isRefreshing = true;
			
			m_baseIcon.ResetIcon();
			// A null bonus clears the icon; otherwise only the first base entry is shown.
			m_baseIcon.itemData = (_bonusData != null) ? _bonusData.baseBonusList[0] : null;
			m_baseIcon.UpdateDisplay();

			// The second icon is filled one frame after the first.
			yield return null;

			m_addBonusIcon.ResetIcon();
			m_addBonusIcon.itemData = (_bonusData != null) ? _bonusData.addBonusList[0] : null;
			m_addBonusIcon.UpdateDisplay();

			m_isRefreshing = false;
		}

		bool m_isPlayingGet = false;

		public bool isPlayingGet { get { return m_isPlayingGet; } }

		public void PlayGet( JankenResultType _result ) { StartCoroutine(Co_PlayGet(_result)); }
		IEnumerator Co_PlayGet( JankenResultType _result )
		{
			m_isPlayingGet = true;

			m_baseIcon.PlayGet();
			// The additional bonus is claimed only on a win; on any other result its animation is
			// not started.
			if(_result == JankenResultType.Win)
			{
				m_addBonusIcon.PlayGet();
			}

			// Waits for both icons, so isPlayingGet stays true until the slower icon's one-shot
			// animation ends.
			while(m_baseIcon.isPlayingGet || m_addBonusIcon.isPlayingGet) { yield return null; }
			
			m_isPlayingGet = false;
		}
	}
}
