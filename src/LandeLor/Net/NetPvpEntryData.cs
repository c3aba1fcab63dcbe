using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	/// <summary>PvP エントリー（対戦相手）の情報：ユーザー、陣形、メンバーのステータス</summary>
	public class NetPvpEntryData
	{
		/** ユーザー情報 */
		public PvpUserStatus userStatus = new PvpUserStatus();

		/** 陣形 */
		public PvpFormationData formationData = new PvpFormationData();

		/** メンバー */
		public List<PvpCharacterData> memberList = new List<PvpCharacterData>();
	}
}
