using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
	public class PvpDatabase : ScriptableObject
	{
		/// <summary>
		/// 最終参加したイベント
		/// </summary>
		public Int32 anteRoomEventID = 0;
		/// <summary>
		/// 参加しているのイベント
		/// 参加してない場合：-1
		/// </summary>
		public Int32 joinedEventID = -1;

		/// <summary>
		/// アリーナの倒れたキャラ
		/// </summary>
		public Int32 fallCharaID = -1;

		/// <summary>
		/// ロッカールームの状態
		/// </summary>
		public PvpLockerRoomStatus lockerRoomStatus = new PvpLockerRoomStatus();

		/// <summary>
		/// 玩家自身的Detailed資料
		/// </summary>
		public PvpOwnDetailedStatus userStatus = new PvpOwnDetailedStatus();

		/// <summary>
		/// プレイヤーとエネミーのデータ
		/// </summary>
		public PvpPlayData playData = new PvpPlayData();

		/// <summary>
		/// アリーナイベント情報
		/// </summary>
		public List<NetPvpEventInfo> eventList = new List<NetPvpEventInfo>();

		/// <summary>
		/// アリーナメッセージ情報
		/// </summary>
		public List<NetPvpMessageInfo> messageList = new List<NetPvpMessageInfo>();

		/// <summary>
		/// アリーナロッカールームおよびアリーナ戦闘中以外に呼ぶ
		/// </summary>
		public void ClearBattle()
		{
			// -1 marks that no event is joined. The event and message lists and anteRoomEventID
			// are kept, so lobby data survives a battle reset.
			joinedEventID = -1;
			lockerRoomStatus.Clear();
			userStatus.Clear();
			playData.Clear();
		}

		public void ClearAll()
		{
			ClearBattle();
			// The last-joined event resets to 0, while joinedEventID uses -1 for empty.
			anteRoomEventID = 0;
			eventList.Clear();
			messageList.Clear();
		}
	}
}
