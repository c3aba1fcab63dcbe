/*
 * Shows a quest campaign banner. After campaignData is assigned, UpdateDisplay writes the
 * localized bonus text into every bound Text and moves the switch layout to the frame for the
 * campaign type. The text comes from a per-type format in the "common" message bank, filled with
 * the first content entry.
 */
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class QstCampaign : UIObject
	{
		[SerializeField]
		List<Text> m_textList;

		AbsoluteLayout m_abs;
		AbsoluteLayout m_animLoopAbs;
		AbsoluteLayout m_animSwitchAbs;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The root layout view is found from this object's own RectTransform, and the
			// animation views are searched for under it.
			m_abs = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;

			m_animLoopAbs = m_abs.FindViewByExId("sw_quest_select_campaign_anim_campaign") as AbsoluteLayout;
			m_animSwitchAbs = m_abs.FindViewByExId("swtbl_quest_select_campaign_campaign_01") as AbsoluteLayout;

			return true;
		}

		public CampaignData campaignData {get; set; }

		public string campaignText
		{
			get
			{
				// Text is produced only when there is at least one content entry. A type with no
				// case leaves the format empty, so the result is an empty string.
				if (campaignData != null && 0 < campaignData.contentCount)
				{
					MessageBank mb = Singleton<MessageManager>.Instance.GetBank("common");
					string strFmtUnit = string.Empty;

					if (campaignData != null)
					{
						switch(campaignData.campaignType)
						{
							case CampaignData.CampaignType.CharaExp:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_cexp",0);
							break;
							case CampaignData.CampaignType.TP:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_tp",0);
							break;
							case CampaignData.CampaignType.DropNum:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_drop_num",0);
							break;
							case CampaignData.CampaignType.Exp:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_exp",0);
							break;
							case CampaignData.CampaignType.AP:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_ap",0);
							break;
							case CampaignData.CampaignType.SP:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_sp",0);
							break;
							case CampaignData.CampaignType.DropRate:
							strFmtUnit = mb.GetMessageByLabel("campaign_bonus_drop_rate",0);
							break;
						}

					}
					return string.Format(strFmtUnit, campaignData.GetContentText(0));
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// CharaExp maps to frame 0, TP to frame 1, and every other type to frame 2. When there is
		/// no campaign, the frame is 0.
		/// </summary>
		public int switchAnimFrame
		{
			get
			{
				if (campaignData != null)
				{
					switch(campaignData.campaignType)
					{
						case CampaignData.CampaignType.CharaExp:
							return 0;
						case CampaignData.CampaignType.TP:
							return 1;
						case CampaignData.CampaignType.DropNum:
							return 2;
						default:
							return 2;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// Visibility toggles the root layout view found at initialization, so InitializeFromLayout
		/// must have run first.
		/// </summary>
		public bool isVisible
		{
			get
			{
				return m_abs.enabled;
			}
			set
			{
				m_abs.enabled = value;
			}
		}

		public void UpdateDisplay()
		{
			if(m_textList != null)
			{
				for(int i = 0; i < m_textList.Count; ++i)
				{
					m_textList[i].text = campaignText;
				}
			}

			if(m_animSwitchAbs != null)
			{
				int tgtFrame = switchAnimFrame;
				m_animSwitchAbs.StartSiblingAnimGoStop( tgtFrame, tgtFrame );
			}
		}
	}
}
