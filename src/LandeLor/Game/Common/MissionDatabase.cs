/*
 * Loads three mission tables (daily, special and friend) from a packed byte buffer. Each uses the
 * same loop, which decodes records from the pack entry's offset up to its end. Each table has a
 * lookup that scans its list in order and returns the first row whose mission_id matches, or null.
 * A lookup needs its table loaded first, and a loader given a null pack entry keeps the previous
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>ミッションデータベース.</summary>
	public class MissionDatabase : ScriptableObject
	{
		public List<DbDailyMission> dailyMissionDatabase;
		public List<DbSpecialMission> specialMissionDatabase;
		public List<DbFriendMission> friendMissionDatabase;

		/// <summary>日課データベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadDailyMissionDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				// A missing pack entry keeps whatever list was there before, possibly null.
				return;
			}

			// Replaces the list on each call, so reloading does not append to earlier data.
			this.dailyMissionDatabase = new List<DbDailyMission>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbDailyMission param = new DbDailyMission();
				// Make reads one record and moves readPos forward to the next one.
				param.Make(bytes, ref readPos);
				this.dailyMissionDatabase.Add(param);
			}
		}

		/// <summary>特別ミッションデータベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadSpecialMissionDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.specialMissionDatabase = new List<DbSpecialMission>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbSpecialMission param = new DbSpecialMission();
				param.Make(bytes, ref readPos);
				this.specialMissionDatabase.Add(param);
			}
		}

		/// <summary>フレンドミッションデータベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadFriendMissionDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.friendMissionDatabase = new List<DbFriendMission>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbFriendMission param = new DbFriendMission();
				param.Make(bytes, ref readPos);
				this.friendMissionDatabase.Add(param);
			}
		}

		/// <summary>日課データの取得.</summary>
		/// <param name="id">データID.</param>
		public DbDailyMission GetDailyMissionData(int id)
		{
			// Linear scan, so the cost grows with table size; if mission_id values repeat, the
			// earliest row wins.
			for (int i = 0; i < dailyMissionDatabase.Count; i ++ )
			{
				if (dailyMissionDatabase[i].mission_id == id)
				{
					return dailyMissionDatabase[i];
				}
			}

			return null;
		}

		/// <summary>特別ミッションデータの取得.</summary>
		/// <param name="id">データID.</param>
		public DbSpecialMission GetSpecialMissionData(int id)
		{
			// Same first-match rule as GetDailyMissionData.
			for (int i = 0; i < specialMissionDatabase.Count; i ++ )
			{
				if (specialMissionDatabase[i].mission_id == id)
				{
					return specialMissionDatabase[i];
				}
			}

			return null;
		}

		/// <summary>フレンドミッションデータの取得.</summary>
		/// <param name="id">データID.</param>
		public DbFriendMission GetFriendMissionData(int id)
		{
			// Same first-match rule as GetDailyMissionData.
			for (int i = 0; i < friendMissionDatabase.Count; i ++ )
			{
				if (friendMissionDatabase[i].mission_id == id)
				{
					return friendMissionDatabase[i];
				}
			}

			return null;
		}
	}
}
