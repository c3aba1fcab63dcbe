/*
 * Holds tunable data for the versus presentation: a serializable position, rotation and scale
 * record, plus an asset with a wait time, motion name format, camera field of view and character
 * and camera transforms.
 */
namespace LandeLor.Game.Dy.Pvp
{
	using UnityEngine;
	using System.Collections.Generic;

	[System.Serializable]
	public class TransformInfo
	{
		public Vector3 position = Vector3.zero;

		public Vector3 rotate = Vector3.zero;

		public Vector3 scale = Vector3.one;
	}

	public class VersusSetting : ScriptableObject
	{
		public float waitTime = 5f;

		public string motionNameFomat = "standby_{0:D2}";

		public float cameraFov = 14f;

		public List<TransformInfo> charaTransList = new List<TransformInfo>();

		public List<TransformInfo> cameraTransList = new List<TransformInfo>();
	}
}
