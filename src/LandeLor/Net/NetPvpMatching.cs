/*
 * Requests PvP matching candidates for an event and parses the reply into NetPvpMatchingData rows.
 * The request carries the leader character, each registered character with its total power, and a
 * reload flag. Characters are registered with AddCharacter before the request. Each reply row
 * carries the user, NPC flag, name, title, formation, rate, power, leader, a list of used
 * characters, and the class, at fixed indices 0 to 9.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP でマッチング情報を取得する.
	/// </summary>
	public class NetPvpMatching : NetBase
	{
		#region Request

		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// リクエストパラメータ：リーダーキャラID.
		/// </summary>
		public int reqLeaderCharaID { get; set; }

		/// <summary>
		/// リクエストパラメータ：キャラID / 総戦力値.
		/// </summary>
		private Dictionary<int, long> reqCharaList { get; set; }

		/// <summary>
		/// リクエストパラメータ：リロードかどうか.
		/// </summary>
		public bool reqIsReload { get; set; }

		#endregion

		#region Response

		/// <summary>
		/// レスポンスパラメータ：マッチングリスト.
		/// </summary>
		public List<NetPvpMatchingData> retMatchingList { get; private set; }

		#endregion

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpMatching() : this(0, -1, false)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpMatching(int _eventID, int _leaderCharaID ,bool _isReload) : base("pvp/pvpMatching")
		{
			// The parameterless constructor passes -1 as the leader ID and false for reload.
			reqEventID = _eventID;
			reqLeaderCharaID = _leaderCharaID;
			reqIsReload = _isReload;
			reqCharaList = new Dictionary<int, long>();
		}

		#region Callback

		/// <summary>
		/// キャラ情報をリストに登録.
		/// </summary>
		public void AddCharacter(int _charaID, float _totalParam)
		{
			// A repeated character ID is logged and skipped, so the first power value is kept.
			if (reqCharaList.ContainsKey(_charaID))
			{
				Debug.LogWarning("already regist character ID. ID = " + _charaID);
				return;
			}
			// The float power is truncated to long; for example, 87.6 becomes 87.
			reqCharaList.Add(_charaID, (long)_totalParam);
		}

		#endregion

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			// Wire order is the event ID, the leader ID, the character array, and then the reload
			// flag as 1 or 0.
			AddParam(reqEventID);
			AddParam(reqLeaderCharaID);
			List<object> charaList = AddArray();
			foreach (KeyValuePair<int, long> chara in reqCharaList)
			{
				List<object> charaData = AddArrayElement(charaList);
				// Each character is sent as [ID, power], in the dictionary's enumeration order
				// rather than any sorted order.
				charaData.Add(chara.Key);					// キャラID
				charaData.Add(chara.Value);					// 総戦力値
			}
			AddParam(reqIsReload ? 1 : 0);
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

			// マッチングリスト取得
			Dictionary<object, object> arrayMatching = NextResultArray();
			// The list is sized from the reply, and rows are added in reply order.
			retMatchingList = new List<NetPvpMatchingData>(arrayMatching.Count);
			for (int matchingIndex = 0; matchingIndex < arrayMatching.Count; ++matchingIndex)
			{
				Dictionary<object, object> matchingData = GetArrayElement(arrayMatching, matchingIndex);
				NetPvpMatchingData data = new NetPvpMatchingData();
				data.userID = (int)GetElementValue<long>(matchingData, 0);				// ユーザーID
				// Only the value 1 counts as NPC.
				data.isNPC = GetElementValue<long>(matchingData, 1) == 1;				// NPCかどうか
				data.nickName = GetElementValue<string>(matchingData, 2);				// ニックネーム
				data.titleID = (int)GetElementValue<long>(matchingData, 3);				// 称号ID
				data.formationDataID = (int)GetElementValue<long>(matchingData, 4);		// 陣形データID
				data.rate = (int)GetElementValue<long>(matchingData, 5);				// 勝率
				data.totalParam = (int)GetElementValue<long>(matchingData, 6);			// 総戦力値
				data.leaderCharaID = (int)GetElementValue<long>(matchingData, 7);		// リーダーキャラID
				Dictionary<object, object> arrayMemberList = GetArrayElement(matchingData, 8);	// 使用キャラリスト
				// When index 8 yields null, memberCharaList is not assigned and stays as the new
				// object set it.
				if(null != arrayMemberList)
				{
					// 使用キャラリスト
					data.memberCharaList = new List<int>(arrayMemberList.Count);
					for (int i = 0; i < arrayMemberList.Count; ++i)
					{
						// The used-character list is a flat array of character IDs, not pairs.
						int useChar = (int)GetElementValue<long>(arrayMemberList, i);
						data.memberCharaList.Add(useChar);
					}
				}
				data.pvpClass = (int)GetElementValue<long>(matchingData, 9);			// ランクID
				retMatchingList.Add(data);
			}
			return true;
		}

		/// <summary>
		/// 正常な例外エラーかをチェック.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
			switch (code)
			{
				// マッチングなし
				case NetConst.ReturnCode.PVP_MATCH_NOT_FOUND:
				// イベント期間外
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				// MC 不足
				case NetConst.ReturnCode.USER_SHORT_MC:
					// No match found, event out of period, and short of MC are expected failures;
					// other codes go to the base check.
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
	}
}
