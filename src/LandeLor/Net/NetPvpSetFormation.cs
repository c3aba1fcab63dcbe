/*
 * Saves a PvP formation for an event: positions and character IDs are gathered through AddMember
 * and sent as one array. The dictionary is keyed by position, so each position holds one
 * character, while the same character ID can be placed at several positions.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Net
{
	/// <summary>
	/// PvPの利用陣形を保存する.
	/// </summary>
	public class NetPvpSetFormation : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// リクエストパラメータ：陣形.
		/// </summary>
		private Dictionary<int, int> reqFormation { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpSetFormation(int _eventID) : base("pvp/pvpSetFormation")
		{
			reqEventID = _eventID;
			reqFormation = new Dictionary<int, int>();
		}

		#region Callback

		/// <summary>
		/// 陣形メンバー変更.
		/// </summary>
		public void AddMember(int _posValue, int _charaID)
		{
			// A position that is already taken is logged and ignored, so the first character given
			// for it stays.
			if (reqFormation.ContainsKey(_posValue))
			{
				Debug.LogWarning("already regist position. Value = " + _posValue);
				return;
			}
			reqFormation.Add(_posValue, _charaID);
		}

		#endregion

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			// The event ID goes first, followed by the formation array.
			AddParam(reqEventID);

			List<object> formation = AddArray();
			foreach (KeyValuePair<int, int> member in reqFormation)
			{
				List<object> charaData = AddArrayElement(formation);
				// Each pair is sent as [character ID, position]. This is the reverse of
				// AddMember's argument order and the same layout that the formation list reply
				// uses.
				charaData.Add(member.Value);			// キャラID
				charaData.Add(member.Key);              // キャラ位置
			}
			base.DoRequest();
		}

        protected override bool IsExceptionFail()
        {
            NetConst.ReturnCode code = (NetConst.ReturnCode)NetState.returnCode;
            switch (code)
            {
                // Out-of-period replies are expected failures; other codes go to the base check.
                case NetConst.ReturnCode.EVENT_OUT_PERIOD:
                    // イベント期間外
                    return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
