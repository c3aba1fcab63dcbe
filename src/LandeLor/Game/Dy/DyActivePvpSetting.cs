/*
 * Tunable values for the PvP touch minigame, loaded from event assets: time limit, guide time,
 * idle wait before NO_TOUCH, and camera orbit limits and speeds.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActivePvpSetting : ScriptableObject
	{
		public int maxTime = 99;
		public float guideDisplaySecond = 2f;
		public float noTouchWait = 5f;
		public float cameraAngleXMin = -40f;
		public float cameraAngleXMax = 12f;
		public float cameraRadius = 2f;
		public float cameraRadiusMin = 1.2f;
		public float cameraRadiusMax = 3f;
		public float cameraAngleSpeed = 1f;
		public float cameraRadiusSpeed = -0.6f;
		public float cameraHeight = 0.7f;
		public bool isCameraReset;
	}
}
