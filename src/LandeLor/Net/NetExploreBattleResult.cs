/*
 * Reports the result of an exploration battle and applies the returned progress. DoRequest sends
 * the inherited battle result fields and a nested per-character kill list, followed by the event
 * ID and event area index. AnalyzeResult reads player growth, per-character growth, four item
 * lists, MC balances, next-area event IDs and the explore outcome in a fixed order, capturing the
 * current levels and experience as before values. Unless the result type is Continue,
 * ApplyDatabase then writes the new levels, experience and training points into Database and
 * records the played area as the latest cleared one.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{

	public class NetExploreBattleResult : INetBattleResult
	{
		/// <summary>
		/// Read from the reply just before the explore outcome and kept as the raw number.
		/// </summary>
		public int retActiveEventFlag;
		public NetExploreExecute.eExploreResult retExploreResult = NetExploreExecute.eExploreResult.EncountNormal;

		public NetExploreBattleResult ( int _event_id, int _event_area_index )
		: base( "explore/battleResult", string.Empty, NetConst.ResultType.Lose, 0, 0 )
		{
			reqEventID = _event_id;
			reqEventAreaIndex = _event_area_index;
		}

        public int reqEventID
        {
            get; set;
        }

		public int reqEventAreaIndex
		{
			get; set;
		}

		/// リクエスト.
		override protected void DoRequest()
		{
			AddParam( reqAreaID );
			AddParam( ( int )reqResultType );
			AddParam( reqScore );
			AddParam( reqTime );

			// キャラクター結果リスト.
			List<object> characterList = AddArray();
			// Each character becomes an element holding its ID, 1 or 0 for alive, and a kill list
			// with one enemy type ID and count pair per type. For example, a character that downed
			// 3 of type 5 and 1 of type 8 gives pairs 5,3 and 8,1.
			for (int i = 0; i < reqCharaRetList.Count; ++i) {
				CharacterBattleResult characterBattleResult = reqCharaRetList [i];
				List<object> characterData = AddArrayElement (characterList);
				characterData.Add (characterBattleResult.characterID);
				characterData.Add (characterBattleResult.isAlive ? 1 : 0);

				List<object> enemyKillCounter = AddArrayElement (characterData);
				for (int j = 0; j < characterBattleResult.GetShotDownEnemyTypeNum(); ++j) {
					int enemyCount = 0;
					int enemyTypeID = characterBattleResult.GetShotDownEnemy(j, out enemyCount);

					List<object> killEnemyData = AddArrayElement (enemyKillCounter);
					killEnemyData.Add (enemyTypeID);
					killEnemyData.Add (enemyCount);
				}

			}

			//追加リクエスト
            AddParam(reqEventID);
			// The event ID and event area index follow the character array, so they are the last
			// two parameters.
			AddParam(reqEventAreaIndex);

			base.DoRequest();
		}

		/// 結果解析を行い、Databaseに反映する
		override protected bool AnalyzeResult()
		{
			// 結果解析
			base.AnalyzeResult();

			if (onlyCommonResponse) {
				return true;
			}

			UserData user = Database.Instance.user;

			// プレイヤー結果.
			retPlayerData = new PlayerResultData();
			retPlayerData.acquiredBaseExp   = NextResultValue( 0L );
			retPlayerData.nextData.exp      = NextResultValue( 0L );
			retPlayerData.nextData.lv       = NextResultValue( 0L );
			retPlayerData.acquiredBonusExp  = NextResultValue( 0L );
			retNextAreaID  					= NextResultValue( string.Empty );
			retPlayerData.acquiredBaseTP 	= NextResultValue( 0L );
			retPlayerData.nextTP 			= NextResultValue( 0L );
			retPlayerData.acquiredBonusTP	= NextResultValue( 0L );
			retAcquireRank					= ( int )NextResultValue( 0L );
			// Any positive value sets retIsEntryStudent; 0 or below leaves it false.
			retIsEntryStudent				= 0 < NextResultValue( 0L );

			// 進行前ステータス保存
			retPlayerData.preData.lv  = user.level;
			// The before values are taken from the user now, ahead of ApplyDatabase further down,
			// which overwrites them with the next values.
			retPlayerData.preData.exp = user.exp;
			retPlayerData.preTP = user.trainingPoint;

			// キャラクター結果.
			CharacterDatabase charaDatabase = Database.Instance.chara;
			Dictionary<object, object> charaArray = NextResultArray();
			retCharaDataList = new List<CharaResultData>( charaArray.Count );
			for ( int i = 0; i < charaArray.Count; ++i ) {
				Dictionary<object, object> element = GetArrayElement( charaArray, i );
				CharaResultData addData    = new CharaResultData();
				addData.charaID            = ( int )GetElementValue<long>( element, 0 );
				addData.acquiredBaseExp    = GetElementValue<long>( element, 1 );
				addData.nextData.exp       = GetElementValue<long>( element, 2 );
				addData.nextData.lv        = GetElementValue<long>( element, 3 );
				addData.acquiredBonusExp   = GetElementValue<long>( element, 4 );

				// Before values come from the local character database; a character it doesn't
				// hold keeps the default before values.
				CharacterData chrData = charaDatabase.GetData_( addData.charaID );
				if ( chrData != null ) {
					addData.preData.lv  = chrData.level;
					addData.preData.exp = chrData.exp;
				}

				retCharaDataList.Add( addData );
			}

			// 報酬結果.
			Dictionary<object,object> rewardArray = NextResultArray();
			// Reward, drop, rank and perfect lists share one element layout: item ID, count, and a
			// flag where any positive value marks the item new.
			retRewardDataList = new List<AcquiredData>( rewardArray.Count );
			for ( int idx = 0; idx < rewardArray.Count; ++idx ) {
				Dictionary<object,object> element = GetArrayElement( rewardArray, idx );
				AcquiredData acqData = new AcquiredData();
				acqData.itemID = ( int )GetElementValue<long>( element, 0 );
				acqData.num    = ( int )GetElementValue<long>( element, 1 );
				acqData.isNew  = 0 < GetElementValue<long>( element, 2 );
				retRewardDataList.Add( acqData );
			}

			// ドロップ結果.
			Dictionary<object,object> dropArray = NextResultArray();
			retDropDataList = new List<AcquiredData>( dropArray.Count );
			for ( int idx = 0; idx < dropArray.Count; ++idx ) {
				Dictionary<object,object> element = GetArrayElement( dropArray, idx );
				AcquiredData acqData = new AcquiredData();
				acqData.itemID = ( int )GetElementValue<long>( element, 0 );
				acqData.num    = ( int )GetElementValue<long>( element, 1 );
				acqData.isNew  = 0 < GetElementValue<long>( element, 2 );
				retDropDataList.Add( acqData );
			}

			// rank報酬ドロップ結果.
			Dictionary<object,object> rankArray = NextResultArray();
			retAchieveRankDataList = new List<AcquiredData>( rankArray.Count );
			for ( int idx = 0; idx < rankArray.Count; ++idx ) {
				Dictionary<object,object> element = GetArrayElement( rankArray, idx );
				AcquiredData acqData = new AcquiredData();
				acqData.itemID = ( int )GetElementValue<long>( element, 0 );
				acqData.num    = ( int )GetElementValue<long>( element, 1 );
				acqData.isNew  = 0 < GetElementValue<long>( element, 2 );
				retAchieveRankDataList.Add( acqData );
			}

			// パーフェクト報酬ドロップ結果.
			Dictionary<object,object> perfectArray = NextResultArray();
			retAchievePerfectDataList = new List<AcquiredData>( perfectArray.Count );
			for ( int idx = 0; idx < perfectArray.Count; ++idx ) {
				Dictionary<object,object> element = GetArrayElement( perfectArray, idx );
				AcquiredData acqData = new AcquiredData();
				acqData.itemID = ( int )GetElementValue<long>( element, 0 );
				acqData.num    = ( int )GetElementValue<long>( element, 1 );
				acqData.isNew  = 0 < GetElementValue<long>( element, 2 );
				retAchievePerfectDataList.Add( acqData );
			}

			// 所持MC
			UserData.Instance.payMC  = NextResultValue( 0L );
			// Both MC balances replace the stored ones through UserData.Instance, not through the
			// Database.Instance.user used elsewhere in this method.
			UserData.Instance.freeMC = NextResultValue( 0L );

			retNextAreaBeginEventID = ( int )NextResultValue ( (long)0 );
			retNextAreaEndEventID = ( int )NextResultValue ( (long)0 );

			retActiveEventFlag = ( int )NextResultValue ( (long)0 );

			// 引く「退却」「終了」「継続」
			int eExploreResultID = ( int )NextResultValue ( (long)0 );
			// IsDefined checks the number against the enum's members; an ID matching none leaves
			// the field at its current value, EncountNormal on a new instance.
			if (System.Enum.IsDefined ( typeof( NetExploreExecute.eExploreResult ), eExploreResultID )) {
				retExploreResult = ( NetExploreExecute.eExploreResult )eExploreResultID;
			}

			// 継続でなければDB反映
			if ( reqResultType != NetConst.ResultType.Continue )
			{
				// A Continue result skips ApplyDatabase, so levels, experience and the latest
				// cleared area stay as they were, while the parsed values are still kept in the
				// ret fields.
				ApplyDatabase();
			}

			return true;
		}

		/// データベースに結果を反映
		override protected void ApplyDatabase()
		{
			UserData user = Database.Instance.user;
			// Values come from the parsed reply, so ApplyDatabase depends on AnalyzeResult having
			// filled retPlayerData and retCharaDataList first.
			user.level      = retPlayerData.nextData.lv;
			user.exp        = retPlayerData.nextData.exp;
			user.trainingPoint = retPlayerData.nextTP;

			CharacterDatabase charaDatabase = Database.Instance.chara;
			for ( int idx = 0; idx < retCharaDataList.Count; ++idx ) {
				CharaResultData charaResultData = retCharaDataList[ idx ];

				CharacterData targetChara = charaDatabase.GetData_( charaResultData.charaID );
				// Characters missing from the local database are skipped.
				if ( targetChara != null ) {
					targetChara.level = ( int )charaResultData.nextData.lv;
					targetChara.exp   = charaResultData.nextData.exp;
					//dat apply
					targetChara.status.characterLv = ( int )charaResultData.nextData.lv;
					// The status copy is kept in step with level and experience, and both are
					// narrowed from long to int here.
					targetChara.status.characterExp = ( int )charaResultData.nextData.exp;
				}
			}

			// The played area becomes the latest cleared one for every result type other than
			// Continue, Lose included.
			SchoolDatabase schoolData = Database.Instance.school;

			//●最新プレイの反映.
			schoolData.sortieData.latestClearAreaID.areaID =schoolData.sortieData.playAreaID.areaID;

		}

		/// @brief 戻り値によって処理を分ける.
		override protected bool IsExceptionFail()
		{
			switch ( NetState.returnCode )
			{
				// EXPLORE_OUT_PERIOD is answered true; other codes go to the base handling.
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
					return true;
			}

			return base.IsExceptionFail();
		}
	}
}
