/*
 * Serialized tuning values for the Christmas event: the time limit, how long the guide is shown,
 * the present's scale and the sock stretch and capture parameters.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class DyActiveChristmasSetting : ScriptableObject
	{
		//=========================================================================
		// Public Members
		//=========================================================================
		public int maxTime = 99;							// 最大制限時間
		public float guideDisplaySecond = 2.0f;				// 目的案内表示時間
		public float presentBoxScale = 0.5f;				// プレゼントオブジェクトの拡大率
		public int socksMinCount = 2;						// 靴下がプレゼントを取る最少ストレッチ回数
		public float socksStreachScale = 3.0f;				// 靴下がプレゼントを取る際の最少ストレッチ拡大率
		public float socksGetPercent = 25.0f;				// 靴下がプレゼントを取る% ( 0 ～ 100 )
		public float socksLerpSecond = 0.3f;				// 靴下の引っ張る角度が変わるときの補間秒数
		/// <summary>
		/// With a stretch of 2 at this rate, the width is 1/(2 × 0.5) = 1. A value of 0 or less
		/// leaves the width unchanged.
		/// </summary>
		public float socksScaleConvertRate = 0.5f;			// 変換比( X = ( 1.0 / ( Y * this )）
		public float socksGetScale = 0.6f;					// 靴下がプレゼントを取ったときの拡大縮小率
	}
}
