/*
 * Values a record exposes for sorting: id, level, float combat stats, friendship, rarity, rank and
 * a long property.
 */
namespace LandeLor.Game.Common
{
	public interface ISortableData
	{
		int id
		{
			get;
		}
		int level
		{
			get;
		}
		float hp
		{
			get;
		}
		float attack
		{
			get;
		}
		float defense
		{
			get;
		}
		float evasion
		{
			get;
		}
		float reload
		{
			get;
		}
		float precision
		{
			get;
		}
		float fov
		{
			get;
		}
		int friendship
		{
			get;
		}
		int rarity
		{
			get;
		}
		int rank
		{
			get;
		}
		/// <summary>
		/// This property is literally named get, so an implementer writes its accessor as long get
		/// { get { ... } }.
		/// </summary>
		long get
		{
			get;
		}
	}
}
