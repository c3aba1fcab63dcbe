/*
 * Records an owned item's ID, count and visibility flag. The id-only constructor leaves quantity
 * at 0 and isShow at true, and the two-argument form forwards to the three-argument one with
 * isShow true.
 */
namespace LandeLor.Game.Common
{
	/// <summary>
	/// 所有アイテム.
	/// </summary>
	[System.Serializable]
	public class ItemOwnData : BaseData
	{
		/// <summary>個数.</summary>
		public int quantity;

		/// <summary>表示の有無.</summary>
		public bool isShow = true;

		public ItemOwnData(int id)
			:base(id)
		{
		}

		public ItemOwnData(int id, int quantity)
			:this(id, quantity, true)
		{
		}

		public ItemOwnData(int id, int quantity, bool isShow)
		:base(id)
		{
			this.quantity = quantity;
			this.isShow = isShow;
		}
	}
}
