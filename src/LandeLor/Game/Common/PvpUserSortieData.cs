/*
 * Bundles another user's arena status, formation and member characters. The leader is found by
 * matching the formation's leader id against memberList, which gives null when none match, as
 * after Clear, where the leader id is -1.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 他人の出撃情報を持つデータ
	/// </summary>
	public class PvpUserSortieData
	{
		//-----------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------
		public PvpUserStatus userStatus { get; private set; }
		public PvpFormationData formationData { get; private set; }
		public List<CharacterData> memberList { get; private set; }

		public void Clear()
		{
			userStatus.Clear();
			memberList.Clear();
			formationData.Clear();
		}

		public CharacterData GetLeaderCharaData()
		{
			return this.GetCharaData(formationData.leaderCharaID);
		}
		
		public CharacterData GetCharaData(Int32 _id)
		{
			Int32 memberCount = memberList.Count;
			for (Int32 i=0; i < memberCount; i++)
			{
				CharacterData cd = memberList[i];
				if (cd.id == _id)
				{
					return cd;
				}
			}

			return null;
		}

		//-----------------------------------------------------------
		// コンストラクタ
		//-----------------------------------------------------------
		public PvpUserSortieData()
		{
			this.userStatus = new PvpUserStatus();
			this.formationData = new PvpFormationData();
			this.memberList = new List<CharacterData>();

			// Starts empty, with leader -1, no members and formationDataID -1.
			this.Clear();
		}
	}
}
