/*
 * Drives one quest-category button in the quest select list from a NetBattleGetQuest.QuestData.
 * InitializeFromLayout caches the animation root and the term, lock and "new" views, and
 * Co_Restart plays the intro and loads a CmnNewItem prefab into the "new" slot. Co_Clear releases
 * that prefab and the banner image. UpdateDisp applies the current questData to the image, touch
 * state, lock, new mark, period text and campaign slots. A press reaches OnClick_Quest through
 * QstSelCategoryItemBtnParts, and OnClick_Quest forwards the quest type and event ID to
 * OnClickQuest.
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
	public class QstSelCategoryItem : UIObject
	{
		[SerializeField]
		List<QstCampaign> m_campaignList;
		[SerializeField]
		LoadImageIcon m_btnImageIcon;
		[SerializeField]
		QstSelCategoryItemBtnParts m_btnParts;
		[SerializeField]
		Text m_termText;
		
		/// <summary>
		/// Filled only by InitializeFromLayout, so that call must come before Co_Restart or
		/// UpdateDisp.
		/// </summary>
		ViewBase	m_termViewBase;
		ViewBase	m_vbLock;
		ViewBase	m_vbAttachedCmnNewItm;
		CmnNewItem	m_CmnNewItem;

		// 通知用
		public System.Action<int, int>	OnClickQuest { get; set; }
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			// The view must be an AbsoluteLayout, because the result is used two lines below with
			// no null check.
			m_animInOutAbs		= layout.FindViewByExId("root_quest_select_btn_ctg_sclobj_btn") as AbsoluteLayout;
			m_termViewBase		= layout.FindViewByExId("sw_quest_select_btn_ctg_set_term");
			m_vbLock			= layout.FindViewByExId("sw_quest_select_btn_ctg_set_lock");
			m_vbAttachedCmnNewItm = layout.FindViewByExId("sw_quest_select_btn_ctg_set_new");
			m_animInOutAbs.StartAllAnimDefault();
			return true;
		}
		
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end, so the count is balanced once the coroutine
			// finishes.
			AddRefreshCount();
			
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");
			// The callback sets m_CmnNewItem while the load runs, and the yield makes sure it is
			// set before the reparenting below uses its transform.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, (loadObj) => {
				m_CmnNewItem = loadObj.GetComponent<CmnNewItem>();
			},true));
			RectTransform parentRt = layoutRuntime.FindRectTransform(m_vbAttachedCmnNewItm);
			// Once it is under the "new" slot, the marker is shown or hidden through
			// m_vbAttachedCmnNewItm.enabled in UpdateDisp.
			DyUtility.SetParent(parentRt, m_vbAttachedCmnNewItm as AbsoluteLayout, m_CmnNewItem.transform, false);
			
			SubRefreshCount();
		}
		
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

            if( null != m_btnImageIcon ){
				yield return StartCoroutine(m_btnImageIcon.Co_Clear());
            }
			if( null != m_CmnNewItem ){
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_CmnNewItem.gameObject));
				// Cleared after freeing so a second Co_Clear skips the prefab instead of freeing
				// it again.
				m_CmnNewItem = null;
			}
			SubRefreshCount();
		}
		
		public NetBattleGetQuest.QuestData 	questData {get;set;}
		
		/// <summary>
		/// With no questData these accessors fall back to Normal, 0 and 0 campaigns.
		/// </summary>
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
		
		/// <summary>
		/// Returns null outside 0..campaignCount-1. For example, with two campaigns index 2 gives
		/// null, and with no data every index gives null.
		/// </summary>
		public CampaignData GetCampaignData(int index)
		{
			if (0 <= index && index < campaignCount) {
				return questData.campaignList[index];
			}
			return null;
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
		
		/// <summary>
		/// Expects questData to be set. Only the image icon and the term view are null-checked
		/// here.
		/// </summary>
		public void UpdateDisp()
		{
            if( null != m_btnImageIcon ){
                // バナー画像の更新
                m_btnImageIcon.SetQuestButtonImage(questType, questData.eventID, questData.UnlockedFlag);
            }
			m_btnParts.SetEnableTouch(questData.UnlockedFlag);
			m_vbLock.enabled = !questData.UnlockedFlag;
			
			m_vbAttachedCmnNewItm.enabled = questData.NewFlag;
			
			// 固定クエスト関連
			switch (questData.questType) {
			case DyConst.QuestType.Normal:
			case DyConst.QuestType.Chara:
				if (m_termViewBase != null) {
			    	m_termViewBase.enabled = false;
				}
				break;
			default:
				if (m_termViewBase != null) {
			    	m_termViewBase.enabled = true;
				}
			    long currentTime = TimeUtility.GetCurrentTime();
				if (Utility.IsWithinPeriod(currentTime, questData.startDate, questData.endDate)) {
			        m_termText.text	= DyUtility.GetRemainingTimeText(questData.endDate - currentTime);
				} else {
					m_termText.text = "終了";
				}
				break;
			}

			if (m_campaignList != null) {
				// Slots beyond the campaign count are hidden. For example, with three slots and
				// one campaign, only slot 0 gets data and is redrawn.
				for (int loop = 0; loop < m_campaignList.Count; ++loop) {
					var campaign = m_campaignList[loop];
					campaign.isVisible = (loop < campaignCount);
					if (campaign.isVisible) { 
						var campaignData = GetCampaignData(loop);
						campaign.campaignData = campaignData;
						campaign.UpdateDisplay();
					}
				}
			}
		}
		
		/// <summary>
		/// 可視状態でタッチ入力が無効になるためidle状態を解除する
		/// </summary>
		public void ResetButton()
		{
			if (m_btnParts != null) {
				m_btnParts.ForceOffIdle();
			}
		}

	    public void OnClick_Quest()
	    {
			if (OnClickQuest != null) {
				OnClickQuest.Invoke((int)(this.questType), this.eventID);
			}
	    }
	}
	
	public class QstSelCategoryItemBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Quest,			// クエスト画面へ
		};

		[SerializeField]
		PartsType					m_partsType;
		
		[SerializeField]
		QstSelCategoryItem			m_root;
		
		/// <summary>
		/// Only a transition into Off counts as a decided press.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (nextState == State.Off) {
				CallbackDecide();
			}
		}
		
	    void CallbackDecide()
	    {
	        if (m_root == null) { 
				return; 
			}
			
			switch (m_partsType) {
			// Illegal has no case, so it does nothing.
			case PartsType.Quest:			m_root.OnClick_Quest(); 			break;
	        }
	    }
	}
}
