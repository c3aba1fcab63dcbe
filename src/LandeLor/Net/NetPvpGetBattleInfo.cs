using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpGetBattleInfo: the state of the PvP battle in progress. Params the event id. Reply the turn, the two sides
	/// (player first, then enemy), each [leaderCharaID, members [[characterId, position, initHp, nowHp, finisherFlag]]],
	/// then the active skill states of the player's and of the enemy's characters, each [[characterID, statusType]].
	/// </summary>
	public class NetPvpGetBattleInfo : NetBase
	{
		/// <summary>
		/// キャラクターの状態.
		/// </summary>
		public class CharacterData
		{
			public int characterId;		// キャラクターID
			public int initHp;			// 初期HP
			public int nowHp;			// 現在HP
			public int finisherFlag;	// フィニッシャー状態（2: 準備完了）
		}

		/// <summary>
		/// 陣営（プレイヤー／エネミー）の陣形とメンバー.
		/// </summary>
		public class PlayerList
		{
			public PvpFormationData formationData = new PvpFormationData();
			public List<CharacterData> memberList = new List<CharacterData>();
		}

		/// <summary>
		/// アクティブスキルの効果状態.
		/// </summary>
		public class ActiveSkillStatus
		{
			public int characterID;		// キャラクターID
			public int statusType;		// 効果種別
		}

		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：ターン.
		/// </summary>
		public int retTurn { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：陣営リスト（0: プレイヤー、1: エネミー）.
		/// </summary>
		public List<PlayerList> retPlayerList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：プレイヤー側のアクティブスキル状態.
		/// </summary>
		public List<ActiveSkillStatus> retPlayerActiveStatusList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：エネミー側のアクティブスキル状態.
		/// </summary>
		public List<ActiveSkillStatus> retEnemyActiveStatusList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetBattleInfo(int _eventID) : base("pvp/pvpGetBattleInfo")
		{
			reqEventID = _eventID;
			retPlayerList = new List<PlayerList>();
			retPlayerActiveStatusList = new List<ActiveSkillStatus>();
			retEnemyActiveStatusList = new List<ActiveSkillStatus>();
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

			retTurn = (int)NextResultValue<long>(0L);

			retPlayerList.Clear();
			Dictionary<object, object> playerArray = NextResultArray();
			for (int t = 0; t < playerArray.Count; ++t)
			{
				Dictionary<object, object> playerElem = GetArrayElement(playerArray, t);
				PlayerList player = new PlayerList();
				player.formationData.leaderCharaID = (int)GetElementValue<long>(playerElem, 0);
				Dictionary<object, object> memberArray = GetArrayElement(playerElem, 1);
				for (int i = 0; i < memberArray.Count; ++i)
				{
					Dictionary<object, object> memberElem = GetArrayElement(memberArray, i);
					CharacterData chara = new CharacterData();
					chara.characterId = (int)GetElementValue<long>(memberElem, 0);
					int position = (int)GetElementValue<long>(memberElem, 1);
					chara.initHp = (int)GetElementValue<long>(memberElem, 2);
					chara.nowHp = (int)GetElementValue<long>(memberElem, 3);
					chara.finisherFlag = (int)GetElementValue<long>(memberElem, 4);
					player.formationData.AddMember(position, chara.characterId);
					player.memberList.Add(chara);
				}
				retPlayerList.Add(player);
			}

			ReadActiveStatus(retPlayerActiveStatusList);
			ReadActiveStatus(retEnemyActiveStatusList);

			return true;
		}

		private void ReadActiveStatus(List<ActiveSkillStatus> list)
		{
			list.Clear();
			Dictionary<object, object> statusArray = NextResultArray();
			if (statusArray == null)
			{
				return;
			}
			for (int i = 0; i < statusArray.Count; ++i)
			{
				Dictionary<object, object> statusElem = GetArrayElement(statusArray, i);
				ActiveSkillStatus status = new ActiveSkillStatus();
				status.characterID = (int)GetElementValue<long>(statusElem, 0);
				status.statusType = (int)GetElementValue<long>(statusElem, 1);
				list.Add(status);
			}
		}

		/// <summary>
		/// 正常な例外エラーかをチェック.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// バトル終了申請中
				case NetConst.ReturnCode.PVP_BATTLE_END_WAIT_RESULT:
				// 戦闘データなし
				case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
	}
}
