using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// Saves one preset. The response carries no fields beyond the common part.
	/// </summary>
	public class NetClosetRegistPresetEquip : NetBase
	{
		public NetClosetRegistPresetEquip() : base( "closet/registPresetEquip" )
		{
			//キャラクターの一意IDの初期値
			reqCharacterID = -1;

			//プリセットNo
			reqNo = 0;

			//装備する武器データID
			reqEquipWeaponDataID = 0;

			//装備する服データID
			reqEquipDressDataID = 0;

			//装備するアクセサリーデータID
			reqEquipAccessoryDataID = 0;

			//装備するウィングデータID
			reqEquipWingDataID = 0;

			//着用する武器データID
			reqWearWeaponDataID = 0;

			//着用する服データID
			reqWearDressDataID = 0;

			//着用するアクセサリーデータID
			reqWearAccessoryDataID = 0;

			//着用するウィングデータID
			reqWearWingDataID = 0;

			emulation = true;
		}

		/// <summary>
		/// キャラクターの一意ID.
		/// </summary>
		public int reqCharacterID { get; set; }

		/// <summary>
		/// プリセットNo.
		/// </summary>
		public int reqNo { get; set; }

		/// <summary>
		/// 装備する武器データID.
		/// </summary>
		public int reqEquipWeaponDataID { get; set; }

		/// <summary>
		/// 装備する服データID.
		/// </summary>
		public int reqEquipDressDataID { get; set; }

		/// <summary>
		/// 装備するアクセサリーデータID.
		/// </summary>
		public int reqEquipAccessoryDataID { get; set; }

		/// <summary>
		/// 装備するウィングデータID.
		/// </summary>
		public int reqEquipWingDataID { get; set; }

		/// <summary>
		/// 着用する武器データID.
		/// </summary>
		public int reqWearWeaponDataID { get; set; }

		/// <summary>
		/// 着用する服データID.
		/// </summary>
		public int reqWearDressDataID { get; set; }

		/// <summary>
		/// 着用するアクセサリーデータID.
		/// </summary>
		public int reqWearAccessoryDataID { get; set; }

		/// <summary>
		/// 着用するウィングデータID.
		/// </summary>
		public int reqWearWingDataID { get; set; }

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The layout is character ID, preset number, then two arrays of four. The order inside
			// each array is weapon, dress, accessory, wing. The order of AddArray calls fixes each
			// array's position.
			AddParam( reqCharacterID );
			AddParam( reqNo );
			List<object> equipList = AddArray();
			equipList.Add( reqEquipWeaponDataID );
			equipList.Add( reqEquipDressDataID );
			equipList.Add( reqEquipAccessoryDataID );
			equipList.Add( reqEquipWingDataID );
			List<object> wearList = AddArray();
			wearList.Add( reqWearWeaponDataID );
			wearList.Add( reqWearDressDataID );
			wearList.Add( reqWearAccessoryDataID );
			wearList.Add( reqWearWingDataID );
			base.DoRequest();
		}
	}
}
