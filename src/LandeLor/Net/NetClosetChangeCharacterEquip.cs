/*
 * Sends one equip or unequip change: the character ID, the equip slot type as its int value, the
 * equipment data ID, then the inverted equip flag.
 */
namespace LandeLor.Net
{
	public class NetClosetChangeCharacterEquip : NetBase
	{
		public NetClosetChangeCharacterEquip() : base("closet/changeCharacterEquip")
		{
			reqCharacterID = -1;
			// Illegal is 0, so a type that is never set is sent as 0.
			reqEquipType = NetClosetData.TargetType.Illegal;
			reqEquipDataID = -1;
			reqIsEquip = true;
		}

		public int reqCharacterID { get; set; }

		public NetClosetData.TargetType reqEquipType { get; set; }

		public long reqEquipDataID { get; set; }

		public bool reqIsEquip { get; set; }

		/// <summary>
		/// reqIsEquip true is sent as 0 and false as 1.
		/// </summary>
		protected override void DoRequest()
		{
			AddParam(reqCharacterID);
			AddParam((int)reqEquipType);
			AddParam(reqEquipDataID);
			// 通信仕様がした向き運用なので合わせる
			AddParam(reqIsEquip ? 0 : 1);

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			return true;
		}

		protected override bool IsExceptionFail()
		{
			return base.IsExceptionFail();
		}
	}
}
