/*
 * Adds an obtained flag and an int panel type to a got-item record.
 */
namespace LandeLor.Net
{
	public class NetTreasureItemData : NetGetItemData
	{
		public bool isGet;
		public int panelType;

		public enum PanelType
		{
			_00 = 0,
			_01 = 1,
		};
	}
}
