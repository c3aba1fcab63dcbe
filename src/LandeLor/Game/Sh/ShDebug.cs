/*
 * Singleton behaviour that holds a serialized reference to a menu root.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShDebug : LanbeTix.SingletonBehaviour<ShDebug>
	{
		[SerializeField] GameObject m_menuRoot;
	}
}
