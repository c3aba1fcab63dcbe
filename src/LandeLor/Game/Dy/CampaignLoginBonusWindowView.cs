/*
 * Shows a campaign login bonus as a row of day entries, each of which gets its own loaded item
 * icon on restart and gives it back on clear. SetCampaignData must run before Rebuild, which marks
 * each entry as past, today or next against the campaign's login count. StartGetDemo then plays
 * the claim animation on today's entry. SkipGetDemo sets a flag that the running demo passes on to
 * that entry every frame, and isPlayingDemo stays true until the demo coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CampaignLoginBonusWindowView : UIObject
	{
		[UnityEngine.SerializeField]
		List<CampaignLoginBonusListItem> m_itemList = null;

		Net.NetCampaignLoginBonusData m_data = null;

		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_login_campaign_pop") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			for ( int i = 0; i < m_itemList.Count; i++)
			{
				var listItem = m_itemList[i];
				// Each entry is restarted before its icon is loaded and attached, and the entries
				// are handled one at a time.
				yield return StartCoroutine( listItem.Co_Restart() );

				CmnItemItem itemIcon = null;
				yield return StartCoroutine( Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem
					, (loadObj) => { itemIcon = loadObj.GetComponent<CmnItemItem>(); }, true ) );
				listItem.AttachItemIcon( itemIcon );
			}

			SubRefreshCount();
		}


		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			for(int i = 0; i < m_itemList.Count; i++)
			{
				var listItem = m_itemList[i];

				// Reverses Co_Restart: the icon is detached and freed before the entry itself is
				// cleared.
				CmnItemItem itemIcon = listItem.DetachItemIcon();
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnItemItem, itemIcon.gameObject ) );
				
				yield return StartCoroutine( listItem.Co_Clear() );
			}

			SubRefreshCount();
		}

		bool m_isSkipDemo = false;
		IEnumerator m_workDemo = null;

		public bool isPlayingDemo { get { return m_workDemo != null; } }

		public void SetCampaignData(Net.NetCampaignLoginBonusData _data) { m_data = _data; }

		public void Rebuild()
		{
			for (int i = 0; i < m_itemList.Count; i++)
			{
				var listItem = m_itemList[i];
				
				// Entries past the data count are hidden; with 7 entries and 5 days of data,
				// entries 5 and 6 stay hidden.
				listItem.isVisible = (i < m_data.itemList.Count);
				if (listItem.isVisible)
				{
					Net.NetLoginBonusData data = m_data.itemList[i];
					int days = data.loginCount;

					// The three flags compare the entry's day with the campaign login count: with
					// a count of 3, day 2 is past, day 3 is today and day 4 is next.
					listItem.SetupData(days
						, data.baseBonusList
						, days < m_data.loginCount
						, days == m_data.loginCount
						,  days == m_data.loginCount + 1
					);
					listItem.UpdateDisplay();
				}
			}
		}

		public void StartGetDemo()
		{
			if (m_workDemo != null) { StopCoroutine(m_workDemo); }
			m_workDemo = Co_GetDemo();
			StartCoroutine(m_workDemo);
		}

		IEnumerator Co_GetDemo()
		{
			m_isSkipDemo = false;

			CampaignLoginBonusListItem targetListItem = null;
			for(int i = 0; i < m_itemList.Count; i++)
			{
				var listItem = m_itemList[i];
				// Matches on the entry's days value, not its index; if no entry matches, only the
				// sound plays and the demo ends at once.
				if(listItem.days == m_data.loginCount)
				{
					targetListItem = listItem;
					break;
				}
			}

			GameSound.PlaySE(GameSound.SeID.Menu_Item);

			if (targetListItem != null)
			{
				targetListItem.PlayGetDemo();

				do
				{
					// The skip request is sent again every frame until the entry stops playing.
					if(m_isSkipDemo){ targetListItem.SkipGetDemo(); }
					yield return null;
				}
				while(targetListItem.isPlayingDemo);
			}
			m_workDemo = null;
		}

		public void SkipGetDemo() { m_isSkipDemo = true; }
	}
}
