/*
 * Parses the boss parts of a wave from XML: attack signs holding a list of shots, and child spawns
 * holding a list of enemies. Each Create reads the current element's attributes, then keeps
 * reading until its own closing element, taking only the child elements it knows. Child spawn
 * times are either fixed or a random range, and MakeEmitTime picks one each time it is called.
 */
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

namespace LandeLor.Game.Sh
{
	// ボス攻撃サイン.
	public class ShMissionWaveBossAttackData
	{
		private ShMissionWaveBossAttackData()
		{
			shotInfoList = new List<ShMissionWaveShotInfo>(8);
		}

		public float time { get; private set; }
		public List<ShMissionWaveShotInfo> shotInfoList { get; private set; }

		public static ShMissionWaveBossAttackData Create(XmlReader reader)
		{
			ShMissionWaveBossAttackData ret = new ShMissionWaveBossAttackData();

			ret.time = LanbeTix.XmlUtil.GetFloatAttribute(reader, "time", 0f);

			while (reader.Read())
			{
				// Reading stops at the closing boss_at element, so the reader is left there for
				// the caller.
				if (true == LanbeTix.XmlUtil.IsEndElement(reader, "boss_at"))
				{
					break;
				}
				if ("boss_shot" != reader.LocalName)
				{
					continue;
				}
				// いらないかもしれないが、ショットのインデックスとか.
				int index = LanbeTix.XmlUtil.GetIntAttribute(reader, "id", -1);

				ShMissionWaveShotInfo shotInfo = ShMissionWaveShotInfo.Create(reader);
				// A boss_shot with no shot attribute is dropped.
				if (null == shotInfo)
				{
					continue;
				}

				// 座標は別に解析する.
				shotInfo.offset = ShMissionWaveEnemyData.CreateOffset(reader);

				// ナンバリング設定されていない場合は先頭から全部発射.
				if (0 > index)
				{
					ret.shotInfoList.Add(shotInfo);
				}
				else
				{
					// 隙間ができた場合は、nullで埋める.
					if (index >= ret.shotInfoList.Count)
					{
						// Pads the list to index plus one; with Count 1 and index 3 this adds
						// three nulls, making Count 4, so slot 3 exists, while an index already in
						// range overwrites that slot.
						int length = index - (ret.shotInfoList.Count - 1);
						for (int i = 0; i < length; ++i)
						{
							ret.shotInfoList.Add((ShMissionWaveShotInfo)null);
						}
					}
					ret.shotInfoList[index] = shotInfo;
				}
			}
			return ret;
		}
	}

	// ボス分身(分身能力持ち用)
	public class ShMissionWaveBossChildData
	{
		public ShMissionWaveBossChildData()
		{
		}

		public float time { get; private set; }
		public float randomStartTime { get; private set; }
		public float randomEndTime { get; private set; }
		public bool isRandom { get; private set; }
		public List<ShMissionWaveEnemyData> childList { get; private set; }

		public static ShMissionWaveBossChildData Create(XmlReader reader)
		{
			ShMissionWaveBossChildData ret = new ShMissionWaveBossChildData();

			ret.isRandom = false;

			// A missing attribute gives an empty string, which splits into one part and parses as
			// time 0.
			string str = LanbeTix.XmlUtil.GetStringAttribute(reader, "time", string.Empty);
			string[] splits = str.Split(',');
			if (1 >= splits.Length)
			{
				// ランダムじゃない
				float time = 0f;
				float.TryParse(str, out time);
				ret.time = time;
			}
			else
			{
				// ランダム.
				float timeA, timeB;
				// Only the first two parts are used, and time is set to the range start.
				float.TryParse(splits[0], out timeA);
				float.TryParse(splits[1], out timeB);
				ret.randomStartTime = timeA;
				ret.randomEndTime = timeB;
				ret.time = timeA;
				ret.isRandom = true;
			}


			ret.childList = new List<ShMissionWaveEnemyData>(8);
			while (reader.Read())
			{
				if (true == LanbeTix.XmlUtil.IsEndElement(reader, "boss_ch"))
				{
					break;
				}
				if ("enemy" != reader.LocalName)
				{
					continue;
				}

				// Children are parsed with no group or callback.
				ShMissionWaveEnemyData childData = ShMissionWaveEnemyData.Create(reader, (ShMissionWaveGroupData)null, (ShMissionEnemyDelegate)null);
				ret.childList.Add(childData);
			}
			return ret;
		}

		/// <summary>
		/// The random range includes both ends, since UnityEngine.Random.Range with floats is
		/// inclusive.
		/// </summary>
		public float MakeEmitTime()
		{
			return (isRandom ? Random.Range(randomStartTime, randomEndTime) : time);
		}
	}
}
