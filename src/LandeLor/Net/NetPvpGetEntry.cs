/*
 * Builds the PvP entry-list request from an event ID and a list of (user ID, NPC flag) pairs, and
 * turns the reply into NetPvpEntryData objects holding status, formation and per-member stats. The
 * caller fills the user list with AddUser before the request is sent, and ClearUser empties it so
 * the same object can be reused. The same list is read again while parsing, because the reply has
 * no NPC flag and the flag is copied from the matching request entry. Each parsed member also
 * feeds the entry's formation data with its position and leader flag.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using static LandeLor.Game.Dy.DyConst;
using LanbeTix.Gfx;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP エントリーリスト情報を取得する.
	/// </summary>
	public class NetPvpGetEntry : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// リクエストパラメータ：ユーザーIDリスト.
		/// </summary>
		private List<KeyValuePair<int, bool>> reqUserList { get; set; }

		/// <summary>
		/// レスポンスパラメータ：エントリーリスト.
		/// </summary>
		public List<NetPvpEntryData> retEntryList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetEntry() : this(0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetEntry(int _eventID) : base("pvp/pvpGetEntry")
		{
			reqEventID = _eventID;
			// The list is created here so that ClearUser and AddUser always find a non-null list;
			// the ClearUser call right after it does nothing on the fresh list.
			reqUserList = new List<KeyValuePair<int, bool>>();
			ClearUser();
		}

		/// <summary>
		/// ユーザーリストをクリア.
		/// </summary>
		public void ClearUser()
		{
			// Guards against a null list; in the constructor the list is already assigned when
			// this runs.
			if (null != reqUserList)
			{
				reqUserList.Clear();
			}
		}

		/// <summary>
		/// ユーザー情報をリストに登録.
		/// </summary>
		public void AddUser(int _userID, bool _isNPC)
		{
			// Duplicates are not filtered, so the same user ID can be added twice; during parsing
			// the first pair with that ID decides the NPC flag.
			reqUserList.Add(new KeyValuePair<int, bool>(_userID, _isNPC));
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			// Parameter order is the wire order: the event ID first, then one nested array of
			// users.
			AddParam(reqEventID);
			List<object> userlist = AddArray();
			for (int i = 0; i < reqUserList.Count; ++i)
			{
				KeyValuePair<int, bool> userInfo = reqUserList[i];
				List<object> userData = AddArrayElement(userlist);
				userData.Add(userInfo.Key);
				// Each user becomes a two-element array [userID, 1 or 0]. For example, AddUser(42,
				// true) is sent as [42, 1].
				userData.Add(userInfo.Value ? 1 : 0);
			}
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// On a common-only reply, retEntryList is not rebuilt and keeps its previous value,
			// which is null if nothing has been parsed yet.
			if (onlyCommonResponse)
			{
				return true;
			}

			// 通常
			Dictionary<object, object> entryListArray = NextResultArray();

			retEntryList = new List<NetPvpEntryData>(entryListArray.Count);
			for (int entryIndex = 0; entryIndex < entryListArray.Count; ++entryIndex)
			{
				Dictionary<object, object> entryArray = GetArrayElement(entryListArray, entryIndex);
				NetPvpEntryData entryData = new NetPvpEntryData();
				// Entry fields are read from fixed indices 0 to 4 of the entry array; the numbers
				// arrive as long and are narrowed to int.
				entryData.userStatus.userID = (int)GetElementValue<long>(entryArray, 0);
				entryData.userStatus.nickName = GetElementValue<string>(entryArray, 1);
				entryData.userStatus.pvpClass = (int)GetElementValue<long>(entryArray, 2);
				entryData.userStatus.rate = (int)GetElementValue<long>(entryArray, 3);
				entryData.userStatus.formationDataID = (int)GetElementValue<long>(entryArray, 4);
				// The reply carries no NPC flag, so the flag is looked up in the request list by
				// user ID. The first match wins, and an entry with no match keeps the isNPC value
				// the new NetPvpEntryData starts with.
				for (int userIndex = 0; userIndex < reqUserList.Count; ++userIndex)
				{
					if (reqUserList[userIndex].Key == entryData.userStatus.userID)
					{
						entryData.userStatus.isNPC = reqUserList[userIndex].Value;
						break;
					}
				}
				
				// Index 5 of each entry holds the nested member array.
				Dictionary<object, object> memberListArray = GetArrayElement(entryArray, 5);
				entryData.memberList = new List<PvpCharacterData>(entryArray.Count);
				for (int memberIndex = 0; memberIndex < memberListArray.Count; ++memberIndex)
				{
					Dictionary<object, object> memberArray = GetArrayElement(memberListArray, memberIndex);
					PvpCharacterData memberData = new PvpCharacterData();

					memberData.characterId = (int)GetElementValue<long>(memberArray, 0);
					// Position and leader flag are not stored on the member itself; they are only
					// used below to build the entry's formation data.
					int position = (int)GetElementValue<long>(memberArray, 1);
					// Only the value 1 counts as leader; any other value is treated as not leader.
					bool isLeader = GetElementValue<long>(memberArray, 2) == 1;

					memberData.Lv = (int)GetElementValue<long>(memberArray, 3);
					memberData.Hp = (int)GetElementValue<long>(memberArray, 4);

					memberData.equipmentWeaponType = (int)GetElementValue<long>(memberArray, 5);
					memberData.equipmentWeaponId = (int)GetElementValue<long>(memberArray, 6);
					memberData.equipmentWeaponReality = (int)GetElementValue<long>(memberArray, 7);
					memberData.equipmentWeaponLv = (int)GetElementValue<long>(memberArray, 8);

					memberData.equipmentDressId = (int)GetElementValue<long>(memberArray, 9);
					memberData.equipmentDressReality = (int)GetElementValue<long>(memberArray, 10);
					memberData.equipmentDressLv = (int)GetElementValue<long>(memberArray, 11);
					memberData.wearingDressId = (int)GetElementValue<long>(memberArray, 12);
					memberData.wearingDressLv = (int)GetElementValue<long>(memberArray, 13);

					memberData.attack = (int)GetElementValue<long>(memberArray, 14);
					memberData.attackWeapon = (int)GetElementValue<long>(memberArray, 15);
					memberData.attackCharacterSkill = (int)GetElementValue<long>(memberArray, 16);
					memberData.attackBoost = (int)GetElementValue<long>(memberArray, 17);

					memberData.defense = (int)GetElementValue<long>(memberArray, 18);
					memberData.defenseEquipment = (int)GetElementValue<long>(memberArray, 19);
					memberData.defenseCharacterSkill = (int)GetElementValue<long>(memberArray, 20);
					memberData.defenseBoost = (int)GetElementValue<long>(memberArray, 21);

					memberData.precision = (int)GetElementValue<long>(memberArray, 22);
					memberData.precisionCharacterSkill = (int)GetElementValue<long>(memberArray, 23);
					memberData.precisionBoost = (int)GetElementValue<long>(memberArray, 24);

					memberData.evasion = (int)GetElementValue<long>(memberArray, 27);
					memberData.evasionEquipment = (int)GetElementValue<long>(memberArray, 28);
					memberData.evasionCharacterSkill = (int)GetElementValue<long>(memberArray, 29);
					memberData.evasionBoost = (int)GetElementValue<long>(memberArray, 30);

					memberData.finisher = (int)GetElementValue<long>(memberArray, 31);
					memberData.finisherCharacterSkill = (int)GetElementValue<long>(memberArray, 32);
					memberData.finisherBoost = (int)GetElementValue<long>(memberArray, 33);

					memberData.totalStatus = (int)GetElementValue<long>(memberArray, 34);

					// If several members are flagged as leader, each one overwrites leaderCharaID,
					// so the last one read wins.
					if (isLeader)
					{
						entryData.formationData.leaderCharaID = memberData.characterId;
					}
					// Every member, leader or not, is placed in the formation at its received
					// position.
					entryData.formationData.AddMember(position, memberData.characterId);
					entryData.memberList.Add(memberData);
				}

				retEntryList.Add(entryData);
			}

			return true;
		}

        protected override bool IsExceptionFail()
        {
            NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
            switch (code)
            {
                // An out-of-period reply is reported as an expected failure instead of going to
                // the base class check.
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    // イベント期間外
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
