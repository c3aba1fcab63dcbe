/*
 * Asset data for the school manager: camera filter textures and types, and place names indexed by
 * place.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using UnityEngine;

	public class DySchoolSetting : ScriptableObject
	{
		[HideInInspector]
		public Texture[] cameraFilterTexture;

		[HideInInspector]
		public DyCameraFilter.Type[] cameraFilterTable;

		public List<string> placeName;
	}
}
