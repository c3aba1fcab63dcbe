/*
 * Static helpers for list screens. CalcLvValue forwards to LevelGrowDatabase in int and float
 * forms, FilterDataList rebuilds a result list from an origin list, and SortDataList sorts a list
 * in place by a DataConst.SortKey and SortOrder.
 */
using LanbeTix;
using LanbeTix.Gfx;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	// データ基本ユーティリティクラス
	public class DataUtility
	{

		// エフェクト計算
		public static float CalcLvValue( int lv, int rateNo, float max, float min )
		{
			return LevelGrowDatabase.CalcLvValue( lv, rateNo, max, min );
		}
		public static int CalcLvValue( int lv, int rateNo, int max, int min )
		{
			return LevelGrowDatabase.CalcLvValue( lv, rateNo, max, min );
		}

		// データリストの絞り込み
		public static void FilterDataList<T>( DataConst.FilterKey filter, List<T> originList, List<T> resultList ) where T: IFilterableData
		{
			// A null origin or result list returns without touching resultList.
			if( originList == null ) return;
			if( resultList == null ) return;

			// resultList is cleared first and refilled in originList order. Passing the same list
			// as both would empty it before it is read.
			resultList.Clear();

			// リストを走査して条件を満たしているか確認
			for( int i = 0; i < originList.Count; ++i )
			{
				IFilterableData data = originList[i] as IFilterableData;

				// このリストを追加してもいいか
				bool addData = true;

				// 絞り込み判定
				// レアリティ1が対象
				if( ( filter & DataConst.FilterKey.Rarity_1 ) == DataConst.FilterKey.Rarity_1 )
				{
				}
				// レアリティ2が対象
				if( ( filter & DataConst.FilterKey.Rarity_2 ) == DataConst.FilterKey.Rarity_2 )
				{
				}
				// レアリティ3が対象
				if( ( filter & DataConst.FilterKey.Rarity_3 ) == DataConst.FilterKey.Rarity_3 )
				{
				}
				// レアリティ4が対象
				if( ( filter & DataConst.FilterKey.Rarity_4 ) == DataConst.FilterKey.Rarity_4 )
				{
				}

				// 最終的な判定
				if( addData )
				{
					resultList.Add( originList[i] );
				}
			}
		}

		// 並べ替え
		public static void SortDataList<T>( DataConst.SortKey sortKey, DataConst.SortOrder sortOrder, List<T> resultList ) where T : ISortableData
		{
			if( resultList == null ) return;

			// List.Sort is unstable, so the id tie-break below is what gives equal keys a fixed
			// order.
			resultList.Sort( ( T x, T y ) =>
			{
				// 評価値としてintを使う
				int result = 0;

				// Keys without a case (None, Version, ID and Num) leave result at 0.
				switch( sortKey )
				{
					case DataConst.SortKey.Level:	result = x.level - y.level;	break;
					case DataConst.SortKey.HP:		result = x.hp.CompareTo( y.hp );	break;
					case DataConst.SortKey.Attack:	result = x.attack.CompareTo( y.attack );	break;
					case DataConst.SortKey.Defense:	result = x.defense.CompareTo( y.defense );	break;
					case DataConst.SortKey.Evasion:	result = x.evasion.CompareTo( y.evasion );	break;
					case DataConst.SortKey.Reload:	result = x.reload.CompareTo( y.reload );	break;
					case DataConst.SortKey.Precision:	result = x.precision.CompareTo( y.precision );	break;
					case DataConst.SortKey.FOV:		result = x.fov.CompareTo( y.fov );	break;
					case DataConst.SortKey.Friendship: result = x.friendship - y.friendship; break;
					case DataConst.SortKey.Rarity:	result = x.rarity - y.rarity;	break;
					case DataConst.SortKey.Rank:	result = x.rank - y.rank;	break;
					case DataConst.SortKey.Get:		result = (int)( x.get - y.get );	break;
				}

				// 同じ評価値はID順に並べる
				if( result == 0 )
				{
					// Ties fall back to id, and the direction flip that follows applies to this
					// tie-break too, so Desc also reverses id order.
					result = x.id - y.id;
				}

				// 評価の正負を動作の向きにあわせる
				result *= sortOrder == DataConst.SortOrder.Asc ? 1 : -1;

				// Any order other than Asc, including None, flips the sign and sorts descending.
				// With HP 10 against 20, Asc puts x first and Desc puts y first.
				return result;
			} );
		}

	}

}	// namespace LandeLor.Game.Common
