/*
 * Requests the crystal and skill slot state for one character and parses the owned crystal list.
 * DoRequest sends only reqCharacterID. AnalyzeResult reads six slot counters in a fixed sequence
 * from the result cursor, then builds one NetCrystalData per element of the following array.
 */
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetClosetGetCharacterCrystals : NetBase
	{
		/// <summary>
		/// 要求：キャラクター表示ID.
		/// </summary>
		public int reqCharacterID { get; set; }

		/// <summary>
		/// 返答：クリスタルスロット数.
		/// </summary>
		public int retCrystalSlotCount { get; private set; }

		/// <summary>
		/// 返答：スキルスロット数.
		/// </summary>
		public int retSkillSlotCount { get; private set; }

		/// <summary>
		/// 返答：クリスタルスロット解放必要親密度.
		/// </summary>
		public int retCrystalSlotUnlockNextLv { get; private set; }

		/// <summary>
		/// 返答：クリスタルスロット開放最大まであと.
		/// </summary>
		public int retCrystalSlotMaxCount { get; private set; }

		/// <summary>
		/// 返答：スキルスロット解放必要親密度.
		/// </summary>
		public int retSkillSlotUnlockNextLv { get; private set; }

		/// <summary>
		/// 返答：スキルスロット解放最大まであと.
		/// </summary>
		public int retSkillSlotMaxCount { get; private set; }

		/// <summary>
		/// 返答：所持クリスタルデータリスト.
		/// </summary>
		public List<NetCrystalData> retCrystalList { get; private set; }


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetCharacterCrystals() : base( "closet/getCharacterCrystals" ) { }


		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The character ID is the only parameter, so it must be set before the request is
			// sent.
			AddParam( reqCharacterID );
			base.DoRequest();
		}

		/// <summary>
		/// 結果解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			// The six counters are taken from the result cursor one after another, so reordering
			// these lines would swap the values between properties.
			retCrystalSlotCount = (int)NextResultValue<long>(0);
			retSkillSlotCount = (int)NextResultValue<long>(1);
			retCrystalSlotUnlockNextLv = (int)NextResultValue<long>(2);
			retCrystalSlotMaxCount = (int)NextResultValue<long>(3);
			retSkillSlotUnlockNextLv = (int)NextResultValue<long>(4);
			retSkillSlotMaxCount = (int)NextResultValue<long>(5);

			Dictionary<object, object> crystalList = NextResultArray();
			retCrystalList = new List<NetCrystalData>( crystalList.Count );
			for (int i = 0; i < crystalList.Count; ++i)
			{
				Dictionary<object, object> data = GetArrayElement( crystalList, i );
				// Elements 0 and 4 go to the constructor; the remaining indices 1–3 and 5–10 are
				// assigned below.
				NetCrystalData crystalData = new NetCrystalData( GetElementValue<long>( data, 0 ),
					GetElementValue<long>( data, 4 )
				);
				crystalData.position = (int)GetElementValue<long>( data, 1 );
				// Any positive value counts as equipped, and 0 counts as not equipped.
				crystalData.isEquip = ( 0 < (int)GetElementValue<long>( data, 2 ) );
				// Starts equal to isEquip, keeping the state exactly as it was received.
				crystalData.isServerEquip = crystalData.isEquip;
				crystalData.skillID = (int)GetElementValue<long>( data, 3 );
				// Boost values arrive scaled by 100, e.g. 250 becomes 2.5f; the int cast comes
				// before the float division.
				crystalData.boostDefense = (int)GetElementValue<long>( data, 5 ) / 100.0f;
				crystalData.boostAttack = (int)GetElementValue<long>( data, 6 ) / 100.0f;
				crystalData.boostEvasion = (int)GetElementValue<long>( data, 7 ) / 100.0f;
				crystalData.boostPrecision = (int)GetElementValue<long>( data, 8 ) / 100.0f;
				// Set from element 9 by the same rule: any positive value means new.
				crystalData.isNew = ( 0 < (int)GetElementValue<long>( data, 9 ) );
				crystalData.crystalID = (int)GetElementValue<long>( data, 10 );

				retCrystalList.Add( crystalData );
			}

			return true;
		}
	}
}
