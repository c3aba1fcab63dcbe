/*
 * Applies the server's per-character condition data onto the character records already in the
 * local database, then collects the IDs the server lists as not yet entered. AnalyzeResult walks
 * the first result array and updates each known CharacterData in place. It turns the relative
 * recovery time into an absolute time and rebuilds the attendance comment list. The second result
 * array fills retNotEntryCharaIDList.
 */
using System;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Net
{
	/// <summary>
	/// キャラのコンディション情報を取得するコネクト.
	/// </summary>
	public class NetClosetGetCharacterConditionList : NetBase
	{
		public NetClosetGetCharacterConditionList() : base( "closet/getCharacterConditionList" )
		{
		}

		/// <summary>
		/// [EXT]新しく仲間になったキャラIDリスト.
		/// </summary>
		public List<int> retNotEntryCharaIDList{ get; private set; }


		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// When onlyCommonResponse is set, parsing stops here and retNotEntryCharaIDList stays
			// unassigned.
			if (onlyCommonResponse) return true;

			// キャラクターリストの取得.
			Dictionary<object, object> charaList = NextResultArray();
			CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;
			for (int i = 0; i < charaList.Count; ++i)
			{
				// コンディション情報の格納
				Dictionary<object, object> chara = GetArrayElement( charaList, i );
				int charaID = (int)GetElementValue<long>( chara, 0 );
				CharacterData charaData = charaDB.GetData_( charaID );
				// IDs missing from the local database are skipped, not created, so this request
				// only updates characters that already exist.
				if( charaData == null ) continue;
				charaData.condition = (DyConst.Condition)GetElementValue<long>( chara, 1 );
				// A positive offset becomes an end time by adding NetState.serverTime, e.g. 600
				// with a server time of 1000 gives 1600; zero or negative values are kept
				// unchanged.
				charaData.conditionRecoveryTime = GetElementValue<long>( chara, 2 );//※タイムスタンプのオフセット値.
				if (0 < charaData.conditionRecoveryTime)
				{
					// 終了時刻に変換.
					charaData.conditionRecoveryTime += NetState.serverTime;
				}
				charaData.attendance = (DyConst.AttendanceType)GetElementValue<long>( chara, 3 );
				// 入室コメントリストのクリア.
				charaData.attendCommentList.Clear();
				// 入室コメント情報の格納
				Dictionary<object, object> attendCommentList = GetArrayElement( chara, 4 );
				for( int ac = 0; ac < attendCommentList.Count; ++ac )
				{
					Dictionary<object, object> attendComment = GetArrayElement( attendCommentList, ac );
					NetAttendanceCommentData attendCommentData = new NetAttendanceCommentData();
					attendCommentData.commentID = (int)GetElementValue<long>( attendComment, 0 );
					attendCommentData.elapsedTime = GetElementValue<long>( attendComment, 1 );
					// 入室コメントの追加.
					charaData.attendCommentList.Add( attendCommentData );
				}
				charaData.state = (DyConst.CharacterState)GetElementValue<long>( chara, 5 );
				charaData.eventCondition = (DyConst.EventCondition)GetElementValue<long>( chara, 6 );
				// Reset on every parse so a character returning to COND_NORMAL loses the old time;
				// the copy below must follow the conversion above to receive the absolute value.
				charaData.eventConditionRecoveryTime = 0;
				if( charaData.eventCondition != DyConst.EventCondition.COND_NORMAL )
				{
					charaData.eventConditionRecoveryTime = charaData.conditionRecoveryTime;
				}
				long arousal = GetElementValue<long>( chara, 7, 0 );
				// Any value above zero sets the flag; zero or negative clears it.
				charaData.flagArousal = (arousal > 0)? true : false;
			}

			// 未登場キャラ情報の設定.
			Dictionary<object,object> notEntryCharaList = NextResultArray();
			// Filled only with IDs, in server order; duplicates are kept as sent.
			retNotEntryCharaIDList = new List<int>( notEntryCharaList.Count );
			for( int i = 0; i < notEntryCharaList.Count; ++i )
			{
				Dictionary<object,object> notEntryChara = GetArrayElement( notEntryCharaList, i );
				int charaID = (int)GetElementValue<long>( notEntryChara, 0 );
				retNotEntryCharaIDList.Add( charaID );
			}

			return true;
		}
	}
}
