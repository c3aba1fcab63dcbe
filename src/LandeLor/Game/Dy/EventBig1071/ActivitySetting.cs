/*
 * Holds tuning values for an event as a Unity ScriptableObject asset, along with a list of result
 * entries. Each entry ties a result type to an event index, a place and a set of characters. The
 * two GetStandInfo overloads search that list linearly, one by result type and one by character
 * ID. Each returns the first matching entry, or null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Character = LandeLor.Game.Common.Character;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class ActivitySetting : ScriptableObject
	{
		/// <summary>
		/// Serializable so that its fields show in the inspector and are saved inside the asset's
		/// standList.
		/// </summary>
		[System.Serializable]
		public class ResultInfo
		{
			public Const.eResultType resultType;
			public int               resultEventIndex;

			public DyConst.ePlace eventPlace = DyConst.ePlace.BEACH;

			public List<Character.Enum> charaList = new List<Character.Enum>();
		}

		public int                  RepeatTapAddValMin = 5;
		public int                  RepeatTapAddValMax = 30;

		public int                  MoneyBoxDropMin    = 4;
		public int                  MoneyBoxDropMax    = 6;
		public float                MoneyBoxRandScale  = 0.2f;

		public int                  occurTalkNum = 2;
		public int                  occurStudentTalkRate = 50;
		public bool                 isRandomOccurTalkNum;

		public List<DyConst.ePlace> mainPartPlaceList;
		public List<ResultInfo>     standList;



		public ResultInfo GetStandInfo( Const.eResultType _stand )
		{
			for ( int i = 0; i < standList.Count; i++ ) {
				ResultInfo info = standList[ i ];

				if ( _stand == info.resultType ) {
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// Compares the ID as an int with each entry's characters; if a character appears in two
		/// entries, the earlier entry in standList wins.
		/// </summary>
		public ResultInfo GetStandInfo( int _charaID )
		{
			for ( int i = 0; i < standList.Count; i++ ) {
				ResultInfo info = standList[ i ];

				for ( int j = 0; j < info.charaList.Count; j++ ) {
					if ( (int)info.charaList[ j ] == _charaID ) {
						return info;
					}
				}
			}

			return null;
		}
	}
}
