/*
 * Constants and conversions for the event: enums for places, stands and shooting areas. There is
 * also a converter from the network event type to a stand, and one from a place to the shared
 * place enum. Unknown input logs an error and falls back to FortuneTelling or INNER_COURT_SFES.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1011
{
	public class Const
	{
		public enum PlaceType
		{
			InnerCourt		= 0,
			Corridor,
			Gymnasium
		}

		public enum StandType
		{
			ChocoBanana		= 0,
			Takoyaki,
			FortuneTelling,
			GameShop,
			Drame
		}

		/// <summary>
		/// Each value plus one equals the area index that AreaSelect matches in the server's area
		/// list.
		/// </summary>
		public enum ShootingAreaType
		{
			Easy		= 0,
			Normal,
			Hard
		}

		public const int	PATROL_EVENT_SECTOR_COUNT = 4;

		public const string	MSG_BANK_NAME = "big_event_1011";

		public const int MULTI_CURE_MEMBER_MAX = 5;


		public static StandType ConvNetStandToStand( LandeLor.Net.NetCampusExecute.EventType _netStand )
		{
			switch( _netStand )
			{
			case LandeLor.Net.NetCampusExecute.EventType.ChocoBanana:
				return StandType.ChocoBanana;
			case LandeLor.Net.NetCampusExecute.EventType.Takoyaki:
				return StandType.Takoyaki;
			case LandeLor.Net.NetCampusExecute.EventType.FortuneTelling:
				return StandType.FortuneTelling;
			case LandeLor.Net.NetCampusExecute.EventType.GameShop:
				return StandType.GameShop;
			case LandeLor.Net.NetCampusExecute.EventType.Drama:
				return StandType.Drame;
			}

			Debug.LogError("unknown type. " + _netStand );
			return StandType.FortuneTelling;
		}

		public static LandeLor.Game.Dy.DyConst.ePlace ConvPlace2DyPlace( Const.PlaceType _place ) {
			switch( _place ) {
			case PlaceType.InnerCourt:		return LandeLor.Game.Dy.DyConst.ePlace.INNER_COURT_SFES;
			case PlaceType.Corridor:		return LandeLor.Game.Dy.DyConst.ePlace.CORRIDOR_SFES;
			case PlaceType.Gymnasium:		return LandeLor.Game.Dy.DyConst.ePlace.GYMNASIUM;
			}

			Debug.LogError("unknown type. " + _place );
			return LandeLor.Game.Dy.DyConst.ePlace.INNER_COURT_SFES;
		}
	}

}
