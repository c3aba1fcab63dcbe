/*
 * Holds one effect root transform per level and looks them up by a 1-based level number, so level
 * 1 maps to levelFxTable[0].
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// レベル毎のFx親を持ちる
	/// </summary>
	public class ShPlayerSpShot_LevelComponent : MonoBehaviour
	{
		public Transform[] levelFxTable;

		public	void	SetActive( int level, bool actived )
		{
			this.levelFxTable[level - 1].gameObject.SetActive( actived );
		}

		public	Transform	GetTransform( int level )
		{
			return ( this.levelFxTable[level-1] );
		}
		/// <summary>
		/// Searches direct children only and returns the first one whose name contains nodeName, or
		/// null if none does.
		/// </summary>
		public	Transform	SearchTransformContainName( int level, string nodeName )
		{
			Transform transform = GetTransform( level );

			for( int i = 0; i < transform.childCount; i++ )
			{
				Transform child = transform.GetChild( i );
				if ( child.name.Contains( nodeName ) ) return child;
			}

			return null;
		}
	}
}
