/*
 * Holds constants and enums for the event, plus extension methods that convert between its enums
 * and those of other systems. The item ID enum uses consecutive values, so ToIndex can turn an ID
 * into a zero-based position. The two switch mappers fall back to a default value for any ID or
 * type they do not list.
 */
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1071
{
	public static class Const
	{
		public const string MSG_BANK_NAME        = "big_event_1071";
		public const int    ActivityMemberMax    = 5;
		public const int    NabeguRemSelectReqNo = 6;



		public enum eResultType
		{
			MoneyBox = 0,
			Crab,
			Vegetable,
			Boar,
			Nabe,
		}

		/// <summary> 戦国鍋鍋具ID </summary>
		public enum eNabeguItemID
		{
			Oniku			  = 2700001,       // 1 戦国鍋具(鬼肉)
			Sansai		      = 2700002,       // 2 戦国鍋具(三才)
			Negi			  = 2700003,       // 3 戦国鍋具(大ねぎ)
			Tara			  = 2700004,       // 4 戦国鍋具(大真ダラ鱈)
			Kaki			  = 2700005,       // 5 戦国鍋具(最強！牡蠣)
			Ebi				  = 2700006,       // 6 戦国鍋具(超！海老)
			Suppon			  = 2700007,       // 7 戦国鍋具(スッポン)
			Dokukinoko		  = 2700008,       // 8 戦国鍋具(毒キノコ)
			DOkukurage		  = 2700009,       // 9 戦国鍋具(毒クラゲ)
		}



			
			
		/// <summary>
		/// Subtracts the first ID: Oniku gives 0, Tara gives 2700004 - 2700001 = 3 and DOkukurage
		/// gives 8. Values outside the enum give indexes outside 0..8.
		/// </summary>
		public static int ToIndex( this eNabeguItemID _e )
		{
			return (int)_e - (int)eNabeguItemID.Oniku;
		}

		public static DyEventItemManager.eType ToEventItemType( this eNabeguItemID _e )
		{
			switch( _e ) {
			case eNabeguItemID.Oniku:		return DyEventItemManager.eType.sengokunabe_food_mt_0;
			case eNabeguItemID.Sansai:		return DyEventItemManager.eType.sengokunabe_food_mt_1;
			case eNabeguItemID.Negi:		return DyEventItemManager.eType.sengokunabe_food_mt_2;
			case eNabeguItemID.Tara:		return DyEventItemManager.eType.sengokunabe_food_sea_0;
			case eNabeguItemID.Kaki:		return DyEventItemManager.eType.sengokunabe_food_sea_1;
			case eNabeguItemID.Ebi:			return DyEventItemManager.eType.sengokunabe_food_sea_2;
			case eNabeguItemID.Suppon:		return DyEventItemManager.eType.sengokunabe_food_suppon;
			case eNabeguItemID.Dokukinoko:	return DyEventItemManager.eType.sengokunabe_food_poison_0;
			case eNabeguItemID.DOkukurage:	return DyEventItemManager.eType.sengokunabe_food_poison_1;
			}

			// An unlisted value maps to the same type as Oniku.
			return DyEventItemManager.eType.sengokunabe_food_mt_0;
		}

		static public Const.eResultType ToMenuEnum( this NetCampusExecute.EventType _netStand )
		{
			switch( _netStand ) {
			case NetCampusExecute.EventType.MoneyBox:	return Const.eResultType.MoneyBox;
			case NetCampusExecute.EventType.Crab:		return Const.eResultType.Crab;
			case NetCampusExecute.EventType.Vegetable:	return Const.eResultType.Vegetable;
			case NetCampusExecute.EventType.Boar:		return Const.eResultType.Boar;
			case NetCampusExecute.EventType.Nabe:		return Const.eResultType.Nabe;
			}

			// Any network type not listed maps to MoneyBox, the first result type.
			return Const.eResultType.MoneyBox;
		}
	}
}
