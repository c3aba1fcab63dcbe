// Stand-in for UnityEngine.LayerMask (Unity engine): layer names of this game's project settings.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Layer lookup by name. The table is Unity's built-in layers plus the game's own
	/// (the numbers of LandeLor.Game.Common.UserLayer and UserLayerMask).
	/// </summary>
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "UI", 5 },
			{ "PlayerBullet", 12 },
			{ "Player", 13 },
			{ "Enemy", 14 },
			{ "Item", 15 },
			{ "Background", 16 },
			{ "EnemyBullet", 17 },
			{ "CutScene", 18 },
			{ "FX", 19 },
			{ "Player2", 25 },
			{ "FX2", 26 },
			{ "Ignore", 30 },
			{ "Debug", 31 },
		};

		/// <summary>Layer index of the named layer, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			int layer;
			if (layerName != null && s_layers.TryGetValue(layerName, out layer))
			{
				return layer;
			}
			return -1;
		}
	}
}
