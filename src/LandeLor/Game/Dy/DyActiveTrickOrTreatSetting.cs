/*
 * Tunables for the trick-or-treat event: time limit, percentage odds for side and candy, roll
 * speeds and rounds, and candy swipe thresholds.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActiveTrickOrTreatSetting : ScriptableObject
	{
		public int maxTime = 99;

		public float teacherSideRate = 20f;

		public float haveCandyRate = 60f;

		public float rollDegreeMin = 10f;

		public float rollDegreeMax = 20f;

		public float rollDegreeAdd = 3f;

		public float rollRound = 2f;

		public float swipeSecond = 0.1f;

		public float swipeMove = 200f;

		/// <summary>
		/// Rerolls on each read; a rate of 20 is true about 20% of the time, and 100 is always
		/// true.
		/// </summary>
		public bool IsTeacherSide => UnityEngine.Random.Range(0f, 99.99f) < teacherSideRate;

		public bool IsHaveCandy => UnityEngine.Random.Range(0f, 99.99f) < haveCandyRate;
	}
}
