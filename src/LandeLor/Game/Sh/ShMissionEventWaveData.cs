/*
 * Holds one wave event parsed from XML: its time, the condition for moving on to the next event,
 * and its enemy groups. Create reads the attributes, takes the wave callback and parses each group
 * child with the group and enemy callbacks, and Callback later hands the wave to that handler. The
 * query methods walk the groups and their enemies to total the enemy count and find the first
 * boss.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ウエーブのイベント(type=Wave の event 要素).
	/// 属性: next(次のイベントへ進む条件 MissionNextEventCondition). 子要素: group.
	/// </summary>
	public class ShMissionEventWaveData : ShMissionEventData
	{
		private List<ShMissionWaveGroupData> mGroupList;

		private ShMissionEventWaveData()
		{
			eventType = MissionEventType.Wave;
			mGroupList = new List<ShMissionWaveGroupData>(8);
		}

		public MissionNextEventCondition nextCondition { get; private set; }

		private ShMissionWaveDelegate callback { get; set; }

		public static ShMissionEventWaveData Create(XmlReader reader, float time_, ShMissionEventCallbacks callbacks_)
		{
			ShMissionEventWaveData ret = new ShMissionEventWaveData();
			// Checked before any Read: an empty element has no children and no end tag, so reading
			// on would consume the elements that follow it.
			bool isEmpty = reader.IsEmptyElement;
			string elementName = reader.LocalName;

			ret.time = time_;
			// A missing next attribute means Time.
			ret.nextCondition = (MissionNextEventCondition)LanbeTix.XmlUtil.GetIntAttribute(reader, "next", (int)MissionNextEventCondition.Time);
			ret.callback = callbacks_.waveCallback;

			if (isEmpty)
			{
				return ret;
			}

			// Reads until this element's end tag; any node that isn't a group start element is
			// read past.
			while (reader.Read())
			{
				if (LanbeTix.XmlUtil.IsEndElement(reader, elementName))
				{
					break;
				}
				if (reader.IsStartElement("group"))
				{
					ret.mGroupList.Add(ShMissionWaveGroupData.Create(reader, callbacks_.groupCallback, callbacks_.enemyCallback));
				}
			}
			return ret;
		}

		public override void Callback()
		{
			if (null != callback)
			{
				callback(this);
			}
		}

		/// <summary>
		/// グループ毎に func を呼ぶ. func が false を返したらそこで止める.
		/// </summary>
		public void ForEachGroup(Func<ShMissionWaveGroupData, bool> func)
		{
			for (int i = 0; i < mGroupList.Count; ++i)
			{
				if (!func(mGroupList[i]))
				{
					return;
				}
			}
		}

		/// <summary>
		/// このウエーブで出撃する敵の総数(無限沸きは数えない).
		/// </summary>
		public int GetTotalEnemyCount()
		{
			int total = 0;
			for (int i = 0; i < mGroupList.Count; ++i)
			{
				mGroupList[i].ForEachEnemy((enemyData) =>
				{
					// Counts of zero or less are skipped, so they add nothing to the total.
					if (0 < enemyData.count)
					{
						total += enemyData.count;
					}
				});
			}
			return total;
		}

		public bool HasBoss()
		{
			return (0 <= GetBossId());
		}

		/// <summary>
		/// このウエーブで最初に出るボスのID. 居なければ -1.
		/// </summary>
		public int GetBossId()
		{
			for (int i = 0; i < mGroupList.Count; ++i)
			{
				int bossId = -1;
				mGroupList[i].ForEachEnemy((enemyData) =>
				{
					// bossId keeps the first boss this group reports; groups are checked in list
					// order, and the first group with a boss decides the result.
					if (0 > bossId && enemyData.IsBoss())
					{
						bossId = enemyData.id;
					}
				});
				if (0 <= bossId)
				{
					return bossId;
				}
			}
			return -1;
		}
	}
}
