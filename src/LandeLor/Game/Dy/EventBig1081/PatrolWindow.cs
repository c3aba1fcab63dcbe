/*
 * Constants and enum conversions shared by this event's windows and menus. Extension methods map
 * ePlaceType to the scene place enum and the network booth type to eStandType, each with a fixed
 * fallback for values it does not match. MSG_BANK_NAME is the bank that the menu popup helpers
 * read their text from.
 */
using UnityEngine;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// 各ウィンドウで使う定数一覧
	/// </summary>
	public static class Const
	{
		/// <summary>
		/// 巡回先の大まかな場所の種類
		/// </summary>
		public enum ePlaceType
		{
			InnerCourt,//パレットパーク
			DmtCorridor,//戦略ルーム西側廊下2階
			DmtLounge,	//戦略ルーム談話室
		}

		/// <summary>
		/// どのブースのことか
		/// </summary>
		public enum eStandType
		{
			Cook,
			ChocoFondue,
			Arrangement,
			Wrapping,
			MessageCard,
		}

		/// <summary>
		/// 定数に紐づけられた巡回先の大まかな場所(ePlaceType)を、
		/// 実際にシーンを移動する為の巡回先のenum(ePlace)に変換する
		/// </summary>
		/// <param name="_place"></param>
		/// <returns></returns>
		public static DyConst.ePlace ConvPlace2DyPlace(this ePlaceType _place)
		{
			// A value outside the three cases falls back to INNER_COURT_XMAS, the same result as
			// InnerCourt.
			switch(_place)
			{
				case ePlaceType.InnerCourt:
					return DyConst.ePlace.INNER_COURT_XMAS;
				case ePlaceType.DmtCorridor:
					return DyConst.ePlace.DMT_CORRIDOR_2F_XMAS;
				case ePlaceType.DmtLounge:
					return DyConst.ePlace.DMT_LOUNGE_XMAS;
				default:
					return DyConst.ePlace.INNER_COURT_XMAS;
			}
		}

		/// <summary>
		/// ネットワーク用のブース種別(EventType)をブース種別(eStandType)に変換する
		/// </summary>
		/// <param name="_netStand"></param>
		/// <returns></returns>
		public static eStandType ToMenuEnum(this NetCampusExecute.EventType _netStand)
		{
			// Each listed network type maps to the booth of the same name.
			switch(_netStand)
			{
				case NetCampusExecute.EventType.Cook:
					return eStandType.Cook;
				case NetCampusExecute.EventType.ChocoFondue:
					return eStandType.ChocoFondue;
				case NetCampusExecute.EventType.Arrangement:
					return eStandType.Arrangement;
				case NetCampusExecute.EventType.Wrapping:
					return eStandType.Wrapping;
				case NetCampusExecute.EventType.MessageCard:
					return eStandType.MessageCard;
			}
			// Any network value not listed above returns MessageCard.
			return eStandType.MessageCard;
		}

		/// <summary>
		/// イベント対象エリア数.
		/// </summary>
		public const int PATROL_EVENT_SECTOR_COUNT = 4;

		/// <summary>
		/// メッセージバンク名.
		/// </summary>
		public const string MSG_BANK_NAME = "big_event_1081";

		/// <summary>
		/// メッセージシートの種類.
		/// </summary>
		public const MessageLoader.eSheet MSG_SHEET_TYPE = MessageLoader.eSheet.big_event_1081;

		/// <summary>
		/// まとめて回復できるメンバーの最大数.
		/// </summary>
		public const int MULTI_CURE_MEMBER_MAX = 5;
	}
}
