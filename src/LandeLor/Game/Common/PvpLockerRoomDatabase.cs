/*
 * Tracks a PvP locker room's member character IDs, object type and leader ID. It resolves IDs to
 * CharacterData through Database.Instance.chara. Members are stored as IDs only, so each lookup
 * fetches the data again.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public class PvpLockerRoomStatus
	{
		public PvpLockerRoomStatus()
		{
			// The list is created before Clear because Clear empties it.
			memberList = new List<int>();
			Clear();
		}

		public List<int>	memberList { get; private set; }	// キャラクターのIDリスト.

		public int			objectType;
		public int			leaderCharaID = -1;

		public void Clear()
		{
			objectType = 0;
			leaderCharaID = -1;
			memberList.Clear();
		}

		public int memberCount { get { return memberList.Count; } }

		public void AddMember(CharacterData _data)
		{
			if (_data == null)
			{
				return;
			}

			// Duplicate IDs are not filtered, and memberCount counts each entry.
			memberList.Add(_data.id);
		}

		public CharacterData GetLeader()
		{
			// Returns null unless the leader ID is also in memberList.
			return GetMember(leaderCharaID);
		}

		public CharacterData GetMember(int _id)
		{
			for (int i = 0; i < memberList.Count; i++ )
			{
				int id = memberList[i];
				if (id == _id)
				{
					return Database.Instance.chara.GetData_(id);
				}
			}
			return null;
		}

		public CharacterData GetMemberByIndex(int _index)
		{
			if (0 <= _index && _index < memberList.Count)
			{
				int charaID = memberList[_index];
				return Database.Instance.chara.GetData_(charaID);
			}
			return null;
		}
	}
}
