/*
 * Requests one page of a character's owned equipment of a single item type and wraps each entry in
 * a type-specific owned-data object. The req properties are sent in a fixed order by DoRequest.
 * AnalyzeResult first reads paging info, the weapon type and the related character, then the
 * friend ID list, then the equipment array. The concrete subclass built for each entry depends on
 * reqEquipID from the request, not on anything in the response. As a result, the same instance
 * must not have reqEquipID changed between sending and parsing.
 */
using System;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetClosetGetCharacterEquip : NetBase
	{
		/// <summary>
		/// 返答：装備データリスト.
		/// </summary>
		public List<NetOwnEquipData> retEquipList;

		
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetCharacterEquip() : this(-1) { }


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetCharacterEquip(int characterID) : base( "closet/getCharacterEquip" )
		{
			reqCharacterID = characterID;
			reqIsContainWearOnly = true;
		}


		/// <summary>
		/// 要求：キャラクター表示ID.
		/// </summary>
		public int reqCharacterID { get; set; }

		/// <summary>
		/// 要求：アイテムタイプ.
		/// </summary>
		public DyConst.ItemType reqEquipID { get; set; }

		/// <summary>
		/// 要求：ページ番号.
		/// </summary>
		public int reqPage { get; set; }

		/// <summary>
		/// 要求：武器の種類.
		/// </summary>
		public WeaponType reqWeaponType { get; set; }

		/// <summary>
		/// 要求：関連キャラクター表示ID.
		/// </summary>
		public int reqClosetCharacterID { get; set; }

		/// <summary>
		/// 要求：レアリティフィルター.
		/// </summary>
		public NetClosetData.RarityFilter reqRarityFilter { get; set; }

		/// <summary>
		/// 要求：ソートキー(ソートOFFはIllegalを指定).
		/// </summary>
		public NetClosetData.SortKey reqSortKey { get; set; }

		/// <summary>
		/// 要求：ソート順(ソートOFFはIllegalを指定).
		/// </summary>
		public NetClosetData.SortOrder reqSortOrder { get; set; }

		/// <summary>
		/// 要求：着用のみを含むかどうか.
		/// </summary>
		public bool reqIsContainWearOnly { get; set; }

		/// <summary>
		/// 要求：着替え出来る状態かどうか.
		/// </summary>
		public bool reqIsChangeWear { get; set; }

		/// <summary>
		/// 要求：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

    /// <summary>
    /// 返答：ページ番号.
    /// </summary>
    public int retPage { get; set; }

		/// <summary>
		/// 返答：１ページ分の所持数.
		/// </summary>
		public int retNumPerPage { get; set; }

		/// <summary>
		/// 返答：総所持数.
		/// </summary>
		public int retHaveNum { get; set; }

		/// <summary>
		/// 返答：武器の種類.
		/// </summary>
		public WeaponType retWeaponType { get; set; }

		/// <summary>
		/// 返答：関連キャラクター表示ID.
		/// </summary>
		public int retClosetCharacterID { get; set; }
	
		/// <summary>
		/// 返答：現在の関連キャラクターの一覧.
		/// </summary>
		public List<int> retFriendCharacterList { get; private set; }


		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// All eleven parameters are positional, so their order must match what the endpoint
			// expects; enums go as ints and bools as 1 or 0.
			AddParam( reqCharacterID );
			AddParam( (int)reqEquipID );
			AddParam( reqPage );
			AddParam( (int)reqWeaponType );
			AddParam( reqClosetCharacterID );
			AddParam( (int)reqRarityFilter );
			AddParam( (int)reqSortKey );
			AddParam( (int)reqSortOrder );
			AddParam( (reqIsContainWearOnly) ? 1 : 0 );
			AddParam( (reqIsChangeWear) ? 1 : 0 );
			AddParam( reqEventID );
			base.DoRequest();
		}

		/// <summary>
		/// 結果解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;
			
			// ページ番号.
			retPage = (int)NextResultValue<long>(0);
			// １ページ分の所持数.
			retNumPerPage = (int)NextResultValue<long>(0);
			// 総所持数.
			retHaveNum = (int)NextResultValue<long>(0);
			// 操作キャラの武器の種類.
			retWeaponType = (WeaponType)NextResultValue<long>(0);
			// 関連キャラの表示ID.
			retClosetCharacterID = (int)NextResultValue<long>(0);
			// 関連キャラの一覧.
			Dictionary<object,object> friendCharacterList = NextResultArray();
			retFriendCharacterList = new List<int>( friendCharacterList.Count );
			for (int i = 0; i < friendCharacterList.Count; ++i)
			{
				// Friend entries are plain values, so each one is read directly by index rather
				// than as a nested array.
				retFriendCharacterList.Add( (int)GetElementValue<long>(friendCharacterList, i) );
			}

			// 武器・服・アクセサリー・ウィングのいずれか
			Dictionary<object, object> equipList = NextResultArray();
			retEquipList = new List<NetOwnEquipData>( equipList.Count );
			for( int i = 0; i < equipList.Count; ++i )
			{
				// 武器・服・アクセサリー・ウィング共通.
				Dictionary<object, object> equip = GetArrayElement( equipList, i );
				long dataID = GetElementValue<long>( equip, 0 );
				int ID = (int)GetElementValue<long>( equip, 1 );
				// Any positive flag means new.
				bool isNew = ( 0 < (int)GetElementValue<long>( equip, 2 ) );
				int version = (int)GetElementValue<long>( equip, 3 );
				// Turns the raw state code into flags; only the size check below uses it.
				NetOwnEquipData.EquipState equipState = GetEquipState( (int)GetElementValue<long>( equip, 4 ) );
				int equipUserID = (int)GetElementValue<long>( equip, 5 );
				int wearUserID = (int)GetElementValue<long>( equip, 6 );
				NetOwnEquipData.VersionUpState versionUpState = (NetOwnEquipData.VersionUpState)GetElementValue<long>( equip, 7 );
				// Any positive value means wear-only.
				bool isOnlyWear = ( 0L < GetElementValue<long>( equip, 8 ) );
				// Only dress and accessory items get an owner looked up from their item ID;
				// weapons and wings keep -1.
				int ownerID = -1;
				if (reqEquipID == DyConst.ItemType.Dress || reqEquipID == DyConst.ItemType.Accessory)
				{
					ownerID = DyUtility.GetEquipOwnerID( ID );
				}

				NetOwnEquipData ownData = null;
				// The subclass is chosen from the requested item type, so every entry in one
				// response gets the same class; only these four types build an entry.
				switch( reqEquipID )
				{
				case DyConst.ItemType.Weapon:
					// 武器.
					NetWeaponOwnData weaponOwnData = new NetWeaponOwnData( dataID, ownerID, ID );
					retEquipList.Add( weaponOwnData );
					ownData = weaponOwnData;
					break;

				case DyConst.ItemType.Dress:
					// 服.
					NetDressOwnData dressOwnData = new NetDressOwnData( dataID, ownerID, ID );
					retEquipList.Add( dressOwnData );
					ownData = dressOwnData;
					break;

				case DyConst.ItemType.Accessory:
					// アクセ.
					NetAccessoryOwnData accessoryOwnData = new NetAccessoryOwnData( dataID, ownerID, ID );
					retEquipList.Add( accessoryOwnData );
					ownData = accessoryOwnData;
					break;

				case DyConst.ItemType.Wing:
					// ウィング.
					NetWingOwnData wingOwnData = new NetWingOwnData( dataID, ownerID, ID );
					retEquipList.Add( wingOwnData );
					ownData = wingOwnData;
					break;
				}
				// 以下割りと共通で入れられる.
				ownData.UpdateVersion( version );
				ownData.isNew = isNew;
				ownData.equipUserID = equipUserID;
				ownData.wearUserID = wearUserID;
				// True only when the SizeNG flag is present, which GetEquipState returns only for
				// code 9.
				ownData.isSizeNG = (equipState & NetOwnEquipData.EquipState.SizeNG) == NetOwnEquipData.EquipState.SizeNG;
				ownData.versionUpState = versionUpState;
				ownData.isOnlyWear = isOnlyWear;
			}

			return true;
		}

		/// <summary>
		/// 装備状態の解析.
		/// </summary>
		private NetOwnEquipData.EquipState GetEquipState( int netEquipState )
		{
			// Codes 1 and 2 map to single flags and 3 to both; 9 maps to SizeNG alone, and any
			// other code, including 0, gives None.
			switch( netEquipState )
			{
				case 1: return NetOwnEquipData.EquipState.Equip;
				case 2: return NetOwnEquipData.EquipState.Wear;
				case 3: return NetOwnEquipData.EquipState.Equip | NetOwnEquipData.EquipState.Wear;
				case 9: return NetOwnEquipData.EquipState.SizeNG;	// 現状、装備していない時のみ返ってくる.
			}
			return NetOwnEquipData.EquipState.None;
		}
	}
}
