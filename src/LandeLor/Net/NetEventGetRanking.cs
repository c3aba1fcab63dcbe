/*
 * Requests the high-score ranking for an event and an optional area, then parses a long positional
 * response. The response holds the player's rank and total points, the ranking rows, at most one
 * next point reward with its item list, an end flag and end text, per-area score-reward states,
 * and finally the ranking group and held points. NetScoreRewardState pairs an area name with an
 * ordered list of score and achievement pairs. The rank and next-reward lists are created before
 * the common-response check, so they are empty rather than null in that case.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
    //==========================================================
	// イベントスコアハイスコアランキング表示
	//==========================================================
    public class NetEventGetRanking : NetBase
	{
        public class NetScoreRewardState
        {
            public string AreaName = string.Empty;
            /// <summary>
            /// The list is private, so entries are added only through Add and read only through
            /// Get.
            /// </summary>
            private List<nData> States = new List<nData>();

            public int CountList { get { return States.Count; } }

            /// <summary>
            /// Wraps the pair in an nData and appends it, so Get returns entries in insertion
            /// order.
            /// </summary>
            public void Add( int _score ,int _achived )
            {
                nData t_data = nData.Create( _score , _achived );
                States.Add( t_data );
            }

            /// <summary>
            /// Returns null for any index at or beyond the count instead of throwing; with 3
            /// entries, Get(3) yields null.
            /// </summary>
            public nData Get( int _index )
            {
                if( States != null && States.Count > _index )
                {
                    return States[_index];
                }
                return null;
            }

            public class nData
            {
                public int Score     = -1;
                public int Achived   = 0;

                /// <summary>
                /// The private constructor forces creation through Create.
                /// </summary>
                private nData( int _score , int _achived )
                {
                    Score = _score;
                    Achived = _achived;
                }

                public static nData Create( int _score , int _achived )
                { 
                    return new nData( _score , _achived );
                }
            }
        }

		//==========================================
		// コンストラクタ
		//==========================================
        public NetEventGetRanking ()
            : this ( 0, string.Empty )
        {
            
        }

        public NetEventGetRanking ( int _eventID )
            : this ( _eventID, string.Empty )
        {
        }

        public NetEventGetRanking ( int _eventID, string _areaID )
            : base( "event/getRanking" )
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
        public int retTotalPoint { get; private set; }
        public int retHavePoint { get; private set; }
        public string retEndData { get; private set; }
        public int retEndFlag { get; private set; }
        public int retRankingGroupID { get; private set; }
        public string retRankingGroupName { get; private set; }
        public List<NetEventRankingUserData> retRankList { get; private set; }
        public List<NetEventPointRewardData> retNextRewardList { get; private set; }
        public List<NetScoreRewardState> retScoreRewardStateList { get; private set; }

        protected override void DoRequest()
        {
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
            // Unlike these two, retScoreRewardStateList is created only further down, so it stays
            // unset on a common-only response.
            retRankList = new List<NetEventRankingUserData>();
            retNextRewardList = new List<NetEventPointRewardData>();
            if ( onlyCommonResponse ) return true;
            
            retRank = (int)NextResultValue<long>( 0L );
            retTotalPoint = (int)NextResultValue<long>( 0L );

            // ハイスコア情報取得
            Dictionary<object, object> ranksData = NextResultArray();
            for ( int i = 0; i < ranksData.Count; ++i ) 
            {
                Dictionary<object, object> item = GetArrayElement( ranksData, (int)i );
                NetEventRankingUserData d = new NetEventRankingUserData();
                // Rows here begin with rank and put score at index 4; title defaults to -1 when
                // missing and class defaults to 0.
                d.rank = (int)GetElementValue<long>( item, 0 );
                d.userID = (int)GetElementValue<long>( item, 1 );
                d.userName = GetElementValue<string>( item, 2 );
                d.charaID = (int)GetElementValue<long>( item, 3 );
                d.score = (int)GetElementValue<long>( item, 4 );
                d.titleID  = (int)GetElementValue<long>( item , 5 , -1 );
                d.classID  = (int)GetElementValue<long>( item , 6 , 0 );
                retRankList.Add( d );
            }

            // 報酬獲得情報の取得
            Dictionary<object, object> rewards = NextResultArray();
            // The reward block is a single pair, not a list of rewards: index 0 holds the point
            // value and index 1 holds an array of [itemID, quantity] rows, so retNextRewardList
            // ends with zero or one entry.
            if ( 0 < rewards.Count )
            {
                NetEventPointRewardData rewardData = new NetEventPointRewardData();
                rewardData.point = (int)GetElementValue<long>( rewards, 0 );
                Dictionary<object, object> rewardsPointData = GetArrayElement( rewards, 1 );
                for ( int i = 0; i < rewardsPointData.Count; ++i )
                {
                    Dictionary<object, object> dataItem = GetArrayElement( rewardsPointData, (int)i );
                    NetGetItemData itemData = new NetGetItemData();
                    itemData.itemID = (int)GetElementValue<long>( dataItem, 0 );
                    itemData.quantity = (int)GetElementValue<long>( dataItem, 1 );
                    rewardData.rewardList.Add( itemData );
                }
                retNextRewardList.Add( rewardData );
            }
            
            // These two reads follow the reward block in the response order; the end flag uses 1
            // as its default argument.
            retEndFlag = (int)NextResultValue<long>( 1L );
            retEndData = NextResultValue<string>( string.Empty );

            {
                Dictionary<object , object> param = NextResultArray();
                retScoreRewardStateList = new List<NetScoreRewardState>();
                // A missing area array leaves the state list empty rather than null.
                if( param != null )
                {
                    int L = param.Count;
                    for( int i = 0 ; i < L ; i++ )
                    {
                        Dictionary<object , object> d_area = GetArrayElement( param , i );
                        // Null area entries are skipped; an area whose data array is missing is
                        // dropped entirely, even though its name has already been read.
                        if( d_area == null ) continue;

                        NetScoreRewardState state = new NetScoreRewardState();
                        state.AreaName = GetElementValue<string>( d_area , 0 );                        

                        Dictionary<object , object> d_data = GetArrayElement( d_area , 1 );
                        if( d_data == null ) continue;

                        int l = d_data.Count;
                        for( int j = 0 ; j < l ; j++ )
                        {
                            Dictionary<object , object> d_param = GetArrayElement( d_data , j );
                            // Each data row is [score, achieved], and both values are narrowed to
                            // int when stored.
                            long score   = GetElementValue<long>( d_param , 0 );
                            long achived = GetElementValue<long>( d_param , 1 );

                            state.Add( (int)score , (int)achived );
                        }

                        retScoreRewardStateList.Add( state );
                    }
                }
            }

            // These trailing values come last in the response, so they rely on every earlier read
            // having consumed exactly its own slot.
            retRankingGroupID    = (int)NextResultValue<long>( 0L );
            retRankingGroupName  = NextResultValue<string>( string.Empty );
            retHavePoint         = (int)NextResultValue<long>( 0L );

            return true;
        }
    }
}
