using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// 巡回メニュー用の設定値まとめ
	/// </summary>
	public class PatrolSetting : ScriptableObject
	{
		public bool isRandomOccurTalkNum = false;		//トークを出す回数をランダムにする場合はtrue

		/// <summary>
		/// ブース情報
		/// </summary>
		public List<StandInfo> standList;

		/// <summary>
		/// タップして減らす画面の設定用
		/// </summary>
		public int RepeatTapAddValMin = 5;
		/// <summary>
		/// Each Min/Max pair here bounds a per-tap or per-drop amount. Keep Min &lt;= Max.
		/// </summary>
		public int RepeatTapAddValMax = 30;

		/// <summary>
		/// クッキー拾う画面の設定用
		/// </summary>
		public int CookDropMin = 4;
		public int CookDropMax = 6;
		public float CookRandScale = 0.2f;

		/// <summary>
		/// ブース情報
		/// baseMenuのtalkMainで使用する
		/// </summary>
		[System.Serializable]
		public class StandInfo
		{
			public Const.eStandType stand;
			public List<LandeLor.Game.Common.Character.Enum> charaList = new List<LandeLor.Game.Common.Character.Enum>();
			public int standEventIndex;
			public int escortEventIndex;
		}

		/// <summary>
		/// 自動進行でシナリオ出す回数
		/// baseMenuのtalkMainで使用する
		/// </summary>
		public int occurTalkNum = 2;

		/// <summary>
		/// シナリオで生徒が会話に参加する確率.
		/// 教員は100% - 生徒
		/// </summary>
		public int occurStudentTalkRate = 50;

		/// <summary>
		/// 巡回先の種類でStandInfoを取得
		/// </summary>
		/// <param name="_stand"></param>
		/// <returns></returns>
		public StandInfo GetStandInfo(Const.eStandType _stand)
		{
			// This scans in list order, so a stand listed twice returns its first entry. No match
			// gives null.
			for (int i = 0; i < this.standList.Count; i++)
			{
				StandInfo result = this.standList[i];
				if (_stand == result.stand)
				{
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// キャラIDでStandInfoを取得
		/// baseMenuのtalkMainで使用する
		/// </summary>
		/// <param name="_charaID"></param>
		/// <returns></returns>
		public StandInfo GetStandInfo(int _charaID)
		{
			// If a character appears under several stands, the first stand in the list wins. No
			// match gives null.
			for (int i = 0; i < this.standList.Count; i++)
			{
				StandInfo result = this.standList[i];
				for (int j = 0; j < result.charaList.Count; j++)
				{
					// The comparison uses the enum's numeric value, so _charaID must follow
					// Character.Enum numbering.
					if (_charaID == (int)result.charaList[j])
					{
						return result;
					}
				}
			}

			return null;
		}
	}
}
