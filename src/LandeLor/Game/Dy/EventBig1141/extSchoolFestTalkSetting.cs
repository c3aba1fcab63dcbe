using UnityEngine;
using LandeLor.Game.Common;


namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// (1141イベント独自仕様)TalkSetting の拡張分
	/// </summary>
	public static class extSchoolFestTalkSetting
	{
		/// <summary>
		/// 会話相手の前提部分がカブって面倒なので作ったスクリプト
		/// </summary>
		/// <param name="_e"></param>
		/// <returns></returns>
		public static bool IsExistResponse(this TalkSetting.eTalkType _e)
		{
			TalkSetting.eTalkType tt = _e;
			switch(tt)
			{
				case TalkSetting.eTalkType.Student:
				// Only Student has a response. Teacher and Num return false.
				return true;
			}
			return false;
		}
	}
}
