/*
 * Plain data holders filled by the mission parsers. IDs start at -1 until parsed, strings start
 * empty, and lists start empty so parsers can Add to them.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	/*==========================================================================*/
	/** ミッションアイテムデータ */
	public class NetMissionItemData
	{
		public int itemID = -1;
		/// <summary>
		/// The parsers store the item count here.
		/// </summary>
		public int quantiry;
	}

	/*==========================================================================*/
	/** ミッションデータ */
	public class NetMissionData
	{
		public int id = -1;
		public int conditions;
		public int progress;
		public List<NetMissionItemData> itemList = new List<NetMissionItemData>();
		public long limitDate;
		public int missionType;
		public int dispTab;
		/// <summary>
		/// Set by the parsers: 1 when progress has reached the target, otherwise 0.
		/// </summary>
		public int complete;
		public string condition_text = string.Empty;
	};

	/*==========================================================================*/
	/** フレンドミッションデータ */
	public class NetFriendMissionConditionData
	{
		public string condition_text = string.Empty;
		/// <summary>
		/// Copied as an int from the second field of each condition entry.
		/// </summary>
		public int clear_flag;
	};
		
	/*==========================================================================*/
	/** フレンドミッションデータ */
	public class NetFriendMissionData
	{
		public int id = -1;
		public int event_num;
		public int progress;
		public List<NetFriendMissionConditionData> conditionList = new List<NetFriendMissionConditionData>();
		public List<int> charactorList = new List<int>();
		public List<NetMissionItemData> itemList = new List<NetMissionItemData>();
		public long limitDate;
		public int complete;
	};
}
