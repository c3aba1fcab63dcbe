/*
 * ScriptableObject asset of settings for a big event's detail screens. It holds the top menu
 * parts, the asset for each detail menu, the transition target with three option values, the list
 * item settings read by the ranking pages, and the IDs of related events. Values saved in the
 * asset replace the field defaults set here.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	// イベント詳細設定用のクラス
	public class EventDetailSetting : ScriptableObject
	{
		public List<UIAssetManager.Type> TopMenuPartSettings;		// トップ全体メニューパーツ群
		public List<MenuInfo> MenuSettings;                         // メニュー設定
		public TransitionInfo Transition;							// 遷移時情報

		// リストページアイテム情報
		[System.Serializable]
		public class ListPageItemInfo
		{
			public UIAssetManager.Type ItemAsset = UIAssetManager.Type.EventBigRankingListItem;	// アイテムアセット情報
			/// <summary>
			/// EventBigRanking.Co_Restart uses this as the number of scroll items. It uses
			/// ItemAsset to choose both the row prefab and the name of the OnUpdateItem_ handler.
			/// </summary>
			public int ScrollItemNum = 23;														// 生成アイテム個数
		}
		public ListPageItemInfo TopRankingItemInfo;						// トップランキング用アイテム情報
		public ListPageItemInfo FriendRankingItemInfo;					// フレンドランキング用アイテム情報
		public ListPageItemInfo HistoryItemInfo;						// 履歴ランキング用アイテム情報

		// 遷移時情報
		[System.Serializable]
		public class TransitionInfo
		{
			public UIAssetManager.Type NextTransition;                  // 遷移後イベント詳細
			public long OptValue1;										// 引数1
			public long OptValue2;										// 引数2
			public long OptValue3;										// 引数3
		}

		// メニュー設定
		[System.Serializable]
		public class MenuInfo
		{
			public EvntBgConst.DetailMenu MenuType;									// 詳細メニュー種別
			public UIAssetManager.Type MenuAsset = UIAssetManager.Type.EventBigDetail;	// アセットID
		}

		public List<int> RelationalEventIDs;            // 連動させるイベントのIDリスト

		// 複合集計画面かどうか
		public bool IsTotalPoint = true;
	}
}
