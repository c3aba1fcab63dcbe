using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpAnteRoom: the player's room of a PvP event (控え室). Params the event id. Reply the entry state, the
	/// enemy in battle (user id, NPC flag), the event to play before entering (0: none), the player's PvP status into
	/// Database.pvp.userStatus (class, rate, latest battle date and result, AP now / max / max by auto recovery,
	/// AP recovery times, battle and win counts, rest and needed counts, class type, next class, total wins, medals,
	/// rank), then the locker room (object type, leader, member ids) into Database.pvp.lockerRoomStatus and the girl
	/// fallen in the arena (-1: none, left out too) into Database.pvp.fallCharaID, who then leads the room's active talk.
	/// </summary>
	public class NetPvpAnteRoom : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：参戦状態.
		/// </summary>
		public PvpEntryState retEntryState { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：対戦中の相手ユーザーID.
		/// </summary>
		public int retEnemyUserID { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：対戦中の相手がNPCかどうか.
		/// </summary>
		public bool retIsEnemyNPC { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpAnteRoom(int _eventID) : base("pvp/pvpAnteRoom")
		{
			reqEventID = _eventID;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		/// <summary>
		/// レスポンスを解析する.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse)
			{
				return true;
			}

			PvpDatabase pdb = Database.Instance.pvp;

			retEntryState = (PvpEntryState)NextResultValue<long>(0L);		// 参戦状態
			retEnemyUserID = (int)NextResultValue<long>(0L);				// 対戦中の相手ユーザーID
			retIsEnemyNPC = NextResultValue<long>(0L) == 1;					// 対戦中の相手がNPCかどうか
			pdb.anteRoomEventID = (int)NextResultValue<long>(0L);			// 参戦前のイベントID

			// ユーザー情報
			PvpOwnDetailedStatus userStatus = pdb.userStatus;
			userStatus.pvpClass = (int)NextResultValue<long>(0L);
			userStatus.rate = (int)NextResultValue<long>(0L);
			userStatus.latestBattleDate = NextResultValue<long>(0L);
			userStatus.latestBattleResult = (int)NextResultValue<long>(0L);
			userStatus.crntAp = (int)NextResultValue<long>(0L);
			userStatus.maxAp = (int)NextResultValue<long>(0L);
			userStatus.maxAutoRecoveryAp = (int)NextResultValue<long>(0L);
			userStatus.crntApRecoveryTime = NextResultValue<long>(0L);
			userStatus.allApRecoveryTime = NextResultValue<long>(0L);
			userStatus.crntBattleCount = (int)NextResultValue<long>(0L);
			userStatus.crntWinCount = (int)NextResultValue<long>(0L);
			userStatus.restBattleCount = (int)NextResultValue<long>(0L);
			userStatus.restWinCount = (int)NextResultValue<long>(0L);
			userStatus.needBattleCount = (int)NextResultValue<long>(0L);
			userStatus.needWinCount = (int)NextResultValue<long>(0L);
			userStatus.classType = (PvpClassType)NextResultValue<long>(0L);
			userStatus.nextClass = (int)NextResultValue<long>(0L);
			userStatus.totalWinCount = (int)NextResultValue<long>(0L);
			userStatus.haveMedal = (int)NextResultValue<long>(0L);
			userStatus.haveGoldMedal = (int)NextResultValue<long>(0L);
			userStatus.rank = (int)NextResultValue<long>(0L);

			// ロッカールーム
			PvpLockerRoomStatus lockerRoom = pdb.lockerRoomStatus;
			lockerRoom.Clear();
			lockerRoom.objectType = (int)NextResultValue<long>(0L);
			lockerRoom.leaderCharaID = (int)NextResultValue<long>(-1L);
			Dictionary<object, object> memberArray = NextResultArray();
			if (memberArray != null)
			{
				CharacterDatabase cdb = Database.Instance.chara;
				for (int i = 0; i < memberArray.Count; ++i)
				{
					lockerRoom.AddMember(cdb.GetData_((int)GetElementValue<long>(memberArray, i)));
				}
			}
			pdb.fallCharaID = (int)NextResultValue<long>(-1L);				// アリーナの倒れたキャラ (-1: なし)

			return true;
		}

		/// <summary>
		/// 正常な例外エラーかをチェック.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// 戦闘データなし
				case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
				// イベント期間外
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
	}
}
