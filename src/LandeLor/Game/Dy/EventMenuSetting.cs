using UnityEngine;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EventMenuSetting : ScriptableObject
	{
	};
}
