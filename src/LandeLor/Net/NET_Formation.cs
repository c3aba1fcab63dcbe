/*
 * Sends and parses the party-formation server calls: fetch a friend's team, fetch the player's own
 * team list, and register one team. Requests are positional: DoRequest appends parameters in a
 * fixed order, and AnalyzeResult reads response values and array elements back by index after
 * base.AnalyzeResult. The list and register requests both mirror team data into the shared
 * character database through their own ApplyTeamDatabase. The list request also refreshes the
 * motion and background lists held in UserData.
 */
using System;
using System.Collections.Generic;

using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// 編成情報取得.
	/// </summary>
	public class NetFormationGetFriendTeam : NetBase
	{

        /// <summary>
		/// パーティ情報格納クラス.
		/// </summary>
		public class CharacterData
		{
			/// <summary>
			/// Until a response fills them, IDs default to -1 and levels to 0.
			/// </summary>
			public int characterID = -1;
			public int Lv = 0;
			public int position = 0;
			public int motionID = 0;
			public int equipWeaponID = -1;
			public int equipWeaponLv = 0;
			public int equipDressID  = -1;
			public int equipDressLv  = 0;
			public int wearDressID   = -1;
			public int wearDressLv   = 0;
			public int equipAccessoryID = -1;
			public int equipAccessoryLv = 0;
			public int wearAccessoryID  = -1;
			public int wearAccessoryLv  = 0;
			public int equipWingID = -1;
			public int equipWingLv = 0;
			public int owenerID = -1;
		}

		public int reqUserID { get; set; }

		public List<CharacterData> retCharacterList;
		public string retTeamName { get; set; }
		public int retBackgroundId { get; set; }

		/// <summary>
		/// The parameterless form requests user -1, so reqUserID should be set before sending.
		/// </summary>
		public NetFormationGetFriendTeam()
			:this(-1){}

		public NetFormationGetFriendTeam(int _userID)
			:base("formation/getFriendTeam")
		{
			reqUserID = _userID;
		}

		protected override void DoRequest()
		{
			AddParam(reqUserID);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			retCharacterList = new List<CharacterData>();
			// The response order is team name, then background id, then the character array, and
			// these reads must keep it.
			retTeamName = NextResultValue<string>(string.Empty);
			retBackgroundId = (int)NextResultValue<long>(0);
			Dictionary<object, object> charaArray = NextResultArray();

			for(int i = 0; i < charaArray.Count; ++i)
			{
				Dictionary<object, object> chara = GetArrayElement(charaArray, i);

				CharacterData data = new CharacterData();
				// Each character element is positional: 0 id, 1 level, 2 position, 3 motion.
				// Indexes 4 through 15 hold ID/level pairs for weapon, equip dress, worn dress,
				// equip accessory, worn accessory and wing, and index 16 holds the owner.
				data.characterID = (int)GetElementValue<long>(chara, 0);
				data.Lv = (int)GetElementValue<long>(chara, 1);
				data.position = (int)GetElementValue<long>(chara, 2);
				data.motionID = (int) GetElementValue<long>(chara, 3);
				data.equipWeaponID = (int) GetElementValue<long>(chara, 4);
				data.equipWeaponLv = (int) GetElementValue<long>(chara, 5);
				data.equipDressID = (int) GetElementValue<long>(chara, 6);
				data.equipDressLv = (int) GetElementValue<long>(chara, 7);
				data.wearDressID = (int) GetElementValue<long>(chara, 8);
				data.wearDressLv = (int) GetElementValue<long>(chara, 9);
				data.equipAccessoryID = (int)GetElementValue<long>(chara, 10);
				data.equipAccessoryLv = (int)GetElementValue<long>(chara, 11);
				data.wearAccessoryID = (int) GetElementValue<long>(chara, 12);
				data.wearAccessoryLv = (int) GetElementValue<long>(chara, 13);
				data.equipWingID = (int) GetElementValue<long>(chara, 14);
				data.equipWingLv = (int) GetElementValue<long>(chara, 15);
				// Only the owner read passes an explicit -1 fallback, matching the field default.
				data.owenerID = (int) GetElementValue<long>(chara, 16, -1);
				retCharacterList.Add(data);
			}
			// Sorts ascending by position, so positions 3, 0, 1 come out as 0, 1, 3. List.Sort is
			// not stable, so two characters sharing a position have no fixed order.
			retCharacterList.Sort(
				(CharacterData a, CharacterData b ) => {
					return a.position - b.position;
				}
			);
			return true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
				// All five friend codes share one return true through case fallthrough, and any
				// other code goes to the base class.
				case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO ://友達編成取得エラー.
				/*エラー吐いて落ちないよう、フレンドの編成取得不可の時だけ、成功したように見せかける
				*/
				case NetConst.ReturnCode.FRIEND_RECEPTION_NUM_MAX_OVER:
				case NetConst.ReturnCode.FRIEND_TRANSMISSION_NUM_MAX_OVER:
				case NetConst.ReturnCode.FRIEND_PARTNER_NUM_MAX_OVER:
				case NetConst.ReturnCode.FRIEND_NUM_MAX_OVER:
					return true;
			}
			return	base.IsExceptionFail();
		}

	}

	/// <summary>
	/// 編成情報取得.
	/// </summary>
	public class NetFormationGetTeamList : NetBase
	{
		/// <summary>
		/// パーティ情報格納クラス.
		/// </summary>
		public class TeamData
		{
			public int teamNo;
			public int leaderPosition = 2;
			/// <summary>
			/// Both arrays hold five slots, one per party position.
			/// </summary>
			public int[] positionList = new int[5];
			public int backgroundID;
			public int releaseFlag;
			public string teamName = string.Empty;
			//ひとまず、モーションIDは、配列で持っておく.
			public int[] motionList = new int[5];

			public TeamData()
			{

			}

			/// <summary>
			/// Copies the arrays element by element into the target's own arrays instead of
			/// assigning references. Later edits to this instance therefore do not reach the copy.
			/// The target's arrays must be at least as long, which the five-slot initializers give.
			/// </summary>
			public void CopyTo(TeamData to)
			{
				to.teamNo = this.teamNo ;
				to.leaderPosition = this.leaderPosition;
                for (int i = 0; i < this.positionList.Length; ++i) {
                    to.positionList[i] = this.positionList[i];
                }
				to.teamName = this.teamName;
				to.backgroundID = this.backgroundID;
				to.releaseFlag = this.releaseFlag;
				for (int i = 0; i < this.motionList.Length; ++i) {
					to.motionList[i] = this.motionList[i];
				}
			}

			/// <summary>
			/// Compares fields in order and returns at the first difference. The runtime types must
			/// match exactly, so an instance of a derived type never equals a plain TeamData.
			/// </summary>
			public override bool Equals (object obj) 
			{
				if (obj == null || GetType() != obj.GetType()) {
					return false;
				}

				TeamData teamData = obj as TeamData;

				if( teamData.teamNo != teamNo )
				{
					return false;
				}
				if( teamData.leaderPosition != leaderPosition )
				{
					return false;
				}

				for (int i = 0; i < this.positionList.Length; ++i) {
					if (teamData.positionList[i] != positionList[i]) {
						return false;
					}
				}

				if(teamData.teamName.CompareTo(teamName) != 0 )
				{
					return false;
				}

				if( teamData.backgroundID != backgroundID )
				{
					return false;
				}

				if( teamData.releaseFlag != releaseFlag )
				{
					return false;
				}

				for (int i = 0; i < this.motionList.Length; ++i) {
					if (teamData.motionList[i] != motionList[i]) {
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Only teamNo is hashed, and instances equal under Equals always share a teamNo, so
			/// they hash alike.
			/// </summary>
			public override int GetHashCode()
			{
				return teamNo;
			}
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetFormationGetTeamList()
			: base("formation/getTeamList")
		{

		}

		/// <summary>
		/// 取得したパーティ編成情報.
		/// </summary>
		public List<TeamData> retTeamList { get; private set; }
		/// <summary>
		/// 現在持っているモーションのリスト.
		/// </summary>
		public List<int> retHaveMotionList { get; private set; }
		/// <summary>
		/// 現在持っているバックグラウンドのリスト.
		/// </summary>
		public List<int> retHaveBackgroundList { get; private set; }
		/// <summary>
		/// 結果返却.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			// The response holds the team array first, then the owned motions, then the owned
			// backgrounds, and NextResultArray consumes them in that order.
			Dictionary<object, object> arrayTeamList = NextResultArray();
			retTeamList = new List<TeamData>(arrayTeamList.Count);

			for(int i = 0; i < arrayTeamList.Count; ++i)
			{
				Dictionary<object, object> dicTeamData = GetArrayElement(arrayTeamList, i);
				TeamData data = new TeamData();
				// Team element layout: 0 number, 1 leader, 2 to 6 the slot character IDs (j = 0
				// reads index 2, j = 4 reads 6), 7 name, 8 release flag, 9 to 13 motions, 14
				// background.
				data.teamNo = (int)GetElementValue<long>(dicTeamData, 0);
				data.leaderPosition = (int)GetElementValue<long>(dicTeamData, 1);
				for(int j = 0; j < 5; ++j)
				{
					data.positionList[j] = (int)GetElementValue<long>(dicTeamData, j + 2);
				}
				data.teamName = GetElementValue<string>(dicTeamData, 7, string.Empty);
				data.releaseFlag = (int)GetElementValue<long>(dicTeamData, 8, 0L);
				for(int j = 0; j < 5; ++j)
				{
					data.motionList[j] = (int)GetElementValue<long>(dicTeamData, j + 9, 0L);
				}
				data.backgroundID = (int)GetElementValue<long>(dicTeamData, 14, 0L);
				retTeamList.Add(data);
                
                // Each parsed team is also written straight into the shared character database,
                // keyed by its team number.
                ApplyTeamDatabase(data.teamNo, data.leaderPosition, data.positionList, data.teamName, data.releaseFlag, data.backgroundID, data.motionList);
			}

			Dictionary<object, object> arrayMotionList = NextResultArray();
			// A missing array yields an empty list rather than null, so ApplyOwnOtherDatabase can
			// always AddRange it.
			if( arrayMotionList == null ){
				retHaveMotionList = new List<int>();
			}else{
				retHaveMotionList = new List<int>(arrayMotionList.Count);
				for( int i = 0; i < arrayMotionList.Count; ++i){
					int motion = (int)GetElementValue<long>(arrayMotionList, i);
					retHaveMotionList.Add(motion);
				}
			}

			Dictionary<object, object> arrayBackgroundList = NextResultArray();
			if( arrayBackgroundList == null ){
				retHaveBackgroundList = new List<int>();
			}else{
				retHaveBackgroundList = new List<int>(arrayBackgroundList.Count);
				for( int i = 0; i < arrayBackgroundList.Count; ++i){
					int background = (int)GetElementValue<long>(arrayBackgroundList, i);
					retHaveBackgroundList.Add(background);
				}
			}

            // Must run after both owned lists are built, since it copies them into UserData.
            ApplyOwnOtherDatabase();

			return true;
		}

		/// <summary>
		/// 他の一連の処理でキャッシュしているキャラクター情報を更新する.
		/// </summary>
		private void ApplyTeamDatabase(int teamNo, int leaderPosition, int[] positionList, string _teamName, int _releaseFlag, int _backgroundID, int[] _motionList)
		{
			// Updates the cached entry for this number in place, or creates and registers one,
			// then overwrites every field. positionList and _motionList need at least five
			// elements.
			CharacterDatabase db = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			// The full name is needed here because the nested TeamData of this class would
			// otherwise shadow the database's team type.
			LandeLor.Game.Common.TeamData data = db.GetTeamDataByNo_(teamNo);
			if(data == null)
			{
				data = new LandeLor.Game.Common.TeamData();
				data.no = teamNo;
				db.AddTeamData_(teamNo, data);
			}
			data.leaderPosition = leaderPosition;
			for(int i = 0; i < 5; ++i)
			{
				data.SetCharacterID(i, positionList[i]);
			}
			data.teamName = _teamName;
			data.releaseFlag = _releaseFlag;
			data.backgroundID = _backgroundID;
			for(int i = 0; i < 5; ++i)
			{
				data.SetMotionID(i, _motionList[i]);
			}
		}

		/// <summary>
		/// Clears and refills the UserData lists instead of replacing them, so anything already
		/// holding those list objects sees the new contents. A list that is null is created first.
		/// </summary>
		private void ApplyOwnOtherDatabase()
		{
			if( UserData.Instance.motionList == null ){
				UserData.Instance.motionList = new List<int>();
			}
			UserData.Instance.motionList.Clear();
			UserData.Instance.motionList.AddRange(retHaveMotionList);

			if( UserData.Instance.backgroundList == null ){
				UserData.Instance.backgroundList = new List<int>();
			}
			UserData.Instance.backgroundList.Clear();
			UserData.Instance.backgroundList.AddRange(retHaveBackgroundList);
		}
	}

	/// <summary>
	/// 編成情報を登録.
	/// </summary>
	public class NetFormationRegistTeam : NetBase
	{
		/// <summary>
		/// 登録するパーティ番号.
		/// </summary>
		public int reqTeamNo { get; set; }
		/// <summary>
		/// 登録するパーティのリーダー.
		/// </summary>
		public int reqLeaderPosition { get; set; }

		/// <summary>
		/// 登録するキャラクター.
		/// </summary>
		private int[] reqPositionList = new int[]{ -1, -1, -1, -1, -1 };
		/// <summary>
		/// 登録するキャラクターのモーション.
		/// </summary>
		private int[] reqMotionList = new int[]{ 0, 0, 0, 0, 0 };
		/// <summary>
		/// 登録するパーティ名.
		/// </summary>
		private string reqTeamName = string.Empty;
		/// <summary>
		/// 登録するバックグラウンド.
		/// </summary>
		private int reqBackgroundID = 0;
		/// <summary>
		/// 登録するリリースフラグ.
		/// </summary>
		private int reqReleaseFlag = 0;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetFormationRegistTeam()
			: this( 0, 2 )
		{

		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="teamNo">パーティ番号.</param>
		/// <param name="leaderPosition">リーダー.</param>
		public NetFormationRegistTeam( int teamNo, int leaderPosition )
			: base("formation/registTeam")
		{
			// The parameterless constructor lands here with team 0 and leader position 2.
			reqTeamNo = teamNo;
			reqLeaderPosition = leaderPosition;
		}

		/// <summary>
		/// 登録するキャラクター.
		/// </summary>
		/// <param name="position">位置.</param>
		/// <param name="characterID">キャラクターID.</param>
		/// <param name="motionID">モーションID.</param>
		public void SetCharacter(int position, int characterID, int motionID = 0)
		{
			// Out-of-range positions are ignored without error. A negative characterID leaves the
			// slot to be skipped when the request is built.
			if(0 <= position && position < reqPositionList.Length)
			{
				reqPositionList[position] = characterID;
				reqMotionList[position] = motionID;
			}
		}
		/// <summary>
		/// Stores the name, release flag and background for DoRequest without checking them.
		/// </summary>
		public void SetTeamData(string _teamName, int _releaseFlag, int _backgroundID)
		{
			reqTeamName = _teamName;
			reqReleaseFlag = _releaseFlag;
			reqBackgroundID = _backgroundID;
		}

		/// <summary>
		/// 送信.
		/// </summary>
		protected override void DoRequest()
		{
			// Sends team number and leader, then an array with one [slot, characterID, motionID]
			// triple per filled slot, then name, release flag and background. With slots {10, -1,
			// 12, -1, -1} the array holds [0, 10, m0] and [2, 12, m2].
			AddParam(reqTeamNo);
			AddParam(reqLeaderPosition);
			List<object> array = AddArray();
			for(int i = 0; i < reqPositionList.Length; ++i)
			{
				if(reqPositionList[i] < 0)
				{
					continue;
				}
				List<object> element = AddArrayElement(array);
				element.Add(i);
				element.Add(reqPositionList[i]);
				element.Add(reqMotionList[i]);
			}
			AddParam( reqTeamName );
			AddParam( reqReleaseFlag );
			AddParam( reqBackgroundID );

			base.DoRequest();
		}

		/// <summary>
		/// 応答解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// Only a zero return code copies the requested team into the local database. No
			// payload is read here, and true is returned either way.
			if(returnCode == 0)
			{
				ApplyTeamDatabase(reqTeamNo, reqLeaderPosition, reqPositionList, reqTeamName, reqReleaseFlag, reqBackgroundID, reqMotionList);
			}

			return true;
		}

		/// <summary>
		/// 他の一連の処理でキャッシュしているキャラクター情報を更新する.
		/// </summary>
		private void ApplyTeamDatabase(int teamNo, int leaderPosition, int[] positionList, string _teamName, int _releaseFlag, int _backgroundID, int[] _motionList)
		{
			// The full request arrays are written, so an empty slot is cached as -1. data.no is
			// set on every call, not only for new entries.
			CharacterDatabase db = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			TeamData data = db.GetTeamDataByNo_(teamNo);
			if(data == null)
			{
				data = new TeamData();
				db.AddTeamData_(teamNo, data);
			}
			data.no = teamNo;
			data.leaderPosition = leaderPosition;
			for(int i = 0; i < 5; ++i)
			{
				data.SetCharacterID(i, positionList[i]);
			}
			data.teamName = _teamName;
			data.releaseFlag = _releaseFlag;
			data.backgroundID = _backgroundID;
			for(int i = 0; i < 5; ++i)
			{
				data.SetMotionID(i, _motionList[i]);
			}
		}
	}

}
