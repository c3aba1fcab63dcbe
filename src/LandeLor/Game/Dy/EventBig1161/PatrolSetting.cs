/*
 * Inspector-editable asset for the event's patrol. It ties each result stand to a character list
 * and an event index, and holds tuning values for the walk, the gauge and the repeated-tap
 * rewards. The lookups scan standList in order and return the first match or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================================
	/** @brief イベント巡回のセッティング情報 */
	//==============================================================
	public class PatrolSetting : ScriptableObject
	{
		//=========================================================
		/** @brief Standの情報（データの紐付） */
		//=========================================================
		[Serializable]
		public class StandInfo
		{
			public Const.eResultType stand = 0;
			public List<Character.Enum> charaList = new List<Character.Enum>();
			public int eventIndex = 0;
			public bool isJoinAllCharacter = false;

			public List<int> GetJoinCharacter()
			{
				List<int> ret = new List<int>( charaList.Count );
				// With isJoinAllCharacter off, one character is picked at random. Random.Range
				// with int bounds excludes the upper bound, so with 3 entries the index is 0, 1 or
				// 2. With it on, every listed character is returned in list order.
				if( !isJoinAllCharacter )
				{
					int idx = UnityEngine.Random.Range( 0, charaList.Count );
					int id = (int)charaList[ idx ];
					ret.Add( id );
				}
				else
				{
					for( int i = 0; i < charaList.Count; ++i )
					{
						ret.Add( (int)charaList[ i ] );
					}
				}
				return ret;
			}
		}
		/// @brief  Standの情報
		public List<StandInfo> standList = null;

		//=========================================================
		/** 外部参照用 */
		/** @note	色々ハードコードに見えるが、Scriptableのインスペクタ設定項目であり、
		正しく設定できていれば修正はScriptableのデータ差し替えのみに行えるはず */
		//=========================================================
		public int	ExchangeItemID		= 2900012;			// 付箋 { "item_id":2900012 }
		public int	WalkEventType			= 2;	// 散歩

		public int	WalkSectorCount		= 4;					// 散歩 { 8:スタンプカードSP }{ 4:スタンプカード }
		public float	GaugeTimeScale		= 3.0f;				// ゲージが呼応する時間軸

		public int	RepeatTapAddValMin	= 5;					// キャラ選択1ドリンク連打得点 MIN
		public int	RepeatTapAddValMax	= 30;					// キャラ選択1ドリンク連打得点 MAX
		public int	RepeatTapDropMin		= 4;					// 連打報酬　通常枚数 MIN
		public int	RepeatTapDropMax		= 6;					// 連打報酬　通常枚数 MAX
		public float	RepeatTapDropRandScale	= 0.2f;			// 連打報酬　報酬品最終決定時に強制的に上下させる調整値 RAND プラスマイナス値

		//=========================================================
		/** ユーティリティ */
		//=========================================================
		// 特定スタンドデータの取得
		public StandInfo GetStandInfo( Const.eResultType _stand )
		{
			// Returns the first entry whose stand equals the argument, so later duplicates are
			// never found.
			for( int i = 0; i < standList.Count; ++i )
			{
				var setting	= standList[ i ];
				if( _stand == setting.stand ) return setting;
			}
			return null;
		}
		// 特定のキャラクターがどのスタンドに所属しているか
		public StandInfo GetStandInfo( int _charaID )
		{
			// A character listed under two stands resolves to the earlier stand in standList.
			for( int i = 0; i < standList.Count; ++i )
			{
				var setting			= standList[ i ];
				for( int j = 0; j < setting.charaList.Count; ++j )
				{
					int charaID	= (int)( setting.charaList[ j ] );
					if( charaID == _charaID ) return setting;
				}
			}
			return null;
		}
	}
}
