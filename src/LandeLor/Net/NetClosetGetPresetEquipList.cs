/*
 * Fetches the saved equipment presets for one character. Each preset carries a number and two
 * arrays with the same layout: the first is read into equipData and the second into wearData.
 * Every array holds weapon, dress, accessory and wing data IDs, and each ID is followed by a flag
 * saying whether that item belongs to a friend.
 */
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
  public class NetClosetGetPresetEquipList : NetBase
	{
		/// <summary>
		/// 返答：プリセットデータリスト.
		/// </summary>
		public List<NetPresetRegistData> retPresetList{ get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetPresetEquipList() : this( -1 ) { }


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetPresetEquipList( int characterID ) : base( "closet/getPresetEquipList" )
		{
			// The parameterless constructor passes -1 here.
			reqCharacterID = characterID;
		}

		/// <summary>
		/// 要求：キャラクター表示ID.
		/// </summary>
		public int reqCharacterID { get; set; }

		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The character ID is the only parameter sent.
			AddParam( reqCharacterID );
			base.DoRequest();
		}

		/// <summary>
		/// 結果解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// When onlyCommonResponse is set, retPresetList stays null.
			if (onlyCommonResponse) return true;

			Dictionary<object, object> presetList = NextResultArray();
			// Presets are kept in response order; nothing here sorts them or checks for duplicate
			// numbers.
			retPresetList = new List<NetPresetRegistData>( presetList.Count );

			for (int i = 0; i < presetList.Count; ++i)
			{

				Dictionary<object, object> preset = GetArrayElement( presetList, i );
				NetPresetRegistData registData = new NetPresetRegistData();

				//プリセット番号
				registData.no = (int)GetElementValue<long>( preset, 0 );

				//服、アクセサリー、ウィングのデータ配列を取得
				Dictionary<object, object> equipData = GetArrayElement( preset, 1 );

				//装備のID情報
				registData.equipData = new NetPresetEquipData();
				// Even indices 0, 2, 4 and 6 are data IDs, cast from long to int; each odd index
				// right after one is its friend flag, where any positive value means true.
				registData.equipData.weaponDataID = (int)GetElementValue<long>( equipData, 0 );
				registData.equipData.isFriendWeapon = ( 0 < (int)GetElementValue<long>( equipData, 1 ) );

				registData.equipData.dressDataID = (int)GetElementValue<long>( equipData, 2 );
				registData.equipData.isFriendDress = ( 0 < (int)GetElementValue<long>( equipData, 3 ) );

				registData.equipData.accessoryDataID = (int)GetElementValue<long>( equipData, 4 );
				registData.equipData.isFriendAccessory = ( 0 < (int)GetElementValue<long>( equipData, 5 ) );

				registData.equipData.wingDataID = (int)GetElementValue<long>( equipData, 6 );
				registData.equipData.isFriendWing = ( 0 < (int)GetElementValue<long>( equipData, 7 ) );

				// 着用状態のID情報
				Dictionary<object, object> wearEquipData = GetArrayElement( preset, 2 );
				// The wear array uses exactly the same eight-slot layout as the equip array above.
				registData.wearData = new NetPresetEquipData();

				registData.wearData.weaponDataID = (int)GetElementValue<long>( wearEquipData, 0 );
				registData.wearData.isFriendWeapon = ( 0 < (int)GetElementValue<long>( wearEquipData, 1 ) );

				registData.wearData.dressDataID = (int)GetElementValue<long>( wearEquipData, 2 );
				registData.wearData.isFriendDress = ( 0 < (int)GetElementValue<long>( wearEquipData, 3 ) );

				registData.wearData.accessoryDataID = (int)GetElementValue<long>( wearEquipData, 4 );
				registData.wearData.isFriendAccessory = ( 0 < (int)GetElementValue<long>( wearEquipData, 5 ) );

				registData.wearData.wingDataID = (int)GetElementValue<long>( wearEquipData, 6 );
				registData.wearData.isFriendWing = ( 0 < (int)GetElementValue<long>( wearEquipData, 7 ) );

				retPresetList.Add( registData );
			}
			
			return true;
		}
	}
}
