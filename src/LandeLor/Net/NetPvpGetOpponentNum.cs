/*
 * Asks the server for the number of possible PvP opponents for an event, sending the summed total
 * power of the characters registered through AddCharacter. Characters are collected in a
 * dictionary keyed by ID, but only the sum of their values is sent.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Net
{
	/// <summary>
	/// PvP でマッチング確率計算用データ取得.
	/// </summary>
	public class NetPvpGetOpponentNum : NetBase
	{
		#region Request

		/// <summary>
		/// リクエストパラメータ：対戦イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// リクエストパラメータ：キャラID / 総戦力値.
		/// </summary>
		private Dictionary<int, long> reqCharaList { get; set; }

		#endregion

		#region Response

		/// <summary>
		/// レスポンスパラメータ：対戦数.
		/// </summary>
		public int retRivalNum { get; private set; }

		#endregion

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetOpponentNum() : this(0)
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpGetOpponentNum(int _eventID) : base("pvp/pvpGetOpponentNum")
		{
			reqEventID = _eventID;
			reqCharaList = new Dictionary<int, long>();
		}

		#region Callback

		/// <summary>
		/// キャラ情報をリストに登録.
		/// </summary>
		public void AddCharacter(int _charaID, float _totalParam)
		{
			// A repeated character ID is logged and ignored, so the power registered first is
			// kept.
			if (reqCharaList.ContainsKey(_charaID))
			{
				Debug.LogWarning("already regist character ID. ID = " + _charaID);
				return;
			}
			// The float power is truncated toward zero before it is stored; for example, 1234.9
			// becomes 1234.
			reqCharaList.Add(_charaID, (long)_totalParam);
		}

		#endregion

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			// Only the sum is sent. Characters with powers 1000 and 2500 give a single parameter
			// of 3500, and with no characters the parameter is 0.
			long totalParam = 0;
			foreach (KeyValuePair<int, long> chara in reqCharaList)
			{
				totalParam += chara.Value;
			}
			AddParam(totalParam);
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

			// 対戦数取得
			retRivalNum = (int)NextResultValue<long>(0);
			return true;
		}

        protected override bool IsExceptionFail()
        {
            NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
            switch (code)
            {
                // Out-of-period replies count as expected failures; other codes go to the base
                // check.
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    // イベント期間外
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
