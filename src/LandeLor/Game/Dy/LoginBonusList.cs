/*
 * Fills a fixed row of day icons from the regular login bonus list. Co_Restart prepares each icon
 * in turn, and Co_Rebuild matches data to icons by day while isRefreshing is raised.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class LoginBonusList : UIObject
	{
		[SerializeField]
		List<LgnBnsListIcon> m_iconList = null;

		bool m_isRefreshing = false;


		//--- ライフサイクル ---

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			for(int i = 0; i < m_iconList.Count; i++)
			{
				var icon = m_iconList[i];
				icon.Setup(null);
				// Each icon is set up and restarted before the next one starts, waiting on its
				// ready flag and then its refreshing flag.
				while(!icon.isReady){ yield return null; }

				icon.Restart();
				while(icon.doRefreshing){ yield return null; }
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			for(int i = 0; i < m_iconList.Count; i++)
			{
				var icon = m_iconList[i];
				yield return StartCoroutine( icon.Co_Clear() );
			}

			SubRefreshCount();
		}


		public void SetParent( Transform _parent ) { transform.SetParent( _parent, false ); }
		public bool isRefreshing { get { return m_isRefreshing; } }

		public void Rebuild( int _loginCount, List<NetLoginBonusData> _loginBonusList)
		{
			StartCoroutine(Co_Rebuild(_loginCount, _loginBonusList));
		}

		public IEnumerator Co_Rebuild( int _loginCount, List<NetLoginBonusData> _loginBonusList)
		{
			m_isRefreshing = true;
			yield return null;

			for(int i = 0; i < m_iconList.Count; i++)
			{
				var icon = m_iconList[i];
				var view = layoutRuntime.FindViewBase(icon.rectTransform);

				// 同じログインカウントのデータを探す.
				NetLoginBonusData data = null;
				for(int j = 0; j < _loginBonusList.Count; j++)
				{
					// Icon index i shows day i + 1, the first entry with that count is used, and
					// icons with no matching day are hidden.
					if(_loginBonusList[j].loginCount == (i + 1))
					{
						data = _loginBonusList[j];
						break;
					}
				}

				if(data != null)
				{
					view.enabled = true;
					
					// Only the first base bonus is shown. With a login count of 3, days 1 and 2
					// get the claimed mark and day 3 gets the today mark.
					icon.itemData = data.baseBonusList[0];
					icon.loginCount = data.loginCount;
					icon.isGet = data.loginCount < _loginCount;
					icon.isFocus = data.loginCount == _loginCount;
					icon.UpdateDisplay();
				}
				else
				{
					view.enabled = false;
				}
			}

			m_isRefreshing = false;
		}
	}
}
