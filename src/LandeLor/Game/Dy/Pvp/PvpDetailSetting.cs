/*
 * Data asset that holds the choices for a PvP detail screen: which top-menu parts and menu assets
 * to load, where to transition next, which list-item asset and item count each list page uses, and
 * the values the ranking page shows at first.
 */
namespace LandeLor.Game.Dy.Pvp
{
	public class PvpDetailSetting : UnityEngine.ScriptableObject {
		
		//画面遷移設定
		public System.Collections.Generic.List<LandeLor.Game.Common.UIAssetManager.Type>		TopMenuPartSettings;
		public System.Collections.Generic.List<PvpDetailSetting.MenuInfo>			MenuSettings;
		public PvpDetailSetting.TransitionInfo												Transition;
		//ポイント的なものを表示するか
		public bool																			IsTotalPoint = true;
		//リストのアイテム情報
		public PvpDetailSetting.ListPageItemInfo											TopRankingItemInfo;
		public PvpDetailSetting.ListPageItemInfo											FriendRankingItemInfo;
		public PvpDetailSetting.ListPageItemInfo											HistoryItemInfo;
		public System.Collections.Generic.List<int>											RelationalEventIDs;
		//ランキングページの初期状態
		public int																			InitRank;
		public int																			InitClass;
		public int																			InitRewardNextClass;
		public int																			InitRewardItemID;
		public int																			InitRewardItemQuantity;
		public int																			InitNextWinNum;

		/// <summary>
		/// Serializable so these nested settings can be edited and saved inside the asset.
		/// </summary>
		[System.Serializable]
		public class TransitionInfo
		{
			public LandeLor.Game.Common.UIAssetManager.Type	NextTransition;
			public long 									OptValue1;		// オプション引数
			public long 									OptValue2;		// オプション引数
			public long 									OptValue3;		// オプション引数
		}
		[System.Serializable]
		public class MenuInfo
		{
		    public EvntBgConst.DetailMenu   				MenuType;
			/// <summary>
			/// Defaults to the EventBigDetail asset when an entry sets only its menu type.
			/// </summary>
			public LandeLor.Game.Common.UIAssetManager.Type 	MenuAsset = LandeLor.Game.Common.UIAssetManager.Type.EventBigDetail ;
		}

		[System.Serializable]
		public class ListPageItemInfo
		{
			public LandeLor.Game.Common.UIAssetManager.Type	ItemAsset = Common.UIAssetManager.Type.EventBigRankingListItem;
			/// <summary>
			/// PvpRanking passes this as the scroll's itemNum, so this many item objects are
			/// created whatever the number of users.
			/// </summary>
			public int										ScrollItemNum = 23;
		}
	}
}
