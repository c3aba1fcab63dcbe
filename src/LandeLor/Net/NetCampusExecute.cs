/*
 * Sends a campus event run with the event ID and a list of distinct member character IDs. It then
 * reads the result in a fixed order: the event that actually took place, the received items, the
 * total event points, the schedule update flag and the points still held. While the item list is
 * parsed, each received item is also added straight to the local user's owned quantities.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetCampusExecute : NetBase
	{
		/// <summary>
		/// Values come in blocks of ten and count up inside each block, e.g. Takoyaki is 12 and
		/// Present is 26. Inserting a member mid-block would shift every value after it in that
		/// block.
		/// </summary>
		public enum EventType
		{
			ChocoBanana = 11,     // チョコバナナ
			Takoyaki,             // たこ焼き
			FortuneTelling,       // 占い屋台
			GameShop,             // 景品獲得！
			Drama,                // 学園ドラマ
			Decorate = 21,        // デコる！
			Turkey,               // お菓子の七面鳥
			Sing,                 // お菓子のカラオケ
			Cake,                 // 愛情ケーキ
			MakePresent,          // プレゼント作り
			Present,              // プレゼント交換
			MoneyBox = 31,
			Crab,                 // カニ
			Vegetable,            // 野菜
			Boar,                 // いのしし
			Nabe,                 // 鍋
			Cook = 51,            // 真剣料理
			ChocoFondue,          // チョコフォンデュ
			Arrangement,          // アレンジ集
			Wrapping,             // ラッピング
			MessageCard,          // メッセージカード
			Trump = 61,           // トランプ
			Flower,               // おはな
			TeaParty,             // お茶会
			Guidance,             // 指導
			CherryBlossom = 71,   // お花見
			CandyApples,          // りんご飴
			InParty,              // パーティー
			Seal,                 // シール集め
			MonsterBattle = 81,   // モンスター狩り
			MonsterBattleR,       // 紅葉モンスター狩り
			Skeleton,             // 骸骨大戦
			EscapeTrap,           // 脱出ゲーム
			BossBattle,           // ボス大戦
			RehearsalFemale = 91, // 練習
			RehearsalMale,        // 練習
			Corsage,              // コサージュ
			Diet,                 // ダイエット
		}

		public class NetCampusGetItemData : NetGetItemData
		{
			public enum eRareType
			{
				Normal = 1,//通常
				Rare = 2,//レア
				/// <summary>
				/// 0 is the RareType value before any parsing.
				/// </summary>
				None = 0,
			}
			public eRareType RareType = eRareType.None;
		}

		public int reqEventID { get; set; }

		public List<int> reqMemberList { get; private set; }

		/// <summary>
		/// Cast from the server value, so a number not listed in EventType is kept as an undefined
		/// enum value.
		/// </summary>
		public EventType retResultEvent { get; private set; }
		public List<NetCampusGetItemData> retGetItemList { get; private set; } = null;
		public int retEventPointTotal { get; private set; }
		public int retEndFlag { get; private set; }// Scheduleを更新するかどうか。 0 : なし 1 : あり
		public int retEventPointHave { get; private set; }

		public NetCampusExecute() : this(-1)
		{
		}

		public NetCampusExecute(int _eventID) : base("campus/execute")
		{
			reqEventID = _eventID;
			reqMemberList = new List<int>();
		}

		/// <summary>
		/// 編成キャラ
		/// </summary>
		/// <param name="characterID">キャラID</param>
		public void AddCharacter(int characterID)
		{
			if (!reqMemberList.Contains(characterID)) { reqMemberList.Add(characterID); }
		}

		protected override void DoRequest()
		{
			AddParam(reqEventID);

			List<object> characters = AddArray();
			for (int i = 0; i < reqMemberList.Count; i++)
			{
				characters.Add(reqMemberList[i]);
			}

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// When only the common response came back, nothing below runs and no item quantities
			// are added.
			if (onlyCommonResponse) return true;


			LandeLor.Game.Common.UserData database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;

			// イベント結果
			retResultEvent = (EventType)NextResultValue<long>(0);

			// くれた物
			Dictionary<object, object> array = NextResultArray();
			retGetItemList = new List<NetCampusGetItemData>(array.Count);
			for (int i = 0; i < array.Count; i++)
			{
				Dictionary<object, object> data = GetArrayElement(array, i);

				NetCampusGetItemData o = new NetCampusGetItemData();
				o.itemID = (int)GetElementValue<long>(data, 0);
				o.quantity = (int)GetElementValue<long>(data, 1);
				// Cast directly, so a server value other than 0, 1 or 2 is stored as an undefined
				// eRareType.
				o.RareType = (NetCampusGetItemData.eRareType)GetElementValue<long>(data, 2, 1);
				retGetItemList.Add(o);

				// Runs once per entry, so two entries for the same item each add their quantity,
				// and parsing the same response twice would add everything twice.
				database.AddOwnDataQuantity(o.itemID, o.quantity);
			}

			// 未使用もしくは獲得した合計お菓子Pt
			retEventPointTotal = (int)NextResultValue<long>(0);

			// Scheduleを更新するかどうか
			// 0 : 更新しない
			// 1 : 更新する
			retEndFlag = (int)NextResultValue<long>(0);

			//未使用のお菓子Pt
			retEventPointHave = (int)NextResultValue<long>(0);

			return true;
		}

		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// These codes return true; all other codes defer to NetBase.
				case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
				case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:

					return true;
			}

			return base.IsExceptionFail();
		}
	}
}
