/*
 * Enums for mission kinds and display tabs. MissionType values are explicit and jump from 3 to 12.
 * Tab numbers start at 0.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Net;

namespace LandeLor.Net{
	/*==========================================================================*/
	/** ミッション定数定義クラス */
	public class NetMissionConst
	{
		/** ミッションタイプ */
		public enum MissionType{
			Record = 0,		/*!< 戦績ミッション */
			Daily = 1,		/*!< ミッション */
			Event = 2,		/*!< イベントミッション */
			EventDaily = 3,	/*!< イベントミッション（デイリー） */
			Review = 12,	/*!< ミッション（感想） */
		}
		public enum Tab{
			Normal = 0,
			Special,
		}
	}	
}
