/*
 * Drives a quest banner in the quest select screen from a NetBattleGetQuest.QuestData. Co_Restart
 * runs Co_SetupCampaign, which loads one CmnCampaignItem prefab for each attach RectTransform and
 * parents it there. Co_Clear frees those prefabs and drops the list. UpdateDisp writes the event
 * period text and turns each campaign item on or off by the quest's campaign count. OnClick_Banner
 * reports the quest type and event ID to onClickBanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class QstSelBannerItem : UIObject
	{
		[SerializeField]
		List<RectTransform> m_attachCampaignList;
		[SerializeField]
		RawImageEx m_uiImage;
		[SerializeField]
		Text m_uiPeriodDate;

		List<CmnCampaignItem> m_uiCampaignList;
		
		public System.Action<int,int> onClickBanner	 						{get;set;}
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs	= layout.FindViewByExId("root_quest_select_btn_banner_sclobj_banner") as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");
			return true;
		}
		
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			yield return StartCoroutine(Co_SetupCampaign());
			SubRefreshCount();
		}
		
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			
			// Each item is freed one at a time, then the list is nulled so UpdateDisp skips the
			// campaign loop until setup runs again.
			if (m_uiCampaignList != null) {
				for (int i = 0; i < m_uiCampaignList.Count; ++i) {
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCampaignItem, m_uiCampaignList[i].gameObject));
				}
				m_uiCampaignList.Clear();
				m_uiCampaignList = null;
			}
			
			SubRefreshCount();
		}
		
		IEnumerator Co_SetupCampaign()
		{
			// Items are added in attach order, so item i belongs to attach point i and later to
			// campaign i.
			m_uiCampaignList = new List<CmnCampaignItem>(m_attachCampaignList.Count);
			
			for (int index = 0; index < m_attachCampaignList.Count; ++index) {		
				CmnCampaignItem campaign = null;
				// Loads run one after another, and each yield makes sure campaign is set before it
				// is added and reparented.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCampaignItem, (loadObj) => {
					campaign = loadObj.GetComponent<CmnCampaignItem>();
				}, true));
				m_uiCampaignList.Add(campaign);
				
				RectTransform attachRT = m_attachCampaignList[index];
				var attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, campaign.transform, false);
			}
		}
		
		public NetBattleGetQuest.QuestData questData {get;set;}

		public DyConst.QuestType questType {
			get
			{
				if (questData != null) {
					return questData.questType;
				}
				return DyConst.QuestType.Normal;
			}
		}
		
		public int eventID {
			get
			{
				if (questData != null) {
					return questData.eventID;
				}
				return 0;
			}
		}
		
		public int campaignCount {
			get
			{
				if (questData != null && questData.campaignList != null) {
					return questData.campaignList.Count;
				}
				return 0;
			}
		}
		
		public CampaignData GetCampaignData(int index)
		{
			if (0 <= index && index < campaignCount) {
				return questData.campaignList[index];
			}
			return null;
		}
		
		public string periodDateText {
			get
			{
				if (questData != null) {
			        // Builds the prefix followed by the start day and end day joined by ～, both
			        // taken from the UNIX times in questData.
			        return "イベント開催中 " + Utility.GetDayStringFromUNIXTime(questData.startDate) + "～" + Utility.GetDayStringFromUNIXTime(questData.endDate);
				}
				Debug.LogWarning("data is null.");
				return string.Empty;
			}
		}
		
		public string imagePath {
			get
			{
				if (questData != null) {
			        return questData.imgPath;
				}
				Debug.LogWarning("data is null.");
				return string.Empty;
			}
		}
		
		public void UpdateDisp()
		{
			if (m_uiImage != null) {
			}
			
			if (m_uiPeriodDate != null) {
				m_uiPeriodDate.text = periodDateText;
			}
			
			if (m_uiCampaignList != null) {
				for (int loop = 0; loop < m_uiCampaignList.Count; ++loop) {
					var campaign = m_uiCampaignList[loop];
					// For example, with three items and two campaigns, items 0 and 1 are enabled
					// and item 2 is disabled.
					campaign.SetEnable(loop < campaignCount);
					if (campaign.GetEnable()) { 
						var camapaignData = GetCampaignData(loop);
						// Relies on GetEnable returning the value just set, since GetCampaignData
						// gives null past campaignCount.
						campaign.SetCampaign(camapaignData.campaignType);
					}
				}
			}
		}
		
	    public void OnClick_Banner()
	    {
			if (onClickBanner != null) {
				// The quest type is passed as its int value, and the event ID is 0 when there is
				// no questData.
				onClickBanner.Invoke((int)(this.questType), this.eventID);
			}
	    }
	}
}
