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
			return ret;
		}
	}
}
