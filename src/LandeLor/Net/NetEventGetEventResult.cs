/*
 * Defines the notification message and campaign records that the event fetch fills in. Each has a
 * type enum whose first member is value 0.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetEventNotifyData
	{
		public MessageType messageType = MessageType.Normal;
		public string message = string.Empty;
		public List<NetGetItemData> itemList = new List<NetGetItemData>();

		public enum MessageType
		{
			Normal,
			Item,
			Warning,
		}
	}

	public class NetEventCampaignData
	{
		public CampaignType campaignType = 0;
		public long beginDate = 0;
		public long endDate = 0;

		public enum CampaignType
		{
			Illegal,
			TrainingSuccessRateUp,
		}
	}
}
