/*
 * Builds one wave group from an XmlReader that sits on the group start tag. The id, time, start
 * and stop attributes are read first. Each enemy child is then passed to
 * ShMissionWaveEnemyData.Create together with this group, so every enemy records the group's id
 * and receives the enemy callback. The group callback is stored for EmissionCallback. The enemies
 * are kept in a private list and visited in document order through ForEachEnemy.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ウエーブ中のグループ(group 要素).
	/// 属性: id, time(発生までの時間), start(このグループの消滅を待って発生), stop(このグループの消滅で停止).
	/// 子要素: enemy.
	/// </summary>
	public class ShMissionWaveGroupData
	{
		private List<ShMissionWaveEnemyData> mEnemyList;

		private ShMissionWaveGroupData()
		{
			mEnemyList = new List<ShMissionWaveEnemyData>(8);
		}

		public int id { get; private set; }
		public float groupTime { get; private set; }
		public int startGroupId { get; private set; }
		public int stopGroupId { get; private set; }

		private ShMissionGroupDelegate callback { get; set; }

		/// <summary>
		/// 発生の通知.
		/// </summary>
		public void EmissionCallback()
		{
			if (null != callback)
			{
				callback(this);
			}
		}

		public void ForEachEnemy(Action<ShMissionWaveEnemyData> func)
		{
			for (int i = 0; i < mEnemyList.Count; ++i)
			{
				func(mEnemyList[i]);
			}
		}

		public static ShMissionWaveGroupData Create(XmlReader reader, ShMissionGroupDelegate groupCallback_, ShMissionEnemyDelegate enemyCallback_)
		{
			ShMissionWaveGroupData ret = new ShMissionWaveGroupData();
			// Captured before any Read. A self-closing group element has no end tag, so the child
			// loop must be skipped for it.
			bool isEmpty = reader.IsEmptyElement;

			ret.callback = groupCallback_;
			ret.id = LanbeTix.XmlUtil.GetIntAttribute(reader, "id", -1);
			ret.groupTime = LanbeTix.XmlUtil.GetFloatAttribute(reader, "time", 0f);
			ret.startGroupId = LanbeTix.XmlUtil.GetIntAttribute(reader, "start", -1);
			ret.stopGroupId = LanbeTix.XmlUtil.GetIntAttribute(reader, "stop", -1);

			if (isEmpty)
			{
				return ret;
			}

			while (reader.Read())
			{
				// Ends at this group's end tag. Nested enemy elements cannot trigger this check,
				// because their end tags name "enemy".
				if (LanbeTix.XmlUtil.IsEndElement(reader, "group"))
				{
					break;
				}
				if (reader.IsStartElement("enemy"))
				{
					// ShMissionWaveEnemyData.Create consumes the enemy's whole subtree up to its
					// end tag. Its boss_at and boss_ch children are therefore never seen by this
					// loop.
					ret.mEnemyList.Add(ShMissionWaveEnemyData.Create(reader, ret, enemyCallback_));
				}
			}
			return ret;
		}
	}
}
