/*
 * Plain holders for a preset: a numbered slot with two equipment sets, each holding a data ID and
 * a friend flag for weapon, dress, accessory and wing.
 */
namespace LandeLor.Net
{
#region プリセットの構造
	/// <summary>
	/// プリセットの装備データ
	/// </summary>
	public class NetPresetEquipData
	{
		public long weaponDataID;
		public bool isFriendWeapon;

		public long dressDataID;
		public bool isFriendDress;

		public long accessoryDataID;
		public bool isFriendAccessory;

		public long wingDataID;
		public bool isFriendWing;
	}

	public class NetPresetRegistData
	{
		public int no;    // プリセットの管理番号
		public NetPresetEquipData equipData;
		public NetPresetEquipData wearData;
	}
#endregion // プリセットの構造
}
