/*
 * Asset holding a table of DyEventItemManager.eType values.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;

	public class DySchoolXmasSocksSetting : ScriptableObject
	{
		public DyEventItemManager.eType[] typeTable;
	}
}
