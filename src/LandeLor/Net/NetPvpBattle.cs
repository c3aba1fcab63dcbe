using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpBattle: one turn of the PvP battle. Params the event id and the commands chosen (PvpCommandType).
	/// Reply the result of the turn (NetConst.ePvpSideResult), the advantage, the enemy's command, the order of the
	/// actions [[team, characterId]], then the player's and the enemy's characters, each
	/// [[characterId, nowHp, hpDec, hpInc, finisherFlag, attacks [[characterId, damage, critical, defeat]]]].
	/// </summary>
	public class NetPvpBattle : NetBase
	{
		/// <summary>
		/// 行動順.
		/// </summary>
		public class ActionList
		{
			public int team;			// 陣営（0: プレイヤー、1: エネミー）
			public int characterId;		// 行動するキャラクターID
		}

		/// <summary>
		/// 攻撃の対象.
		/// </summary>
		public class AttackList
		{
			public int characterId;		// 攻撃されたキャラクターID
			public int damage;			// ダメージ
			public int critical;		// クリティカル（1: クリティカル）
			public int defeat;			// 撃破（1: 撃破）
		}

		/// <summary>
		/// キャラクターのターン結果.
		/// </summary>
		public class CharacterList
		{
			public int characterId;		// キャラクターID
			public int nowHp;			// 現在HP
			public int hpDec;			// スキルによるHP減少
			public int hpInc;			// スキルによるHP回復
			public int finisherFlag;	// フィニッシャー（1: 発動、2: 準備完了）
			public List<AttackList> attackList = new List<AttackList>();
		}

		/** 選択したコマンド */
		private readonly List<int> mCommandList = new List<int>();

		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// レスポンスパラメータ：ターンの結果.
		/// </summary>
		public NetConst.ePvpSideResult retResult { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：有利不利.
		/// </summary>
		public int retAdvantage { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：相手のコマンド.
		/// </summary>
		public int retEnemeyCommand { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：行動順.
		/// </summary>
		public List<ActionList> retActionList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：プレイヤー側のキャラクター.
		/// </summary>
		public List<CharacterList> retPlayerCharacterList { get; private set; }

		/// <summary>
		/// レスポンスパラメータ：エネミー側のキャラクター.
		/// </summary>
		public List<CharacterList> retEnemyCharacterList { get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpBattle(int _eventID) : base("pvp/pvpBattle")
		{
			reqEventID = _eventID;
			retActionList = new List<ActionList>();
			retPlayerCharacterList = new List<CharacterList>();
			retEnemyCharacterList = new List<CharacterList>();
		}

		/// <summary>
		/// コマンドを追加.
		/// </summary>
		public void AddCommand(int _command)
		{
			mCommandList.Add(_command);
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			List<object> commandArray = AddArray();
			for (int i = 0; i < mCommandList.Count; ++i)
			{
				commandArray.Add(mCommandList[i]);
			}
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

			retResult = (NetConst.ePvpSideResult)NextResultValue<long>(0L);
			retAdvantage = (int)NextResultValue<long>(0L);
			retEnemeyCommand = (int)NextResultValue<long>(0L);

			retActionList.Clear();
			Dictionary<object, object> actionArray = NextResultArray();
			for (int i = 0; i < actionArray.Count; ++i)
			{
				Dictionary<object, object> actionElem = GetArrayElement(actionArray, i);
				ActionList action = new ActionList();
				action.team = (int)GetElementValue<long>(actionElem, 0);
				action.characterId = (int)GetElementValue<long>(actionElem, 1);
				retActionList.Add(action);
			}

			ReadCharacterList(retPlayerCharacterList);
			ReadCharacterList(retEnemyCharacterList);

			return true;
		}

		private void ReadCharacterList(List<CharacterList> list)
		{
			list.Clear();
			Dictionary<object, object> charaArray = NextResultArray();
			for (int i = 0; i < charaArray.Count; ++i)
			{
				Dictionary<object, object> charaElem = GetArrayElement(charaArray, i);
				CharacterList chara = new CharacterList();
				chara.characterId = (int)GetElementValue<long>(charaElem, 0);
				chara.nowHp = (int)GetElementValue<long>(charaElem, 1);
				chara.hpDec = (int)GetElementValue<long>(charaElem, 2);
				chara.hpInc = (int)GetElementValue<long>(charaElem, 3);
				chara.finisherFlag = (int)GetElementValue<long>(charaElem, 4);
				Dictionary<object, object> attackArray = GetArrayElement(charaElem, 5);
				for (int j = 0; j < attackArray.Count; ++j)
				{
					Dictionary<object, object> attackElem = GetArrayElement(attackArray, j);
					AttackList attack = new AttackList();
					attack.characterId = (int)GetElementValue<long>(attackElem, 0);
					attack.damage = (int)GetElementValue<long>(attackElem, 1);
					attack.critical = (int)GetElementValue<long>(attackElem, 2);
					attack.defeat = (int)GetElementValue<long>(attackElem, 3);
					chara.attackList.Add(attack);
				}
				list.Add(chara);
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
