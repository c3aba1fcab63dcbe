/*
 * Holds the card game's tuning: per-character lie chances as percentages, guide and idle timings,
 * and the number of reaction variants.
 */
using System;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyActiveOldMaidSetting : ScriptableObject
	{
		public float[] lierRate;

		public float guideDisplaySecond = 2f;

		public float noTouchWait = 5f;

		public int reactionVariationMax = 8;

		public bool IsLier(int chara)
		{
			float num = this.lierRate[chara];
			return UnityEngine.Random.Range(0f, 99.999f) < num;
		}
	}
}
