/*
 * Requests the friend ranking for one event and area, sending the event ID and then the area ID.
 * The response is read in order as the player's own rank and point, then an array of friend rows
 * converted to NetEventRankingUserData. The parameterless constructor targets event 0 with an
 * empty area ID.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
    //==========================================================
	// イベントスコアハイスコアランキング フレンドランキング表示
	//==========================================================
    public class NetEventGetFriendRanking : NetBase
	{
		//==========================================
		// コンストラクタ
		//==========================================
        public NetEventGetFriendRanking ()
            : this ( 0, string.Empty )
        {
            
        }

        public NetEventGetFriendRanking ( int _eventID, string _areaID )
            : base( "event/getFriendRanking" )
        {
            reqEventID = _eventID;
            reqAreaID = _areaID;
        }
		//==========================================
		// 引数格納
		//==========================================
        public int reqEventID { get; set; }
        public string reqAreaID { get; set; }

		//==========================================
		// 解析格納
		//==========================================
        public int retRank { get; private set; }
        public int retPoint { get; private set; }
        public List<NetEventRankingUserData> retRankList { get; private set; }

        protected override void DoRequest()
        {
            // Parameters are positional, so the event ID must precede the area ID.
            AddParam((object)reqEventID);
            AddParam(reqAreaID);

            base.DoRequest();
        }

        //==========================================
		// 解析
		//==========================================

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();
            if ( onlyCommonResponse == true ) return true;

            // The player's own rank and point come before the array, and reordering these reads
            // would shift every later value.
            retRank = (int)NextResultValue<long>( 0L );
            retPoint = (int)NextResultValue<long>( 0L );

            Dictionary<object, object> ranksData = NextResultArray();
            retRankList = new List<NetEventRankingUserData>( ranksData.Count );
            for ( int i = 0; i < ranksData.Count; ++i )
            {
                Dictionary<object, object> item = GetArrayElement( ranksData, (int)i );
                NetEventRankingUserData d = new NetEventRankingUserData();
                // Rows here start with score, unlike the main ranking where index 0 is rank, so
                // the two row parsers are not interchangeable.
                d.score = (int)GetElementValue<long>( item, 0 );
                d.userID = (int)GetElementValue<long>( item, 1 );
                d.userName = GetElementValue<string>( item, 2 );
                d.charaID = (int)GetElementValue<long>( item, 3 );
                d.getpoint = (int)GetElementValue<long>( item, 4 );
                // Indices 5 through 9 pass a default as a third argument, so shorter rows still
                // parse, with zero or empty values for title, group, rank and class.
                d.titleID = (int)GetElementValue<long>( item , 5 , 0 );
                d.rankingGroupID = (int)GetElementValue<long>( item , 6 , 0 );
                d.rankingGroupName = GetElementValue<string>( item , 7 , string.Empty );
                d.rank = (int)GetElementValue<long>( item , 8 , 0 );
                d.classID = (int)GetElementValue<long>( item , 9 , 0 );// クラスランキング用
                retRankList.Add( d );
            }

            return true;
        }
    }
}
