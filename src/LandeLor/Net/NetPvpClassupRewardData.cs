using System.Collections.Generic;

namespace LandeLor.Net
{
	/// <summary>PvP 次のクラスアップ報酬</summary>
	public class NetPvpClassupRewardData
	{
		/** 次報酬ランクID */
		public int classID;

		/** 報酬アイテム */
		public List<NetGetItemData> rewardList = new List<NetGetItemData>();

		/** 報酬受け取りに必要な連勝数 */
		public int nextWin;
	}
}
