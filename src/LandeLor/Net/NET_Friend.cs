/*
 * Builds and parses the requests for the server's friend endpoints: accepting and sending friend
 * applications, removing a friend, listing battle partners, paging through cheer comments, and
 * reading a per-event friend history. Each class passes its endpoint path to the NetBase
 * constructor. Classes that take a parameter add it in DoRequest before calling base.DoRequest.
 * Responses are read in AnalyzeResult, which first runs base.AnalyzeResult and returns early when
 * onlyCommonResponse is true; otherwise it reads result arrays by fixed element index into the ret
 * properties. The IsExceptionFail overrides return true for the listed return codes and leave
 * every other code to the base decision.
 */
using System;
using System.Collections.Generic;

using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>
	/// フレンド承認.
	/// </summary>
	public class NetFriendAcceptApply : NetBase
	{
		/// <summary>
		/// Target user ID and the only request parameter; the parameterless constructor sets it to
		/// -1.
		/// </summary>
		public int reqUserID { get; set; }

		public NetFriendAcceptApply()
			: this( -1 )
		{

		}

		public NetFriendAcceptApply( int _userID )
			: base( "friend/acceptApply" )
		{
			reqUserID = _userID;
		}
		
		protected override void DoRequest()
		{
			// The ID is added before base.DoRequest is called, so it is already in the parameters
			// when the base method runs.
			AddParam( reqUserID );
			
			base.DoRequest();
		}
		
		/// <summary>
		/// Reads the return code already stored in NetState and returns true for the five
		/// friend-related codes below; any other code gets the base result.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO ://エラー
			case NetConst.ReturnCode.FRIEND_NOT://認定されていない友達.
			case NetConst.ReturnCode.FRIEND_PARTNER_NUM_MAX_OVER://フレンド数MAX
			case NetConst.ReturnCode.FRIEND_NUM_MAX_OVER://相手のフレンド数MAX.
			case NetConst.ReturnCode.PLAYER_NOT_FOUND://プレイヤーが見つからない.
				return true;
			}
			
			return	base.IsExceptionFail();
		}
	}

	/// <summary>
	/// フレンド申請.
	/// </summary>
	public class NetFriendApplyFriend : NetBase
	{
		/// <summary>
		/// Target user ID sent as the single parameter; it is -1 when built without an argument.
		/// </summary>
		public int reqUserID { get; set; }
		
		public NetFriendApplyFriend()
			: this( -1 )
		{
			
		}
		
		public NetFriendApplyFriend( int _userID )
			: base( "friend/applyFriend" )
		{
			reqUserID = _userID;
		}
		
		protected override void DoRequest()
		{
			AddParam( reqUserID );
			
			base.DoRequest();
		}

		/// <summary>
		/// Unlike acceptance, the listed codes include the reception and transmission count limits
		/// and omit FRIEND_NOT and PLAYER_NOT_FOUND.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO ://エラー
			case NetConst.ReturnCode.FRIEND_RECEPTION_NUM_MAX_OVER ://自分は、フレンド受け付け数オーバー.
			case NetConst.ReturnCode.FRIEND_TRANSMISSION_NUM_MAX_OVER ://自分は、フレンド申請送信数オーバー.
			case NetConst.ReturnCode.FRIEND_PARTNER_NUM_MAX_OVER://自分がフレンド数MAX
			case NetConst.ReturnCode.FRIEND_NUM_MAX_OVER://相手のフレンド数MAX.
				return true;
			}

			return	base.IsExceptionFail();
		}

	}

	/// <summary>
	/// フレンド解除.
	/// </summary>
	public class NetFriendCancelFriend : NetBase
	{

		/// <summary>
		/// Friend to remove, sent as the single parameter; it defaults to -1.
		/// </summary>
		public int reqUserID { get; set; }

		public NetFriendCancelFriend()
			:this(-1){}

		public NetFriendCancelFriend( int _userID )
			:base( "friend/cancelFriend" )
		{
			reqUserID = _userID;
		}
		
		protected override void DoRequest()
		{
			AddParam( reqUserID );
			
			base.DoRequest();
		}
		
		/// <summary>
		/// Only two codes get true here: the change-info error and a friend who is not confirmed.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = NetState.returnCode;
			switch(code)
			{
			case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO ://エラー
			case NetConst.ReturnCode.FRIEND_NOT://認定されていない友達.
				return true;
				
			}
			
			return	base.IsExceptionFail();
		}
	}

	/// <summary>
	/// バトルパートナー情報取得.
	/// </summary>
	public class NetFriendGetBattlePartnerList : NetBase
	{

		public NetFriendGetBattlePartnerList() 
            : base("friend/getBattlePartnerList") {}

		/// <summary>
		/// Stays unset until AnalyzeResult parses a full response, so it is null on a fresh
		/// instance.
		/// </summary>
		public List<OtherUserData> retPartnerList { get; private set;}
		
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			
			// With only the common part present, success is returned without assigning
			// retPartnerList.
			if( onlyCommonResponse == true ){
				return	true;
			}

			// Each partner entry is read by position: 0-3 profile, 4-17 character and equipment
			// ID/level pairs, 18-21 boosts, 22 skills, 23 friend flag, and 24-26 level, title and
			// class.
			Dictionary<object, object> partnerArray = NextResultArray();
			retPartnerList = new List<OtherUserData>(partnerArray.Count);

			for(int i = 0; i < partnerArray.Count; ++i)
			{
				Dictionary<object, object> chara = GetArrayElement(partnerArray, i);
				
				OtherUserData data = new OtherUserData();
				data.userID = (int)GetElementValue<long>(chara, 0);
				data.nickname = GetElementValue<string>(chara, 1);
				data.latestLoginDate = (long)GetElementValue<long>(chara, 2);
				data.comment = GetElementValue<string>(chara, 3);
				data.characterStatus.isNew = false;
				data.characterStatus.characterID = (int)GetElementValue<long>(chara, 4);
				data.characterStatus.characterLv = (int)GetElementValue<long>(chara, 5);
				data.characterStatus.equipWeaponID = (int)GetElementValue<long>(chara, 6);
				data.characterStatus.equipWeaponLv = (int)GetElementValue<long>(chara, 7);
				data.characterStatus.equipDressID = (int)GetElementValue<long>(chara, 8);
				data.characterStatus.equipDressLv = (int)GetElementValue<long>(chara, 9);
				data.characterStatus.wearDressID = (int)GetElementValue<long>(chara, 10);
				data.characterStatus.wearDressLv = (int)GetElementValue<long>(chara, 11);
				data.characterStatus.equipAccessoryID = (int)GetElementValue<long>(chara, 12);
				data.characterStatus.equipAccessoryLv = (int)GetElementValue<long>(chara, 13);
				data.characterStatus.wearAccessoryID = (int)GetElementValue<long>(chara, 14);
				data.characterStatus.wearAccessoryLv = (int)GetElementValue<long>(chara, 15);
				data.characterStatus.equipWingID = (int)GetElementValue<long>(chara, 16);
				data.characterStatus.equipWingLv = (int)GetElementValue<long>(chara, 17);
				// Boosts arrive as integers scaled by 100; for example, 150 becomes 1.5f.
				data.characterStatus.boostDefense = (int)GetElementValue<long>(chara, 18) / 100f;
				data.characterStatus.boostAttack = (int)GetElementValue<long>(chara, 19) / 100f;
				data.characterStatus.boostEvasion = (int)GetElementValue<long>(chara, 20) / 100f;
				data.characterStatus.boostPrecision = (int)GetElementValue<long>(chara, 21) / 100f;
				// Index 22 holds a nested array of [skill ID, level] pairs; each pair becomes a
				// SkillData appended to characterSkillList.
				Dictionary<object, object> skillsArray = GetArrayElement(chara, 22);
				for (int j = 0; j < skillsArray.Count; ++j ) {
					Dictionary<object, object> skill = GetArrayElement (skillsArray, j);
					int m_SkillId = (int)GetElementValue<long> (skill, 0);
					int m_SkillLevel = (int)GetElementValue<long> (skill, 1);

					SkillData _SkillData = new SkillData (m_SkillId);
					_SkillData.level = m_SkillLevel;
					data.characterStatus.characterSkillList.Add(_SkillData);
					
				}

				// Any positive value marks a friend, and isComfirmed copies the same flag.
				data.isFriend = 0 < (int)GetElementValue<long>(chara, 23);
				data.isComfirmed = data.isFriend;	//フレンドリストから取得なので、フレンドが承認されているかどうかは、問題ない.
				data.userLv = (int)GetElementValue<long>(chara, 24);
				data.titleID = (int)GetElementValue<long>(chara, 25);
				data.classID = (int)GetElementValue<long> (chara, 26, 0);

				retPartnerList.Add(data);
			}
			return true;
		}
	}

	/// <summary>
	/// エールコメント取得.
	/// </summary>
	public class NetFriendGetComment : NetBase
	{
		/// <summary>
		/// Page to request; the parameterless constructor asks for page 1.
		/// </summary>
		public int reqPage { get; set; }

		public int retMaxPage { get; private set; }
		public int retPage { get; private set; }
		public int retCommentNumPerPage { get; private set; }
		public int retCommentTotalNum { get; private set; }
		/// <summary>
		/// Commenters from the most recent parse, each with isFriend forced to true.
		/// </summary>
		public List<OtherUserData> retFriendList { get; private set;}


		public NetFriendGetComment()
			: this( 1 )
		{}

		public NetFriendGetComment(int _page)
			: base( "friend/getComment" )
		{
			reqPage = _page;
	
		}

		protected override void DoRequest()
		{
			AddParam(reqPage);

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			// Clears the user's unidentifiedComment flag on every full response, before the list
			// is read.
			UserData.Instance.unidentifiedComment = false;

			Dictionary<object, object> friendArray = NextResultArray();
			retFriendList = new List<OtherUserData>(friendArray.Count);
			
			for(int i = 0; i < friendArray.Count; ++i)
			{
				Dictionary<object, object> chara = GetArrayElement(friendArray, i);
				
				OtherUserData data = new OtherUserData();
				data.userID = (int)GetElementValue<long>(chara, 0); //	-- ユーザーID
				data.nickname = GetElementValue<string>(chara, 1); // ニックネーム
				data.latestLoginDate = (long)GetElementValue<long>(chara, 2); //直近のログイン開始時刻 2014/9/1 0:00:00 = 1409497200
				data.characterStatus.characterID = (int)GetElementValue<long>(chara, 3);
				data.characterStatus.characterLv = (int)GetElementValue<long>(chara, 4);
				data.cheerComment = GetElementValue<string>(chara, 5);
				// Indexes 6 and 7 are flags, and each is true only for a positive value.
				data.isComfirmed = 0 < (int)GetElementValue<long>(chara, 6); 
				data.isAcquireTP = 0 < (int)GetElementValue<long>(chara, 7);
				//むしろ、友達に送ったエールコメントが取得できるので、問答無用でフレンドかー.
				data.isFriend = true;
				data.userLv = (int)GetElementValue<long>(chara, 8);
				data.titleID = (int)GetElementValue<long>(chara, 9);
				data.classID = (int)GetElementValue<long>(chara, 10, 0);

				retFriendList.Add(data);
			}
			// Three scalar values follow the array and are read in this order: page, comments per
			// page, total comments.
			retPage = (int)NextResultValue<long>(1);  // ページ数.
			retCommentNumPerPage = (int)NextResultValue<long>(0);  // 1ページあたりのエールコメント取得件数.
			retCommentTotalNum = (int)NextResultValue<long>(0); //エールコメント取得件数.
			// Ceiling division of total by per-page count: 25 comments at 10 per page gives (25 +
			// 9) / 10 = 3 pages, and 0 comments gives 0.
			retMaxPage = (retCommentTotalNum + retCommentNumPerPage - 1) / retCommentNumPerPage; 

			return true;
		}
	}

	/// <summary>
	/// クエストにフレンドキャラクターを使った受取済み件数表示用キャラ別フレンド受け取り履歴を取得.
	/// </summary>
	public class NetFriendGetEffectFriendHist : NetBase
	{
		/// <summary>
		/// One history row, filled from indexes 0 to 4 of each entry.
		/// </summary>
		public struct datHistory {
			public int UserId;
			public string UserName;
			public long Date;
			public int TitleID;
			public int ClassID; 
		};

		/// <summary>
		/// Event ID is set only through the constructor and sent as the single parameter.
		/// </summary>
		public int reqEventId { get; private set; }
		
		public NetFriendGetEffectFriendHist( int _eventId )
			: base( "friend/getEffectFriendHist" )
		{
			reqEventId = _eventId;
		}

		public List<datHistory> retHistoryList { get; private set; }

		protected override void DoRequest()
		{
			AddParam( reqEventId );

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if( onlyCommonResponse == true ){
				return	true;
			}

			Dictionary<object, object> friendArray = NextResultArray();
			// Created empty and filled in array order, one row per entry.
			retHistoryList = new List<datHistory>();

			for(int i = 0; i < friendArray.Count; ++i)
			{
				Dictionary<object, object> chara = GetArrayElement(friendArray, i);

				datHistory data;
				data = new datHistory();
				data.UserId = (int)GetElementValue<long>(chara, 0); //	-- ユーザーID
				data.UserName = GetElementValue<string>(chara, 1); // ニックネーム
				data.Date = (long)GetElementValue<long>(chara, 2);
				data.TitleID = (int)GetElementValue<long>(chara, 3);
				data.ClassID = (int)GetElementValue<long>(chara, 4, 0);
				
				retHistoryList.Add(data);
			}

			return	true;
		}
	}
}
