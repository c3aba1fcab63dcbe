/*
 * Holds the tuning values for the suika minigame: limits, distances, angles in degrees, camera
 * bounds and teacher trigger thresholds, plus a per-character movement and talk timing table.
 */
namespace LandeLor.Game.Dy
{
	public class DyActiveSuikaSetting : UnityEngine.ScriptableObject
	{
		public int maxTime = 99;
		
		public int cameraPoint = 1;
		public int suikaPoint = 3;

		public int teacherEventID;

		public float outViewAngle = 15.0f;
		public float outNear = 3.0f;

		/// <summary>
		/// DyActiveSuika squares this value and the attack distance once, then compares them with
		/// squared distances.
		/// </summary>
		public float directHitDistance = 0.5f;

		public float attackDistance = 2.0f;
		public float attackAngle = 20.0f;

		public float charaRollSpeed = 30.0f;

		public float rollButtonAngleMove = 12.0f;
		public float rollButtonAngleStop = 15.0f;
		public float rollSecond = 1.0f;

		public float cameraRadiusInit = 2.0f;
		public float cameraRadiusMin = 1.2f;
		public float cameraRadiusMax = 3.0f;
		/// <summary>
		/// Copied as is into the camera parameters as the radius speed.
		/// </summary>
		public float cameraRadiusSpeed = -0.6f;

		public float cameraXMin = -40.0f;
		public float cameraXMaxSwim = 75.0f;
		public float cameraXMaxNormal = 12.0f;

		public float cameraRollSpeed = 1.0f;

		public float cameraHeight = 0.7f;

		public float teacherAttackAngle = 30.0f;
		public float teacherAttackDistance = 1.8f;
		public float teacherAttackSecond = 4.0f;

		public MoveSetting[] moveSetting;

		public MoveSetting GetMoveSetting(Game.Common.Character.Enum chara)
		{
			// Indexed by the character enum value, so the array needs an entry for every character
			// that can be selected.
			return moveSetting[(int)chara];
		}

		[System.Serializable]
		public class MoveSetting
		{
			/// <summary>
			/// Movement is in units per second, and the intervals are in seconds between talk
			/// lines.
			/// </summary>
			public float moveSpeed = 0.1f;
			public float noiseRollSecond = 2.5f;
			public float noiseRollAngle = 7.5f;
			public float moveIntervalMin = 6.0f;
			public float moveIntervalMax = 8.0f;
			public float stopIntervalMin = 4.0f;
			public float stopIntervalMax = 6.0f;
		}
	}
}
