/*
 * Requests the event quest list and flattens two response arrays into one list of EvQuestData. The
 * first array yields BigEvent entries that carry a campaign string, which is parsed into
 * campaignList when it is not empty; the second yields VS entries with no campaigns. Both arrays
 * are read in that order after the base analysis, and if either array is null its entries are
 * simply not added.
 */
using System;
using System.Collections.Generic;
using static LandeLor.Game.Dy.DyConst;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	//==================================================
	// イベントクエストの情報取得
	//==================================================
	public class NetEventGetEventQuest : NetBase
	{
		//==================================================
		// クエスト情報クラス
		//==================================================
		public class EvQuestData
		{
			/// <summary>
			/// These defaults stand until AnalyzeResult overwrites them; campaignList starts empty,
			/// so it is never null, even for VS entries that never fill it.
			/// </summary>
			public int eventID = 0;
			public long startDate = 0L;
			public long endDate = 0L;
			public QuestType questType = QuestType.BigEvent;
			public string campaigns = string.Empty;
			public List<CampaignData> campaignList = new List<CampaignData>();
		}

		//==========================================
		// コンストラクタ
		//==========================================
		public NetEventGetEventQuest() : base("event/getEventQuest")
		{}

		//==========================================
		// 解析結果格納
		//==========================================
		public List<EvQuestData> retQuestList { get; private set; }

		//==========================================
		// 解析
		//==========================================
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse == true)
				return true;

			// Created only after the common-response check, so retQuestList stays unset when only
			// the common part came back.
			retQuestList = new List<EvQuestData>();
			Dictionary<object, object> questTopData = NextResultArray();

			if (questTopData != null)
			{
				for (int topIndex = 0; topIndex < questTopData.Count; ++topIndex)
				{
					Dictionary<object, object> questData = GetArrayElement(questTopData, topIndex);
					EvQuestData item = new EvQuestData();
					item.questType = QuestType.BigEvent;
					// BigEvent rows are laid out as [eventID, campaigns, startDate, endDate].
					item.eventID = (int)GetElementValue<long>(questData, 0);
					item.campaigns = GetElementValue<string>(questData, 1);
					item.startDate = GetElementValue<long>(questData, 2);
					item.endDate = GetElementValue<long>(questData, 3);
					if (item.campaigns.Equals(string.Empty) == false)
						CampaignData.Analyze(item.campaigns, item.campaignList);
					
					retQuestList.Add(item);
				}
			}

			Dictionary<object, object> vsTopData = NextResultArray();
			if (vsTopData != null)
			{
				for (int topIndex = 0; topIndex < vsTopData.Count; ++topIndex)
				{
					Dictionary<object, object> vsData = GetArrayElement(vsTopData, topIndex);
					EvQuestData item = new EvQuestData();
					item.questType = QuestType.VS;
					// VS rows have no campaign slot, so the start and end dates shift to indices 1
					// and 2.
					item.eventID = (int)GetElementValue<long>(vsData, 0);
					item.campaigns = string.Empty;
					item.startDate = GetElementValue<long>(vsData, 1);
					item.endDate = GetElementValue<long>(vsData, 2);
					retQuestList.Add(item);
				}
			}

			return true;
		}
	}
}
