/*
 * Fetches equipment effect entries for an event and one or more areas, and replaces the school
 * database's effect list with them. Existing effects are cleared only after a full response
 * arrives, and each parsed entry is then added in response order.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetClosetGetEquipEffectList : NetBase
	{
		/// <summary>
		/// The parameterless form sends event 0 and an empty area string.
		/// </summary>
		public NetClosetGetEquipEffectList() : this( 0, string.Empty ) { }


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public NetClosetGetEquipEffectList( int _eventID, string _areaID ) : base( "closet/getEquipEffectList" )
		{
			reqEventID = _eventID;
			reqAreaID = _areaID;
		}


		/// <summary>
		/// 要求：イベントID.
		/// </summary>
		public int reqEventID { get; set; }

		/// <summary>
		/// 要求：エリアID（複数設定する場合は、"_"区切りで渡す）.
		/// </summary>
		public string reqAreaID { get; set; }


		/// <summary>
		/// リクエスト.
		/// </summary>
		protected override void DoRequest()
		{
			// The event ID is sent first, then the area string; several areas are joined with "_"
			// as one string.
			AddParam( reqEventID );
			AddParam( reqAreaID );
			base.DoRequest();
		}

		/// <summary>
		/// 結果解析.
		/// </summary>
		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// Returning here comes before the clear, so the previous effects stay in place.
			if (onlyCommonResponse) return true;

			// 学園ドメインの取得.
			SchoolDatabase schoolDB = SingletonBehaviour<Database>.Instance.school;
			// 装備効果リストをクリア.
			schoolDB.ClearEquipEffects();

			// 装備効果情報の取得.
			Dictionary<object, object> equipEffectList = NextResultArray();
			// Each element becomes one EquipEffectData added to the database; an empty array
			// leaves the list empty.
			for( int i = 0; i < equipEffectList.Count; ++i )
			{
				Dictionary<object, object> equipEffect = GetArrayElement( equipEffectList, i );

				// 装備効果情報にデータを格納
				EquipEffectData equipEffectData = new EquipEffectData();
				equipEffectData.eventID = (int)GetElementValue<long>( equipEffect, 0 );
				equipEffectData.equipID = (int)GetElementValue<long>( equipEffect, 1 );
				equipEffectData.equipLv = (int)GetElementValue<long>( equipEffect, 2 );
				equipEffectData.beginDate = GetElementValue<long>( equipEffect, 3 );
				equipEffectData.endDate = GetElementValue<long>( equipEffect, 4 );
				// Elements 5–10 hold three type/value pairs, each effect type followed by its
				// value.
				equipEffectData.effectType01 = (EquipEffectType)GetElementValue<long>( equipEffect, 5 );
				equipEffectData.effectValue01 = (int)GetElementValue<long>( equipEffect, 6 );
				equipEffectData.effectType02 = (EquipEffectType)GetElementValue<long>( equipEffect, 7 );
				equipEffectData.effectValue02 = (int)GetElementValue<long>( equipEffect, 8 );
				equipEffectData.effectType03 = (EquipEffectType)GetElementValue<long>( equipEffect, 9 );
				equipEffectData.effectValue03 = (int)GetElementValue<long>( equipEffect, 10 );

				// 学園ドメインに装備効果情報を格納
				schoolDB.AddEquipEffect( equipEffectData );
			}

			return true;
		}
	}
}
