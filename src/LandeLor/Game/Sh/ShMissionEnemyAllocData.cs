/*
 * Builds an enemy allocation entry from the current XML element, reading id and count (defaults 0
 * and 1); the private constructor leaves Create as the only way to make one. While parsing, it
 * also passes id, variation, life and attack (defaults 0, 1.0 and 1.0) to
 * ShMissionEventController.SetupEnemyGroupInfo.
 */
using System.Xml;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 敵割当て設定(env の enemy 要素): 敵IDとプールに確保する数.
	/// </summary>
	public class ShMissionEnemyAllocData
	{
		private ShMissionEnemyAllocData()
		{
		}

		public int id { get; private set; }
		public int count { get; private set; }

		public static ShMissionEnemyAllocData Create(XmlReader reader)
		{
			ShMissionEnemyAllocData ret = new ShMissionEnemyAllocData();
			ret.id = LanbeTix.XmlUtil.GetIntAttribute(reader, "id", 0);
			ret.count = LanbeTix.XmlUtil.GetIntAttribute(reader, "count", 1);
			LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.SetupEnemyGroupInfo(ret.id, LanbeTix.XmlUtil.GetIntAttribute(reader, "variation", 0), LanbeTix.XmlUtil.GetFloatAttribute(reader, "life", 1.0f), LanbeTix.XmlUtil.GetFloatAttribute(reader, "attack", 1.0f));
			return ret;
		}
	}
}
