/*
 * Asset settings for the 1141 patrol: the exchange item, the walk event and sector count, the
 * gauge time scale and repeat-tap ranges. It also holds a list of StandInfo entries, each linking
 * a result type to its event index and characters. GetStandInfo searches that list by result type
 * or by character id, returning the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using Character = LandeLor.Game.Common.Character;


namespace LandeLor.Game.Dy.EventBig1141
{
	public class PatrolSetting : ScriptableObject
	{
		/// <summary>交換で消費するアイテムID（見に来てアイテムを渡すところ）</summary>
		public int ExchangeItemID = 2900012;

		/// <summary>巡回（歩数）の専用イベント番号</summary>
		public int WalkEventType = (int)LandeLor.Net.NetCampusFormula.LocationEventType.WALK_SP;

		/// <summary>巡回（歩数）のセクターの数</summary>
		public int WalkSectorCount = 4;

		/// <summary>横長ゲージの時間にかける秒数</summary>
		public float GaugeTimeScale = 3f;

		/// <summary>繰り返し時のタップでの加算数の最小値</summary>
		public int RepeatTapAddValMin = 5;

		/// <summary>繰り返し時のタップでの加算数の最大値</summary>
		public int RepeatTapAddValMax = 30;

		/// <summary>繰り返し時のドロップ数の最小値</summary>
		public int RepeatTapDropMin = 4;

		/// <summary>繰り返し時のドロップ数の最大値</summary>
		public int RepeatTapDropMax = 6;

		/// <summary>繰り返し時のドロップの加算の乱数のスケール</summary>
		public float RepeatTapDropRandScale = 0.2f;


		[System.Serializable]
		public class StandInfo
		{
			/// <summary>どのイベントに対応しているか</summary>
			public Const.eResultType stand;

			/// <summary>POSTする時に必要なイベント毎のインデックス</summary>
			public int eventIndex;

			/// <summary>対応するキャラの配列（空の時はキャラ抽選にしない）</summary>
			public List<Character.Enum> charaList = new List<Character.Enum>();

			/// <summary>設定されている全員を参加者にするかどうか</summary>
			public bool isJoinAllCharacter = false;


			/// <summary>パトロールへの参加者</summary>
			public List<int> GetJoinCharacter()
			{
				var result = new List<int>(charaList.Count);

				if(!isJoinAllCharacter)
				{
					// Random.Range with int arguments excludes the upper bound, so any index from
					// 0 to Count-1 can be chosen, and exactly one id is returned.
					int select_idx = UnityEngine.Random.Range(0, charaList.Count);
					int chara_id = (int)charaList[select_idx];
					result.Add(chara_id);
				}
				else
				{
					// Every listed character joins, in list order.
					for(int c = 0; c < charaList.Count; c++)
					{
						result.Add((int)charaList[c]);
					}
				}
				return result;
			}
		}

		public List<StandInfo> standList;


		public StandInfo GetStandInfo(Const.eResultType _stand)
		{
			// Entries are searched in list order, and the first match wins.
			for(int i = 0; i < standList.Count; i++)
			{
				var val = standList[i];
				if(_stand == val.stand)
				{
					return val;
				}
			}
			return null;
		}


		public StandInfo GetStandInfo(int _charaID)
		{
			for(int i = 0; i < standList.Count; i++)
			{
				var val = standList[i];
				for(int c = 0; c < val.charaList.Count; c++)
				{
					var one = val.charaList[c];
					// The id is compared after casting to Character.Enum. A character listed in
					// several entries returns the earliest entry.
					if(one == (Character.Enum)_charaID)
					{
						return val;
					}
				}
			}
			return null;
		}
	}
}
