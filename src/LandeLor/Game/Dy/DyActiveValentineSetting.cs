/*
 * ScriptableObject asset of tuning values read by DyActiveValentine: time limit, guide time,
 * failure chance, camera limits and chocolate item per character.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActiveValentineSetting : ScriptableObject
	{
		public int maxTime = 99;
		public float guideDisplaySecond = 2.0f;//0以下でガイド表示無しに
		public float failedPercent = 50.0f;//怒らせてしまった時、失敗になる可能性
		public float cameraAngleXMin = -40.0f;
		public float cameraAngleXMax = 12.0f;
		public float cameraRadius = 2.0f;
		public float cameraRadiusMin = 1.2f;
		public float cameraRadiusMax = 3.0f;
		public float cameraAngleSpeed = 1.0f;
		public float cameraRadiusSpeed = -0.6f;
		public float cameraHeight = 0.7f;
		public bool isCameraReset;
		/// <summary>
		/// Indexed by the first group member's value.
		/// </summary>
		public DyEventItemManager.eType[] chocoItem;
	}
}
