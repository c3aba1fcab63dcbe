/*
 * Asset data for the flower-viewing event: character groups, a choice type per character ID, and
 * the guide display time.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class DyActiveHanamiSetting : ScriptableObject
	{
		[System.Serializable]
		public class Group
		{
			public Character.Enum[] member;
		}

		public enum Type
		{
			HizaMakura,
			Soine,
			Other,
		}

		public Group[] groupTable;
		public Type[] typeTable = new Type[20];
		public float guideDisplaySecond = 2f;
	}
}
