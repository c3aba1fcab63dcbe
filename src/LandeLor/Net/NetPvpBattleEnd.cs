namespace LandeLor.Net
{
	/// <summary>
	/// pvp/pvpBattleEnd: ends the PvP battle in progress (also when leaving it midway, so that the server drops its
	/// battle data). Params the event id; common reply only.
	/// </summary>
	public class NetPvpBattleEnd : NetBase
	{
		/// <summary>
		/// リクエストパラメータ：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetPvpBattleEnd(int _eventID) : base("pvp/pvpBattleEnd")
		{
			reqEventID = _eventID;
		}

		/// <summary>
		/// リクエストパラメータを生成する.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqEventID);
			base.DoRequest();
		}

		/// <summary>
		/// 正常な例外エラーかをチェック.
		/// </summary>
		protected override bool IsExceptionFail()
		{
			switch (NetState.returnCode)
			{
				// 戦闘データなし（終了済み）
				case NetConst.ReturnCode.PVP_BATTLE_DATA_NOT_FOUND:
					// Missing battle data means the battle has already ended, so this code returns
					// true and is handled as an expected exception.
					return true;
				default:
					return base.IsExceptionFail();
			}
		}
	}
}
