/*
 * Builds one enemy entry of a wave group from an XmlReader that sits on the enemy start tag. Each
 * attribute is read into a property, and a missing attribute falls back to the default given in
 * Create. For a non-empty element, the reader is then advanced to the matching end tag, and
 * boss_at and boss_ch children are collected on the way. The owning group's id is copied into
 * groupId. The callback passed in is stored so that EmissionCallback can hand this object back to
 * the owner when the enemy is emitted. Positions and argument lists are parsed with the invariant
 * culture, so a comma is always a separator and never a decimal mark.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ウエーブのグループに所属する敵の出撃データ(enemy 要素).
	/// 属性: id, uid, count(負なら無限), next(出撃間隔), difficulty, stop(停止グループ), pos("x,y,z"),
	/// mirror, action(行動パス名, "-1"で手動), speed, loop, args(float列), pause, shot.
	/// 子要素: boss_at(ボス攻撃サイン), boss_ch(ボス分身).
	/// </summary>
	public class ShMissionWaveEnemyData
	{
		/// <summary>
		/// The argument list is filled to this length before parsing. Indices 0 to 7 therefore
		/// exist even when the args attribute is shorter or absent.
		/// </summary>
		private const int ARG_COUNT = 8;

		/// <summary>
		/// Private, so instances come only from Create, which fills every property through the
		/// private setters.
		/// </summary>
		private ShMissionWaveEnemyData()
		{
		}

		public int id { get; private set; }
		public int uid { get; private set; }
		public int groupId { get; private set; }
		public int count { get; private set; }
		public float next { get; private set; }
		public int difficulty { get; private set; }
		public int stopGroupId { get; private set; }
		public Vector3 offset { get; private set; }
		public bool mirror { get; private set; }
		public string actionName { get; private set; }
		public float actionSpeed { get; private set; }
		public int actionLoop { get; private set; }
		public List<float> floatArgs { get; private set; }
		public ShMissionWavePauseInfo pauseInfo { get; private set; }
		public ShMissionWaveShotInfo shotInfo { get; private set; }
		/// <summary>
		/// Both boss lists stay null when the element has no matching children, so readers must
		/// check for null before iterating.
		/// </summary>
		public List<ShMissionWaveBossAttackData> bossAttackList { get; private set; }
		public List<ShMissionWaveBossChildData> bossChildList { get; private set; }

		private ShMissionEnemyDelegate callback { get; set; }

		public bool IsBoss()
		{
			return ShConst.IsBossID(id);
		}

		/// <summary>
		/// 出撃の通知.
		/// </summary>
		public void EmissionCallback()
		{
			if (null != callback)
			{
				callback(this);
			}
		}

		public static ShMissionWaveEnemyData Create(XmlReader reader, ShMissionWaveGroupData groupData, ShMissionEnemyDelegate callback_)
		{
			ShMissionWaveEnemyData ret = new ShMissionWaveEnemyData();
			// Must be read while the reader is still on the start tag. A self-closing enemy
			// element has no end tag, so running the child loop would consume the nodes of sibling
			// elements.
			bool isEmpty = reader.IsEmptyElement;

			ret.callback = callback_;
			// -1 stands for "no group" when Create is called without a group.
			ret.groupId = (null == groupData) ? -1 : groupData.id;
			ret.id = LanbeTix.XmlUtil.GetIntAttribute(reader, "id", 0);
			ret.uid = LanbeTix.XmlUtil.GetIntAttribute(reader, "uid", -1);
			ret.count = LanbeTix.XmlUtil.GetIntAttribute(reader, "count", 1);
			ret.next = LanbeTix.XmlUtil.GetFloatAttribute(reader, "next", 0f);
			ret.difficulty = LanbeTix.XmlUtil.GetIntAttribute(reader, "difficulty", 0);
			ret.stopGroupId = LanbeTix.XmlUtil.GetIntAttribute(reader, "stop", -1);
			ret.offset = CreateOffset(reader);
			ret.mirror = LanbeTix.XmlUtil.GetBoolAttribute(reader, "mirror", false);
			ret.actionName = LanbeTix.XmlUtil.GetStringAttribute(reader, "action", "-1");
			ret.actionSpeed = LanbeTix.XmlUtil.GetFloatAttribute(reader, "speed", 1f);
			ret.actionLoop = LanbeTix.XmlUtil.GetIntAttribute(reader, "loop", 0);
			ret.floatArgs = CreateArgs(LanbeTix.XmlUtil.GetStringAttribute(reader, "args", null));

			string pause = LanbeTix.XmlUtil.GetStringAttribute(reader, "pause", null);
			// The pause string is split on commas and the parts are handed to
			// ShMissionWavePauseInfo.Create. When the attribute is absent, pauseInfo stays null.
			ret.pauseInfo = (null == pause) ? null : ShMissionWavePauseInfo.Create(pause.Split(','));
			ret.shotInfo = ShMissionWaveShotInfo.Create(reader);

			if (isEmpty)
			{
				return ret;
			}

			// ボスの攻撃サインと分身.
			while (reader.Read())
			{
				// Stops on the enemy end tag and leaves the reader on it, so the group's loop
				// resumes with the next sibling.
				if (LanbeTix.XmlUtil.IsEndElement(reader, "enemy"))
				{
					break;
				}
				if (reader.IsStartElement("boss_at"))
				{
					if (null == ret.bossAttackList)
					{
						ret.bossAttackList = new List<ShMissionWaveBossAttackData>(8);
					}
					ret.bossAttackList.Add(ShMissionWaveBossAttackData.Create(reader));
				}
				else if (reader.IsStartElement("boss_ch"))
				{
					if (null == ret.bossChildList)
					{
						ret.bossChildList = new List<ShMissionWaveBossChildData>(8);
					}
					ret.bossChildList.Add(ShMissionWaveBossChildData.Create(reader));
				}
			}
			return ret;
		}

		/// <summary>
		/// 座標(pos="x,y,z")を読む. 無ければ原点.
		/// </summary>
		public static Vector3 CreateOffset(XmlReader reader)
		{
			// Only the first three comma-separated parts are used, and extra parts are ignored. A
			// part that fails to parse leaves that axis at 0, so "1.5,,2" gives (1.5, 0, 2) and
			// "1,2" gives (1, 2, 0).
			Vector3 ret = Vector3.zero;
			string str = LanbeTix.XmlUtil.GetStringAttribute(reader, "pos", null);
			if (string.IsNullOrEmpty(str))
			{
				return ret;
			}
			string[] splits = str.Split(',');
			for (int i = 0; i < splits.Length && i < 3; ++i)
			{
				float value;
				if (float.TryParse(splits[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					// The Vector3 indexer maps 0, 1 and 2 to x, y and z.
					ret[i] = value;
				}
			}
			return ret;
		}

		/// <summary>
		/// 引数列. 未指定の引数は PositiveInfinity(ShEnemyObject.CreateArgList と同じ).
		/// </summary>
		private static List<float> CreateArgs(string str)
		{
			// PositiveInfinity marks an argument that was not given. An unparsable entry also
			// becomes PositiveInfinity, so "2,abc" gives [2, ∞, ∞, ∞, ∞, ∞, ∞, ∞].
			List<float> ret = new List<float>(ARG_COUNT);
			for (int i = 0; i < ARG_COUNT; ++i)
			{
				ret.Add(float.PositiveInfinity);
			}
			if (string.IsNullOrEmpty(str))
			{
				return ret;
			}
			string[] splits = str.Split(',');
			for (int i = 0; i < splits.Length; ++i)
			{
				float value;
				if (!float.TryParse(splits[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					value = float.PositiveInfinity;
				}
				// Entries past ARG_COUNT are appended, so nine values give a list of nine rather
				// than being cut off at eight.
				if (i < ret.Count)
				{
					ret[i] = value;
				}
				else
				{
					ret.Add(value);
				}
			}
			return ret;
		}
	}
}
