/*
 * Starts an exploration battle. The request carries reqAreaID, a guest user ID and the sortie
 * character IDs, which DoRequest sends together with the event ID and event area index.
 * AnalyzeResult reads the drop rarity groups and then stores a continue count on the battle data
 * in Database. Four battle and explore return codes get their own handling in IsExceptionFail.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{

	public class NetExploreBattleStart : NetBase
	{
		public NetExploreBattleStart( int _event_id, int _area_idx )
		: base( "explore/battleStart" )
		{
			reqEventID 		   = _event_id;
			reqEventAreaIndex  = _area_idx;
			// Created empty; AddCharacter appends IDs to it while skipping ones already present.
			reqSortieCharaList = new List< int >();
		}

        /// バトル開始するエリアID.
        public string reqAreaID{ get; set; }

        /// ゲスト自機.
        public int reqGuestUserID{ get; set; }

		public int reqEventID
		{
			get; set;
		}

		public int reqEventAreaIndex
		{
			get; set;
		}

        /// 出撃キャラクター.
        public List<int> reqSortieCharaList { get; private set; }

        /// 結果：ドロップレア度.
        public List< NetBattleDropItemGroup > retDropItemGroupList { get; private set; }

		/// @brief 指定のキャラクター情報を追加する
		/// @param characterID [in] Int32 追加するキャラクターID
		public void AddCharacter( int characterID )
		{
			// 参加情報チェック
			if ( !reqSortieCharaList.Contains( characterID ) )
			{
				// Adding an ID already present does nothing, so each character is sent once in the
				// order first added.
				reqSortieCharaList.Add( characterID );
			}
		}

		/// リクエスト.
		override protected void DoRequest()
		{
			AddParam( reqAreaID );
			AddParam( reqGuestUserID );

			// Character IDs go as one flat array between the guest user ID and the event ID.
			List<object> charaList = AddArray();
			for (int i = 0; i < reqSortieCharaList.Count; ++i) {
				charaList.Add(reqSortieCharaList[i]);
			}

			AddParam ( reqEventID );
			AddParam ( reqEventAreaIndex );

			base.DoRequest();
		}

		/// 結果解析を行い、Databaseに反映する.
		override protected bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) {
				return true;
			}

            // ドロップレア度.
            Dictionary<object, object> dropItemArray = NextResultArray();
            // Stays null after a common-only response, since the list is only built past that
            // check.
            retDropItemGroupList = new List<NetBattleDropItemGroup>( dropItemArray.Count );
            for ( int idx = 0; idx < dropItemArray.Count; ++idx ) {
                Dictionary<object, object> element = GetArrayElement( dropItemArray, idx );
                NetBattleDropItemGroup dropGroup = new NetBattleDropItemGroup();
                // The number is narrowed to int, then cast to BattleDropItemRarity without a range
                // check.
                dropGroup.dropRarity = ( BattleDropItemRarity )( int )GetElementValue<long>( element, 0 );
                dropGroup.quantity   = ( int )GetElementValue<long>( element, 1 );
                retDropItemGroupList.Add( dropGroup );
            }

			//repeat explore.
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.battle.continueQuartzCount = ( int )NextResultValue( (long)1 );

			// The continue count read just above goes straight into the battle data on Database,
			// read with 1 rather than 0 as the passed value.
			return true;
		}

		/// 戻り値によって処理を分ける.
		override protected bool IsExceptionFail()
		{
			switch ( NetState.returnCode )
			{
				// All four codes return true here; any other code goes to the base handling.
				case NetConst.ReturnCode.BATTLE_CONDITION_DOWN:	//コンディションダウン
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:		//期間外
				case NetConst.ReturnCode.BATTLE_START_NG:		//開始NG
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:	//期間外
					return true;
			}
			return base.IsExceptionFail();
		}
	}
}
