/*
 * Asset holding the Christmas patrol layout and its tuning values. Each stand entry ties a stand
 * type to its place, escort place, event indexes and assigned characters. Separate fields hold
 * post-patrol talk tuning and the turkey-tap point range. Every lookup scans standList from the
 * start and returns at the first match. If a stand type is duplicated, or a character appears
 * under two stands, only the earliest entry is ever found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using static LandeLor.Game.Common.Character;

namespace LandeLor.Game.Dy.EventBig1051 {
	/// <summary>
	/// クリスマスイベント専用 パトロール設置情報.
	/// </summary>
	public class ChristmasPatrolSetting : ScriptableObject {
		/// <summary>
		/// 設置ブース情報.
		/// </summary>
		[Serializable]
		public class StandInfo {
			// 設置場所.
			public Const.eStandType stand;

			// 展開場所.
			public Const.ePlaceType standPlace;

			// 護衛生徒出現場所.
			public Const.ePlaceType escortPlace;

			// スタンド用イベント配置番号.
			public int standEventIndex;

			// 護衛生徒用イベント配置番号.
			public int escortEventIndex;

			// キャラ用配置データ番号.
			public int charaPosIndex;

			// 設置するキャラ.
			public List< Character.Enum > charaList = new List< Character.Enum >();
		}

		// パトロール終了時のサンタさん管理通常会話抽選人数.
		public int occurTalkNum = 2;

		// パトロール終了時のサンタさん管理通常会話発生割合（％）.
		public int occurStudentTalkRate = 50;

		// パトロール終了時のサンタさん管理通常会話を出す生徒.
		public bool isRandomOccurTalkNum;

		// ターキー祭でパトロール中に達成したタップ数で増加する通知ポイント量抽選値.
		public int TurkeyTapAddValMin = 5;
		/// <summary>
		/// Min and Max form the range of the drawn notification point value.
		/// </summary>
		public int TurkeyTapAddValMax = 30;

		// キャンパス設置情報.
		public List< StandInfo > standList;

		/// <summary>
		/// 場所情報から対応する設置物一覧を取得.
		/// </summary>
		public bool GetStandListByStandPlace( Const.ePlaceType _place, List< StandInfo > _list ) {
			// A null list returns false at once. Otherwise the caller's list is cleared and
			// refilled, so the caller owns it and can reuse it across calls.
			if ( null != _list ) {
				_list.Clear();
				for ( int i = 0; i < standList.Count; i++ ) {
					StandInfo info = standList[ i ];
					if ( _place == info.standPlace ) {
						_list.Add( info );
					}
				}
				// True only when at least one stand sits at the given place.
				return ( 0 < _list.Count );
			}
			return false;
		}

		/// <summary>
		/// 設置物情報を取得.
		/// </summary>
		public StandInfo GetStandInfo( Const.eStandType _stand ) {
			for ( int i = 0; i < standList.Count; i++ ) {
				StandInfo info = standList[ i ];
				if ( _stand == info.stand ) {
					return info;
				}
			}
			// Returns null when no stand has this type.
			return null;
		}

		/// <summary>
		/// キャラIDから担当情報を取得.
		/// サンタさん専用.
		/// </summary>
		public StandInfo GetStandInfo( int _charaID ) {
			for ( int i = 0; i < standList.Count; i++ ) {
				StandInfo info = standList[ i ];
				for ( int t = 0; t < info.charaList.Count; t++ ) {
					// The int id is compared against each enum value cast to int, so the id must
					// equal the enum's numeric value.
					if ( _charaID == (int)info.charaList[ t ] ) {
						return info;
					}
				}
			}
			// Returns null when no stand lists the character.
			return null;
		}
	}
}
