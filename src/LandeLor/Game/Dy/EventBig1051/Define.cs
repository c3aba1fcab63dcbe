/*
 * Constants and conversions shared by the event's menus and settings. It holds the place and stand
 * enums, the patrol sector count, the message bank name and the batch-cure limit. Two extension
 * methods map a network event type to a stand type and a local place to the scene-wide place enum.
 */
using LandeLor.Net;
using LandeLor.Game.Common;
using static LandeLor.Game.Common.Character;

namespace LandeLor.Game.Dy.EventBig1051 {
	public static class Const {
		/// <summary>
		/// 設置場所.
		/// </summary>
		public enum ePlaceType	{
			InnerCourt,
			DmtCorridor,
			DmtLounge,
		};

		/// <summary>
		/// 設置露天種別.
		/// </summary>
		public enum eStandType {
			Decorate = 0,
			Turkey,
			Sing,
			Cake,
			MakePresent,
		};

		public const int	PATROL_EVENT_SECTOR_COUNT	= 4;		//!< タイムゾーンごとのパトロール場所の総数.
		public const string MSG_BANK_NAME = "big_event_1051";
		/// <summary>
		/// MemberSelectMenu uses this to refuse a sixth cure pick and to start the cure as soon as
		/// the fifth is picked.
		/// </summary>
		public const int	MULTI_CURE_MEMBER_MAX		= 5;		// 一括回復処理で指定可能なメンバー数の最大値.

		/// <summary>
		/// eStandTypeに変換.
		/// </summary>
		public static eStandType ToMenuEnum( this NetCampusExecute.EventType _netStand ) {
			switch ( _netStand ) {
			case NetCampusExecute.EventType.Decorate:	return eStandType.Decorate;
			case NetCampusExecute.EventType.Turkey:		return eStandType.Turkey;
			case NetCampusExecute.EventType.Sing:		return eStandType.Sing;
			case NetCampusExecute.EventType.Cake:		return eStandType.Cake;
			case NetCampusExecute.EventType.MakePresent:		return eStandType.MakePresent;
			}
			// Any network value not listed falls back to MakePresent.
			return eStandType.MakePresent;
		}

		/// <summary>
		/// ePlaceType → DyConst.ePlace へ変換.
		/// </summary>
		public static DyConst.ePlace ConvPlace2DyPlace( this ePlaceType _place ) {
			switch ( _place ) {
			case ePlaceType.InnerCourt:		return DyConst.ePlace.INNER_COURT_XMAS;
			case ePlaceType.DmtCorridor:	return DyConst.ePlace.DMT_CORRIDOR_2F_XMAS;
			case ePlaceType.DmtLounge:		return DyConst.ePlace.DMT_LOUNGE_XMAS;
			}
			// Any place not listed falls back to the inner court.
			return DyConst.ePlace.INNER_COURT_XMAS;
		}
	}
}
