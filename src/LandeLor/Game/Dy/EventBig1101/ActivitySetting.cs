/*
 * Holds tuning values for the event activity as a Unity ScriptableObject asset: the range added
 * per tap, how many rewards drop and how widely they vary, and how often talk lines occur. It also
 * holds a list of result entries. Each ResultInfo ties a result type to the characters that belong
 * to it and to an event index to play. The two GetStandInfo lookups scan that list in order and
 * return the first match, or null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class ActivitySetting : ScriptableObject
	{
		//=====================================
		/// <summary>
		/// タップ時加算金額最低値
		/// </summary>
		public int RepeatTapAddValMin = 5;
		/// <summary>
		/// タップ時加算金額最大値
		/// </summary>
		public int RepeatTapAddValMax = 30;
		/// <summary>
		/// 報酬ポロリ数の最低値
		/// </summary>
		public int MoneyBoxDropMin = 4;
		/// <summary>
		/// 報酬ポロリ数の最大値
		/// </summary>
		public int MoneyBoxDropMax = 6;
		/// <summary>
		/// 報酬ポロリランダム幅
		/// </summary>
		public float MoneyBoxRandScale = 0.2f;
		/// <summary>
		/// 副担任発言のランダム化が有効か
		/// </summary>
		public bool isRandomOccurTalkNum = false;
		/// <summary>
		/// 副担任発言回数
		/// </summary>
		public int occurTalkNum = 2;
		/// <summary>
		/// 生徒が発言する確率
		/// </summary>
		public int occurStudentTalkRate = 50;

		[System.Serializable]
		public class ResultInfo
		{
			public Const.eResultType resultType;
			public List<Character.Enum> charaList = new List<Character.Enum>();
			/// <summary>
			/// 選択した場合に再生するイベント
			/// </summary>
			public int resultEventIndex;
		}
		//==========================================
		public List<DyConst.ePlace> mainPartPlaceList;
		public List<ResultInfo> standList = null;
		/// <summary>
		/// Returns the first entry whose resultType matches, so a duplicate result type further
		/// down the list is never reached.
		/// </summary>
		public ResultInfo GetStandInfo(Const.eResultType _stand)
		{
			for (int index = 0; index < this.standList.Count; ++index)
			{
				var single = this.standList[index];
				if (_stand == single.resultType)
				{
					return single;
				}
			}
			return null;
		}

		/// <summary>
		/// Casts each listed character enum to int and compares it with _charaID. A character
		/// listed under two results resolves to the earlier entry.
		/// </summary>
		public ResultInfo GetStandInfo(int _charaID)
		{
			for (int index = 0; index < this.standList.Count; ++index)
			{
				var stand = this.standList[index];
				for ( int charaIndex = 0 ; charaIndex < stand.charaList.Count ; ++charaIndex )
				{
					if ( (int)stand.charaList[ charaIndex ] == _charaID )
					{
						return stand;
					}
				}
			}
			return null;
		}
	}
}
